using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the rewards attached to a message: one item per reward, in list order, under
/// rewardsHolder, plus how many days are left to claim them or a claimed marker. Items are
/// rebuilt on every SetData; a null list shows no rewards.
/// </summary>
public class RewardHolder : MonoBehaviour
{
    [Header("Rewards")]
    public RectTransform rewardsHolder;
    public CurrencyRewardItem currencyRewardPrefab;
    public SOLRALIOLootCrateReward lootCrateRewardPrefab;
    public CustomizationRewardItem customizationRewardPrefab;

    [Header("State")]
    public LocalizedText daysLeftLabel;
    public GameObject claimedMarker;

    private List<GameObject> currRewards = new List<GameObject>();

    /// <summary>
    /// daysLeft is shown as the parameter of the label's own key, only while the rewards are
    /// unclaimed and some time is left.
    /// </summary>
    public void SetData(List<RewardModel> rewards, int daysLeft, bool claimed)
    {
        ClearRewards();

        if (rewards != null)
        {
            for (int i = 0, len = rewards.Count; i < len; i++)
            {
                AddReward(rewards[i]);
            }
        }

        bool showDaysLeft = !claimed && daysLeft > 0;
        daysLeftLabel.gameObject.SetActive(showDaysLeft);
        if (showDaysLeft)
        {
            daysLeftLabel.SetParam(daysLeft);
        }

        claimedMarker.SetActive(claimed);
    }

    void AddReward(RewardModel reward)
    {
        // Rewards the server sent in a form the model could not read are null; they are skipped.
        if (reward == null)
        {
            return;
        }

        switch (reward.rewardType)
        {
            case RewardModel.rewardTypes.Currency:
                RewardModel.CurrencyRewardItem currency = reward as RewardModel.CurrencyRewardItem;
                CurrencyRewardItem currencyItem = Instantiate(currencyRewardPrefab, rewardsHolder, false);
                currencyItem.SetData(currency.amount, currency.currencyType);
                currRewards.Add(currencyItem.gameObject);
                break;

            case RewardModel.rewardTypes.LootCrate:
                RewardModel.LootCrateRewardItem loot = reward as RewardModel.LootCrateRewardItem;
                SOLRALIOLootCrateReward lootItem = Instantiate(lootCrateRewardPrefab, rewardsHolder, false);
                lootItem.SetLootCrateRarity(loot.rarity, loot.amount);
                currRewards.Add(lootItem.gameObject);
                break;

            case RewardModel.rewardTypes.Customization:
                RewardModel.CustomizationRewardItem customization = reward as RewardModel.CustomizationRewardItem;
                CustomizationRewardItem customizationItem = Instantiate(customizationRewardPrefab, rewardsHolder, false);
                customizationItem.SetShortCode(customization.shortCode);
                currRewards.Add(customizationItem.gameObject);
                break;

            // None has nothing to show.
            default:
                break;
        }
    }

    void ClearRewards()
    {
        for (int i = 0, len = currRewards.Count; i < len; i++)
        {
            Destroy(currRewards[i]);
        }
        currRewards.Clear();
    }
}
