/*
 * Shows the player's recorded time on an unlocked level, split into minutes, seconds and
 * milliseconds, or a no-data text when there is no result.
 */
using System;
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class InfoBoxUnlockedHolder : MonoBehaviour
{
    public LocalizedText timeLabel;

    public void SetData(CareerModel.Level level)
    {
        var progression = CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

        // A position above zero is read as having a recorded result. The time is stored in
        // milliseconds: for example, 83450 gives 1, 23, 450. TimeSpan.Minutes runs only from 0 to
        // 59, so whole hours are not shown.
        if(progression.position > 0)
        {
            var time = new TimeSpan();
            time = time.Add(TimeSpan.FromMilliseconds(progression.time));
            timeLabel.ClearParams();
            timeLabel.AddParam(time.Minutes, false);
            timeLabel.AddParam(time.Seconds, false);
            timeLabel.AddParam(time.Milliseconds, true);
            timeLabel.key = "ID_TIME_M_S_MS";
        }
        else
        {
            timeLabel.ClearParams();
            timeLabel.key = "ID_TIME_NO_DATA";
        }
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
