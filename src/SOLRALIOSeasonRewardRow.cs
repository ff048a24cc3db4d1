/*
 * Fills one row of the season rewards list from a division tier. It sets the rank label, the loot
 * crate, and the sc and hc amounts. When the tier moves the player to another division, it also
 * shows the target division and a label for the move. isPlayerRow turns on the player highlight,
 * and isBottomRow shows the divider under the last row.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIOSeasonRewardRow : MonoBehaviour
{
	public LocalizedText positionLabel;

	public LocalizedText divisionPromotionLabel;

	public SOLRALIOLootCrateReward lootReward;

	public SOLRALIOCurrencyReward scReward;

	public SOLRALIOCurrencyReward hcReward;

	public SOLRALIODivisionReward divisionRevard;

	public GameObject BottomDevider;

	public GameObject playerBg;

	public void SetData(TournamentDivisionModel.DivisionTierItem divisionTier, bool isPlayerRow, bool isBottomRow)
	{
		this.BottomDevider.SetActive(isBottomRow);
		// A tier that covers several ranks shows both ends, such as 4 and 10, with the range key.
		// A tier of a single rank shows one position with the plain key.
		if (divisionTier.startRank != divisionTier.endRank)
		{
			this.positionLabel.silentKey = "ID_SOLRALIO_SR_POSITION";
			this.positionLabel.ClearParams();
			this.positionLabel.AddParam(divisionTier.startRank, false);
			this.positionLabel.AddParam(divisionTier.endRank, true);
		}
		else
		{
			this.positionLabel.silentKey = "ID_POSITION";
			this.positionLabel.ClearParams();
			this.positionLabel.AddParam(divisionTier.startRank, true);
		}
		this.lootReward.SetLootCrateRarity(divisionTier.rewards.lootCrate, divisionTier.rewards.lootCrateQuantity);
		this.scReward.SetAmount(divisionTier.rewards.sc);
		this.hcReward.SetAmount(divisionTier.rewards.hc);
		// The target division is the tier's division number plus promotion, so division 2 with
		// promotion -1 targets division 1. A negative promotion selects the advance text, and zero
		// or above selects the drop text.
		if (divisionTier.promotion != 0)
		{
			this.divisionRevard.SetDivision(divisionTier.divisonNumber + divisionTier.promotion, divisionTier.promotion < 0);
			this.divisionPromotionLabel.silentKey = ((divisionTier.promotion >= 0) ? "ID_SOLRALIO_SR_DROP" : "ID_SOLRALIO_SR_ADVANCE");
			// Builds the key for the target division's name, for example ID_SOLRALIO_DIVISION_3_LC
			// when the division is 2 and the promotion is +1.
			this.divisionPromotionLabel.SetParam("ID_SOLRALIO_DIVISION_" + (divisionTier.divisonNumber + divisionTier.promotion) + "_LC", true, true);
			this.divisionPromotionLabel.gameObject.SetActive(true);
		}
		else
		{
			// The list reuses row objects, so a row that showed a promotion before must have both
			// pieces hidden again here.
			this.divisionRevard.SetActive(false);
			this.divisionPromotionLabel.gameObject.SetActive(false);
		}
		this.playerBg.gameObject.SetActive(isPlayerRow);
	}
}
