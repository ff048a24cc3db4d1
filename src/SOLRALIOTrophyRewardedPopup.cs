/*
 * Popup that refreshes its trophies box each time it is shown, and shows or hides its holder along
 * with the screen. On close it calls closeCallback, if one is set, so the caller can react.
 */
using System;
using UnityEngine;

public class SOLRALIOTrophyRewardedPopup : ScreenBase
{
    [Header("Trophy Rewarded Popup")]
    public GameObject holder;
    public TrophiesBox trophiesBox;
    [HideInInspector]
    public Action closeCallback;

    public override void Init()
    {
        base.Init();
        this.showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        this.trophiesBox.UpdateData();
        this.holder.SetActive(true);
    }

    public override void OnClose()
    {
        this.showing = false;
        if (this.closeCallback != null)
        {
            this.closeCallback();
        }
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        this.holder.SetActive(false);
    }
}
