/*
 * Shows a loot-crate reward and claims it through MissionRewardPanel; SetData must be called
 * before OnClaimReward because it supplies the member and reward ID.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class CrewLootRewardScreen : ScreenBase
{
	[Header ("Crew Loot Reward Screen")]
	public MissionRewardPanel	missionRewardPanel;

	public Image				image;
	public LocalizedText		header;
	public LocalizedText		description;

	public UIButtonBase			claimButton;

	private CrewMemberType		member;
	private string				rewardID;

	/// <summary>
	/// Expects a LootCrateRewardModel; the rarity name is used as-is for the sprite and upper-cased
	/// for the text keys, so "Epic" gives "LootCrate_Epic_BIG", "ID_CREW_LOOT_EPIC_HEADER" and
	/// "ID_CREW_LOOT_EPIC_DESCRIPTION".
	/// </summary>
	public void SetData(CrewMemberRewardModel data)
	{	
		LootCrateRewardModel 	d 			= (data as LootCrateRewardModel);
		member							= d.member;
		rewardID 						= d.rewardID;
		string rarityString 			= d.rarity.ToString();

		image.sprite 					= IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_" + rarityString + "_BIG");
		header.key						= "ID_CREW_LOOT_" + rarityString.ToUpper() + "_HEADER";
		description.key					= "ID_CREW_LOOT_" + rarityString.ToUpper() + "_DESCRIPTION";
	}

	public void OnClaimReward()
	{
		claimButton.disabled 			= true;
		missionRewardPanel.ClaimReward(member, rewardID, RewardClaimed);
	}
	
	/// <summary>
	/// Runs on success and on failure alike, so the button is always usable again once the backend
	/// answers.
	/// </summary>
	private void RewardClaimed(bool success)
	{
		claimButton.disabled 			= false;
	}
}
