/*
 * Shows a booster reward earned on a crew mission and claims it through the shared
 * MissionRewardPanel. SetData must run first, because it stores the member and reward ID that the
 * claim sends. OnClaimReward asks for confirmation when a booster is already active, and otherwise
 * goes straight to ClaimReward. ClaimReward disables the button until the panel's callback
 * re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class CrewBoosterRewardScreen : ScreenBase
{
	[Header ("Crew Booster Reward Screen")]
	public MissionRewardPanel	missionRewardPanel;

	public Image				image;
	public LocalizedText		header;
	public LocalizedText		description;

	public UIButtonBase			claimButton;

	private CrewMemberType		member;
	private string				rewardID;

	/// <summary>
	/// The input is cast to BoostRewardModel, and its rarity name builds both the sprite name and
	/// the header key: a rarity that prints as "Gold" gives "BoosterBadge_Gold_BIG" and
	/// "ID_CREW_BOOST_GOLD_HEADER".
	/// </summary>
	public void SetData(CrewMemberRewardModel data)
	{	
		BoostRewardModel 	d 			= (data as BoostRewardModel);
		member							= d.member;
		rewardID 						= d.rewardID;
		string rarityString 			= d.rarity.ToString();

		image.sprite 					= IconData.GetSprite(IconData.UiIconCollections.Icons, "BoosterBadge_" + rarityString + "_BIG");
		header.key						= "ID_CREW_BOOST_" + rarityString.ToUpper() + "_HEADER";
		description.SetParam(d.boostValue, true);
	}

	public void OnClaimReward()
	{
		// With a booster already active, the claim goes through a Yes/No popup; only Yes is wired
		// to ClaimReward, and the No button has no callback attached.
		bool haveActiveBoosterBonus = Backend.Services.CrewService.BoosterDataModel.Active;
		if(haveActiveBoosterBonus)
		{
			Debug.Log("haveActiveBoosterBonus : " + haveActiveBoosterBonus);
			PopupManager.PopupButtonData[] buttonData = new PopupManager.PopupButtonData[2]{
				new PopupManager.PopupButtonData("ID_POPUP_YES", ClaimReward),
				new PopupManager.PopupButtonData("ID_POPUP_NO"),
			};

			PopupManager.Show("ID_POPUP_BOOSTER_CLAIM_WARNING_HEADER", "ID_POPUP_BOOSTER_CLAIM_WARNING_MESSAGE", buttonData);
		}
		else
		{
			ClaimReward();
		}

	}

	private void ClaimReward()
	{
		// The button stays disabled until RewardClaimed runs, which happens after the backend
		// answers, whether it succeeded or failed.
		claimButton.disabled 			= true;
		missionRewardPanel.ClaimReward(member, rewardID, RewardClaimed);
	}
	
	/// <summary>
	/// The button is re-enabled whatever the result, because MissionRewardPanel.ClaimComplete has
	/// already hidden the panel on failure before this callback runs.
	/// </summary>
	private void RewardClaimed(bool success)
	{
		claimButton.disabled 			= false;
	}
}
