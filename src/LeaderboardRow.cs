/*
 * Binds one leaderboard entry to a row and remembers the entry's id, so ShowProfile can open that
 * player's profile. The row shows rank, level, name and a flag chosen by country, plus a finish
 * time or a plain value.
 */
using System;
using System.Globalization;
using Backend.Service;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRow : MonoBehaviour
{
    [Header("Leader board row")]
    public Text rankLabel;
    public Text levelLabel;
    public Text nameLabel;
    public LocalizedText timeLabel;
    public Image flag;
    public GameObject bottomRow;
    public GameObject playerBg;
    public ProfilePanel profilePanel;

    private string playerId;

    public void SetData(LeaderboardService.LeaderboardItem data, bool isLastRow)
    {
        rankLabel.text = data.rank.ToString();
        levelLabel.text = data.level.ToString();
        nameLabel.text = data.name;
        flag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, data.country);

        // Timed boards show the finish time (milliseconds split into minutes, seconds and
        // milliseconds) through localization. Other boards turn localization off and show the
        // value with group separators in the installed UI culture, for example 12345 as 12,345
        // under en-US.
        if (data.trackingTime)
        {
            var time = new TimeSpan();
            time = time.Add(TimeSpan.FromMilliseconds(data.finishTime));
            timeLabel.localize = true;
            timeLabel.ClearParams();
            timeLabel.AddParam(time.Minutes, false);
            timeLabel.AddParam(time.Seconds, false);
            timeLabel.AddParam(time.Milliseconds, true);
        }
        else
        {
            timeLabel.localize = false;
            timeLabel.text = data.value.ToString("N0", CultureInfo.InstalledUICulture);
        }

        // The bottom row appears only on the final entry, and the highlight background only on the
        // player's own entry.
        bottomRow.SetActive(isLastRow);
        playerBg.SetActive(data.isPlayer);
        playerId = data.id;
    }

    /// <summary>
    /// Uses the id from the most recent SetData, so it reflects whatever entry this recycled row
    /// shows now.
    /// </summary>
    public void ShowProfile()
    {
        UIEvents.InvokeShowProfileEvent(playerId);
    }
}
