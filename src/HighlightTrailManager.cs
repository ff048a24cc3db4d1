/*
 * Sets the new-content markers on navigation buttons for the UI screen that is current, reading
 * flags exposed by each service. The locker room shows one marker per feature. The back buttons on
 * other screens are flagged when anything in the locker room has news, and on some screens also
 * when a career trail exists.
 */
using Backend;
using Backend.Service;
using UnityEngine;

public class HighlightTrailManager : MonoBehaviour 
{

	public void UpdateTrails()
	{
		bool haveNotificationLockerRoom = false;

		// Screens without a case, plus the friends and finish-line screens, leave all markers
		// unchanged.
		switch(UIEvents.currScreen)
		{
			case UIEvents.UIScreen.PlayMenu:
				UiButtonHelper.SetButtonHaveNewContent("CareerButton", Services.HighlightTrailService.CareerHaveTrail());
				UiButtonHelper.SetButtonHaveNewContent("EventsButton", Services.EventsService.HaveHighlight());

				break;
			case UIEvents.UIScreen.TournamentScreen:
				// The tournament and events back buttons also light for a career trail; the career
				// screen below checks only locker-room content.
				haveNotificationLockerRoom = LockerRoomHaveNewContent()  || Services.HighlightTrailService.CareerHaveTrail();
				UiButtonHelper.SetButtonHaveNewContent("MainMenuButtonTournament", haveNotificationLockerRoom);
				break;
			case UIEvents.UIScreen.PlayWithFriendsScreen:
				break;
			case UIEvents.UIScreen.FinishlineScreen:
				break;
			case UIEvents.UIScreen.EventsScreen:
				haveNotificationLockerRoom = LockerRoomHaveNewContent()  || Services.HighlightTrailService.CareerHaveTrail();
				Debug.Log("HighlightTrailManager :: On event screen : " + haveNotificationLockerRoom);
				UiButtonHelper.SetButtonHaveNewContent("MainMenuButtonEvents", haveNotificationLockerRoom);
				break;
			case UIEvents.UIScreen.LockerRoomScreen:
				Debug.Log("<color=blue>Update highlight trails buttons</color>");
				UiButtonHelper.SetButtonHaveNewContent("crewButton", Services.CrewService.haveNewContent);
				UiButtonHelper.SetButtonHaveNewContent("lootCrateButton", Services.LootService.haveNewContent);
				// The star map combines career trails with event highlights; the endless missions
				// marker is always cleared.
				UiButtonHelper.SetButtonHaveNewContent("starMapButton", Services.HighlightTrailService.CareerHaveTrail() || Services.EventsService.HaveHighlight());
				UiButtonHelper.SetButtonHaveNewContent("customizeButton", Services.StoreService.haveNewCustomizationContent);
				UiButtonHelper.SetButtonHaveNewContent("shopButton", Services.StoreService.haveNewStoreContent);
				UiButtonHelper.SetButtonHaveNewContent("endlessMissions", false);

				break;
			case UIEvents.UIScreen.CareerScreen:
				haveNotificationLockerRoom = LockerRoomHaveNewContent();
				UiButtonHelper.SetButtonHaveNewContent("MainMenuButtonCareer", haveNotificationLockerRoom);
				break;
		}
	}

	private bool LockerRoomHaveNewContent()
	{
		// True if any of the eight flags is set: crew, loot, customization, store, achievements,
		// daily missions, unread messages and unread inbox messages.
		bool haveNotificationLockerRoom = 	Services.CrewService.haveNewContent                ||
											Services.LootService.haveNewContent                ||
											Services.StoreService.haveNewCustomizationContent  ||
											Services.StoreService.haveNewStoreContent          ||
											Services.AchievementsService.haveNewContent        ||
											Services.DailyMissionsService.haveNewContent       ||
											Services.MessagesService.haveUnreadMessages        ||
											Services.MessagesService.haveUnreadInboxMessages;
		return haveNotificationLockerRoom;
	}

}
