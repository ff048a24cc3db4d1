/*
 * Shows a trainer reward, which is either a skill-level increase drawn on a SkillBar or a grant of
 * power-ups shown with the user's current amount. SetData looks up the matching trainer mission
 * for its description key, then chooses which of the two displays is active. Claiming goes through
 * MissionRewardPanel, as on the other reward screens.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class CrewTrainerRewardScreen : ScreenBase
{
	[Header ("Crew Trainer Reward Screen")]
	public MissionRewardPanel	missionRewardPanel;

	public Image				icon;
	public LocalizedText		skillTypeHeader;
	public LocalizedText		skillLevelLabel;

	public SkillBar				skillBar;
	public PickupRewardHolder	powerUpRewardHolder;

	public UIButtonBase			claimButton;

	private CrewMemberType		member;
	private string				rewardID;

	/// <summary>
	/// Expects a PowerUpRewardModel. The power-up's short code drives the icon, the
	/// "ID_&lt;code&gt;_NAME" header and the trainer mission lookup; a grant reward appends "_GET",
	/// so for code X the mission looked up is "X_GET".
	/// </summary>
	public void SetData(CrewMemberRewardModel data)
	{	
		PowerUpRewardModel 	d 			= (data as PowerUpRewardModel);
		rewardID 						= data.rewardID;
		member							= data.member;
		icon.sprite						= IconData.GetSprite(IconData.UiIconCollections.Icons, Backend.Model.PowerUpModel.GetShortCode(d.powerUpType));
		icon.SetNativeSize();
		skillTypeHeader.key 			= "ID_" + Backend.Model.PowerUpModel.GetShortCode(d.powerUpType).ToString() + "_NAME";
		string extraString 				= d.isGetPowerUp ? "_GET" : string.Empty;
		TrainerMissionModel trainer 	= (Backend.Services.CrewService.GetCrewMember(CrewMemberType.Trainer).GetMissionByShortCode(Backend.Model.PowerUpModel.GetShortCode(d.powerUpType) + extraString) as TrainerMissionModel);
		skillLevelLabel.key 			= trainer.descriptionSID;

		if (!d.isGetPowerUp)
		{
			skillBar.SetLevel(d.value);
			skillBar.gameObject.SetActive(true);
			powerUpRewardHolder.gameObject.SetActive(false);
		}
		else
		{
			skillBar.gameObject.SetActive(false);
			powerUpRewardHolder.gameObject.SetActive(true);

			// The amount shown is the user's current stock of that power-up when the user model
			// has power-up data, and otherwise the trainer mission's own currentPowerUpAmount.
			int amount = 0;			
			if (Backend.Services.UserService.User.powerUps != null)
			{
				// Removes "_GET" from the mission short code to get the plain power-up code back
				// before mapping it to a type, so "X_GET" becomes "X".
				string shortCode = trainer.shortCode.Replace("_GET", string.Empty);
				Backend.Model.PowerUpModel.Powerups powerUpType = Backend.Model.PowerUpsModelMapper.ConvertPuShortCode(shortCode);
				amount = Backend.Services.UserService.User.powerUps.GetAmount(powerUpType);
			}
			else
			{
				amount = trainer.currentPowerUpAmount;
			}
			
			powerUpRewardHolder.SetData(amount);
		}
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
	
	/// <summary>
	/// Maps each of the six skill types to its trainer header key; any other value falls through to
	/// "ID_UNKNOWN".
	/// </summary>
	private string GetHeaderSID(SkillRewardModel.SkillType type)
	{
		switch(type)
		{
			case SkillRewardModel.SkillType.KickForce		: return "ID_CREW_TRAINER_SOM_KICK_FORCE";
			case SkillRewardModel.SkillType.Recovery 		: return "ID_CREW_TRAINER_SOM_RECOVERY";
			case SkillRewardModel.SkillType.AimAssist		: return "ID_CREW_TRAINER_SOM_AIM_ASSIST";
			case SkillRewardModel.SkillType.PickupMagnet 	: return "ID_CREW_TRAINER_SOM_PICKUP_MAGNET";
			case SkillRewardModel.SkillType.ZKick 			: return "ID_CREW_TRAINER_SOM_ZKICK";
			case SkillRewardModel.SkillType.OverCharge		: return "ID_CREW_TRAINER_SOM_OVER_CHARGE";
		}
		
		return "ID_UNKNOWN";
	}
}
