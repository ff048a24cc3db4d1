/*
 * Runs the in-game pause popup: it fills labels and buttons for the current game mode, and handles
 * quitting, restarting and skipping the tutorial. Show sets the tutorial layout or, for other
 * modes, the level name and a restart button that only non-boss career levels get. Quitting goes
 * to the locker room directly, through a confirmation and a server abort for career boss levels,
 * or through the game mode's own race quit in endless mode. A tutorial skip sends a server event
 * and, on success, quits the same way as the back button.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Backend.Services;
using Backend.Model;


public class PauseScreen : ScreenBase {
	 

    [Header("Pause Screen")]
    public SettingsTabPanel settingsPanel;
    public RectTransform popupBg;

    [Header("Buttons")]
    public GameObject quitButton;
    public GameObject skipButton;
    public UIButtonBase restartButton;
    public Image ticketIcon;

    [Header("Labels")]
    public LocalizedText arenaLabel;
    public Text levelLabel;
    public LocalizedText bigLabel;

    Vector2 bgOrgSize = new Vector2();
    

	public override void Init() {
		base.Init();

        settingsPanel.Init();

		showing = false;

        // The original background size is kept so that each Show sizes from it; adding 100 to the
        // current size instead would make the popup grow every time it opens.
        bgOrgSize = popupBg.sizeDelta;
    }

	public override void Show(bool instant = false) {
		base.Show(instant);

        settingsPanel.Show(false);

        // In a tutorial level the popup offers skip and restart instead of quit, under a single
        // big title.
        if(LevelManager.exists && GameManager.CurrentGameMode == GameManager.GameModes.Tutorial) {
            quitButton.SetActive(false);
            skipButton.SetActive(true);

            restartButton.gameObject.SetActive(true);
            restartButton.disabled = false;

            arenaLabel.gameObject.SetActive(false);
            levelLabel.gameObject.SetActive(false);
            bigLabel.gameObject.SetActive(true);

            bigLabel.key = "ID_PLAY_TUTORIAL";

            // The background grows by 100 to fit the restart button row.
            popupBg.sizeDelta = bgOrgSize + new Vector2(0, 100);
            ticketIcon.gameObject.SetActive(false);
        } else {
            // Test mode forces career mode and calls SetCurrentLevel with all zeros, so the career
            // branch below has a current level to read.
            if (UIManager.isTestMode) {
                GameManager.CurrentGameMode = GameManager.GameModes.Career;
                CareerService.SetCurrentLevel(0,0,0);
            }
            arenaLabel.gameObject.SetActive(true);
            levelLabel.gameObject.SetActive(true);
            bigLabel.gameObject.SetActive(false);

            quitButton.SetActive(true);
            skipButton.SetActive(false);

            bool hasTicket = false;

            if (GameManager.CurrentGameMode == GameManager.GameModes.Career) {
                CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
                Debug.Log("level " + GameData.currLevelID);
                string arenaLoc = Localization.GetLocalizedString("ID_" + level.id.ToUpper() + "_NAME");
                string leagueLoc = Localization.GetLocalizedString("ID_LEAGUE_" + level.tierId.ToUpper() + "_HEADER");

                // The arena title is set as a key on the label, while the level line is text built
                // from two strings localized here: the level name and the league header.
                arenaLabel.key = "ID_" + level.arenaId + "_NAME";

                levelLabel.text = arenaLoc + " " + leagueLoc;
                // Only non-boss career levels offer a restart; it is shown but disabled when the
                // player has fewer than one league ticket.
                if (level.type != CareerModel.Level.Type.Boss) {
                    hasTicket = true;
                    ticketIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LeagueTicket_SMALL");
                    restartButton.disabled = UserService.User.GetLeagueTickets() < 1;
                }

			} else if (GameManager.CurrentGameMode == GameManager.GameModes.League) {
				arenaLabel.key = "ID_SOLRALIO_LEAGUE";
				levelLabel.text = Localization.GetLocalizedString("ID_SOLRALIO_DIVISION_" + TournamentService.CurrentDivisionIdx);
			
            }else if (GameManager.CurrentGameMode == GameManager.GameModes.Events) {
                EventsMetaDataModel.EventData data = EventsService.MetaData.GetEventById(EventsService.CurrentEventId);
                arenaLabel.key = "ID_EVENTS_HEADER";
                levelLabel.text = Localization.GetLocalizedString(data.title);
            } else if (GameManager.CurrentGameMode == GameManager.GameModes.Endless) {
                arenaLabel.gameObject.SetActive(false);
                levelLabel.gameObject.SetActive(false);
                bigLabel.gameObject.SetActive(true);

                bigLabel.key = "ID_LS_ENDLESS_HEADER";

            }

            // Modes that leave hasTicket false, including league, events and endless, hide restart
            // and keep the original background size.
            if (hasTicket) {
                restartButton.gameObject.SetActive(true);
                popupBg.sizeDelta = bgOrgSize + new Vector2(0, 100);
                ticketIcon.gameObject.SetActive(true);
            } else {
                restartButton.gameObject.SetActive(false);
                popupBg.sizeDelta = bgOrgSize;
                ticketIcon.gameObject.SetActive(false);
            }
		}
	}

    public override void Hide(bool instant = false) {
        base.Hide(instant);

        settingsPanel.Hide(false);
    }

    public override void OnClose() {
        // Returns the game state to Playing before the base close runs.
        GameManager.GameState = GameManager.State.Playing;
		base.OnClose();
	}

    public void OnBackToMainMenu() {
        bool leaveToLockerRoom = true;

        // This could be a boss fight. 
        if (GameManager.CurrentGameMode == GameManager.GameModes.Career) {
            CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
            // Boss levels ask for confirmation, and only a yes reaches QuitBossRace, so leaving is
            // left to that callback.
            if (level.type == CareerModel.Level.Type.Boss) {
                leaveToLockerRoom = false;
                PopupManager.PopupButtonData[] buttonData = new PopupManager.PopupButtonData[] {
                    new PopupManager.PopupButtonData("ID_POPUP_YES", QuitBossRace),
                    new PopupManager.PopupButtonData("ID_POPUP_NO")
                };

                PopupManager.Show("ID_POPUP_QUTI_CHAMPION_DUEL_HEADER", "ID_POPUP_QUTI_CHAMPION_DUEL_MESSAGE", buttonData, PopupManager.PopupTypes.Warning);
            }
        }

        if(GameManager.CurrentGameMode == GameManager.GameModes.Endless) {
            leaveToLockerRoom = false;
            QuitEndless();
        }

        // Reached directly for tutorial, league, events and non-boss career levels.
        if (leaveToLockerRoom) {
            LoadLoackerRoom();
        }
    }

    public void QuitBossRace() {
        Debug.Log("Quit boss race :: Sesion.id : " + GameData.session.id);
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("SESSION_ID", GameData.session.id);

        // The server is told of the abort by session ID; only on success is local career progress
        // updated from any returned careerData and the locker room loaded, while a failure only
        // logs the response.
        ServiceHelper.SendEventData("BOSS_ABORT", eventData, (bool success, LogEventResponse response) => {
            if (success) {

                if (response.ScriptData.GetGSData("result").ContainsKey("careerData")) {
                    CareerProgressionModelMapper.UpdateData(CareerService.Progression, response.ScriptData.GetGSData("result").GetGSData("careerData"));
                }
                LoadLoackerRoom();
            } else {
                Debug.LogError("Quit boss error : " + response.BaseData.JSON);
            }
        });
    }

    public void QuitEndless() {
        GameMode.Current.RaceQuit();
    }

    void LoadLoackerRoom() {
        AnalyticsManager.LevelQuit(GameData.currLevelID);

		AudioManager.SetChannelVolume(AudioManager.MusicChannel.Primary, 0.0f, 1f);
		LevelManager.UnloadLevel();
		// The handler is attached before loading so it is in place when the locker room reports
		// active; it detaches itself after showing the locker room screen once.
		LevelEvents.lockerRoomActiveEvent += OnLockerRoomActiveEvent;
		LevelManager.LoadLockerRoom();
    }

    public void OnRestart() {
        if(GameManager.CurrentGameMode == GameManager.GameModes.Tutorial) {
            AnalyticsManager.TutorialRestart(LevelManager.CurrentLevelId);
        }
		// Restart in any mode reloads the current level data; only tutorial restarts are reported
		// to analytics first.
		LevelManager.CurrentLevelData.ReloadLevel();
	}

    public void OnSkip() {
        PopupManager.PopupButtonData[] buttonData = new PopupManager.PopupButtonData[] {
            new PopupManager.PopupButtonData("ID_POPUP_YES", SkipConfirmed),
            new PopupManager.PopupButtonData("ID_POPUP_NO", SkipCanceled)
        };

        PopupManager.Show("ID_POPUP_TUTORIAL_SKIP_HEADER", "ID_POPUP_TUTORIAL_SKIP_DESCRIPTION", buttonData);
    }

    void SkipConfirmed() {
        // Both skip answers raise the background event with the sibling index one below this
        // screen's.
        UIEvents.InvokeBackgroundVisibilityEvent(true, transform.GetSiblingIndex() - 1);
        new LogEventRequest().SetEventKey("SKIP_TUTORIAL").Send((refreshResponse) => {

            if (refreshResponse.HasErrors) {
                Debug.LogError("Error skipping tutorial: " + refreshResponse.Errors.GetString("message"));
            } else {
                Debug.Log("SKIP_TUTORIAL Complete");
                // After the server accepts the skip, the endless tutorial is marked done locally,
                // and OnBackToMainMenu, still in tutorial mode, takes the plain locker room path.
                UserService.GetUser().tutorialModel.endlessTutorial = true;
                
                AnalyticsManager.TutorialSkip(GameData.currLevelID);
                OnBackToMainMenu();
            }
        });
    }

    void SkipCanceled() {
        UIEvents.InvokeBackgroundVisibilityEvent(true, transform.GetSiblingIndex() - 1);
    }

    private void OnLockerRoomActiveEvent(bool active) {
        UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen, true);
        LevelEvents.lockerRoomActiveEvent -= OnLockerRoomActiveEvent;
    }
}
