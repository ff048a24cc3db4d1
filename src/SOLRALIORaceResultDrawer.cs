/*
 * Shows whether the race was won or lost and by how many trophies. Show fades the panel in over
 * 0.6 seconds and then reports "raceResultDrawer" through showCompleteCallback, so the next drawer
 * can start. SetData must run before Show to fill the labels, and Skip forces the fade to its end.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Backend;
using Backend.Service;

using DG.Tweening;

public class
SOLRALIORaceResultDrawer :
ScreenBase
{
    [Header("Race Result Drawer")]
    public CanvasGroup  cnvsGroup;

    public LocalizedText  wonLostLabel;

    public LocalizedText  trophiesDiffLabel;
    public Image        trophiesIcon;

    [HideInInspector]
    public Action<string> showCompleteCallback;

    /// <summary>
    /// Held only while the fade runs; the completion handler clears it, so Skip can tell whether a
    /// fade is still pending.
    /// </summary>
    Tween               fadeTween = null;
    Coroutine           animDelayer = null;

    public override void Init()
    {
        base.Init();
        showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        cnvsGroup.alpha = 0f;
        fadeTween = cnvsGroup.DOFade(1f, 0.6f).OnComplete(()=>
        {
            if(showCompleteCallback != null)
            {
                showCompleteCallback("raceResultDrawer");
            }
            fadeTween = null;
        });
    }

    public void
    SetData(int position)
    {
        // Only first place counts as a win. The lose text uses the absolute loseIncrement, so an
        // increment of -8 is displayed as 8.
        if( position == 1)
        {
            wonLostLabel.key = "ID_SOLRALIO_WON";
            trophiesDiffLabel.silentKey = "ID_SOLRALIO_WON_NUMBER";
            trophiesDiffLabel.SetParam( Services.TournamentService.progression.winIncrement, apply: true);
        }
        else
        {
            wonLostLabel.key = "ID_SOLRALIO_LOST";
            trophiesDiffLabel.silentKey = "ID_SOLRALIO_LOST_NUMBER";
            trophiesDiffLabel.SetParam( Mathf.Abs(Services.TournamentService.progression.loseIncrement), apply: true);
        }

        // Outside the season the trophy change is still shown, but dimmed to 0.2 alpha.
        if(Services.TournamentService.tournamentState == TournamentService.TournamentState.InSeason)
        {
            trophiesDiffLabel.canvasRenderer.SetAlpha(1.0f);
            trophiesIcon.color = Color.white;
        } else {
            trophiesDiffLabel.canvasRenderer.SetAlpha(0.2f);
            trophiesIcon.color = ColorUtil.GetWhite(0.2f);
        }
    }

    /// <summary>
    /// Kill(true) completes the tween before killing it, so the OnComplete handler still fires and
    /// the drawer chain continues at once.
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
    }
}
