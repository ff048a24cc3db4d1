/*
 * Shows the event rewards popup, whose tabs switch the shared rewards list between progression
 * tiers and leaderboard rank brackets. Init must run first, since it wires the tab callback and
 * creates the list's adapter. Show then loads progression rows and selects that tab. Hide
 * deactivates the holder and fires closeCallback.
 */
using UnityEngine;
using static Backend.Services;
using Backend.Model;

public class EventRewardsPopup : ScreenBase
{
    [Header("Event Rewards Popup")]
    public GameObject holder;

    public TabHolder tabHolder;

    public EventRewardsList list;

    [HideInInspector]
    public System.Action closeCallback;

    string lastEventId = string.Empty;

    public override void Init()
    {
        // Init screen base
        base.Init();
        showing = false;

        // Init tab holder
        tabHolder.Init();
        // Any tab id other than "progression" makes TabChanged load leaderboard rows.
        tabHolder.selectionCallback = delegate(string id) { TabChanged( id ); };

        // Init list
        list.Init();
    }

    public override void Show(bool instant = false)
    {
        holder.SetActive(true);
        base.Show(instant);

        // Update data
        list.UpdateData(true);

        lastEventId = EventsService.CurrentEventId;

        // Set default selection
        tabHolder.SetSelected("progression", true);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        holder.SetActive(false);

        if (closeCallback != null)
            closeCallback();
    }

    public override void OnClose()
    {
        Hide();
    }

    void TabChanged(string id)
    {
        // Update data
        list.UpdateData(id == "progression");
    }
}
