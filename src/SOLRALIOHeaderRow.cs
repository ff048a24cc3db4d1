/*
 * Fills one reward-tier row: a rank label, a loot crate, soft and hard currency amounts, and an
 * optional division change.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class SOLRALIOHeaderRow : MonoBehaviour
{
    public Text indexLabel;
    public SOLRALIOLootCrateReward lootReward;
    public SOLRALIOCurrencyReward scReward;
    public SOLRALIOCurrencyReward hcReward;
    public SOLRALIODivisionReward divisionRevard;

    public void SetData(TournamentDivisionModel.DivisionTierItem tier)
    {
        // Ranks 4 to 10 show "4-10", while a single rank such as 1 shows "1".
        if (tier.startRank != tier.endRank)
        {
            indexLabel.text = tier.startRank + "-" + tier.endRank;
        }
        else
        {
            indexLabel.text = tier.startRank.ToString();
        }
        lootReward.SetLootCrateRarity(tier.rewards.lootCrate, tier.rewards.lootCrateQuantity);

        // A reward of -1 hides that currency element, as handled in SetAmount.
        scReward.SetAmount(tier.rewards.sc);
        hcReward.SetAmount(tier.rewards.hc);

        if(tier.promotion != 0)
        {
            // The target division is divisonNumber plus promotion. For example, division 3 with
            // promotion -1 gives 2, shown with the increase arrow, because a negative promotion
            // moves to a lower, better number.
            divisionRevard.SetDivision(tier.divisonNumber + tier.promotion, tier.promotion < 0);
        }
        else
        {
            divisionRevard.SetActive(false);
        }
    }
}
