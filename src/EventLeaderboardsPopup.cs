/*
 * Popup that shows the current event's leaderboard. Show sets the header and goal text from event
 * metadata and requests the entries from LeaderboardService; the response either fills listView or
 * shows the error holder and clears the list.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Service;
using static Backend.Model.EventsMetaDataModel;

public class EventLeaderboardsPopup : ScreenBase
{
    [Header("Event Leaderboards Popup")]
    public GameObject holder;
    public LeaderboardListView listView;
    public GameObject errorMessageHolder;
    public LocalizedText headerLabel;
    public LocalizedText goalLabel;

    [HideInInspector]
    public System.Action closeCallback;

    public override void Init()
    {
        base.Init();

        showing = false;      
        listView.Init();
    }

    public override void Show(bool instant = false)
    {
        holder.SetActive(true);
        base.Show(instant);
        UpdateData();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        holder.SetActive(false);

        if (closeCallback != null)
        {
            closeCallback();
        }
    }

    public override void OnClose()
    {
        // Closing also clears the list, which Hide alone does not.
        Hide();
        listView.ClearList();
    }

    void UpdateData()
    {
        // Cleared on every open so that an earlier failure does not stay visible.
        errorMessageHolder.SetActive(false);

        var eventData = Backend.Services.EventsService.MetaData.GetEventById(Backend.Services.EventsService.CurrentEventId);

        // The header key is the event title with "_LC" appended.
        headerLabel.key = eventData.title + "_LC";

        var goalsString = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + eventData.leaderboardRewards.key.ToString());
        // The parameter and the silent key are both set before Refresh, so the refreshed text uses
        // both.
        goalLabel.SetParam(goalsString, false, false);
        goalLabel.silentKey = "ID_EVENTS_LEADERBOARD_" + eventData.leaderboardRewards.descKey + "_DESC";
        goalLabel.Refresh();

        // The entries arrive through LeaderBoardResponse, which handles both success and failure.
        LeaderboardService.GetLeaderboardForId(eventData.leaderboardShortCode, LeaderBoardResponse, eventData.leaderboardTrackerKey);
    }

    void LeaderBoardResponse(bool success, LeaderboardService.LeaderboardItem[] data)
    {
        if (success)
        {
            UpdateList(data);
        }
        else
        {
            ShowErrorMessage();
        }
    }

    void UpdateList(LeaderboardService.LeaderboardItem[] data)
    {
        listView.UpdateData(data);
    }

    void ShowErrorMessage()
    {
        errorMessageHolder.SetActive(true);
        listView.ClearList();
    }
}
