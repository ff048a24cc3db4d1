/*
 * Claim screen for an energy reward: SetData keeps the member and reward ID, and OnClaimReward
 * passes them to MissionRewardPanel.ClaimReward with the claim button disabled until the result
 * callback returns.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class CrewEnergyRewardScreen : ScreenBase
{
	[Header ("Crew Energy Reward Screen")]
	public MissionRewardPanel	missionRewardPanel;

	public UIButtonBase			claimButton;

	private CrewMemberType		member;
	private string				rewardID;

	public void SetData(CrewMemberRewardModel data)
	{	
		member							= data.member;
		rewardID 						= data.rewardID;
	}

	public void OnClaimReward()
	{
		claimButton.disabled 			= true;
		missionRewardPanel.ClaimReward(member, rewardID, RewardClaimed);
	}
	
	private void RewardClaimed(bool success)
	{
		claimButton.disabled 			= false;
	}
}
