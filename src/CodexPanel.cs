/*
 * Drives the Codex screen, a set of buttons that replay tutorials and the intro or open
 * information popups. Init hides the story section in stealth mode. Replaying the tutorial logs a
 * restart only for players who have already raced. While the endless function is under maintenance
 * it shows a warning popup and stops. Otherwise it clears the endless-tutorial flag and hands off
 * to the locker room to start an endless run. Each remaining handler shows one popup built from
 * localization keys, some with an image id passed through PopupOptions.
 */
using Backend;
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class CodexPanel : ScreenBase
{
	[Header("Codex")]
	public LocalizedText screenHeader;
	public GameObject storyHolder;

	public override void Init()
	{
		base.Init();
		showing = false;
		// The story content is shown only when stealth mode is off.
		storyHolder.SetActive(!Defines.stealthMode);
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);
		screenHeader.key = "ID_CODEX_HEADER";
	}

	public void OnPlayTutorial()
	{
		// A raceCount of 0 means no race has been counted yet, so the replay is not logged as a
		// restart.
		if (EndlessService.EndlessModel.raceCount > 0)
		{
			AnalyticsManager.TutorialRestart("BasicGameplayTutorial");
		}
	
		// This check runs after the analytics call, so a restart is logged even when maintenance
		// then blocks the run.
		if (SettingsService.IsGameFunctionInMaintenance("endless"))
		{
			MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("endless");
			PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
			return;
		}

		// The flag is cleared before endless play starts. The locker room screen is shown before
		// OnPlayEndless is called on it.
		UserService.User.tutorialModel.endlessTutorial = false;
		UIManager.ShowScreen(UIEvents.UIScreen.LockerRoomScreen);
		UIManager.instance.lockerRoomScreen.OnPlayEndless();
	}

	public void OnPlayIntro()
	{
		LockerRoomManger.instance.ShowIntro();
	}

	public void OnShowBonusesInfo()
	{
		PopupManager.PopupOptions options = new PopupManager.PopupOptions();
		options.imageId = "bonuses";
		// The same 710 is passed to every information popup in this panel.
		PopupManager.Show("ID_POPUP_BONUSES_HEADER", "ID_POPUP_BONUSES_INFO", "ID_POPUP_OK", PopupManager.PopupTypes.Information, 710, options);
	}

	public void OnShowChargingInfo()
	{
		PopupManager.ShowTutorialPopup(TutorialPopup.TutorialPopupTypes.Charging, null, true);
	}

	public void OnShowTeleportingInfo()
	{
		PopupManager.ShowTutorialPopup(TutorialPopup.TutorialPopupTypes.Teleporting, null, true);
	}

	public void OnShowEndlessInfo()
	{
		PopupManager.Show("ID_POPUP_CHAZE_HEADER", "ID_POPUP_CHAZE_INFO", PopupManager.PopupTypes.Information, 710);
	}

	public void OnShowCareerInfo()
	{
		PopupManager.Show("ID_POPUP_CAREER_HEADER", "ID_POPUP_CAREER_INFO", PopupManager.PopupTypes.Information, 710);
	}

	public void OnShowEventsInfo()
	{
		PopupManager.Show("ID_POPUP_EVENTS_HEADER", "ID_POPUP_EVENTS_INFO", PopupManager.PopupTypes.Information, 710);
	}

	public void OnShowLeagueInfo()
	{
		PopupManager.Show("ID_POPUP_LEAGUE_HEADER", "ID_POPUP_LEAGUE_INFO", PopupManager.PopupTypes.Information, 710);
	}

	public void OnShowBreakableBariersInfo()
	{
		PopupManager.PopupOptions options = new PopupManager.PopupOptions();
		options.imageId = "breakableBarriers";
		PopupManager.Show("ID_POPUP_TUTORIAL_BARRIERS_HEADER", "ID_POPUP_TUTORIAL_BARRIERS_DESCRIPTION", "ID_POPUP_OK", PopupManager.PopupTypes.Information, 710, options);
	}

	public void OnShowMinesInfo()
	{
		PopupManager.PopupOptions options = new PopupManager.PopupOptions();
		options.imageId = "mines";
		PopupManager.Show("ID_POPUP_TUTORIAL_MINES_HEADER", "ID_POPUP_TUTORIAL_MINES_DESCRIPTION", "ID_POPUP_OK", PopupManager.PopupTypes.Information, 710, options);
	}

	public void OnShowLasersInfo()
	{
		PopupManager.PopupOptions options = new PopupManager.PopupOptions();
		options.imageId = "lasers";
		PopupManager.Show("ID_POPUP_TUTORIAL_LASERS_HEADER", "ID_POPUP_TUTORIAL_LASERS_DESCRIPTION", "ID_POPUP_OK", PopupManager.PopupTypes.Information, 710, options);
	}
}
