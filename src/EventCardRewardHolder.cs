/*
 * Fills an event card's reward area: one stage marker per progression tier and one reward widget
 * for each reward of the tier at the player's current stage, with progress read from
 * EventsService.Progression by event id. Markers are pooled and reused across SetData calls, and
 * extra ones are hidden. Reward widgets are destroyed and recreated on every call.
 */
using System.Collections.Generic;
using Backend.Model;
using static Backend.Model.EventsMetaDataModel;
using static Backend.Model.EventsProgressionModel;
using static Backend.Services;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class EventCardRewardHolder : MonoBehaviour
{
    [Header("Stages")]
    public RectTransform stagesHolder;
    public GameObject stageMarkerPrefab;

    [Header("Rewards")]
    public LocalizedText rewardsLabel;
    public RectTransform rewardsHolder;
    public GameObject lootCrateRewardPrefab;
    public GameObject currencyRewardPrefab;
    public GameObject customizationRewardPrefab;

    /// <summary>
    /// The pool only grows; only its first tiers.Count entries are active at a time.
    /// </summary>
    List<StageMarker> currMarkers = new List<StageMarker>();
    List<GameObject> currRewards = new List<GameObject>();

    public void SetData(EventData data)
    {
        var progress = EventsService.Progression.GetProgressData(data.id);
        SetupStageMarkers(data.progressionRewards, progress);
        // currentStage is passed straight to GetTier; the rewards label treats a stage of -1 as
        // its own case.
        SetupRewards(data.progressionRewards.GetTier(progress.currentStage), progress);
    }

    private void SetupStageMarkers(ProgressionRewards progressRewards, EventProgression progression)
    {
        int markerCount = progressRewards.tiers.Count;
        HideUnusedMarkers(markerCount);

        for (int i = 0; i < markerCount; i++)
        {
            StageMarker marker = null;
            
            if (i < currMarkers.Count)
            {
                marker = currMarkers[i];
                marker.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameObject.Instantiate(stageMarkerPrefab, stagesHolder, false);
                marker = go.GetComponent<StageMarker>();
                currMarkers.Add(marker);
            }

            // Example: with currentStage 2, markers 0 and 1 are flagged as passed, marker 2 as
            // current, and the rest as neither.
            marker.SetData(i, i < progression.currentStage, i == progression.currentStage);
        }
    }

    private void SetupRewards(ProgressionTier progressTier, EventProgression progression)
    {
        ClearRewards();

        int rewardCount = progressTier.rewards.Count;

        for (int i = 0; i < rewardCount; i++)
        {
            RewardModel.rewardTypes rewardType = progressTier.rewards[i].rewardType;
            GameObject go = null;

            switch (rewardType)
            {
                // A None reward creates no widget, but a null entry is still added below and it
                // still counts toward the label's plural.
                case RewardModel.rewardTypes.None:
                    break;
                case RewardModel.rewardTypes.Currency:
                    go = GameObject.Instantiate(currencyRewardPrefab, rewardsHolder, false);

                    CurrencyRewardItem item = go.GetComponent<CurrencyRewardItem>();

                    // The as-cast relies on rewardType matching the reward's actual subclass.
                    RewardModel.CurrencyRewardItem reward = progressTier.rewards[i] as RewardModel.CurrencyRewardItem;

                    item.SetData(reward.amount, reward.currencyType);
                    break;
                case RewardModel.rewardTypes.LootCrate:
                    go = GameObject.Instantiate(lootCrateRewardPrefab, rewardsHolder, false);
                    SOLRALIOLootCrateReward crate = go.GetComponent<SOLRALIOLootCrateReward>();
                    RewardModel.LootCrateRewardItem loot = progressTier.rewards[i] as RewardModel.LootCrateRewardItem;
                    crate.SetLootCrateRarity(loot.rarity, loot.amount);
                    break;
                case RewardModel.rewardTypes.Customization:
                    go = GameObject.Instantiate(customizationRewardPrefab, rewardsHolder, false);
                    CustomizationRewardItem cItem = go.GetComponent<CustomizationRewardItem>();

                    RewardModel.CustomizationRewardItem cReward = progressTier.rewards[i] as RewardModel.CustomizationRewardItem;

                    cItem.SetShortCode(cReward.shortCode);
                    break;
            }
            // Recorded so that ClearRewards can destroy the widget on the next SetData.
            currRewards.Add(go);
        }
        UpdateRewardsLabel(rewardCount, progression.currentStage);
    }

    private void UpdateRewardsLabel(int rewardsCount, int currStage)
    {
        // Example: 3 rewards at stage 1 give "ID_EVENTS_REWARDS", and 1 reward at stage -1 gives
        // "ID_EVENTS_TOP_REWARD".
        var numbs = rewardsCount <= 1 ? string.Empty : "S";
        string prefix = currStage != -1 ? "ID_EVENTS_REWARD" : "ID_EVENTS_TOP_REWARD";

        rewardsLabel.key = prefix + numbs;
    }

    private void HideUnusedMarkers(int newCount)
    {
        // Markers at or beyond newCount are hidden; the lower ones are reactivated by
        // SetupStageMarkers.
        for (int i = 0, len = currMarkers.Count; i < len; i++)
        {
            if (i >= newCount)
            {
                currMarkers[i].gameObject.SetActive(false);
            }
        }
    }

    private void ClearRewards()
    {
        for (int i = 0, len = currRewards.Count; i < len; i++)
        {
            Destroy(currRewards[i]);       
        }
        currRewards.Clear();
    }

}
