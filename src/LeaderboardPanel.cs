/*
 * Shows the leaderboard for one career level at a time and lets the player step through levels
 * across arenas. Show starts at CareerService's current arena and level. Each step asks
 * LeaderboardService for the FINISH_TIME board of that level's tier and id. The response either
 * fills the list or shows an error, and then sets the stepper buttons. arenaIdx, levelIdx,
 * arenaCount and levelCount form the cursor; levelCount always refers to the current arena and is
 * reread whenever the arena changes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Backend;
using Backend.Model;
using static Backend.Services;

public class LeaderboardPanel : ScreenBase
{


    [Header("Leader board panel")]
    public GameObject holder;
    public LeaderboardListView listView;
    public GameObject errorMessageHolder;

    [Header("Stepper")]
    public LocalizedText stepperHeader;
    public LocalizedText stepperSubHeader;
    public UIButtonBase leftButton;
    public UIButtonBase rightButton;

    private int arenaIdx;
    private int levelIdx;
    private int arenaCount = -1;
    private int levelCount = -1;

    public override void Init()
    {
        base.Init();
        showing = false;
        listView.Init();
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        holder.SetActive(true);

        // The cursor starts at the player's current career position each time the panel opens.
        arenaIdx = CareerService.CurrentArenaIndex;
        levelIdx = CareerService.CurrentLevelIndex;

        arenaCount = CareerService.Career.GetArenas().Length;
        levelCount = CareerService.Career.GetLevelsForArena(arenaIdx).Length;

        UpdateData();
    }

    void UpdateData()
    {
        // Both stepper buttons stay disabled until a response arrives and
        // UpdateStepperButtonStates sets them again.
        leftButton.disabled = true;
        rightButton.disabled = true;

        errorMessageHolder.SetActive(false);

        CareerModel.Level level = CareerService.GetLevelByIndex(arenaIdx, levelIdx);

        string arenaId = level.arenaId;
        string levelId = level.id;
        string tierId = level.tierId;

        stepperHeader.text = Localization.GetLocalizedString("ID_" + arenaId + "_NAME") + " " + Localization.GetLocalizedString("ID_LEAGUE_" + tierId.ToUpper() + "_HEADER");
        stepperSubHeader.key = "ID_" + levelId.ToUpper() + "_NAME";

        // The request is asynchronous; LeaderBoardResponse receives the outcome.
        Backend.Service.LeaderboardService.GetLeaderboardForTierAndLevel(tierId, levelId, LeaderBoardResponse, "FINISH_TIME");
    }

    void LeaderBoardResponse(bool success, Backend.Service.LeaderboardService.LeaderboardItem[] data)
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

    void UpdateList(Backend.Service.LeaderboardService.LeaderboardItem[] data)
    {
        listView.UpdateData(data);
        UpdateStepperButtonStates();

    }

    /// <summary>
    /// On failure the list is emptied so no rows from an earlier level stay visible under the
    /// error.
    /// </summary>
    void ShowErrorMessage()
    {
        errorMessageHolder.SetActive(true);
        listView.ClearList();
        UpdateStepperButtonStates();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        holder.SetActive(false);
    }

    /// <summary>
    /// Closing hides the panel and also empties the list.
    /// </summary>
    public override void OnClose()
    {
        Hide();
        listView.ClearList();
    }

    /// <summary>
    /// The right button is disabled only on the last level of the last arena, and the left only on
    /// level 0 of arena 0. For example, with 3 arenas, arena index 2 at level 4 of 5 disables
    /// right.
    /// </summary>
    void UpdateStepperButtonStates()
    {
        if (arenaIdx + 1 == arenaCount && levelIdx + 1 == levelCount)
        {
            rightButton.disabled = true;
        }
        else
        {
            rightButton.disabled = false;
        }

        if (arenaIdx == 0 && levelIdx == 0)
        {
            leftButton.disabled = true;
        }
        else
        {
            leftButton.disabled = false;
        }
    }

    /// <summary>
    /// Moves to the next level in the arena, or to level 0 of the next arena after rereading that
    /// arena's level count. At the very end nothing moves, and the same level is requested again.
    /// </summary>
    public void OnStepForwards()
    {
        if (levelIdx + 1 < levelCount)
        {
            levelIdx++;
        }
        else if (arenaIdx + 1 < arenaCount)
        {
            arenaIdx++;
            levelIdx = 0;
            levelCount = CareerService.Career.GetLevelsForArena(arenaIdx).Length;
        }

        // UpdateData, called after this, disables both buttons again until its response arrives.
        UpdateStepperButtonStates();
        UpdateData();
    }

    /// <summary>
    /// Moving back from level 0 enters the previous arena. levelCount is reread before levelIdx is
    /// set to count minus one, so the cursor lands on that arena's last level.
    /// </summary>
    public void OnStepBackwards()
    {
        if (levelIdx - 1 >= 0)
        {
            levelIdx--;
        }
        else if (arenaIdx - 1 >= 0)
        {
            arenaIdx--;
            levelCount = CareerService.Career.GetLevelsForArena(arenaIdx).Length;
            levelIdx = levelCount - 1;
        }

        UpdateStepperButtonStates();
        UpdateData();
    }
}
