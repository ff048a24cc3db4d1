/*
 * Counts up the soft currency (sc) and fame/XP rewards on the result screen. SetData stores the
 * targets and a completion callback. Show pops the icons in and runs staggered count tweens, and
 * when progress was saved it also drives the top bar's level bar and currency overlay. Completing
 * the XP count calls ShowComplete, which chains to the next drawer and invokes the callback. Skip
 * kills the tweens and writes the final values directly. The Add*Animated methods later count on
 * past the original targets.
 */
using System;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameSparks.Api.Messages;
using System.Globalization;
using DG.Tweening;

public class ResultScreenRewardDrawer : ResultScreenDrawerBase
{
	public CanvasGroup rewardHolder;
	public LevelBarGraphics levelBarGraphics;
	public Text xpLabel;
	public Text scLabel;
	public RectTransform xpHolder;
	public RectTransform scHolder;
	public RectTransform ScIcon;
	public RectTransform LevelBarIcon;
	public CanvasGroup xpLabelCnvsGrp;
	public CanvasGroup scLabelCnvsGrp;
	public CanvasGroup doubleRewardCnvsGrp;

	public AudioClip xpCountSound = null;
	public AudioClip scCountSound = null;

	private int m_fame;
	private int m_sc;
	private int fameTarget;
	private int scTarget;
	private bool progressSaved = false;
	private UnityAction animCompleteCallback;
	private Tween xpTween;
	private Tween scTween;
	private Tween xpScaleTween;
	private Tween scScaleTween;
	private Tween xpCnvsGrpTween;
	private Tween scCnvsGrpTween;
	private Tween drbtnCnvsGrpTween;
	/// <summary>
	/// Captured once in Init.
	/// </summary>
	private Vector2 xpHolderStartPos;
	private Vector2 scHolderStartPos;
	private bool initialized = false;
	private bool xpTallied = false;

	public override void Init()
	{
		// Runs once per instance; SetData also calls it if it has not run yet.
		if(initialized)
		{
			return;
		}
		initialized = true;
		xpTallied = false;
		xpHolderStartPos = xpHolder.anchoredPosition;
		scHolderStartPos = scHolder.anchoredPosition;
		doubleRewardCnvsGrp.alpha = 0f;
		doubleRewardCnvsGrp.gameObject.SetActive(false);
	}

	/// <summary>
	/// Must be called before Show, because ShowComplete invokes the callback stored here without a
	/// null check.
	/// </summary>
	public void SetData(int scRecieved, int fameRecieved, bool progressSaved, UnityAction animCompleteCallback)
	{
		if(!initialized)
		{
			Init();
		}
		this.progressSaved = progressSaved;
		// Resetting through the setters also clears the labels. If fame was nonzero, this plays
		// the XP count sound once.
		fame = 0;
		sc = 0;
		fameTarget = fameRecieved;
		scTarget = scRecieved;
		xpTallied = false;
		// Rewards that were not saved stay visible but dimmed to 20% opacity.
		rewardHolder.alpha = progressSaved ? 1f : 0.2f;
		this.animCompleteCallback = animCompleteCallback;
		xpLabelCnvsGrp.alpha = 0f;
		scLabelCnvsGrp.alpha = 0f;

		// Starts the local level bar from the same level and fill the top bar currently shows,
		// before any XP is tallied.
		levelBarGraphics.percentage = UIManager.instance.topBarScreen.levelbarOverlay.percentage;
		levelBarGraphics.level = UIManager.instance.topBarScreen.levelbarOverlay.level;

		doubleRewardCnvsGrp.alpha = 0f;
		doubleRewardCnvsGrp.gameObject.SetActive(false);

	}

	public override void Show()
	{
		base.Show();
		
		if (skipped)
		{
			return;
		}

		doubleRewardCnvsGrp.alpha = 0f;
		doubleRewardCnvsGrp.gameObject.SetActive(false);
		// Timeline with time = 0.8: sc icon scales over 0–0.3 s, sc counts 0.2–1.0 s, and XP fades
		// in and counts 1.2–2.0 s; the end of the XP count completes the drawer.
		float time = 0.8f;

		if (!showComplete)
		{
			ScIcon.localScale = new Vector3(0.2f, 0.2f, 1f);
			scScaleTween = ScIcon.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
			LevelBarIcon.localScale = new Vector3(0.2f, 0.2f, 1f);
			xpScaleTween = LevelBarIcon.DOScale(1f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.1f);
			scCnvsGrpTween = scLabelCnvsGrp.DOFade(1f, 0.2f).SetDelay(0.2f);
			scTween = DOTween.To(()=> sc, x=> sc = x, scTarget, time).SetDelay(0.2f);
			xpCnvsGrpTween = xpLabelCnvsGrp.DOFade(1f, 0.2f).SetDelay(time + 0.4f);
			xpTween = DOTween.To(()=> fame, x=> fame = x, fameTarget, time).SetDelay(time + 0.4f);
			xpTween.OnComplete(AnimComplete);

			if(progressSaved)
			{
				// Records that the top bar has already tallied, so Skip does not tally a second
				// time.
				xpTallied = true;
				UIManager.instance.topBarScreen.levelbarOverlay.aditionalLevelBar = levelBarGraphics;
				// The top bar's tally starts at the same 1.2 s as the local XP count.
				UIManager.instance.topBarScreen.levelbarOverlay.TallyXP(time + 0.4f);
				UIManager.instance.topBarScreen.currencyOverlay.AddSoftCurrency(scTarget, 0.2f);
			}
		}
	}

