/*
 * Offers three ways out after a failed streak: watch an ad, pay to continue, or ignore. Each path
 * calls its caller-supplied action and then `Close`, which runs the manager's close action before
 * the base `Hide`. The actions are stored per show, so each show replaces the previous ones.
 */
using Backend;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StreakFailPopup : PopupBase {
	[Header("Streak Fail Popup")]
	public StreakBar streakBar;
	
	[Header("Labels")]
	public LocalizedText header;
	public LocalizedText subHeader;
	public LocalizedText description;
	public LocalizedText streakLabel;
	public Text costLabel;
	
	[Header("Buttons")]
	public UIButtonBase watchAdButton;
	public UIButtonBase payHCButton;
	
	private UnityAction<bool> watchAdCallback;
	private UnityAction payToPlayAction;
	private UnityAction ignoreAction;
	private UnityAction closeAction;
	
	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Example: `currStreak` 3 and `maxStreak` 5 draw the bar with 2 of 5 and fill the label with 3
	/// and 5. The watch-ad button is re-enabled on every show.
	/// </summary>
	public void ShowStreakPopup(string header, int currStreak, int maxStreak, int cost, UnityAction<bool> watchAdCallback, UnityAction payToPlayAction,UnityAction ignoreAction, UnityAction closeAction = null)
	{
		this.watchAdCallback = watchAdCallback;
		this.payToPlayAction = payToPlayAction;
		this.ignoreAction = ignoreAction;
		this.closeAction = closeAction;
		
		this.header.key = header;
		streakBar.UpdateBar(currStreak - 1, maxStreak);
		streakLabel.ClearParams();
		streakLabel.AddParam(currStreak);
		streakLabel.AddParam(maxStreak, true);
		costLabel.text = cost.ToString();
		
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		watchAdButton.disabled = false; 
		isShowing = true;
	}
	
	public void OnWatchAd()
	{
		// The popup closes only when the ad result arrives, not when the request is made.
		AdManager.ShowVideo("resumeBossStreakVideo", HandleShowAdResult);
	}
	
	/// <summary>
	/// Finished passes true to the callback, and Skipped or Failed pass false; the popup closes in
	/// every case, including any other result.
	/// </summary>
	private void HandleShowAdResult (AdManager.AdResult result) {
		switch (result) {
			case AdManager.AdResult.Finished:
				Debug.Log("The ad was successfully shown.");
				if (watchAdCallback != null) {
					watchAdCallback(true);
				}
				break;
			case AdManager.AdResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				if (watchAdCallback != null) {
					watchAdCallback(false);
				}
				break;
			case AdManager.AdResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				if (watchAdCallback != null) {
					watchAdCallback(false);
				}
				break;
		}
		Close();
	}
	
	public void OnPayToPlay()
	{
		payToPlayAction?.Invoke();
		Close();
	}
	
	/// <summary>
	/// Only this exit invokes `ignoreAction`.
	/// </summary>
	public void OnClose()
	{
		ignoreAction?.Invoke();
		Close();
	}

	private void Close()
	{
		closeAction?.Invoke();
		Hide();
	}
}
