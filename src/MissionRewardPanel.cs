/*
 * Popup that presents one crew-mission reward and carries out its claim. SetData shows one of five
 * type-specific child screens and hides the rest. Each child's claim button calls ClaimReward
 * here, which plays a sound and asks the backend to claim, then hides the panel on failure before
 * passing the result back to the child. When the crew model isn't visible yet, Show waits for it
 * by subscribing once to the holder's showing event.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using Backend.Service;

public class MissionRewardPanel : ScreenBase
{
	[Header("Rewards")]
	public CrewTrainerRewardScreen	trainerRewardScreen;
	public CrewEnergyRewardScreen	energyRewardScreen;
	public CrewLootRewardScreen		lootRewardScreen;
	public CrewBoosterRewardScreen	boosterRewardScreen;
	public CrewVanityRewardScreen	vanityRewardScreen;

	[Header ("Audio")]
	public AudioClip 		claimDailyRewardClip;

	private int 	currReward;

	public override void  Init ()
	{
		base.Init();
	}

	public override void Show (bool instant = false)
	{
		// In test mode, or once the crew model is visible, the panel shows at once; otherwise it
		// waits, and OnCrewModelShowing shows it later.
		if (CrewMemberHolder.crewModelShowing || UIManager.isTestMode)
		{
			base.Show(instant);
			UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.MissionRewardPopupShowing);
		}
		else
		{
			// ClearEvents removes this pending subscription.
			CrewMemberHolder.crewModelShowingEvent += OnCrewModelShowing;
		}
		
	}

	void OnCrewModelShowing(bool showing)
	{
		// Unsubscribing first makes the panel react only to the first event. The bool argument is
		// ignored, so the panel is shown either way, using Show's default instant value rather
		// than the one first passed in.
		CrewMemberHolder.crewModelShowingEvent -= OnCrewModelShowing;
		base.Show();
		UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.MissionRewardPopupShowing);
	}

	public void ClearEvents()
	{
		CrewMemberHolder.crewModelShowingEvent -= OnCrewModelShowing;
	}

	public void SetData(CrewMemberRewardModel[] inventory)
	{
		// Only the entry at currReward, which starts at 0, is shown; an empty array throws an
		// IndexOutOfRangeException here.
		CrewMemberRewardModel reward 	= inventory[currReward];
		
		bool trainerShowing 	= false;
		bool energyShowing 		= false;
		bool lootShowing 		= false;
		bool boosterShowing 	= false;
		bool vanityShowing 		= false;

		switch(reward.type)
		{
			case CrewMemberRewardModel.CrewMemberRewardType.PowerUp:
				trainerRewardScreen.SetData(reward);
				trainerShowing 				= true;
				break;
			
			case CrewMemberRewardModel.CrewMemberRewardType.Energy:
				energyRewardScreen.SetData(reward);
				energyShowing 				= true;
				break;
			
			case CrewMemberRewardModel.CrewMemberRewardType.LootCrate:
				lootRewardScreen.SetData(reward);
				lootShowing 				= true;
				break;
			
			case CrewMemberRewardModel.CrewMemberRewardType.Booster:
				boosterRewardScreen.SetData(reward);
				boosterShowing 				= true;
				break;
			
			case CrewMemberRewardModel.CrewMemberRewardType.Vanity:
				vanityRewardScreen.SetData(reward);
				vanityShowing 				= true;
				break;
		}
		// The flags are applied after the switch so that every screen not chosen is hidden; a type
		// the switch doesn't cover leaves all five hidden.
		trainerRewardScreen.showing			= trainerShowing;
		energyRewardScreen.showing			= energyShowing;
		lootRewardScreen.showing			= lootShowing;
		boosterRewardScreen.showing			= boosterShowing;
		vanityRewardScreen.showing			= vanityShowing;
	}

	public void ClaimReward(CrewMemberType member, string rewardID, System.Action<bool> callback)
	{
		AudioManager.PlayUIClip(claimDailyRewardClip);

		// The backend callback first runs ClaimComplete, so a failure hides the panel, and then
		// passes the result to the caller's callback if one was given.
		Backend.Services.CrewService.ClaimMissionReward(member, rewardID, (bool success) =>
															{
																ClaimComplete(success);
																if (callback != null)
																{
																	callback(success);
																}
															});
	}

	public void ClaimComplete(bool success)
	{
		// On success the panel stays showing; on failure it is hidden and the tutorial Error event
		// is raised.
		if (!success)
		{
			showing = false;
			UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.Error);
		}
	}
}
