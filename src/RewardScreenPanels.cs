/*
 * Loops a set of arrows that slide upward while they fade. On enable, RewardArrowAnimator starts
 * one speed-based tween per arrow, and each tween starts a fresh one from zero when it completes.
 * On disable it kills the tweens and puts the arrows back at their start positions. RewardArrow
 * turns a progress value from 0 to 1 into a position and an alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using DG.Tweening;

public class RewardArrow : MonoBehaviour
{
	public float 			endPosY;
	public AnimationCurve	alphaCurve;

	public bool 			useAlphaCurve;

	private RectTransform	rectTransform;
	private Image			image;
	private Vector2 		startPosition;

	private float 			percentage;
	public float animPercentage 
	{
		get {return percentage;}
		set 
		{
			percentage = value; 
			// Progress maps linearly to height, and x is always 0: with endPosY 100, a progress of
			// 0.4 puts the arrow at y 40.
			rectTransform.anchoredPosition = new Vector2(0, endPosY * percentage);
			if (!useAlphaCurve)
			{
				// Without the curve, alpha falls linearly; a progress of 0.4 gives alpha 0.6.
				image.color = ColorUtil.GetWhite(1.0f - percentage);
			}
			else
			{
				image.color = ColorUtil.GetWhite(alphaCurve.Evaluate(percentage));
			}
		}
	}

	public void Init()
	{
		image = GetComponent<Image>();
		rectTransform = GetComponent<RectTransform>();

		startPosition 	= rectTransform.anchoredPosition;
		// The starting progress comes from the arrow's placed height, so arrows placed at
		// different heights start out of step: y 25 with endPosY 100 starts at 0.25.
		percentage 		= startPosition.y / endPosY ;
	}

	public void Reset()
	{
		if (rectTransform != null)
		{
			rectTransform.anchoredPosition 	= startPosition;
		}

		if (image != null)
		{
			image.color = Color.white;
		}
	}
}

public class RewardArrowAnimator : MonoBehaviour
{
	public RewardArrow[] arrows;

	private Tween[] arrowTweens;

	void Awake()
	{
		int arrowCount = arrows.Length;
		arrowTweens = new Tween[arrowCount];
	}

	void OnEnable()
	{
		int arrowCount = arrows.Length;
		for (int i=0	; i<arrowCount	; i++)
		{
			arrows[i].Init();
			// Passing reset false keeps the starting offset from Init on the first run; every
			// later loop starts from 0.
			AnimateArrow(i, false);
		}
	}

	void OnDisable()
	{
		int arrowCount = arrows.Length;
		for (int i=0	; i<arrowCount	; i++)
		{
			// The null checks cover a disable that happens before any tween has been created.
			if (arrowTweens != null && arrowTweens[i] != null)
				arrowTweens[i].Kill(false);
		}

		for (int i=0	; i<arrowCount	; i++)
		{
			arrows[i].Reset();
		}
	}

	void AnimateArrow(int index, bool reset = true)
	{
		RewardArrow arrow = arrows[index];
		if (reset)
		{
			arrow.animPercentage = 0;
		}

		// With SetSpeedBased, 0.3 is a speed in units per second rather than a duration, so a full
		// run from 0 to 1 takes about 3.3 seconds, and an arrow starting at 0.25 needs 2.5 seconds
		// for its first run; OnComplete chains the next loop.
		arrowTweens[index] = DOTween.To(() => {return arrow.animPercentage;}, 
									   (float x) => {arrow.animPercentage = x;}, 
												1,
												0.3f)
										   .SetSpeedBased()
										   .SetEase(Ease.Linear)
										   .OnComplete(() => {AnimateArrow(index);});
	}
}
