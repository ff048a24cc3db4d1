/*
 * Fills the overlay shown on a boss level card with the boss's reward item, the league it leads to
 * and whether its streak is complete, and opens that reward's detail view. SetData stores the
 * reward item, arena id and next tier in fields. OnShowInfo reads those fields, so it depends on
 * SetData having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Backend.Model;
using static Backend.Services;
using Backend.Model.Inventory;

public class LevelCardBossOverlay : MonoBehaviour
{
	public LocalizedText rewardTypeLabel;
	public LocalizedText rewardLabel;

	public LocalizedText nextLeagueLabel;

	public IconButton infoButton;

	private InventoryItem item;

	private Backend.Service.CareerService.Tier nextTier;
	private string arenaSC;

	public void SetData (int arenaIndex, CareerModel.Level level)
	{
		arenaSC = level.arenaId;
		item = StoreService.GetInventoryItem (level.reward);
		// The reward type label uses the item type name in upper case to build its localization
		// key.
		rewardTypeLabel.key = "ID_ITEM_TYPE_" + item.type.ToString ().ToUpper ();
		rewardLabel.key = item.GetLocalizedCategory () + " " + item.GetLocalizedName ();
		rewardLabel.color = ColorSettings.GetColorForKey ("rarity_" + item.rarity.ToString ().ToLower () + "_color");

		// The next league is the tier one index above this level's tier within the same arena.
		int tierIndex = Backend.Services.CareerService.GetTierIndexById (arenaIndex, level.tierId);
		CareerModel.Tier nextTierModel = Backend.Services.CareerService.GetTierByIndex (arenaIndex, tierIndex + 1);
		// None is set before the lookup, so when the boss is in the arena's last tier nextTier
		// stays None and the label is hidden.
		nextTier = Backend.Service.CareerService.Tier.None;
		if (nextTierModel != null) {
			nextTier = Backend.Service.CareerService.GetTier (Backend.Services.CareerService.GetTierByIndex (arenaIndex, tierIndex + 1).id);
		}

		if (nextTier != Backend.Service.CareerService.Tier.None) {
			nextLeagueLabel.gameObject.SetActive (true);
			nextLeagueLabel.text = Localization.GetLocalizedString ("ID_" + arenaSC + "_NAME") + " " + Localization.GetLocalizedString ("ID_LEAGUE_" + nextTier.ToString ().ToUpper () + "_HEADER");
		} else {
			nextLeagueLabel.gameObject.SetActive (false);
		}

		CareerProgressionModel.Level progression = Backend.Services.CareerService.GetLevelProgression (level.arenaId, level.tierId, level.id);
		// A check icon marks a boss whose current streak equals the level's required streak; a
		// missing progression record counts as not done.
		if (progression != null && progression.currentStreak == level.streak)
			infoButton.SetIcon ((int)IconButton.Icons.CHECK);
		else
			infoButton.SetIcon ((int)IconButton.Icons.NONE);
	}

	/// <summary>
	/// The info button is shown and hidden together with the overlay.
	/// </summary>
	public void SetActive (bool value)
	{
		this.gameObject.SetActive (value);
		infoButton.gameObject.SetActive (value);
	}

	public void OnShowInfo ()
	{
		Debug.Log("Show info for item : " + item.shortCode);
		// The reward is wrapped as a single item (quantity 1) for the loot detail event, together
		// with the next tier and the arena name.
		LootCrateItemModel newItem = new LootCrateItemModel (item, 1);
		UIEvents.InvokeShowLootItemEvent (newItem, false, Localization.GetLocalizedString ("ID_CHAMPION_REWARD_HEADER"), nextTier, Localization.GetLocalizedString ("ID_"+arenaSC+"_NAME"), false);

	}
}
