/*
 * Runs the tournament end-of-race screen by chaining its drawers and deciding when the continue
 * buttons appear. In a qualifying run only the qualification drawer is used. Otherwise the race
 * result drawer starts, and each completion string handled in DrawerAnimComplete shows the next
 * drawer: race result, season trophies, then ghosts. The button holder appears once the animations
 * are done or skipped and no drawer is still replacing a ghost; ReplaceGhostCallback re-checks
 * this when an upload finishes.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

using Backend;
using Backend.Service;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class
TournamentResultScreen :
ScreenBase
{
    [Header("Tournament Result Screen")]
    public GameObject               tapToContinue;
    public GameObject               buttonHolder;

    [Header("Drawers")]
    public SOLRALIORaceResultDrawer     raceDrawer;
    public SOLRALIOSeasonTrophiesDrawer seasonRewardDrawer;
    public SOLRALIOGhoztsDrawer         ghostDrawer;
    public SOLRALIOQualificationDrawer  qualificationDrawer;

    /// <summary>
    /// Copied into the qualification drawer during Init, so it must be assigned before Init; a
    /// later assignment here does not reach the drawer.
    /// </summary>
    [HideInInspector]
    public Action                   restartLevelCallback;

    bool                               allAnimsComplete = false;

    public override void Init()
    {
        base.Init();

        raceDrawer.Init();
        seasonRewardDrawer.Init();
        ghostDrawer.Init();
        qualificationDrawer.Init();

        // All drawers report to one handler, which tells them apart by the identifier string.
        raceDrawer.showCompleteCallback = DrawerAnimComplete;
        seasonRewardDrawer.showCompleteCallback = DrawerAnimComplete;
        ghostDrawer.showCompleteCallback = DrawerAnimComplete;
        ghostDrawer.replaceGhostCallback = ReplaceGhostCallback;

        qualificationDrawer.showCompleteCallback = DrawerAnimComplete;
        qualificationDrawer.replaceGhostCallback = ReplaceGhostCallback;

        qualificationDrawer.restartLevelCallback = restartLevelCallback;

        showing = false;
    }

    /// <summary>
    /// Only one path gets data: the qualification drawer in qualifying runs, otherwise the race,
    /// trophies and ghost drawers. Call this before Show.
    /// </summary>
    public void SetData(int position, long raceTime)
    {
        if( Services.TournamentService.IsQualifying)
        {
            qualificationDrawer.SetData(raceTime);
        } else {
            raceDrawer.SetData(position);
            seasonRewardDrawer.SetData(position);
            ghostDrawer.SetData(raceTime);
        }
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        allAnimsComplete = false;

        // Drawers not started here are marked as not showing, so their Skip calls Show on them
        // first.
        if(Services.TournamentService.IsQualifying)
        {
            qualificationDrawer.Show(false);
            raceDrawer.showing = false;
        } else {
            raceDrawer.Show(false);
            qualificationDrawer.showing = false;
        }

        tapToContinue.SetActive(true);
        buttonHolder.SetActive(false);

        seasonRewardDrawer.showing = false;
        ghostDrawer.showing = false;
    }

    /// <summary>
    /// The race and trophies skips complete their tweens, which fire their completions and show the
    /// next drawer before that drawer's own Skip runs.
    /// </summary>
    public void OnSkip()
    {
        allAnimsComplete = true;

        tapToContinue.SetActive(false);
        // allAnimsComplete is set here, so a later ReplaceGhostCallback can reveal the buttons if
        // an upload is still running now.
        buttonHolder.SetActive(!qualificationDrawer.isReplacingGhost && !ghostDrawer.isReplacingGhost);

        if(!Services.TournamentService.IsQualifying)
        {
            raceDrawer.Skip();
            seasonRewardDrawer.Skip();
            ghostDrawer.Skip();
        } else {
            qualificationDrawer.Skip();
        }
    }
    void DrawerAnimComplete(string identifier)
    {
        switch(identifier)
        {
            case "raceResultDrawer":
                seasonRewardDrawer.Show(false);
            break;
            case "seasonTrophiesDrawer":
                ghostDrawer.Show(false);
            break;
            case "ghoztsDrawer":
                tapToContinue.SetActive(false);
                // A drawer still replacing its ghost keeps the buttons hidden here.
                buttonHolder.SetActive(!ghostDrawer.isReplacingGhost);
                allAnimsComplete = true;
            break;
            case "qualificationDrawer":
                tapToContinue.SetActive(false);
                buttonHolder.SetActive(!qualificationDrawer.isReplacingGhost);
                allAnimsComplete = true;
            break;
        }
    }

    /// <summary>
    /// Only done (true) reports change anything, because false is sent when an upload starts.
    /// Before all animations end, DrawerAnimComplete decides instead.
    /// </summary>
    void ReplaceGhostCallback(bool done)
    {
        if(done)
        {
            if(allAnimsComplete)
            {
                buttonHolder.SetActive(!qualificationDrawer.isReplacingGhost && !ghostDrawer.isReplacingGhost);
            }
        }
    }
}
