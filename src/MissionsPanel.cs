/*
 * Missions screen that hides itself when initialized or closed. Showing it also shows the daily
 * challenges panel.
 */
using Backend.Model;
using static Backend.Services;
using DG.Tweening;
using UnityEngine;

public class MissionsPanel : ScreenBase
{
    [Header("Panels Screen")]
    public DailyChallengesPanel dailyChallengesPanel;

    public override void Init()
    {
        base.Init();
        
        Hide();
    }

    public override void OnClose()
    {
        Hide();
    }

    public override void Show(bool instant = false)
    {
        base.Show();
     
        // Runs after the base Show so the challenge list is rebuilt each time the screen opens.
        dailyChallengesPanel.Show();
    }
}
