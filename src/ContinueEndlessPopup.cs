/*
 * Shows a "continue" offer in endless mode with the current score and a countdown bar that drains
 * to zero. ShowContinuePopup sizes the score header once, stores the countdown length and cancel
 * action, then starts a linear DOTween that drives Percentage from 1 to 0. Each Percentage change
 * updates the bar fill and the seconds label. When the tween completes, or OnClose is called, the
 * cancel action runs and the popup hides. Hide clears the cancel action and kills the tween.
 */
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContinueEndlessPopup : PopupBase {

	[Header("High score Holder")]
	public Image leftTopLine;
	public Image rightTopLine;
	public LocalizedText headerLabel;
	public LocalizedText valueLabel;

	[Header("Count Down")]
	public Image countDownBar;
	public Text countDownLabel;
	/// <summary>
	/// Fraction of the countdown left, from 1 (full) to 0 (expired).
	/// </summary>
	float m_percentage = 1;
	UnityAction cancelAction;
	float countDownTime;
	bool headerInitialized;
	Tween countDownTween;

	public void ShowContinuePopup(float countDownTime, PopupManager.PopupButtonData[] buttons, UnityAction cancelAction, UnityAction closeAction = null) {

		SetupScoreHolder();

		// Set before Percentage is assigned, because the Percentage setter reads countDownTime to
		// build the seconds label.
		this.countDownTime = countDownTime;

		this.cancelAction = cancelAction;
		Show(buttons, closeAction, true);
		// "N0" gives grouped digits with no decimals, e.g. 12345 becomes "12,345" under an en-US
		// culture.
		valueLabel.text = TrackingManager.CurrentTrackingData.Score.ToString("N0", CultureInfo.InstalledUICulture);

		Percentage = 1f;
		// The true flag in SetUpdate makes DOTween ignore Time.timeScale, so the countdown keeps
		// running while the game is paused or slowed.
		countDownTween = DOTween.To(()=> Percentage, x=> Percentage = x, 0f, this.countDownTime).SetEase(Ease.Linear).OnComplete(TimerDepleted).SetUpdate(UpdateType.Normal, true);

	}

	public override void Hide() {
		base.Hide();
		cancelAction = null;
		KillTweens();
	}

	void SetupScoreHolder() {
		// Runs once, because the line widths are reduced from their current size and a second pass
		// would shrink them again.
		if (headerInitialized) {
			return;
		}
		headerInitialized = true;

		headerLabel.Refresh();

		// get width label
		float width = headerLabel.preferredWidth;
		Vector2 leftSize = leftTopLine.rectTransform.sizeDelta;
		Vector2 rightSize = rightTopLine.rectTransform.sizeDelta;


		// resize left & right line
		leftTopLine.rectTransform.sizeDelta = new Vector2(leftSize.x - (width * 0.5f + 20f), leftSize.y);
		rightTopLine.rectTransform.sizeDelta = new Vector2(rightSize.x - (width * 0.5f + 20f), rightSize.y);

	}

	private void TimerDepleted() {
		if (cancelAction != null) {
			cancelAction.Invoke();
		}
		Hide();
	}

	void KillTweens() {
		if (countDownTween != null) {
			countDownTween.Kill(false);
			countDownTween = null;
		}
	}

	float Percentage {
		get {
			return m_percentage;
		}
		set {
			m_percentage = value;
			countDownBar.fillAmount = m_percentage;
			// Rounds up, so with 10 seconds and 0.31 left the label shows 4, and it only reads 0
			// when the tween ends.
			countDownLabel.text = Mathf.Ceil(countDownTime * m_percentage).ToString();
		}
	}

	public void OnClose() {
		// Stops the countdown so TimerDepleted cannot run a second time; closing early behaves
		// like running out of time.
		KillTweens();
		if (cancelAction != null) {
			cancelAction.Invoke();
		}
		Hide();
	}
}
