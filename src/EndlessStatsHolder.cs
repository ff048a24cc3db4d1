/*
 * Panel for endless mode that shows the high score and opens the endless missions panel or the
 * leaderboards popup. Each of these sits behind a maintenance check that shows a warning popup
 * instead. Show refreshes the high score before activating the panel, and opening missions may
 * first queue one-time tutorial dialogue.
 */
using UnityEngine;
using static Backend.Services;
using Backend.Model;
using System.Collections.Generic;


public class EndlessStatsHolder : MonoBehaviour
{
	public EndlessMissionsPanel endlessMissionsPanel = null;
	public EndlessLeaderboardsPopup endlessLeaderboardsPopup = null;
	public HighScoreHolder highscoreHolder;

	public void Init()
	{
		endlessLeaderboardsPopup.Init();
	}

	public void Show()
	{
		// The score is refreshed before activation so the value is already set when the panel
		// appears.
		highscoreHolder.UpdateData();
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnShowEndlessMissions()
	{
		if (SettingsService.IsGameFunctionInMaintenance("endlessMissions"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("endlessMissions");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			// Endless Missions tutorial dialog
			List<string> tempEndlessMissionsTutorial = null;
			// The list is created only when a dialog is queued, and each tutorial's flag is set as
			// it is queued, so it plays once. E.g. a first visit at or above the daily letters
			// unlock level queues all three lines into one dialogue.
			if(!UserService.User.tutorialModel.endlessMissionsTutorialViewed_v2)
			{
				if(tempEndlessMissionsTutorial == null)
				{
					tempEndlessMissionsTutorial = new List<string>();
				}
				tempEndlessMissionsTutorial.Add("ID_DIALOG_T02_M01_V2");
				tempEndlessMissionsTutorial.Add("ID_DIALOG_T02_M02_V2");
				UserService.User.tutorialModel.SetFlag("endlessMissionsTutorialViewed_v2", true);
				UiButtonHelper.SetButtonIsFlashing("endlessMissions", false);
			}

			// daily letters tutorial that should appear after the endless mission tutorial
			if(UserService.User.stats.level >= UserService.User.tutorialModel.dailyLettersUnlockLevel && !UserService.User.tutorialModel.dailyLettersTutorialViewed_v2)
			{
                if(tempEndlessMissionsTutorial == null)
                {
                    tempEndlessMissionsTutorial = new List<string>();
                }
                tempEndlessMissionsTutorial.Add("ID_DIALOG_T02_M09_V2");
                UserService.User.tutorialModel.SetFlag("dailyLettersTutorialViewed_v2", true);
                UiButtonHelper.SetButtonIsFlashing("endlessMissions", false);
            }

            // Dialogue is shown only when something was queued, and the missions panel is shown in
            // either case.
            if(tempEndlessMissionsTutorial != null && tempEndlessMissionsTutorial.Count > 0)
            {
                UIManager.instance.menuTutorialManager.ShowDialogue(CrewMemberType.Trainer, tempEndlessMissionsTutorial.ToArray());
            }

            endlessMissionsPanel.Show();
		}
	}

	public void OnShowEndlessLeaderboards()
	{
		if (SettingsService.IsGameFunctionInMaintenance("endlessLeaderboards"))
		{
			var maintenance = SettingsService.GetMaintenanceModelOfType("endlessLeaderboards");
			PopupManager.Show(maintenance.GetHeader(), maintenance.GetMessage(), PopupManager.PopupTypes.Warning);
		}
		else
		{
			endlessLeaderboardsPopup.Show();
		}
	}

}
