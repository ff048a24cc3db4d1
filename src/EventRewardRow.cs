/*
 * Lays out one row of an event rewards list from a RowData: text, selection and completion
 * styling, and reward icons. The row has fixed pools of currency and customization holders plus
 * one loot crate holder. Every holder is hidden first, then rewards fill the pools in list order,
 * so the row can be reused for new data.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class EventRewardRow : MonoBehaviour
{
    public Text header;
    public Text description;
    public GameObject playerBg;
    public GameObject divider;
    public GameObject completedDivider;
    public CanvasGroup rewardsHolderCnvsGrp;
    public SOLRALIOLootCrateReward lootRewardHolder;
    public CurrencyRewardItem[] currencyRewardHolders;
    public CustomizationRewardItem[] customizationRewardHolders;

    public void SetData(EventRewardsList.RowData rowData)
    {
        header.text = rowData.headerText;
        description.text = rowData.descriptionText;
        playerBg.SetActive(rowData.isSelected);
        divider.SetActive(!rowData.isComplete);
        completedDivider.SetActive(rowData.isComplete);
        // Completed rows keep their rewards visible but fade them to 40% opacity, while incomplete
        // rows show them fully.
        rewardsHolderCnvsGrp.alpha = !rowData.isComplete ? 1 : 0.4f;
        // Hiding every holder before filling means holders shown for an earlier RowData do not
        // stay visible when the new one has fewer rewards.
        lootRewardHolder.gameObject.SetActive(false);

        int currencyHolderCount = currencyRewardHolders.Length;
        int i;
        for (i = 0; i < currencyHolderCount; i++)
        {
            currencyRewardHolders[i].gameObject.SetActive(false);
        }

        int customizationHolderCount = customizationRewardHolders.Length;
        for (i = 0; i < customizationHolderCount; i++)
        {
            customizationRewardHolders[i].gameObject.SetActive(false);
        }

        int itemCount = rowData.rewards.Count;
        // Each counter is the index of the next unused holder in its pool, and also the number of
        // rewards of that kind shown so far.
        int currencyItemCount = 0;
        int customizationItemCount = 0;
        for (i = 0; i < itemCount; i++)
        {
            switch (rowData.rewards[i].rewardType)
            {
                case RewardModel.rewardTypes.None:
                break;
                case RewardModel.rewardTypes.Currency:
                // Once the pool is full, further currency rewards are skipped. With three holders,
                // a fourth currency reward is not shown.
                if (currencyItemCount >= currencyHolderCount) break;
                RewardModel.CurrencyRewardItem currency = rowData.rewards[i] as RewardModel.CurrencyRewardItem;
                currencyRewardHolders[currencyItemCount].SetData(currency.amount, currency.currencyType);
                currencyRewardHolders[currencyItemCount].gameObject.SetActive(true);
                ++currencyItemCount;
                break;
                case RewardModel.rewardTypes.LootCrate:
                // There is only one loot crate holder, so if the list has several loot crates, the
                // row shows the last one processed.
                RewardModel.LootCrateRewardItem lootCrate = rowData.rewards[i] as RewardModel.LootCrateRewardItem;
                lootRewardHolder.SetLootCrateRarity(lootCrate.rarity, lootCrate.amount);
                lootRewardHolder.gameObject.SetActive(true);
                break;
                case RewardModel.rewardTypes.Customization:
                if (customizationItemCount >= customizationHolderCount) break;
                RewardModel.CustomizationRewardItem customization = rowData.rewards[i] as RewardModel.CustomizationRewardItem;
                customizationRewardHolders[customizationItemCount].SetShortCode(customization.shortCode);
                customizationRewardHolders[customizationItemCount].gameObject.SetActive(true);
                ++customizationItemCount;
                break;
            }
        }
    }
}
