/*
 * Drives a screen for the current endless mission set: a progress bar of completed missions, one
 * row per mission, and either a multiplier panel or a loot crate reward panel. Show fills it from
 * MissionService's model and then subscribes to its update event, so later model changes redraw
 * it. Hide and CleanUp unsubscribe. Init must run first so the bar and rows are ready.
 */
using System;
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class EndlessMissionsHolder : ScreenBase
{
	[Header("Missions Holder")]
    public ProgressBar totalProgresBar;
	
    [Header("Multiplier")]
    public GameObject multiplierHolder;
    public LocalizedText multiplierLabel;

    [Header("Reward")]
    public Image lootCrateIcon;
    public Image shine;
    public GameObject rewardHolder;

    [Header("Mission Rows")]
    public EndlessMissionRow[] rows;

    public override void Init()
    {
        base.Init();
        totalProgresBar.Init();
        // With the target set to 3, the bar fills once CompletedMissionCount reaches 3.
        totalProgresBar.Target = 3;
        for (int i = 0, c = rows.Length; i < c; ++i)
        {
            rows[i].Init();
        }
    }

    public override void CleanUp()
    {
        base.CleanUp();
        MissionService.playerMissionsUpdatedEvent -= OnPlayerMissionsUpdatedEvent;
    }

    void OnPlayerMissionsUpdatedEvent()
    {
        UpdateMissionData();
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        UpdateMissionData();
        MissionService.playerMissionsUpdatedEvent += OnPlayerMissionsUpdatedEvent;
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        MissionService.playerMissionsUpdatedEvent -= OnPlayerMissionsUpdatedEvent;
    }

    public void UpdateMissionData()
    {
        MissionModel model = MissionService.MissionModel;
        totalProgresBar.Value = model.CompletedMissionCount;
        for (int i = 0, c = rows.Length; i < c; ++i)
        {
            // Mission ids are the model id plus a 1-based index, e.g. id "abc" and row 0 look up
            // "abc_1". A row with no matching mission keeps its earlier data.
            var mission = model.GetMission($"{model.id}_{i + 1}");
            if (mission != null)
            {
                rows[i].SetData(mission);
            }
        }

        // The two panels are exclusive. With no reward, the multiplier panel shows nextLevel. With
        // a reward, the crate panel replaces it.
        if (!model.haveReward)
        {
            multiplierLabel.SetParam(model.nextLevel, true);
            multiplierHolder.SetActive(true);
            rewardHolder.SetActive(false);
        }
        else
        {
            multiplierHolder.SetActive(false);
            UpdateReward(model.lootCrateRarity);
            rewardHolder.SetActive(true);
        }
    }

    void UpdateReward(LootCrateModel.Rarity rarity)
    {
        // The rarity name is lower-cased for the color key but used as-is in the sprite name, e.g.
        // Rare gives "rarity_rare_color" and "LootCrate_Rare_SMALL".
        shine.color = ColorSettings.GetColorForKey($"rarity_{rarity.ToString().ToLower()}_color");
        lootCrateIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, $"LootCrate_{rarity}_SMALL");
    }
}
