/*
 * Controls the end-of-race results flow. It owns the position, score, tournament and events result
 * sub-screens and switches between them through their showing flags. Show opens the position
 * sub-screen with Continue disabled and fades result music in and out. When RaceService reports
 * the race has ended, OnRaceEndedEvent fills the score or tournament data and enables Continue.
 * The button handlers then move on: OnClosePositionResultScreen goes to the score breakdown or the
 * tournament screen, and OnBackToMenu, OnContinue and OnRestart leave the screen, reloading the
 * level or loading the next one.
 */
using static Backend.Services;
using DG.Tweening;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreen : ScreenBase {

    [Header ("Result Screen")]
    public PositionResultSubScreen      positionResultScreen;
    public ScoreResultSubScreen         scoreResultScreen;
    public TournamentResultScreen       tournamentResultScreen;
    public EventsResultScreen           eventsResultScreen;
    public AudioSource                     audioSource;
    public Image                        blackFader;

    #region Overridden Methods

    public override void Init () {
        base.Init ();
        positionResultScreen.Init ();
        scoreResultScreen.Init ();
        // The restart callback is set before the tournament screen's Init.
        tournamentResultScreen.restartLevelCallback = RestartLeagueQualification;
        tournamentResultScreen.Init();
        eventsResultScreen.Init();

        showing = false;
    }

    public override void CleanUp () {
        base.CleanUp ();
        positionResultScreen.CleanUp ();
        scoreResultScreen.CleanUp ();
        tournamentResultScreen.CleanUp ();
        eventsResultScreen.CleanUp();
    }

    #endregion

    void OnEnable () {
        // Subscribed only while this object is enabled, and OnDisable removes the same handlers.
        GameEvents.endOfRaceEvent += OnEndOfRaceEvent;
        Backend.Service.RaceService.raceEndedEvent += OnRaceEndedEvent;
    }

    void OnDisable () {
        GameEvents.endOfRaceEvent -= OnEndOfRaceEvent;
        Backend.Service.RaceService.raceEndedEvent -= OnRaceEndedEvent;
    }

    private void OnEndOfRaceEvent (GameEvents.EndOfRaceStatus status) {
        switch (status) {
            case GameEvents.EndOfRaceStatus.Entering:
                break;

            case GameEvents.EndOfRaceStatus.Entered:
                break;

            case GameEvents.EndOfRaceStatus.Exiting:
                break;

            case GameEvents.EndOfRaceStatus.Exited:
               
                break;
        } 
    }

    private void OnRaceEndedEvent (bool success, GSData response) {
        if (success) {
            Debug.Log ("Result data submitted successfully");
            ScoreManager.ResultScoreData rsd = new ScoreManager.ResultScoreData ();
            // Combines the local scoring data with the "result" object from the server response.
            rsd.SetData (ScoreManager.currentScoringData, response.GetGSData ("result"));

            bool showScoreScreen = false;
            if (GameManager.CurrentGameMode == GameManager.GameModes.League) {
                tournamentResultScreen.SetData (TrackingManager.CurrentTrackingData.FinishingPosition, TrackingManager.CurrentTrackingData.FinishTime);
                // In a league qualification run, the score screen is not filled, because
                // OnClosePositionResultScreen goes straight to the tournament screen.
                showScoreScreen = TournamentService.IsQualifying;
                                
            }
            if(!showScoreScreen){
                 scoreResultScreen.SetData (rsd);
            }

            // Continue stays disabled until this point, so the player cannot leave before the
            // submission succeeds.
            positionResultScreen.DisableContinueButton(false);
            
        } else {
            Debug.LogError ("Something went wrong while submitting data");
            // On failure, the popup's OK button runs OnBackToMenu, which leaves the results flow
            // for the current mode.
            PopupManager.Show ("ID_ERROR_RACE_END_FAILED", "ID_ERROR_RACE_END_FAILED_MESSAGE", "OK", OnBackToMenu);
        }
    }

    public void SetDebugData (ScoreManager.ResultScoreData data) {
        Debug.Log ("ResultScreen.SetData");
        scoreResultScreen.SetData (data);
    }

    public override void Show (bool instant = false) {
        Debug.Log("Show result screen!");
        base.Show (instant);
        // Currency events in the top bar stay off until one of the exit paths (OnContinue,
        // OnRestart, RestartLeagueQualification or OnBackToMenu) turns them on again.
        UIManager.instance.topBarScreen.disableCurrencyEvents = true;
        Debug.Log ("Result screen show : " + GameManager.CurrentGameMode);
        
        positionResultScreen.showing = true;

        // In test mode, Continue is usable at once, without waiting for OnRaceEndedEvent.
        if (!UIManager.isTestMode) {
            positionResultScreen.DisableContinueButton (true);
        }

        scoreResultScreen.showing = false;
        tournamentResultScreen.showing = false;       
        
        if (!UIManager.isTestMode && GameManager.CurrentGameMode != GameManager.GameModes.Tutorial) {
            // Music starts at volume 0, fades up over 3 seconds and fades back to 0 over 5 seconds
            // after a 5-second delay, so it is silent about 10 seconds after Show.
            audioSource.volume = 0;
            audioSource.DOFade (1, 3);
            audioSource.Play ();
            audioSource.DOFade (0, 5).SetDelay (5);
        }
    }

    public override void Hide (bool instant = false) {
        base.Hide (instant);

        // Releases the "all" input blocker that ShowScoreBreakdown and the qualification branch of
        // OnClosePositionResultScreen turn on.
        UIManager.SetInputBlocker ("all", false);
    }

    /// <summary>
    /// Blocks all input and swaps from the position sub-screen to the score sub-screen.
    /// </summary>
    private void ShowScoreBreakdown() {
        UIManager.SetInputBlocker ("all", true);
        positionResultScreen.showing = false;
        scoreResultScreen.showing = true;
    }

    public void OnContinue () {
        audioSource.volume = 0;
        audioSource.Stop ();

        UIManager.instance.topBarScreen.disableCurrencyEvents = false;
        Hide (false);
        LevelManager.LoadNextLevel ();
        // The loading screen is raised after LoadNextLevel has been called.
        UIEvents.InvokeShowUIScreenEvent (UIEvents.UIScreen.LoadingScreen, true);
    }

    /// <summary>
    /// Set as the tournament screen's restart callback. It ends the end-of-race sequence before
    /// restarting, as OnBackToMenu also does before it leaves.
    /// </summary>
    private void RestartLeagueQualification ()
    {
        EndOfRaceSequence.End ();
        UIManager.instance.topBarScreen.disableCurrencyEvents = false;
        OnRestart ();
    }

    public void OnRestart () {
        audioSource.volume = 0;
        audioSource.Stop ();
        
        if(GameManager.CurrentGameMode == GameManager.GameModes.Tutorial)
        {
            // A tutorial reloads through its own level data, and every other mode goes through
            // LevelManager.
            LevelManager.CurrentLevelData.ReloadLevel();
        }
        else
        {
            LevelManager.ReloadLevel();
        }

        UIManager.instance.topBarScreen.disableCurrencyEvents = false;
        Hide (false);
    }

    /// <summary>
    /// May need more than one call. In League, the first call only opens the tournament screen. In
    /// Events, when the event is no longer active, the first call opens the events result screen. A
    /// later call, with that screen already showing, leaves the results flow.
    /// </summary>
    public void OnBackToMenu () {
        if (GameManager.CurrentGameMode == GameManager.GameModes.League && !tournamentResultScreen.showing) { // In qualification mode
            scoreResultScreen.showing = false;
            tournamentResultScreen.Show (false);
            return;
        }

        if (GameManager.CurrentGameMode == GameManager.GameModes.Events && (!eventsResultScreen.showing) && !EventsService.MetaData.GetEventById(EventsService.CurrentEventId).active) {
            scoreResultScreen.showing = false;
            eventsResultScreen.Show(false);
            return;
        }

        EndOfRaceSequence.End ();
        UIManager.instance.topBarScreen.disableCurrencyEvents = false;

        // The score screen's restartLevel flag comes before every mode-specific exit.
        if (scoreResultScreen.restartLevel) {
            OnRestart();
        } else if (GameManager.CurrentGameMode == GameManager.GameModes.Career) {

            // Career, League and Events fade the black overlay in over 0.2 seconds before running
            // their callback. Other modes call the menu callback at once.
            blackFader.gameObject.SetActive(true);
            blackFader.color = Color.clear;
            blackFader.DOFade(1, 0.2f).OnComplete(() => {
                UIManager.BackToCareerCallback().Invoke();
            });
            
        } else if(GameManager.CurrentGameMode == GameManager.GameModes.League) {
            TournamentService.ClearRaceData();

            blackFader.gameObject.SetActive(true);
            blackFader.color = Color.clear;
            blackFader.DOFade(1, 0.2f).OnComplete(() => {
                UIManager.BackToTournamentCallback().Invoke();
            });
            // Runs right away, before the fade completes, and clears the qualification state that
            // OnRaceEndedEvent and OnClosePositionResultScreen check.
            TournamentService.IsQualifying = false;
        }
        else if(GameManager.CurrentGameMode == GameManager.GameModes.Events) {
            blackFader.gameObject.SetActive(true);
            blackFader.color = Color.clear;
            blackFader.DOFade(1, 0.2f).OnComplete(() => {
                UIManager.BackToEventsCallback().Invoke();
            });
        }
        else {
            UIManager.BackToMenuCallback().Invoke();
        }
    }

    public void OnClosePositionResultScreen() {
        if (GameManager.CurrentGameMode == GameManager.GameModes.League) {
            // Qualification skips the score breakdown and goes straight to the tournament screen,
            // with input blocked.
            if(TournamentService.IsQualifying) { // IN Qualification
                UIManager.topScreenShowing = true;
                UIManager.SetInputBlocker("all", true);
                positionResultScreen.showing = false;
                scoreResultScreen.showing = false;
                tournamentResultScreen.Show(false);
            } else {
                ShowScoreBreakdown();
            }
        } else {
            ShowScoreBreakdown();
        }
    }
}
