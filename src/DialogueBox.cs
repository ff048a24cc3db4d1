/*
 * A single speech bubble. A SetData overload fills it and resizes it to fit the text, Show fades
 * it in and optionally grows a holder LayoutElement, and Hide, HideHorizontally, the auto-hide
 * timer or a click slide it away and destroy it along with the holder. Init must run before
 * SetData, because the sizing uses the startSize captured there. The callback gets the id given to
 * SetData and is cleared on click and on auto-hide.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

public class DialogueBox : MonoBehaviour
{
	public CanvasGroup cnvsGroup;
	public LocalizedText nameLabel;
	public LocalizedText dialogueLabel;
	public RectTransform crewImageHolder;
	public ImagePivotAligner crewImage;
	public GameObject button;

	private RectTransform m_rectTransform;
	private LayoutElement m_layoutElement;
	private Vector2 startSize;
	private bool m_invokeAutoHideCallback;
	private UnityAction<string> m_callback;
	private string m_id;
	private LayoutElement m_holderLayoutElement;

	public RectTransform rectTransform	{	get { if(m_rectTransform == null) m_rectTransform = GetComponent<RectTransform>(); return m_rectTransform;}	}
	public LayoutElement layoutElement	{	get { if(m_layoutElement == null) m_layoutElement = GetComponent<LayoutElement>(); return m_layoutElement;}	}
	/// <summary>
	/// Set by the owner when the box sits in a layout holder; when it is set, Show and the hide
	/// methods animate its minimum size, and the hide methods destroy its GameObject as well.
	/// </summary>
	public LayoutElement holderLayoutElement { get { return m_holderLayoutElement; } set { m_holderLayoutElement = value; } }


	public void Init()
	{
		button.SetActive(false);
		startSize = rectTransform.sizeDelta;
		cnvsGroup.alpha = 0f;
	}

	public void SetData(string id, CrewStyleData styleData, string dialogueSid, UnityAction<string> callback, bool alignLeft = false)
	{
		SetDataInternal(id, styleData.faceImageID, styleData.memberNameSid, dialogueSid, callback, styleData.descriptionColor, alignLeft);
	}

	public void SetData(CrewStyleData styleData, string dialogueSid, bool alignLeft = true)
	{
		SetDataInternal(string.Empty, styleData.faceImageID, styleData.memberNameSid, dialogueSid, null, styleData.descriptionColor, alignLeft);
	}

	public void SetData(NotificationManager.NotificationData data)
	{
		button.SetActive(true);
		m_invokeAutoHideCallback = data.invokeAutoHideCallback;
		SetDataInternal(data.id, data.imageId, data.header, data.message, data.callback, data.headerColor, data.alignLeft, data.messageFontSize, data.flipImage);
	}

	void SetDataInternal(string id, string imageId, string header, string message, UnityAction<string> callback, Color headerColor, bool alignLeft = false, int messageFontSize = 30, bool flipImage = true)
	{
		m_id = id;
		m_callback = callback;
		crewImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, imageId);
		nameLabel.color = headerColor;
		nameLabel.key = header;
		dialogueLabel.key = message;
		dialogueLabel.fontSize = messageFontSize;
		// Width is 120 plus the text's preferred width plus 40, with that text part capped at 590.
		// Height grows past startSize.y only by text height above 36. Example: preferred width 300
		// and height 60 give width 460 and height startSize.y + 24.
		rectTransform.sizeDelta = new Vector2(120f + Mathf.Min(dialogueLabel.preferredWidth + 40, 590f), startSize.y + Mathf.Max(dialogueLabel.preferredHeight - 36, 0));
		// dif is half the width change. Example: startSize.x 600 and width 460 give 70, which is
		// added to x when right-aligned and subtracted when left-aligned.
		float dif = (startSize.x - rectTransform.sizeDelta.x) * 0.5f;
		float xOffset = !alignLeft ? dif : -dif;
		rectTransform.anchoredPosition += new Vector2(xOffset, 0f);
		// For right alignment, the portrait holder's anchors shift one unit right and its x offset
		// is mirrored. Each label's left and right offsets are swapped and negated so the text
		// frame mirrors too.
		if(!alignLeft)
		{
			crewImageHolder.anchorMin += new Vector2(1, 0);
			crewImageHolder.anchorMax += new Vector2(1, 0);
			crewImageHolder.pivot = new Vector2(1, 0.5f);
			crewImageHolder.anchoredPosition = new Vector2(-crewImageHolder.anchoredPosition.x, crewImageHolder.anchoredPosition.y);
			crewImage.SetFlipH(flipImage);

			Vector2 min = nameLabel.rectTransform.offsetMin;
			Vector2 max = nameLabel.rectTransform.offsetMax;
			nameLabel.rectTransform.offsetMin = new Vector2(-max.x, min.y);
			nameLabel.rectTransform.offsetMax = new Vector2(-min.x, max.y);

			min = dialogueLabel.rectTransform.offsetMin;
			max = dialogueLabel.rectTransform.offsetMax;
			dialogueLabel.rectTransform.offsetMin = new Vector2(-max.x, min.y);
			dialogueLabel.rectTransform.offsetMax = new Vector2(-min.x, max.y);
		}
		layoutElement.minWidth = rectTransform.sizeDelta.x;
		layoutElement.minHeight = rectTransform.sizeDelta.y;
	}

	public void Show(float delay = 0f)
	{
		float animTime = 0.4f;
		cnvsGroup.DOFade(1f, animTime).SetDelay(delay);

		if(holderLayoutElement != null)
		{
			rectTransform.anchoredPosition = Vector2.zero;
			Vector2 v = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMin = v;
			rectTransform.anchorMax = v;
			rectTransform.pivot = v;
			holderLayoutElement.DOMinSize(new Vector2(layoutElement.minWidth, layoutElement.minHeight+20), animTime);
		}
    }

	/// <summary>
	/// The default of -1 moves the box to a y equal to its own height; any other value is added to
	/// the current y.
	/// </summary>
	public void Hide(float yOffset = -1f)
	{
		if(yOffset == -1f)
		{
			yOffset = rectTransform.sizeDelta.y;
		}
		else
		{
			yOffset += rectTransform.anchoredPosition.y;
		}
		float animTime = 0.4f;
		rectTransform.DOAnchorPosY(yOffset, animTime).OnComplete(() => {
			if(holderLayoutElement != null)
			{
			 	Destroy(holderLayoutElement.gameObject);
			}
			Destroy(gameObject);
		});
		cnvsGroup.DOFade(0, animTime);
		if(holderLayoutElement != null)
		{
			holderLayoutElement.DOMinSize(Vector2.zero, animTime);
		}

		button.SetActive(false);
	}

	Coroutine autoHideRoutine;
	/// <summary>
	/// The coroutine handle is kept so OnClick can stop the pending auto-hide.
	/// </summary>
	public void SetAutoHide(float delay = 5f)
	{
		autoHideRoutine = StartCoroutine(AutoHide(delay));
	}

	private System.Collections.IEnumerator AutoHide(float delay)
	{
		yield return new WaitForSeconds(delay);

		// On timeout the callback runs only if the notification data asked for it; it is cleared
		// either way.
		if(m_invokeAutoHideCallback && m_callback != null)
		{
			m_callback(m_id);
		}
		m_callback = null;
		button.SetActive(false);
		HideHorizontally(0.8f);
	}

	public void HideHorizontally(float animTime = 0.4f)
	{
		rectTransform.DOAnchorPosX(rectTransform.sizeDelta.x, animTime).OnComplete(() => {
			if(holderLayoutElement != null)
			{
			 	Destroy(holderLayoutElement.gameObject);
			}
			Destroy(gameObject);
		});
		cnvsGroup.DOFade(0, animTime);
		if(holderLayoutElement != null)
		{
			holderLayoutElement.DOMinSize(Vector2.zero, animTime);
		}
		button.SetActive(false);
	}

	public void OnClick()
	{
		if(m_callback != null)
		{
			m_callback(m_id);
		}
		Debug.Log("DialogueBox.click");
		StopCoroutine(autoHideRoutine);
		m_callback = null;
		button.SetActive(false);
		HideHorizontally(0.4f);
	}
}
