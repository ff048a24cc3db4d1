/*
 * Shows the season trophy total. It fades in over 0.6 seconds and then, during the season, counts
 * the label from the pre-race total to the current one over one second. SetData sets the starting
 * value by undoing this race's increment, and FadeTweenComplete starts the count.
 * showCompleteCallback reports "seasonTrophiesDrawer" when the count ends, or right after the fade
 * when not in season.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Backend;
using Backend.Service;

using DG.Tweening;

public class
SOLRALIOSeasonTrophiesDrawer :
ScreenBase
{
    [Header("Season Trophies drawer")]
    public CanvasGroup  cnvsGroup;
    public Text         tropiesLabel;
    public GameObject   seasonEndedLabel;

    [HideInInspector]
    public Action<string> showCompleteCallback;

    Tween               fadeTween = null;
    Tween               countTween = null;

    /// <summary>
    /// Value the label currently shows; the trophies property writes the text only when this
    /// changes.
    /// </summary>
    int                 currTrophies = 0;

    public override void Init()
    {
        base.Init();
        showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        seasonEndedLabel.SetActive(Services.TournamentService.tournamentState != TournamentService.TournamentState.InSeason);

        cnvsGroup.alpha = 0f;
        fadeTween = cnvsGroup.DOFade(1f, 0.6f).OnComplete(FadeTweenComplete);
    }

    void FadeTweenComplete()
    {
        fadeTween = null;
        if(Services.TournamentService.tournamentState == TournamentService.TournamentState.InSeason)
        {
            countTween = DOTween.To(()=> trophies,x=> trophies = x, Services.TournamentService.progression.trophies, 1f).OnComplete(()=>
            {
                if(showCompleteCallback != null) { showCompleteCallback("seasonTrophiesDrawer"); }
                countTween = null;
            });
        }
        else
        {
            if(showCompleteCallback != null) { showCompleteCallback("seasonTrophiesDrawer"); }
        }
    }

    public void SetData(int position)
    {
        int diff = 0;

        if(Services.TournamentService.tournamentState == TournamentService.TournamentState.InSeason)
        {
            if( position == 1)
            {
                // Win example: 120 trophies with a winIncrement of 10 start the label at 110,
                // which then counts to 120. For a loss diff is minus loseIncrement, so a
                // loseIncrement of -8 with 92 trophies starts at 100. Outside the season diff
                // stays 0, and the current total is shown with no count.
                diff = -Services.TournamentService.progression.winIncrement;
            }
            else
            {
                diff = -Services.TournamentService.progression.loseIncrement;
            }
        }
        trophies = Services.TournamentService.progression.trophies + diff;
    }

    /// <summary>
    /// Order matters: completing the fade runs FadeTweenComplete, which may create countTween. The
    /// next check then completes that count too, so one Skip jumps straight to the final total and
    /// fires the callback.
    /// </summary>
    public void Skip()
    {
        if(!showing)
        {
            Show(false);
        }
        if(fadeTween != null)
        {
            fadeTween.Kill(true);
        }
        if(countTween != null)
        {
            countTween.Kill(true);
        }
    }

    /// <summary>
    /// Setting the value it already holds, including 0 on first use, leaves the label text
    /// untouched.
    /// </summary>
    int trophies
    {
        get {return currTrophies ;}
        set {
            if(value != currTrophies)
            {
                currTrophies =  value;
                tropiesLabel.text = currTrophies.ToString();
            }
        }
    }
}
