/*
 * Fills a boss level's info box from its progression record. With no timerId it shows streak
 * progress and a match counter, or a completed label once the streak is full. When progression
 * carries a timerId it shows an empty bar and a countdown bound to that timer instead.
 */
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class InfoBoxBossHolder : MonoBehaviour
{
    public StreakBar streakBar;
    public LocalizedText matchLabel;
    public LocalizedTimer timerLabel;
    public GameObject timerHolder;

    public void SetData(CareerModel.Level level)
    {
        var progression = CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

        // An empty timerId means the streak is in progress or finished, not waiting on a timer.
        if(string.IsNullOrEmpty(progression.timerId))
        {
            streakBar.UpdateBar(progression.currentStreak, level.streak);

            // The streak is complete only when currentStreak equals the level's required streak
            // exactly.
            if (progression.currentStreak == level.streak)
            {
                matchLabel.key = "ID_COMPLETED_UPPER";
                timerHolder.SetActive(false);
            }
            else
            {
                matchLabel.ClearParams();
                // The label shows the next match to play. For example, currentStreak 1 with streak
                // 3 gives parameters 2 and 3.
                matchLabel.AddParam(progression.currentStreak + 1, false);
                matchLabel.AddParam(level.streak, true);
                matchLabel.key = "ID_STREAK_MATCH_OF_BOSS_CARD";
                matchLabel.gameObject.SetActive(true);
                timerHolder.SetActive(false);
            }
        }
        else
        {
            // While a timer runs, the bar is drawn empty and the timer label follows the
            // progression's timer.
            streakBar.UpdateBar(0, level.streak);
            matchLabel.gameObject.SetActive(false);
            timerLabel.timerID = progression.timerId;
            timerHolder.SetActive(true);
        }
    }
    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
