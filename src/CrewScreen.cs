/*
 * Shows the crew screen for one selected crew member. When the crew service reports new data,
 * CrewDataGathered caches the crew by member ID, refreshes the top and bottom bars and then calls
 * OnCrewMemberChanged for the remembered member, or for the bottom bar's member at selectedIndex.
 * OnCrewMemberChanged reads that member's model and decides which overlay panels and which of the
 * two mission buttons appear. Per-member tutorial dialogues show only while a flag on the user's
 * tutorial model is unset, and the code sets that flag when it shows the dialogue. The static
 * crewFullScreenPanelShowing records whether an overlay panel currently covers the screen.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// CrewScreen class.
/// </summary>
public class CrewScreen : ScreenBase
{
	/// <summary>
	/// Static, so every instance shares it. It is reset to false on each member change and set true
	/// by whichever reward, away, send or shuttle panel is then shown.
	/// </summary>
	public static bool crewFullScreenPanelShowing = false;

	[Header("Sub Screens")]
	public CrewTopBar topBar;
	public CrewBottomBar bottomBar;
	public SendCrewOnMissionPanel sendOnMissionPanel;
	public MissionRewardPanel missionRewardPanel;
	public AwayOnMissionPanel awayOnMissionPanel;
	public ShuttlePanel shuttlePanel;

	[Header("Buttons")]
	public TextButton missionButton1;
	public TextButton missionButton2;

	[Header("Data")]
	public CrewStyleData[] crewStyleData;
    // Holds the data (level, exp to level for each member)
	private Dictionary<string, Backend.Model.CrewMemberModel> crewData;
	/// <summary>
	/// Stays null until the first member change. While it is null, CrewDataGathered falls back to
	/// the bottom bar's member at selectedIndex.
	/// </summary>
	private string currentMemberID;

	// Keep track of our previously selected index so that our behaviour is persistent.
	private int selectedIndex = 0;

	private void OnEnable ()
	{
		// Subscriptions follow the enabled state, so a disabled screen reacts to neither member
		// changes nor crew data updates.
		UIEvents.crewMemberChanged += OnCrewMemberChanged;
		Backend.Services.CrewService.crewDataUpdatedEvent += OnCrewDataUpdated;
	}

	private void OnDisable ()
	{
		UIEvents.crewMemberChanged -= OnCrewMemberChanged;
		Backend.Services.CrewService.crewDataUpdatedEvent -= OnCrewDataUpdated;
	}

	public override void Init ()
	{
		base.Init ();

		topBar.Init();
		topBar.showing = false;
		bottomBar.Init();
		// Hands the kept index to the bottom bar so it starts on the previously selected member.
		bottomBar.startIndex = selectedIndex;
		bottomBar.showing = false;
		sendOnMissionPanel.Init();
		sendOnMissionPanel.showing = false;
		awayOnMissionPanel.Init();
		awayOnMissionPanel.showing = false;
		shuttlePanel.Init();
		shuttlePanel.showing = false;

        // Publishes the inspector style data to the static CrewStyleDataModel, which ShuttlePanel
        // reads through GetDataByMemberID.
        CrewStyleDataModel.data = crewStyleData;
	}

    public override void CleanUp()
    {
        base.CleanUp();

        // ShuttlePanel.CleanUp removes the shuttle-change handler that its Init added.
        shuttlePanel.CleanUp();
    }

	public void OnCrewDataUpdated()
	{
		CrewDataGathered();
	}

	public void CrewDataGathered()
	{
		// Replaces the whole cache. Later lookups index it by currentMemberID, and a Dictionary
		// indexer throws KeyNotFoundException for an ID it lacks.
		crewData = Backend.Services.CrewService.GetCrew();

		bottomBar.UpdateData();

		topBar.showing = true;
		topBar.UpdateData();

		// Re-applying the stored member keeps the user's selection across data refreshes.
		if (currentMemberID != null)
		{
			OnCrewMemberChanged(currentMemberID);
		}
		else
		{
			OnCrewMemberChanged(Backend.Service.CrewService.GetMemberIDFromMember(bottomBar.GetCrewMemberByIdx(selectedIndex)));
		}
	}

	public override void Show (bool instant = false)
	{
		// Outside test mode this override does not call base.Show itself; the public
		// CamAtCrewMember does.
		CrewDataGathered();

        if (UIManager.isTestMode == true)
        {
            CamAtCrewMember();
        }
    }

	public void CamAtCrewMember()
    {
        base.Show();
    }

	public override void OnClose ()
	{
		// The send panel is hidden explicitly before the base close runs.
		sendOnMissionPanel.showing = false;
		base.OnClose ();
	}

	private void OnCrewMemberChanged (string memberID)
	{
		// Cleared first; each branch below that shows an overlay sets it back to true.
		crewFullScreenPanelShowing = false;

		currentMemberID = memberID;

		UnityEngine.Debug.Log("CrewScreen :: OnCrewMemberChanged :: currentMemberID " + currentMemberID);
        var currentCrewModel = crewData[currentMemberID];

        // Runs the tutorial check before the panels are chosen, so a first visit to a member type
        // can open its intro dialogue.
        CheckForTutorialization();

        // A null inventory counts the same as an empty one: no rewards to claim.
        bool haveInventorys = currentCrewModel.inventory != null && currentCrewModel.inventory.Length > 0;

        bool isOnMission = currentCrewModel.onMission;
        bool showingSendOnMission = false;
        bool showingAwayOnMission = false;

        // A member who is on a mission or holds unclaimed rewards gets no mission buttons, because
        // a reward or away panel is shown over them instead.
        if (currentCrewModel.onMission || haveInventorys)
        {
            showingAwayOnMission = false;
            showingSendOnMission = false;

            SetButtonVisibility(false);
        }
        else
        {
            SetButtonVisibility(true);
        }

		if (showingSendOnMission)
		{
			crewFullScreenPanelShowing = true;
			sendOnMissionPanel.SetData(currentMemberID, 1);
		}
		sendOnMissionPanel.showing = showingSendOnMission;

		if (showingAwayOnMission)
        {
			crewFullScreenPanelShowing = true;
        }

        if (haveInventorys)
		{
			crewFullScreenPanelShowing = true;
			// Pending rewards feed the reward panel; otherwise its events are cleared. A member on
			// a mission who also holds inventory gets both panels shown.
			missionRewardPanel.SetData(currentCrewModel.inventory);
        }
        else
        {
            missionRewardPanel.ClearEvents();
        }
        missionRewardPanel.showing = haveInventorys;

		if (isOnMission)
		{
			crewFullScreenPanelShowing = true;
			awayOnMissionPanel.SetData(currentMemberID);
        }
        else
        {
            awayOnMissionPanel.ClearEvents();
        }
        awayOnMissionPanel.showing = isOnMission;

        //Check to see if a N for new content for the trail should show for the current member
        if (currentCrewModel.isRecentlyUnlockedContent && !String.IsNullOrEmpty(currentCrewModel.trailUnlockedID))
        {
            // Clears the marker on the cached model and reports the trail ID as seen, so this
            // member does not raise the new-content mark again.
            currentCrewModel.isRecentlyUnlockedContent = false;
            Backend.Services.HighlightTrailService.SetHaveSeenNotification(currentCrewModel.trailUnlockedID);
            currentCrewModel.trailUnlockedID = String.Empty;
        }

        UpdateNewContentMarkerOnButtons();
	}

	public void OnCloseAwayOnMissionPanel()
	{
		awayOnMissionPanel.showing = false;
		// Closing either overlay brings the mission buttons back, with their visibility recomputed
		// for the current member.
		SetButtonVisibility(true);
	}

	public void OnCloseMissionRewardPanel()
	{
		missionRewardPanel.showing = false;
		SetButtonVisibility(true);
	}

	public void OnToggleShuttlePanel()
	{
		// The full-screen flag mirrors the shuttle panel's new state.
		shuttlePanel.showing = !shuttlePanel.showing;

		if(shuttlePanel.showing)
			crewFullScreenPanelShowing = true;
		else
			crewFullScreenPanelShowing = false;
	}

	public void OnToggleSendOnMissionScreen(int buttonId)
	{
		UpdateNewContentMarkerOnButtons();

		// Toggles only for the same page. For example, with the panel showing page 1, button 1
		// closes it, while button 0 keeps it open and switches to page 0.
		bool newShowingSendOnMission = !(sendOnMissionPanel.showing && sendOnMissionPanel.pageId == buttonId);

		// An ID of -1 always closes the panel.
		if (buttonId == -1) // we have a mission already
		{
			newShowingSendOnMission = false;
		}

		if (newShowingSendOnMission == true)
		{
			crewFullScreenPanelShowing = true;
			sendOnMissionPanel.SetData(currentMemberID, buttonId);

			Backend.Model.UserTutorialModel tutorial = Backend.Services.UserService.User.tutorialModel;

            // The first opening of a member type's mission panel shows its dialogue and sets the
            // matching flag. For the trainer, button 0 and the other buttons have separate flags.
            switch (currentlySelectedCrewMember)
            {
                case CrewMemberType.Trainer:
                    if (buttonId == 0)
                    {
                        if (!tutorial.trainerMissions2TutorialViewed_v2)
                        {
                            UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                                "ID_DIALOG_T02_M18_V2",
                                null);

                            tutorial.SetFlag("trainerMissions2TutorialViewed_v2", true);
                        }
                    }
                    else
                    {
                        if (!tutorial.trainerMissionsTutorialViewed_v2)
                        {

                            UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                                "ID_DIALOG_T02_M05_V2",
                                null);

                            tutorial.SetFlag("trainerMissionsTutorialViewed_v2", true);
                        }
                    }
                    break;
                case CrewMemberType.Loot:
                    if (!tutorial.grootMissionsTutorialViewed_v2)
                    {
                        UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                                "ID_DIALOG_T02_M12_V2",
                                null);

                        tutorial.SetFlag("grootMissionsTutorialViewed_v2", true);
                    }
                    break;
                case CrewMemberType.Boost:
                    if (!tutorial.boosterMissionsTutorialViewed_v2)
                    {
                        UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                                 "ID_DIALOG_T02_M16_V2",
                                 null);

                        tutorial.SetFlag("boosterMissionsTutorialViewed_v2", true);
                    }
                    break;
                case CrewMemberType.Vanity:
                    if (!tutorial.vanityMissionsTutorialViewed_v2)
                    {
                        UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                            "DESCRIBING VANITY MISSIONS!",
                            null);

                        tutorial.SetFlag("vanityMissionsTutorialViewed_v2", true);
                    }
                    break;
            }

            // Run again so the mission-button flashing reflects the flags just set.
            CheckForTutorialization();

		}
		else
		{
			crewFullScreenPanelShowing = false;
		}

		sendOnMissionPanel.showing = newShowingSendOnMission;
	}

	public void ShowInfo()
	{
		AnalyticsManager.ScreenVisit("InfoPopup_CrewScreen");
		PopupManager.Show("ID_POPUP_CREW_HEADER", "ID_POPUP_CREW_INFO", PopupManager.PopupTypes.Information, 710f);
	}

	/// <summary>
	/// Button two is visible by default for every member type, while button one appears only for
	/// the trainer once the user's level reaches the unlock level. For example, level 5 against an
	/// unlock level of 8 hides it. Types without a case keep empty text.
	/// </summary>
	private void SetButtonVisibility (bool value)
	{
		var member = Backend.Service.CrewService.GetMemberFromID(currentMemberID);

		var buttonOneVisibility = false;
		var buttonTwoVisibility = true;
		var buttonOneText = string.Empty;
		var buttonTwoText = string.Empty;

		switch (member)
		{
			case CrewMemberType.None:
				break;

			case CrewMemberType.Andre:
				break;

			case CrewMemberType.Trainer:
				buttonOneText = "ID_CREW_GET_POWERUPS";
				buttonTwoText = "ID_CREW_UPGRADES";
				buttonOneVisibility = Backend.Services.UserService.User.stats.level >= Backend.Services.UserService.User.tutorialModel.trainerPowerUpMissionUnlockLevel;
				break;

			case CrewMemberType.Energy:
				break;

			case CrewMemberType.Loot:
				buttonTwoText = "ID_CREW_GET_LOOT_CRATES";
				break;
			case CrewMemberType.Boost:
				buttonTwoText = "ID_CREW_GET_SCORE_BOOSTERS";
				break;

			case CrewMemberType.Vanity:
				break;

			default:
				break;
		}

		// Text is set only on buttons that will be shown.
		if (value)
		{
			if (buttonOneVisibility == true)
			{
				missionButton1.SetText(buttonOneText);
			}
		}

		if (value)
		{
			if (buttonTwoVisibility == true)
			{
				missionButton2.SetText(buttonTwoText);
			}
		}

		// Passing false hides both buttons whatever the member type.
		missionButton1.gameObject.SetActive(value && buttonOneVisibility);
		missionButton2.gameObject.SetActive(value && buttonTwoVisibility);

        if (value)
        {
            UpdateNewContentMarkerOnButtons();
        }
    }

    public void UpdateNewContentMarkerOnButtons()
    {
        Debug.Log("UpdateNewContentMarkerOnButtons");

        // Both buttons carry the same per-member new-mission flag.
        missionButton1.haveNewContent = crewData[currentMemberID].haveNewMissionContent;
        missionButton2.haveNewContent = crewData[currentMemberID].haveNewMissionContent;

        bottomBar.RefreshNewContentIcons();
    }

    public CrewMemberType currentlySelectedCrewMember
    {
        get
        {
            // The type is looked up again from the ID on every read, so it always matches
            // currentMemberID.
            return Backend.Service.CrewService.GetMemberFromID(currentMemberID);
        }
    }

    /// <summary>
    /// After a member type's intro has been viewed, the method flashes mission buttons whose
    /// mission tutorial is still unseen. On the first visit it sets the intro flag and then opens
    /// the dialogue; that dialogue's dismissal calls this method again, which now takes the viewed
    /// branch and sets the flashing.
    /// </summary>
    private void CheckForTutorialization()
    {
        var tutorial = Backend.Services.UserService.User.tutorialModel;

        switch (currentlySelectedCrewMember)
        {
            case CrewMemberType.Trainer:
                if (tutorial.trainerTutorialViewed_v2)
                {
                    UiButtonHelper.SetButtonIsFlashing("SendCrewOnMissionButton2", !tutorial.trainerMissionsTutorialViewed_v2);
                    // Button 1 flashes only once the user's level reaches the power-up mission
                    // unlock level, the same rule that makes it visible.
                    UiButtonHelper.SetButtonIsFlashing("SendCrewOnMissionButton1", !tutorial.trainerMissions2TutorialViewed_v2 && Backend.Services.UserService.User.stats.level >= tutorial.trainerPowerUpMissionUnlockLevel);
                }

                if (!tutorial.trainerTutorialViewed_v2)
                {
                    // The flag is set before the dialogue opens, so the re-entry from the
                    // dismissal callback cannot show it twice.
                    tutorial.SetFlag("trainerTutorialViewed_v2", true);

                    UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                        "ID_DIALOG_T02_M04_V2",
                        InitialTutorialDialogueDismissied);
                }

                // The trainer's bar button stops flashing on every check; the other types clear
                // theirs only on their first visit.
                UiButtonHelper.SetButtonIsFlashing("trainerButton", false);
                break;
            case CrewMemberType.Loot:

                if (tutorial.grootTutorialViewed_v2)
                {
                    UiButtonHelper.SetButtonIsFlashing("SendCrewOnMissionButton2", !tutorial.grootMissionsTutorialViewed_v2);
                }

                if (!tutorial.grootTutorialViewed_v2)
                {
                    tutorial.SetFlag("grootTutorialViewed_v2", true);

                    UiButtonHelper.SetButtonIsFlashing("grootButton", false);

                    UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                        "ID_DIALOG_T02_M11_V2",
                        InitialTutorialDialogueDismissied);
                }
                break;
            case CrewMemberType.Boost:

                if (tutorial.boosterTutorialViewed_v2)
                {
                    UiButtonHelper.SetButtonIsFlashing("SendCrewOnMissionButton2", !tutorial.boosterMissionsTutorialViewed_v2);
                }

                if (!tutorial.boosterTutorialViewed_v2)
                {
                    tutorial.SetFlag("boosterTutorialViewed_v2", true);

                    UiButtonHelper.SetButtonIsFlashing("boosterButton", false);

                    UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                        "ID_DIALOG_T02_M15_V2",
                        InitialTutorialDialogueDismissied);
                }
                break;
            case CrewMemberType.Vanity:

                if (tutorial.vanityTutorialViewed_v2)
                {
                    UiButtonHelper.SetButtonIsFlashing("SendCrewOnMissionButton2", !tutorial.vanityMissionsTutorialViewed_v2);
                }

                if (!tutorial.vanityTutorialViewed_v2)
                {
                    tutorial.SetFlag("vanityTutorialViewed_v2", true);

                    UiButtonHelper.SetButtonIsFlashing("vanityButton", false);

                    UIManager.instance.menuTutorialManager.ShowDialogue(currentlySelectedCrewMember,
                        "DESCRIBING VANITY!",
                        InitialTutorialDialogueDismissied);
                }
                break;
        }
    }

    private void InitialTutorialDialogueDismissied()
    {
        Debug.Log("InitialTutorialDialogueDismissied :: " + currentlySelectedCrewMember);

        // Re-evaluates the flashing now that the intro flag is set.
        CheckForTutorialization();
    }
}
