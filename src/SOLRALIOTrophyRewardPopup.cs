/*
 * Shows the player's current and next advancement tier and their progress toward buying the next
 * one. UpdateScreen picks one of two layouts. While the leagueInstance timer is active, it shows a
 * waiting state with two countdowns and subscribes to tournament messages; otherwise it shows
 * defeated-player progress and the cost to advance. An instance_timer_expired message redraws the
 * screen, and OnBuyNewTier disables the advance button until the purchase callback returns.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using GameSparks.Api.Messages;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIOTrophyRewardPopup : ScreenBase
{
    [Header("Trophy Rewards Popup")]
    public GameObject holder;
    public TrophiesBox currTrophiesBox;
    public TrophiesBox nextTrophiesBox;
    public SOLRALIOProgressBar progressBar;
    public TextButton advanceBtton;
    [Header("Waiting for players")]
    public GameObject tierCostDescription;
    public GameObject waitingForPlayersHolderTop;
    public GameObject waitingForPlayersHolderBottom;
    public LocalizedTimer topTimer;
    public LocalizedTimer bottomTimer;
    [HideInInspector]
    public Action RefreshListCallback;
    /// <summary>
    /// True while the leagueInstance timer is active; this flag chooses the layout in UpdateScreen.
    /// </summary>
    private bool waitingForPlayers;

    public override void Init()
    {
        base.Init();
        this.showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        this.UpdateScreen();
        this.holder.SetActive(true);
    }

    private void UpdateScreen()
    {
        TournamentProgressionModel progression = Services.TournamentService.progression;
        this.currTrophiesBox.SetTier(progression.advancementTier);
        this.nextTrophiesBox.SetTier(progression.advancementTier + 1);
        string timerId = string.Empty;
        // The timer is looked up twice: once to rule out null, then again to read active.
        if ((Services.TimerService.GetTimer("leagueInstance", false) != null) && Services.TimerService.GetTimer("leagueInstance", false).active)
        {
            timerId = "leagueInstance";
            this.waitingForPlayers = true;
            // OnTournamentMessage removes this handler on the first message it gets, and Hide
            // removes it too.
            Services.MessageService.tournamentMessage += new MessageService.TournamentMessage(this.OnTournamentMessage);
        }
        else
        {
            this.waitingForPlayers = false;
        }
        if (!this.waitingForPlayers)
        {
            // The target is one fewer than the board size, so a board of 8 players gives a target
            // of 7 defeats.
            this.progressBar.targetAmount = progression.boardPlayers.Length - 1;
            this.progressBar.SetValue(progression.defeatedPlayerCount);
            this.progressBar.SetEnabled(true);
            this.advanceBtton.SetText(progression.costToAdvance.ToString());
            // With one board player or none, the target is zero and the advance button stays
            // disabled.
            this.advanceBtton.disabled = (progression.boardPlayers.Length - 1) <= 0;
            this.tierCostDescription.gameObject.SetActive(true);
            this.waitingForPlayersHolderTop.SetActive(false);
            this.waitingForPlayersHolderBottom.SetActive(false);
        }
        else
        {
            this.progressBar.SetEnabled(false);
            this.advanceBtton.SetText(string.Empty);
            this.advanceBtton.disabled = true;
            this.tierCostDescription.gameObject.SetActive(false);
            this.waitingForPlayersHolderTop.SetActive(true);
            this.waitingForPlayersHolderBottom.SetActive(true);
            if (!string.IsNullOrEmpty(timerId))
            {
                this.topTimer.timerID = timerId;
                this.bottomTimer.timerID = timerId;
            }
        }
    }

    private void OnTournamentMessage(ScriptMessage msg)
    {
        // The handler unsubscribes on any message, whatever its reason, and only an expiry
        // redraws. A redraw that still finds the timer active subscribes again.
        Services.MessageService.tournamentMessage -= new MessageService.TournamentMessage(this.OnTournamentMessage);
        string str = msg.Data.GetString("reason");
        if (str != null)
        {
            if (str == "instance_timer_expired")
            {
                this.UpdateScreen();
            }
        }
    }

    public override void OnClose()
    {
        this.showing = false;
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        this.holder.SetActive(false);
        // Removing a delegate that was never added has no effect, so this also works when the
        // popup never entered the waiting state.
        Services.MessageService.tournamentMessage -= new MessageService.TournamentMessage(this.OnTournamentMessage);
    }

    public void OnBuyNewTier()
    {
        this.advanceBtton.disabled = true;
        Services.TournamentService.BuyTierAdvancement(new Action<bool>(this.OnTierAdvancementBought));
    }

    /// <summary>
    /// The button is re-enabled whatever the outcome; success is not read here.
    /// </summary>
    private void OnTierAdvancementBought(bool success)
    {
        this.advanceBtton.disabled = false;
    }
}
