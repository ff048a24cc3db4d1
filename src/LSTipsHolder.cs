using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

/// <summary>
/// Tips holder.
/// </summary>
public class LSTipsHolder : ScreenBase
{
	[Header("Tips Holder")]
	public LocalizedText label;
	public RectTransform bg;
	private RectTransform rt;
	private Vector2 showPos;
	private Vector2 hidePos;
	private Tween moveTween;

	/// <summary>
	/// -1 means the tip count has not been computed yet; it is computed once and cached for the
	/// life of this object.
	/// </summary>
	private int validTipCnt = -1;


	public override void Init()
	{
		base.Init();
		rt = GetComponent<RectTransform>();
		showPos = rt.anchoredPosition;
		hidePos = showPos;
		// Hidden position is one full panel height below the shown one.
		hidePos.y -= rt.sizeDelta.y;
		Vector2 size = bg.sizeDelta;
		// Background is extended by the bottom extent so it still covers the screen edge once slid
		// into place.
		size.y += Defines.BottomExtent;
		bg.sizeDelta = size;
	}

	private void UpdateValidTipCount()
	{
		// The count never changes at runtime, so the localization table is scanned only on the
		// first Show.
		if (validTipCnt > -1)
		{
			return;
		}
		validTipCnt = 0;

		var keepChecking = true;
		while (keepChecking)
		{
			// Ends one past the last tip: if tips 1..3 exist, the loop stops at 4 with validTipCnt
			// = 4.
			validTipCnt++;
			var key = "ID_LOADING_SCREEN_TIPS_" + validTipCnt;
			//use a unique key, because if we don't have the key, GetLocalizedString returns the key so we need to check the bool to break the loop
			if (Localization.GetLocalizedString(key) == key)
			{
				keepChecking = false;
			}
		}
	}

	public override void Show(bool instant = false)
	{
		UpdateValidTipCount();
		UpdateData();
		base.Show(instant);
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
		KillTweens();
	}

	private void UpdateData()
	{
		//select a random tip and set it on the window
		var randomTipIndex = UnityEngine.Random.Range(1, validTipCnt);
		var key = "ID_LOADING_SCREEN_TIPS_" + randomTipIndex;
		label.key = key;
		AnimateHolder(true);
	}

	private void AnimateHolder(bool show)
	{
		KillTweens();
		var time = 0.2f;
		//move
		if (show)
		{
			// Snaps to the hidden spot first so every Show slides in from below, even if a
			// previous slide was cut short.
			rt.anchoredPosition = hidePos;
			moveTween = rt.DOAnchorPos(showPos, time);
		}
		else
		{
			moveTween = rt.DOAnchorPos(hidePos, time);
		}
	}

	private void KillTweens()
	{
		KillTween(moveTween);
	}

	private void KillTween(Tween tween, bool complete = false)
	{
		if (tween != null)
		{
			tween.Kill(complete);
			tween = null;
		}
	}
}
