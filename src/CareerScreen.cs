/*
 * Drives the career screen, which switches between an arena panel and a level select panel and
 * uses a black fader image to cover transitions. CamAtCareer runs when the screen comes into view:
 * it picks which panel to show, restores the last arena from PlayerPrefs and fades the fader out.
 * Pressing play runs a chain of steps: PlayButtonClicked checks league tickets (offering an ad or
 * the store when there are none), OnShowTutorialPopup may show a tier tutorial, and PlayLevel
 * calls LoadLevel. From there GoBackToLockerRoom fades to black, TurnOnLockerRoom switches screens
 * while fading out, and AtLockerRoom saves the selection and loads the level. The loadLevel and
 * skipPlayMenu flags carry the chosen destination across these tween callbacks, and card dragging
 * stays disabled while popups are open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Model;
using static Backend.Services;
using DG.Tweening;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

public class CareerScreen : ScreenBase
{
    [Header("Career Screen")]
    public ArenaPanel arenaPanel;
    public LevelSelectPanel levelSelectPanel;
    public GameObject playButton;
    public Image blackFader;
    public GameObject bottomBar;

    [Header("Audio")]
    public AudioClip playLevelClip;

    [HideInInspector]
    public bool focusOnArenaSelector = false;

    /// <summary>
    /// The single fader tween in progress. It is killed before a new fade starts so two OnComplete
    /// callbacks cannot both run, and it is set back to null once a fade finishes.
    /// </summary>
    Tween fadeTween;
    /// <summary>
    /// Set by LoadLevel and read by TurnOnLockerRoom and AtLockerRoom to choose between starting a
    /// level and returning to the play menu. It is cleared at the end of AtLockerRoom and by the
    /// force-exit handler.
    /// </summary>
    bool loadLevel = false;
    List<LevelModel> newLevelsSeen = new List<LevelModel>();
    /// <summary>
    /// Set by OnBackToMainMenu so TurnOnLockerRoom opens the locker room screen instead of the play
    /// menu. Show resets it each time the screen opens.
    /// </summary>
    bool skipPlayMenu = false;
    
    /// <summary>
    /// Starts with the bottom bar, both panels and the fader hidden. CamAtCareer later turns on
    /// whichever of them are needed.
    /// </summary>
    public override void Init()
    {
        base.Init();
        bottomBar.SetActive(false);
        arenaPanel.Init();
        arenaPanel.showing = false;
        levelSelectPanel.Init();
        levelSelectPanel.showing = false;
        blackFader.gameObject.SetActive(false);
    }

    /// <summary>
    /// The instant argument is not forwarded; base.Show always gets false. Outside test mode this
    /// method does not call CamAtCareer itself.
    /// </summary>
    public override void Show(bool instant = false)
    {
        base.Show(false);
        bottomBar.SetActive(false);
        arenaPanel.showing = false;
        levelSelectPanel.showing = false;
        skipPlayMenu = false;

        if(UIManager.isTestMode)
        {
            CamAtCareer();
        }
    }

    /// <summary>
    /// Paired with OnDisable so the force-exit handler is attached only while this component is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        UIEvents.forceExitCareerScreen += OnForceExitEvent;
    }

    private void OnDisable()
    {
        UIEvents.forceExitCareerScreen -= OnForceExitEvent;
    }

    /// <summary>
    /// Drops any pending level load and hides both panels without running a fade, then reports that
    /// the arena was left.
    /// </summary>
    private void OnForceExitEvent()
    {
        UIManager.willLoadLevel = false;
        loadLevel = false;
        levelSelectPanel.showing = false;
        arenaPanel.showing = false;

        UIEvents.LeftArena();
    }

    public void CamAtCareer()
    {
        // A fade still in progress is killed and the fader is snapped to full black, so the
        // fade-out below always starts from opaque.
        if (fadeTween != null)
        {
            fadeTween.Kill();
            fadeTween = null;
            blackFader.color = Color.black;
        }

        // Level select stays open if it was already showing, or opens when returning from the
        // result screen unless focusOnArenaSelector asks for the arena view. For example, coming
        // back from ResultScreen with the flag false shows levels; with the flag true it shows the
        // arena panel.
        var showLevels = levelSelectPanel.showing || ((UIEvents.previousScreen == UIEvents.UIScreen.ResultScreen) && !focusOnArenaSelector);

        if (!showLevels)
        {
            arenaPanel.Show(false);
        }

        var lastArenaId = PlayerPrefs.GetString("lastSelectedArenaId", string.Empty);

        // A missing saved id, or one whose index comes back below zero, falls back to the last
        // arena in the progression. For example, with no saved id and 3 arenas, arenaIndex is 2.
        var curArenaIndex = !string.IsNullOrEmpty(lastArenaId) ? CareerService.GetArenaIndexById(lastArenaId) : -1;

        var arenaIndex = curArenaIndex < 0 ? (CareerService.Progression.arenas.Count - 1) : curArenaIndex;

        UIEvents.AtArena(arenaIndex, showLevels);       

        bottomBar.SetActive(true);

        if (showLevels)
        {
            levelSelectPanel.SetData(arenaIndex);
            levelSelectPanel.Show(false);
        }

        // Fades the black cover to transparent over 0.6 s; FadeGone then deactivates it.
        fadeTween = blackFader.DOFade(0f, 0.6f).OnComplete(FadeGone);

        // The flag works once per call and is cleared after it has been used above.
        focusOnArenaSelector = false;

        // On the first career visit the trainer dialogue is shown, the tutorial flag is set and
        // the career button stops flashing.
        if (!UserService.User.tutorialModel.careerTutorialViewed_v2)
        {
            UIManager.instance.menuTutorialManager.ShowDialogue(CrewMemberType.Trainer, "ID_DIALOG_T02_M13_V2", null);
            UserService.User.tutorialModel.SetFlag("careerTutorialViewed_v2", true);
            UiButtonHelper.SetButtonIsFlashing("CareerButton", false);
        }

    }

    void FadeGone()
    {
        blackFader.gameObject.SetActive(false);
        fadeTween = null;
    }

    /// <summary>
    /// Does something only when one of the two panels is showing. On the level select path, card
    /// dragging is turned off here and turned back on by whichever callback ends the flow: the
    /// popup close, a skipped or failed ad, the store closing, a ticket change, or PlayLevel.
    /// </summary>
    public void PlayButtonClicked()
    {
        if (levelSelectPanel.showing)
        {
            levelSelectPanel.cardHolder.dragEnabled = false;

            // With at least one league ticket the flow goes straight to the tier tutorial check.
            if (UserService.User.GetLeagueTickets() > 0)
            {
                OnShowTutorialPopup();
            }
            else
            {
                // With no tickets, an out-of-tickets popup offers a rewarded ad button and a store
                // button. Its close button routes to TicketPopupClosed.
                bool showAdButton = true;
                bool showTicketButton = true;

                List<PopupManager.PopupButtonData> buttonData = new List<PopupManager.PopupButtonData>();
                if(showAdButton)
                {
                    var buttonAdData = new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_TICKETS_PLAY_BUTTON", OnShowTicketAd);
                    buttonAdData.iconId = "adIcon";
                    buttonData.Add(buttonAdData);
                }
                if(showTicketButton)
                {
                    buttonData.Add(new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_TICKETS_GETTICKETS_BUTTON", OnShowTicketStore));
                }
                PopupManager.PopupOptions popupOptions = new PopupManager.PopupOptions
                {
                    showCloseButton = true,
                    closeAction = TicketPopupClosed,
                };

                PopupManager.Show("ID_POPUP_OUT_OF_LEAGUETICKETS_HEADER_V2", "ID_POPUP_OUT_OF_LEAGUETICKETS_MESSAGE_V2", buttonData.ToArray(), PopupManager.PopupTypes.Information, popupOptions);
            }
        }
        else if (arenaPanel.showing)
        {
            // On the arena panel, play opens the selected arena rather than a level.
            arenaPanel.OpenSelectedArena();
        }
    }

    void TicketPopupClosed()
    {
        levelSelectPanel.cardHolder.dragEnabled = true;
    }

    void OnShowTicketAd()
    {
        // Plays the rewarded video for this placement; the outcome arrives in HandleShowAdResult.
        AdManager.ShowVideo("oneTicketVideo", HandleShowAdResult);
    }

    void HandleShowAdResult(AdManager.AdResult result)
    {
        switch (result)
        {
            // After a finished ad a GET_TICKET_FOR_AD event with ticket type league is sent. Its
            // callback shows a confirmation naming the item, for example key
            // ID_ITEM_TICKETS_LEAGUE_1_NAME, and the OK button continues into OnShowTutorialPopup.
            // Dragging stays off on this path until PlayLevel turns it back on.
            case AdManager.AdResult.Finished:
                Dictionary<string, object> eventData = new Dictionary<string, object>();
                eventData.Add("TICKET_TYPE", "league");

                ServiceHelper.SendEventData("GET_TICKET_FOR_AD", eventData, (bool success, LogEventResponse response) =>
                {
                    string ticketItemId = "TICKETS_LEAGUE_1";
                
                    PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER", Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", new object[] { Localization.GetLocalizedString("ID_ITEM_"+ticketItemId+"_NAME") }), "ID_POPUP_OK", OnShowTutorialPopup, PopupManager.PopupTypes.Default);
                });
                
                break;
            case AdManager.AdResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                levelSelectPanel.cardHolder.dragEnabled = true;
                break;
            case AdManager.AdResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                levelSelectPanel.cardHolder.dragEnabled = true;
                break;
        }
    }

    /// <summary>
    /// Attaches two handlers, each of which detaches both, so whichever fires first (a ticket
    /// change or the store closing) ends the wait. Only then does the screen navigate to the store.
    /// </summary>
    void OnShowTicketStore()
    {
        UIEvents.closeStoreEvent += OnCloseStoreEvent;
        UserService.userLeagueTicketsChangedEvent += OnUserLeagueTicketsChanged;
        UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LiveTickets, null);
    }

    /// <summary>
    /// When tickets change, the shop is closed, dragging is restored and PlayButtonClicked runs
    /// again. If level select is still showing and a ticket is now held, that run goes on to the
    /// tutorial check.
    /// </summary>
    void OnUserLeagueTicketsChanged(int debit, int credit, int balance)
    {
        UIEvents.closeStoreEvent -= OnCloseStoreEvent;
        UserService.userLeagueTicketsChangedEvent -= OnUserLeagueTicketsChanged;

        UIManager.instance.shopPanel.OnClose();
        levelSelectPanel.cardHolder.dragEnabled = true;
        PlayButtonClicked();
    }

    /// <summary>
    /// Leaving the store without a ticket change detaches both handlers and restores dragging.
    /// </summary>
    void OnCloseStoreEvent()
    {
        UIEvents.closeStoreEvent -= OnCloseStoreEvent;
        UserService.userLeagueTicketsChangedEvent -= OnUserLeagueTicketsChanged;
        levelSelectPanel.cardHolder.dragEnabled = true;
    }

    void DifficultyPopupOk()
    {
        OnShowTutorialPopup();
    }

    void DifficultyPopupCanceled()
    {
        levelSelectPanel.cardHolder.dragEnabled = true;
    }

    /// <summary>
    /// Looks up the tier of CareerService.CurrentTierId. For Pro, Elite and Master it shows an
    /// image popup while the matching viewed field on tutorialModel is false, and the popup's OK
    /// leads to PlayLevel. Any other case calls PlayLevel directly.
    /// </summary>
    void OnShowTutorialPopup()
    {
        if (Backend.Service.CareerService.GetTier(CareerService.CurrentTierId) == Backend.Service.CareerService.Tier.Pro && !UserService.User.tutorialModel.careerProTierViewed)
        {
            UserService.User.tutorialModel.SetFlag("proTierTutorial", true);
            PopupManager.PopupOptions options = new PopupManager.PopupOptions
            {
                imageId = "breakableBarriers",
            };
            PopupManager.Show("ID_POPUP_TUTORIAL_BARRIERS_HEADER", "ID_POPUP_TUTORIAL_BARRIERS_DESCRIPTION", "ID_POPUP_OK", OnTutorialPopupDismissed, PopupManager.PopupTypes.Information, 710f, options);
        }
        else if (Backend.Service.CareerService.GetTier(CareerService.CurrentTierId) == Backend.Service.CareerService.Tier.Elite && !UserService.User.tutorialModel.careerEliteTierViewed)
        {
            UserService.User.tutorialModel.SetFlag("eliteTierTutorial", true);
            PopupManager.PopupOptions options = new PopupManager.PopupOptions
            {
                imageId = "mines",
            };
            PopupManager.Show("ID_POPUP_TUTORIAL_MINES_HEADER", "ID_POPUP_TUTORIAL_MINES_DESCRIPTION", "ID_POPUP_OK", OnTutorialPopupDismissed, PopupManager.PopupTypes.Information, 710f, options);
        }
        else if (Backend.Service.CareerService.GetTier(CareerService.CurrentTierId) == Backend.Service.CareerService.Tier.Master && !UserService.User.tutorialModel.careerLegendaryTierViewed)
        {
            UserService.User.tutorialModel.SetFlag("legendaryTierTutorial", true);
            PopupManager.PopupOptions options = new PopupManager.PopupOptions
            {
                imageId = "lasers",
            };
            PopupManager.Show("ID_POPUP_TUTORIAL_LASERS_HEADER", "ID_POPUP_TUTORIAL_LASERS_DESCRIPTION", "ID_POPUP_OK", OnTutorialPopupDismissed, PopupManager.PopupTypes.Information, 710f, options);
        }
        else
        {
            PlayLevel();
        }
    }

    void OnTutorialPopupDismissed()
    {
        PlayLevel();
    }

    /// <summary>
    /// Goes ahead only if a progression entry exists for the current level or
    /// Defines.ignoreLevelLock is set. Boss levels load only when UIManager.isLive is true, while
    /// other levels always load. The play clip sounds whenever the first check passes, even if a
    /// boss level did not load, and dragging is restored in every case.
    /// </summary>
    void PlayLevel()
    {
        if (CareerService.GetLevelProgression(CareerService.CurrentArenaId, CareerService.CurrentTierId, CareerService.CurrentLevelId) != null ||
            Defines.ignoreLevelLock)
        {
            
            if (CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex).type == CareerModel.Level.Type.Boss)
            {
                if (UIManager.isLive)
                {
                    LoadLevel();
                }
            }
            else
            {
                LoadLevel();
            }
            AudioManager.PlayUIClip(playLevelClip, 1f);
        }
        
        levelSelectPanel.cardHolder.dragEnabled = true;
    }

    /// <summary>
    /// Marks the load both locally and on UIManager before fading, so the fade callbacks route to
    /// the locker room and level load.
    /// </summary>
    public void LoadLevel()
    {
        NotificationManager.DismissAllNotifications();
        loadLevel = true;
        UIManager.willLoadLevel = true;
        GoBackToLockerRoom();
    }

    /// <summary>
    /// Kills any running fade, then shows the fader and fades it to opaque over 1 s, ending in
    /// TurnOnLockerRoom.
    /// </summary>
    void GoBackToLockerRoom()
    {
        if (fadeTween != null)
        {
            fadeTween.Kill();
            fadeTween = null;
        }
            
        if (fadeTween == null)
        {
            blackFader.gameObject.SetActive(true);
            fadeTween = blackFader.DOFade(1f, 1f).OnComplete(TurnOnLockerRoom);
        }
    }

    /// <summary>
    /// Runs at full black: it reports leaving the arena and starts a 0.6 s fade-out that ends in
    /// AtLockerRoom.
    /// </summary>
    void TurnOnLockerRoom()
    {
        UIEvents.LeftArena();
        fadeTween = blackFader.DOFade(0f, 0.6f).OnComplete(AtLockerRoom);

        // A level load or a main-menu exit opens the locker room screen. Otherwise base.OnClose is
        // called, skipping this class's override, and the camera moves to the play menu.
        if (loadLevel || skipPlayMenu)
        {
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
        }
        else
        {
            base.OnClose();
            UIManager.instance.playMenu.CamAtPlayMenu();
        }



    }

    /// <summary>
    /// Runs once the fade-out finishes: it clears the level image cache and hides the fader before
    /// any level is loaded.
    /// </summary>
    void AtLockerRoom()
    {
        LevelSelectPanel.ClearImageCache();
        blackFader.gameObject.SetActive(false);

        if (loadLevel)
        {
            CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);

            // Unlock is checked again here, and a locked level stops the load unless the lock is
            // ignored.
            if (!CareerService.IsLevelUnlocked(CareerService.CurrentArenaId, CareerService.CurrentTierId, CareerService.CurrentLevelId) && !Defines.ignoreLevelLock)
            {
                return;
            }

            // Saves the choice; CamAtCareer reads lastSelectedArenaId on the next visit.
            PlayerPrefs.SetString("lastSelectedArenaId", level.arenaId);
            PlayerPrefs.SetString("lastSelectedTierId", level.tierId);
            PlayerPrefs.SetString("lastSelectedLevelId", level.id);

            PlayerPrefs.Save();

            if (!UIManager.isTestMode)
            {
                GameManager.CurrentGameMode = GameManager.GameModes.Career;
                // A boss card loads the progression's currentLevelId instead of its own id; any
                // other level loads its own id.
                string levelId = level.type != CareerModel.Level.Type.Boss ? level.id : CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id).currentLevelId;
                UIManager.LoadLevel(levelId, 0.4f);
            }
        }
        
        loadLevel = false;
    }

    /// <summary>
    /// Back navigation. From level select it returns to the arena panel, but does nothing while the
    /// leaderboard is open. From the arena panel it hides both panels and fades out; with
    /// skipPlayMenu false, that ends at the play menu.
    /// </summary>
    public override void OnClose()
    {
        if (levelSelectPanel.showing)
        {
            if (levelSelectPanel.leaderboard.showing)
            {
                return;
            }

            levelSelectPanel.showing = false;
            arenaPanel.showing = true;
            LevelSelectPanel.ClearImageCache();
        }
        else
        {
            levelSelectPanel.showing = false;
            arenaPanel.showing = false;
            GoBackToLockerRoom();
        }
    }

    /// <summary>
    /// Same exit as OnClose from the arena panel, but skipPlayMenu makes it end at the locker room
    /// screen.
    /// </summary>
    public void OnBackToMainMenu()
    {
        skipPlayMenu = true;
        levelSelectPanel.showing = false;
        arenaPanel.showing = false;
        GoBackToLockerRoom();        
    }

    /// <summary>
    /// Records the screen visit for analytics before showing the career info popup.
    /// </summary>
    public void OnShowInfo()
    {
        AnalyticsManager.ScreenVisit("InfoPopup_Career");
        PopupManager.Show("ID_POPUP_CAREER_HEADER", "ID_POPUP_CAREER_INFO", PopupManager.PopupTypes.Information, 710f);
    }

}
