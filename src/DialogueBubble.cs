/*
 * A speech bubble story element that fills its label from a localization id and sizes its own
 * height to fit the text. On Show it waits for a delay, then pops in with a short scale tween. The
 * label is filled at once if localization is ready, otherwise on the first update event. Hide
 * cancels any pop-in that is still waiting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class DialogueBubble : StoryElement 
{
	public enum ArrowPositions
	{
		Left,
		top,
		Right,
		bottom
	}

	public ArrowPositions arrowPosition = ArrowPositions.bottom;
	public bool flipArrow;
	public GameObject bg;
	public Image arrow;
	public Text label;
	public string sid;

	Vector3 startScale;
	Coroutine showDelayer;

	public override void OnAwaken ()
	{
		if(Localization.localizationReady) 
		{
			UpdateLabel();
		} else 
		{
			// The handler removes itself after one call, and OnDisable or OnDestroy drop it if it
			// never fires.
			LocalizationEvents.localizationUpdatedEvent += OnLocalizationReady;
		}
		
		startScale = transform.localScale;
		base.OnAwaken();
	}

	void OnLocalizationReady()
	{
		LocalizationEvents.localizationUpdatedEvent -= OnLocalizationReady;
		UpdateLabel();
	}

	void OnDisable()
	{
		LocalizationEvents.localizationUpdatedEvent -= OnLocalizationReady;
	}

	void OnDestroy()
	{
		LocalizationEvents.localizationUpdatedEvent -= OnLocalizationReady;
	}

	public void UpdateLabel()
	{
		float bestHeight = 70f;

		if (label != null)
		{
			label.text = Localization.GetLocalizedString(sid);
			float preferredHeight = label.preferredHeight;
			// Adds the label's top and bottom insets to its text height: a preferred height of 40
			// with offsetMax.y of -10 and offsetMin.y of 10 gives 60, and a missing label keeps
			// 70.
			bestHeight = preferredHeight + -label.rectTransform.offsetMax.y + label.rectTransform.offsetMin.y;
		}

		RectTransform rt = GetComponent<RectTransform>();
		Vector2 sd = rt.sizeDelta;
		sd.y = bestHeight;
		rt.sizeDelta = sd;
	}

	public override void Show(float delay = 0)
	{
		bg.SetActive(false);
		arrow.gameObject.SetActive(false);
		// The object is activated before the coroutine starts, because Unity cannot start a
		// coroutine on an inactive object.
		gameObject.SetActive(true);
		showDelayer = StartCoroutine(DelayShow(delay));
	}

	public override void Hide ()
	{
		base.Hide ();
		if(showDelayer != null)
		{
			StopCoroutine(showDelayer);
		}
	}

	IEnumerator DelayShow(float delay)
	{
		yield return new WaitForSeconds(delay);
		base.Show(0);
		// Starts 0.2 smaller on every axis so the OutBack tween overshoots back to the scale
		// captured in OnAwaken.
		transform.localScale = startScale - new Vector3(0.2f, 0.2f, 0.2f);
		bg.SetActive(true);
		arrow.gameObject.SetActive(true);
		transform.DOScale(startScale, 0.2f).SetEase(Ease.OutBack);
		showDelayer = null;
	}
}