	public void AddSoftCurrencyAnimated(int addition, System.Action completeCallback = null)
	{
		float time = 0.8f;
		// Counts from the current sc to scTarget + addition; scTarget itself is not changed. For
		// example, scTarget 100 and addition 100 count up to 200.
		scTween = DOTween.To(()=> sc, x=> sc = x, scTarget + addition, time);
		if(completeCallback != null)
		{
			scTween.OnComplete(()=>{completeCallback();});
		}
	}

	public void AddFameAnimated(int addition, bool containsXpData)
	{
		float time = 0.8f;
		xpTween = DOTween.To(()=> fame, x=> fame = x, fameTarget + addition, time);
		// Only when XP data came with the addition does the top bar tally again, with no delay,
		// linked to this drawer's level bar.
		if(containsXpData)
		{
			UIManager.instance.topBarScreen.levelbarOverlay.aditionalLevelBar = levelBarGraphics;
			UIManager.instance.topBarScreen.levelbarOverlay.TallyXP(0f);
		}
	}

	public int fame
	{
		get
		{
			return m_fame;
		}
		set
		{
			bool isNotSame = m_fame != value;
			m_fame = value;
			xpLabel.text = m_fame.ToString("N0",CultureInfo.InstalledUICulture);
			if (isNotSame)
			{
				// Plays on every changed value, so a running count plays the sound once per step.
				AudioManager.PlayUIClip(xpCountSound);
			}
		}
	}

	public int sc
	{
		get
		{
			return m_sc;
		}
		set
		{
			// Unlike fame, the sc setter plays no sound.
			m_sc = value;
			scLabel.text = m_sc.ToString("N0", CultureInfo.InstalledUICulture);

		}
	}

	public void AnimComplete()
	{
		ShowComplete();

	}
	public override void ShowComplete(bool skipping = false)
	{
		base.ShowComplete(skipping);
		// Needs the callback from SetData; a null callback throws here.
		animCompleteCallback();
	}

	public override void Hide()
	{
		base.Hide();
		// Unlinks this drawer's level bar from the top bar overlay.
		UIManager.instance.topBarScreen.levelbarOverlay.aditionalLevelBar = null;
	}

	public override void Skip()
	{
		if(skipped)
		{
			return;
		}

		gameObject.SetActive(true);
		base.Skip();
		// ShowComplete has already run when the XP tween finished normally, so values and tallies
		// are left alone in that case.
		if (!showComplete)
		{	
			if(xpTween != null)
			{
				// Kill(false) stops without jumping to the end; the final values and scales are
				// set explicitly below instead.
				xpTween.Kill(false);
			}
			if(scTween != null)
			{
				scTween.Kill(false);
			}
			if(xpCnvsGrpTween != null)
			{
				xpCnvsGrpTween.Kill(false);
			}
			if(scCnvsGrpTween != null)
			{
				scCnvsGrpTween.Kill(false);
			}
			if(scScaleTween != null)
			{
				scScaleTween.Kill(false);
			}
			if(xpScaleTween != null)
			{
				xpScaleTween.Kill(false);
			}
			fame = fameTarget;
			sc = scTarget;
			xpLabelCnvsGrp.alpha = 1f;
			scLabelCnvsGrp.alpha = 1f;
			ScIcon.localScale = Vector3.one;
			LevelBarIcon.localScale = Vector3.one;
			UIManager.instance.topBarScreen.levelbarOverlay.aditionalLevelBar = levelBarGraphics;
			// Tallies only if Show did not already start the tally and only when progress was
			// saved.
			if(!xpTallied && progressSaved)
			{
				UIManager.instance.topBarScreen.levelbarOverlay.aditionalLevelBar = levelBarGraphics;
				UIManager.instance.topBarScreen.levelbarOverlay.TallyXP(0.4f);
				UIManager.instance.topBarScreen.currencyOverlay.AddSoftCurrency(scTarget, 0.2f);
			}
			// Passes skipping = true, so the base does not show the next drawer, which base.Skip
			// has already skipped.
			ShowComplete(true);
		}

	}

	public void ShowDoubleUpButton()
	{
		doubleRewardCnvsGrp.gameObject.SetActive(true);
		doubleRewardCnvsGrp.alpha = 0f;
		// Fades in over 0.2 s from a reset alpha, so repeated calls replay the fade.
		drbtnCnvsGrpTween = doubleRewardCnvsGrp.DOFade(1f, 0.2f);
	}
}
