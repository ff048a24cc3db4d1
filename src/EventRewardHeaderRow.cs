/*
 * Sets up an event rewards header row for either the progression or the leaderboard rewards of the
 * event that EventsService reports as current. The description text is built from two localized
 * strings.
 */
using Backend.Model;
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;

public class EventRewardHeaderRow : MonoBehaviour
{
    public LocalizedText header;
    public LocalizedText description;

    /// <summary>
    /// Both branches follow the same steps. They differ only in their key prefixes and in which
    /// rewards block of the event they read.
    /// </summary>
    public void SetData(bool isProgression)
    {
        if (isProgression)
        {
            header.key = "ID_EVENTS_REWARDS_PROGRESSION_HEADER";
            EventsMetaDataModel.ProgressionRewards data = EventsService.MetaData.GetEventById(EventsService.CurrentEventId).progressionRewards;
            description.ClearParams();
            string localizedKey = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + data.key);
            // The localized goal name is passed as an argument to the description string. For a
            // descKey of TOP, the key looked up is ID_EVENTS_REWARDS_PROGRESSION_TOP_DESC.
            string desc = Localization.GetLocalizedString("ID_EVENTS_REWARDS_PROGRESSION_" + data.descKey + "_DESC", localizedKey);
            description.SetParam(desc, false, false);
            description.silentKey = "ID_EVENTS_REWARDS_PROGRESSION_DESCRIPTION";
            description.Refresh();
        }
        else
        {
            header.key = "ID_EVENTS_REWARDS_LEADERBOARD_HEADER";
            EventsMetaDataModel.LeaderBoardRewards data = EventsService.MetaData.GetEventById(EventsService.CurrentEventId).leaderboardRewards;
            description.ClearParams();
            string localizedKey = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + data.key);
            string desc = Localization.GetLocalizedString("ID_EVENTS_LEADERBOARD_" + data.descKey + "_DESC", localizedKey);
            description.SetParam(desc, false, false);
            description.silentKey = "ID_EVENTS_REWARDS_LEADERBOARD_DESCRIPTION";
            description.Refresh();
        }
    }
}
