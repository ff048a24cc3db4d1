/*
 * Animates a callout made of a foreground and background message label, two line graphics and a
 * background glow, each driven by its own DOTween sequence held in a field. Init must run before
 * any show: it records the start scales and glow size that later animations return to, and
 * collapses the lines and glow. ShowMessage stops running sequences, restyles every part in the
 * given color and builds five parallel sequences that pop in and, with autoHide, fade out after
 * hideDelay. HideMessage reuses the same fields for a fade-out or an immediate hide, and
 * KillTweens is shared by both paths.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CalloutHolder : MonoBehaviour
{
	public float backgroundGlowAlpha = 0.4f;
	
	[Space(10)]
	public LocalizedText messageLabelFg;
	public RectTransform messageFgTransform;

	public LocalizedText messageLabelBg;
	public RectTransform messageBgTransform;

	public ComboLine topLine;
	
	public ComboLine bottomLine;

	public Image BgGlow;
	public RectTransform BgGlowRT;

	private Sequence msgBgSequence,
					 msgSequence,
		  			 topLineSequence,
					 bottomLineSequence,
					 bgGlowSequence;

	Vector3 messageBgStartScale, 
			messageStartScale;

	Vector2 bgGlowStartSize;

	public void Init()
	{
		messageBgStartScale = messageBgTransform.localScale;
		messageStartScale = messageFgTransform.localScale;

		topLine.Init();
		bottomLine.Init();

		topLine.size = 0f;
		bottomLine.size = 0f;

		bgGlowStartSize = BgGlowRT.sizeDelta;
		BgGlowRT.sizeDelta = new Vector2(0f, bgGlowStartSize.y);

		BgGlow.color = Color.clear;
	}

	public void ShowMessage(ScoreData data)
	{
		// Random.Range with int bounds excludes the max, so the index falls in 0..Length-1;
		// messages must hold at least one id.
		ShowMessage(data.messages[Random.Range(0, data.messages.Length)], data.color, true, 0f);
	}

	public void ShowMessage(string messageSid, Color color, bool autoHide = true, float hideDelay = 0f)
	{
		// The object is switched off again by HideComplete, so it has to be reactivated for each
		// new message.
		gameObject.SetActive(true);

		string m = messageSid;
		Color c = color;

		// Killing without completing leaves a previous show or hide where it stopped, so its
		// callbacks do not fire over the new message.
		KillTweens();

		// DarkenColor subtracts 0.196 per channel, so a pure red becomes about (0.804, 0.196,
		// 0.196) at the alpha set here.
		messageLabelBg.color = DarkenColor(c.UpdateAlphaOnColor(0.4f), 0.196f);
		messageLabelFg.color = Color.white;



		messageLabelBg.key = m;
		// The foreground copies the background's text after its key is set, so the background key
		// must be assigned first.
		messageLabelFg.key = messageLabelBg.text;

		// Restores the scales recorded in Init, so the pop-in starts from the same size each time.
		messageBgTransform.localScale = messageBgStartScale;
		messageFgTransform.localScale = messageStartScale;

		// Message internal sequence
		msgSequence = DOTween.Sequence();

		msgSequence.Append(messageFgTransform.DOScale(1f, 0.1f));
		
		if (autoHide)
		{
			// Hide message
			msgSequence.AppendInterval(0.5f + hideDelay);
			// The fade runs 0.5 s and the joined scale-down waits 0.2 s then runs 0.3 s, so both
			// end together.
			msgSequence.Append(messageLabelFg.DOFade(0f, 0.5f));
			msgSequence.Join(messageFgTransform.DOScale(0f, 0.3f).SetDelay(0.2f));
		}

		//Message bg visuals
		msgBgSequence = DOTween.Sequence();
		
		// The background overshoots to 1.26 in 0.1 s, holds 0.1 s, then settles to 1 over 0.63 s.
		msgBgSequence.Append(messageBgTransform.DOScale(1.26f, 0.1f));
		msgBgSequence.AppendInterval(0.1f);
		msgBgSequence.Append(messageBgTransform.DOScale(1f, 0.63f));


		if (autoHide)
		{
			// Hide message
			msgBgSequence.Join(messageLabelBg.DOFade(0f, 0.63f).SetDelay(hideDelay));
		}

		//Last touch visual top
		topLine.size = 0f;
		topLine.alpha = 1f;
		topLine.height = 1f;
		topLine.SetColor(c);

		topLineSequence = DOTween.Sequence();

		// DOTween.To animates the plain size field through the getter and setter lambdas, from 0
		// to 1 in 0.16 s.
		topLineSequence.Append(DOTween.To(() => topLine.size, x => topLine.size = x, 1f, 0.16f));
		
		if (autoHide)
		{
			// Hide message
			topLineSequence.AppendInterval(hideDelay);
			topLineSequence.Append(DOTween.To(() => topLine.alpha, x => topLine.alpha = x, 0f, 0.93f));
		}

		//Last touch visual bottom
		bottomLine.size = 0f;
		bottomLine.alpha= 1f;
		bottomLine.height = 1f;
		bottomLine.SetColor(c);
		
		bottomLineSequence = DOTween.Sequence();
		
		bottomLineSequence.Append(DOTween.To(() => bottomLine.size, x => bottomLine.size = x, 1f, 0.16f));
		
		if (autoHide)
		{
			// Hide message
			bottomLineSequence.AppendInterval(hideDelay);
			bottomLineSequence.Append(DOTween.To(() => bottomLine.alpha, x => bottomLine.alpha = x, 0f, 0.93f));
			// Only this sequence calls HideComplete, at 1.09 s + hideDelay; the foreground
			// sequence runs 1.1 s + hideDelay, and ClearMessage then completes it. Without
			// autoHide no callback is added and the object stays active.
			bottomLineSequence.AppendCallback(HideComplete);
		}
		
		// The glow starts fully transparent, and glowColor carries the same hue at
		// backgroundGlowAlpha.
		BgGlow.color = ColorUtil.UpdateAlphaOnColor(c, 0f);

		Color glowColor = BgGlow.color;
		glowColor.a = backgroundGlowAlpha;

		BgGlowRT.sizeDelta = new Vector2(0f, bgGlowStartSize.y);

		bgGlowSequence = DOTween.Sequence();

		bgGlowSequence.AppendInterval(0.1f);
		// OnStart applies the target alpha only when the widening begins, so the glow stays
		// invisible during the first 0.1 s.
		bgGlowSequence.Append(BgGlowRT.DOSizeDelta(bgGlowStartSize, 0.06f).OnStart(() => { BgGlow.color = glowColor; }));

		if (autoHide)
		{
			// Hide message
			bgGlowSequence.AppendInterval(0.54f + hideDelay);
			bgGlowSequence.Append(BgGlow.DOFade(0f, 0.36f));
		}

	}

	/// <summary>
	/// Completes and kills every sequence, then deactivates the object.
	/// </summary>
	private void HideComplete()
	{
		ClearMessage();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets every part to an invisible state directly without touching any tween; the glow is
	/// collapsed in both width and height, whereas Init and ShowMessage keep its height.
	/// </summary>
	public void Reset()
	{
		messageBgTransform.localScale = Vector3.zero;
		messageFgTransform.localScale = Vector3.zero;

		Color c = messageLabelBg.color;
		c.a = 0f;
		messageLabelBg.color = c;

		topLine.alpha = 0f;
		bottomLine.alpha = 0f;

		BgGlowRT.sizeDelta = Vector2.zero;

		Color glowcolor = BgGlow.color;
		glowcolor.a = 0f;
		BgGlow.color = glowcolor;
	}

	// Hides current message
	public void HideMessage(bool instant = false)
	{
		// An inactive callout has nothing showing, and returning here avoids scheduling
		// HideComplete on it.
		if(!gameObject.activeSelf)
			return;

		KillTweens();

		if (!instant) 
		{
			msgSequence = DOTween.Sequence();
			msgSequence.Append(messageLabelFg.DOFade(0, 0.5f));
			msgSequence.Join (messageFgTransform.DOScale(0f, 0.3f).SetDelay(0.2f));

			msgBgSequence = DOTween.Sequence();
			msgBgSequence.Join(messageLabelBg.DOFade(0f, 0.63f));

			topLineSequence = DOTween.Sequence();
			topLineSequence.Append(DOTween.To(() => topLine.alpha, x => topLine.alpha = x, 0f, 0.93f));

			bottomLineSequence = DOTween.Sequence();
			bottomLineSequence.Append(DOTween.To(() => bottomLine.alpha, x => bottomLine.alpha = x, 0f, 0.93f));
			// As in ShowMessage, the 0.93 s line fade is what ends in HideComplete.
			bottomLineSequence.AppendCallback(HideComplete);

			bgGlowSequence = DOTween.Sequence();

			bgGlowSequence.Append(BgGlow.DOFade(0f, 0.36f));
		}
		else 
		{
			// The instant path only zeroes alphas and the foreground scale; it neither calls
			// HideComplete nor deactivates the object.
			messageLabelFg.color = messageLabelFg.color.UpdateAlphaOnColor (0f);
			messageFgTransform.localScale = Vector3.zero;
			
			messageLabelBg.color = messageLabelBg.color.UpdateAlphaOnColor (0f);
			
			topLine.alpha = 0f;
			bottomLine.alpha = 0f;

			BgGlow.color = BgGlow.color.UpdateAlphaOnColor(0f);
		}
	}

	public void ClearMessage()
	{
		KillTweens(true);
	}

	void KillTweens(bool complete = false)
	{
		// Sequences are created only by ShowMessage or HideMessage, so each can still be null.
		if(msgSequence != null)
		{ 
			msgSequence.Kill (complete);
		}

		if(msgBgSequence != null)
		{
			msgBgSequence.Kill (complete);
		}

		if(topLineSequence != null)
		{
			topLineSequence.Kill (complete);
		}

		if(bottomLineSequence != null)
		{
			bottomLineSequence.Kill (complete);
		}

		if(bgGlowSequence != null)
		{
			bgGlowSequence.Kill (complete);
		}
	}

	/// <summary>
	/// Each channel becomes the absolute difference, so 0.1 - 0.196 gives 0.096 rather than a
	/// negative value; alpha is copied unchanged.
	/// </summary>
	Color DarkenColor(Color orgColor, float offset)
	{
		Color c = new Color ();
		
		c.r = Mathf.Abs(orgColor.r - offset);
		c.g = Mathf.Abs(orgColor.g - offset);
		c.b = Mathf.Abs(orgColor.b - offset);
		c.a = orgColor.a;

		return c;
	}
}
