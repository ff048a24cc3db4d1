/*
 * Drives an end-of-race panel that compares the player's finish time with the tournament ghost
 * time and, when the player was faster, offers to pay hard currency to replace the ghost. Init
 * must run before SetData, since SetData restores the label colour that Init caches. Show fades
 * the panel in only while the tournament is in season, and reports completion through
 * showCompleteCallback either way. A replacement passes from OnReplaceGhozt's popup to
 * OnReplaceGhostConfirmed, which may detour through the store, then to
 * TournamentService.ReplaceGhost, whose answer lands in ReplaceGhostResult.
 */
using Backend;
using Backend.Model;
using static Backend.Services;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Random = UnityEngine.Random;


public class SOLRALIOGhoztsDrawer : ScreenBase
{
	[Header("Ghost Drawer")]
	public CanvasGroup cnvsGroup;
	public LocalizedText subHeader;
	public LocalizedText description;
	public LocalizedText replaceGhostLabel;
	public TextButton replaceGhostButton;
	public TimerBox timerBox1;
	public TimerBox timerBox2;

	[Header("Colors")]
	public Color yellow;

	/// <summary>
	/// Receives the screen id once the fade-in finishes, or at once when no fade runs.
	/// </summary>
	[HideInInspector] public System.Action<string> showCompleteCallback = null;
	/// <summary>
	/// Receives the inverse of replacingGhost: false when a replacement request starts, true once
	/// its result arrives.
	/// </summary>
	public System.Action<bool> replaceGhostCallback=null;

	Tween fadeTween = null;

	bool replacingGhost;

	Color replaceStartColor;

    public override void Init()
	{
		base.Init();

		showing = false;

		// Cached so SetData can undo the yellow tint that a successful replacement applies.
		replaceStartColor = replaceGhostLabel.color;
	}
	
    public override void Show(bool instant = false)
    {
        if (TournamentService.tournamentState == Backend.Service.TournamentService.TournamentState.InSeason)
        {
            base.Show(instant);

            cnvsGroup.alpha = 0.0f;

            fadeTween = cnvsGroup.DOFade(1.0f, 0.6f).OnComplete(() =>
            {
				if (showCompleteCallback != null)
					showCompleteCallback("ghoztsDrawer");

                fadeTween = null;
            });
        }
		else
		{
			if (showCompleteCallback != null)
				showCompleteCallback("ghoztsDrawer");
		}
	}

	public void SetData(long finishTime)
	{
		replacingGhost = false;

		TournamentProgressionModel progression = TournamentService.progression;

		long winnerGhoztTime = progression.ghostTime;

		// A lower time wins: a finish of 61000 against a ghost of 63000 takes this branch and
		// offers replacement.
		if (finishTime < winnerGhoztTime)
		{
			subHeader.key = "ID_SOLRALIO_EOR_BETTER_GHOZT_HEADER";
			description.key = "ID_SOLRALIO_EOR_BETTER_GHOZT_DESCRIPTION";

			replaceGhostButton.SetText((TournamentService.divisions.replaceGhostCost).ToString());
			replaceGhostButton.gameObject.SetActive(true);
			replaceGhostButton.disabled = false;

			replaceGhostLabel.gameObject.SetActive(true);
			replaceGhostLabel.color = replaceStartColor;

			timerBox1.SetHeaderSid("ID_SOLRALIO_EOR_RACE_TIME_HEADER");
			timerBox1.SetTime(finishTime);

			timerBox2.gameObject.SetActive(false);
		}
		else
		{
			subHeader.key = "ID_SOLRALIO_WORSE_GHOZT_HEADER";
			description.key = "ID_SOLRALIO_WORSE_GHOZT_DESCRIPTION";

			replaceGhostButton.gameObject.SetActive(false);
			replaceGhostLabel.gameObject.SetActive(false);

			timerBox1.SetHeaderSid("ID_SOLRALIO_EOR_GHOZT_TIME_HEADER");
			timerBox1.SetTime(winnerGhoztTime);

			timerBox2.SetHeaderSid("ID_SOLRALIO_EOR_RACE_TIME_HEADER");
			timerBox2.SetTime(finishTime);

			timerBox2.gameObject.SetActive(true);
		}
	}

	public void Skip()
	{
        if (!showing)
            Show(false);

		// Kill with complete set to true jumps the fade to full alpha and runs its OnComplete, so
		// showCompleteCallback fires at once.
		if (fadeTween != null)
			fadeTween.Kill(true);
	}

	public void OnReplaceGhozt()
	{
		PopupManager.PopupButtonData[] Buttons = new PopupManager.PopupButtonData[2] {
				new PopupManager.PopupButtonData(Localization.GetLocalizedString("ID_POPUP_YES_COST", TournamentService.divisions.replaceGhostCost), OnReplaceGhostConfirmed),
				new PopupManager.PopupButtonData("ID_POPUP_NO")
			};

		Buttons[0].iconId = "HC_SMALL";

		PopupManager.PopupOptions options = new PopupManager.PopupOptions()
        {
            forceVerticalButtonLayout = true
        };

        PopupManager.Show("ID_POPUP_REPLACE_GHOZT_CONFIRM_HEADER", "ID_POPUP_REPLACE_GHOZT_CONFIRM_MESSAGE", Buttons, PopupManager.PopupTypes.Default, options);
	}

	void OnReplaceGhostConfirmed()
	{
		// Disabled first so that a second tap cannot start a second purchase while the first is
		// pending.
		replaceGhostButton.disabled = true;
		UIManager.instance.topBarScreen.disableCurrencyEvents = false;
		if (UserService.User.GetBalance(Currency.Hard) < TournamentService.divisions.replaceGhostCost)
			UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency, boughtItem =>
			{
				// The replacement goes ahead only if the store reports a hard-currency purchase;
				// any other outcome leaves the button disabled and sends no request.
				if (boughtItem == Backend.Service.StoreService.BoughtItem.HardCurrency)
				{
					UIManager.instance.shopPanel.OnClose();

					replacingGhost = true;
					if (replaceGhostCallback != null) replaceGhostCallback(!replacingGhost);


					AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "Qualify_League", TournamentService.divisions.replaceGhostCost,
						"Qualify_Paid", null, null, null, null);
					TournamentService.ReplaceGhost(ReplaceGhostResult);
				}
			});
		else
		{
			replacingGhost = true;
			AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "Qualify_League", TournamentService.divisions.replaceGhostCost,
					"Qualify_Paid", null, null, null, null);
			if (replaceGhostCallback != null) replaceGhostCallback(!replacingGhost);
			TournamentService.ReplaceGhost(ReplaceGhostResult);
		}
	}

	private void ReplaceGhostResult(bool success)
	{
		// On failure the button stays disabled and the label keeps its text.
		if (!success)
			replaceGhostButton.disabled = true;
		else
		{
			replaceGhostLabel.key = "ID_SOLRALIO_EOR_BETTER_QUALIFICATION_GHOZT_DESCRIPTION";

			replaceGhostLabel.color = yellow;
			replaceGhostButton.gameObject.SetActive(false);
		}
		// Cleared on both outcomes, so isReplacingGhost reads false after any reply.
		replacingGhost = false;
		if (replaceGhostCallback != null) replaceGhostCallback(!replacingGhost);
	}

	public bool isReplacingGhost
	{
		get
		{
			return replacingGhost;
		}
	}
}
