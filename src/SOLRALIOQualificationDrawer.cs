/*
 * Fills and shows the end-of-race panel for a qualification run, comparing the new finish time
 * with the stored ghost time and offering a free or paid retry. SetData picks one of three layouts
 * (first qualification, better time, worse time), writes progression.ghostTime when the new time
 * becomes the ghost, and may start TournamentService.ReplaceGhost. While that upload runs,
 * replacingGhost is true; replaceGhostCallback gets false when it starts and true from
 * ReplaceGhostResponse when it ends. Show fires showCompleteCallback one second later unless Skip
 * stops it. OnRequalify spends a free qualification or buys one, possibly through the store, and
 * ends in RestartQualification.
 */
using UnityEngine;
using System.Collections;
using System;

using Backend;
using Backend.Service;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

using Lorviro.Recording;
using UnityEngine.Analytics.Experimental;

/// <summary>
/// SetData chooses requalifyIsFree and OnRequalify reads it, so SetData must run before the retry
/// button is pressed.
/// </summary>
public class
SOLRALIOQualificationDrawer :
ScreenBase
{
    [Header("Qualification Drawer")]
    public GameObject activeSeasonContent;
    public GameObject inactiveSeasonContent;
    public LocalizedText subHeader;
    public LocalizedText description;
    public TimerBox timerBox1;
    public TimerBox timerBox2;

    public TextButton requalifyButton;
    public TextButton requalifyButtonPayed;

    [Header("Colors")]
    public Color green = Color.green;
    public Color red = Color.red;
    public Color blue = Color.blue;

    [HideInInspector]
    public Action<string> showCompleteCallback;

    public Action<bool> replaceGhostCallback;

    [HideInInspector]
    public Action restartLevelCallback;

    /// <summary>
    /// Handle of the one-second delay started by Show; stopping it through Skip also means
    /// showCompleteCallback is not called for that showing.
    /// </summary>
    Coroutine               animDelayer = null;
    bool                    requalifyIsFree = false;

    bool                    isActiveSeason = false;
    bool                    replacingGhost = false;

    public override void Init()
    {
        base.Init();
        showing = false;
    }

    public override void Show(bool instant = false)
    {
        // The active-season content is used only when the tournament is in season and SeasonsMatch
        // also holds; in every other case the inactive content is shown.
        isActiveSeason =
        Services.TournamentService.tournamentState == TournamentService.TournamentState.InSeason &&
        Services.TournamentService.SeasonsMatch;

        activeSeasonContent.SetActive  (isActiveSeason);
        inactiveSeasonContent.SetActive(!isActiveSeason);

        base.Show(instant);

        animDelayer = StartCoroutine(DelayAnimComplete(1f));
    }

    IEnumerator DelayAnimComplete(float delay)
    {
        yield return new WaitForSeconds(delay);
        animDelayer = null;
        if (showCompleteCallback != null)
        {
            showCompleteCallback("qualificationDrawer");
        }
    }

    public void
    SetData(long finishTime)
    {
        replacingGhost = false;

        var progression = Services.TournamentService.progression;

        // A ghostTime of -1 is the case treated as having no earlier qualification time.
        long previousGhostTime  = (long)progression.ghostTime;

        Debug.Log("<color=#00FF73>Set qualification data</color> :: finishTime : "+finishTime+" :: previousGhostTime : "+previousGhostTime);

        // First qualification: the new time is shown in green and is stored as the ghost time
        // before the check below, so it is kept even when the ghost upload is not attempted.
        if(previousGhostTime == -1)
        {
            subHeader.silentKey = "ID_SOLRALIO_EOR_FIRST_QUALIFICATION_HEADER";
            subHeader.SetParam("ID_SOLRALIO_DIVISION_"+ Services.TournamentService.CurrentDivisionIdx + "_LC" , true, true);
            description.key = "ID_SOLRALIO_EOR_FIRST_QUALIFICATION_DESCRIPTION";
            timerBox1.SetTime(finishTime);
            timerBox1.SetColor(green);

            timerBox2.gameObject.SetActive(false);

            progression.ghostTime = finishTime;

            // The ghost is uploaded only when the recording has not reached the Ended state;
            // otherwise the header switches to the invalid-ghost text, the time turns red and
            // timerBox2 shows a fixed 120000 under the time-limit header.
            if( GameManager.Player.Recording.State != RecordingData.RecordingState.Ended )
            {
                // Setting replacingGhost first makes listeners receive false (not done);
                // ReplaceGhostResponse later sends true.
                replacingGhost = true;
                if(replaceGhostCallback != null) { replaceGhostCallback(!replacingGhost); }
                Services.TournamentService.ReplaceGhost(ReplaceGhostResponse);
            } else {
                Debug.Log("Qualification :: Ghost failed");
                subHeader.ClearParams();
                subHeader.key = "ID_SOLRALIO_EOR_INVALID_QUALIFICATION_GHOST_HEADER";
                timerBox1.SetColor(red);
                timerBox2.SetTime(120000);
                timerBox2.SetColor(blue);
                timerBox2.SetHeaderSid("ID_SOLRALIO_EOR_TIME_LIMIT");
                timerBox2.gameObject.SetActive(true);
                
            }


        } else {

            Debug.Log("Previous Ghozt time : "+previousGhostTime+" :: Finish Time : "+finishTime);

            // Lower times are better: with a previous ghost of 65000 and a finish of 61000, the
            // old time shows red, the new one green, and 61000 becomes the ghost. An equal or
            // slower time keeps the old ghost and only colours the comparison.
            if(finishTime < previousGhostTime)
            {
                subHeader.ClearParams();
                subHeader.key = "ID_SOLRALIO_EOR_BETTER_QUALIFICATION_GHOZT_HEADER";
                description.key = "ID_SOLRALIO_EOR_BETTER_QUALIFICATION_GHOZT_DESCRIPTION";
                timerBox1.SetTime(previousGhostTime);
                timerBox1.SetColor(red);
                timerBox2.SetHeaderSid("ID_SOLRALIO_EOR_QUALIFICATION_TIME_HEADER");
                timerBox2.SetTime(finishTime);
                timerBox2.SetColor(green);
                timerBox2.gameObject.SetActive(true);

                progression.ghostTime = finishTime;

                replacingGhost = true;
                if(replaceGhostCallback != null) { replaceGhostCallback(!replacingGhost); }
                Services.TournamentService.ReplaceGhost(ReplaceGhostResponse);
            } else {
                subHeader.ClearParams();
                subHeader.key = "ID_SOLRALIO_EOR_WORSE_QUALIFICATION_GHOZT_HEADER";
                description.key = "ID_SOLRALIO_EOR_WORSE_QUALIFICATION_GHOZT_DESCRIPTION";
                timerBox1.SetTime(previousGhostTime);
                timerBox1.SetColor(green);
                timerBox2.SetHeaderSid("ID_SOLRALIO_EOR_QUALIFICATION_TIME_HEADER");
                timerBox2.SetTime(finishTime);
                timerBox2.SetColor(red);
                timerBox2.gameObject.SetActive(true);
            }

        }

        // With qualifications left, the free button shows the remaining count; with none, the paid
        // button shows requalifyCost and is disabled while a ghost upload is running.
        int left = Services.TournamentService.progression.qualificationsLeft;

        if( left > 0 )
        {
            requalifyButton.m_label.SetParam( left , true);
            requalifyButton.gameObject.SetActive(true);
            requalifyButtonPayed.gameObject.SetActive(false);
            requalifyIsFree = true;
        } else {
            requalifyButtonPayed.SetText(Services.TournamentService.divisions.requalifyCost.ToString());
            requalifyButton.gameObject.SetActive(false);
            requalifyButtonPayed.gameObject.SetActive(true);
            requalifyButtonPayed.disabled = replacingGhost;
            requalifyIsFree = false;
        }
    }

    /// <summary>
    /// The success flag is not read: any response clears replacingGhost, re-enables the paid button
    /// and reports done (true) to replaceGhostCallback.
    /// </summary>
    void ReplaceGhostResponse(bool success)
    {
        replacingGhost = false;
        requalifyButtonPayed.disabled = replacingGhost;
        if(replaceGhostCallback != null){ replaceGhostCallback(!replacingGhost); }
    }

    /// <summary>
    /// Only the pending completion signal is stopped. TournamentResultScreen.OnSkip sets its own
    /// buttons, since this path sends no completion.
    /// </summary>
    public void Skip()
    {
        if(animDelayer != null)
        {
            StopCoroutine(animDelayer);
        }
    }

    /// <summary>
    /// A free retry logs an analytics spend of 0 and restarts at once. A paid retry disables the
    /// paid button first, so it stays inactive while the purchase runs.
    /// </summary>
    public void OnRequalify()
    {
        if(requalifyIsFree)
        {
            AnalyticsManager.ItemSpent( AcquisitionType.Soft,
                                        "Qualify_League",
                                        0 ,
                                        "Qualify_Free" );

            RestartQualification();
        } else {

            UIManager.instance.topBarScreen.disableCurrencyEvents = false;

            requalifyButtonPayed.disabled = true;

            // Example: with a balance of 30 and a cost of 50 the player is sent to the store. The
            // handler buys the qualification only after a HardCurrency purchase, closing the shop
            // panel first; any other purchase type does nothing.
            if(Services.UserService.User.GetBalance(Currency.Hard) < Services.TournamentService.divisions.requalifyCost)
            {
                var action = new UnityAction<StoreService.BoughtItem>( delegate( StoreService.BoughtItem boughtItem ) 
                { 
                    if( boughtItem == StoreService.BoughtItem.HardCurrency ) 
                    { 
                        UIManager.instance.shopPanel.OnClose();
                        Services.TournamentService.BuyQualification(Services.TournamentService.divisions.requalifyCost,BuyQualificationResult);
                    } 
                });

                UIEvents.InvokeGoToStoreEvent( StoreService.BoughtItem.HardCurrency, action, false );
            } else {
                Services.TournamentService.BuyQualification(Services.TournamentService.divisions.requalifyCost,BuyQualificationResult);
            }
        }
    }

    /// <summary>
    /// On failure the paid button stays disabled; on success the level restarts through
    /// RestartQualification.
    /// </summary>
    void BuyQualificationResult(bool success)
    {
        if(!success)
        {
            requalifyButtonPayed.disabled = true;
        } else {
            RestartQualification();
        }
    }

    /// <summary>
    /// Nothing happens unless restartLevelCallback is set; when it is, any ghost replacement still
    /// pending is cancelled before the restart.
    /// </summary>
    void RestartQualification()
    {
        if(restartLevelCallback != null)
        {
            Services.TournamentService.CancelReplaceGhost();
            restartLevelCallback();
        }
    }

    /// <summary>
    /// TournamentResultScreen reads this to keep the continue buttons hidden until the ghost upload
    /// answers.
    /// </summary>
    public bool isReplacingGhost
    {
        get {
            return replacingGhost;
        }
    }
}
