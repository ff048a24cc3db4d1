/*
 * Drives the tournament screen. Show either applies a debug state or asks the tournament service
 * for data, and its ProgressionLoaded callback picks a TournamentState. Setting state chooses a
 * subscreen, and setting subScreen fills and toggles the three child screens and the bottom bar.
 * Server messages, resuming from suspension, rank loads and popup closes all reload through that
 * same callback. Qualifying clears the opponent ids, fades to black, returns to the locker room
 * and then loads the league level. Event handlers are attached in Show and detached in Hide.
 */
using Backend;
using DG.Tweening;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameSparks.Api.Messages;

public class TournamentScreen : ScreenBase
{
    public enum TournamentState
    {
        None, NeverStarted, QualifyForNextSeason, WaitingForQualification, InSeason
    }
    public enum TournamentSubScreens
    {
        None, QualificationScreen, TournamentBoardScreen, PrepareForNextSeasonScreen
    }
    public enum TournamentPopups
    {
        None, TrophyRewards, TrophyRewarded, Ghozts, DivisionBonuses, SeasonRewards
    }

    [Header("Tournament Screen")]
    public TournamentBottomBar bottomBar;
    public Image blackFader;

    [Header("Subscreens")]
    public TournamentQualificationScreen qualificationScreen;
    public TournamentBoardScreen boardScreen;
    public TournamentPrepareForNextSeasonScreen prepareForNextSeasonScreen;

    [Header("Popups")]
    public SOLRALIOMyGhoztsPopup myGhoztsPopup;
    public SOLRALIODivBonusesPopup bonusPopup;
    public SOLRALIOSeasonRewardsPopup seasonRewardsPopup;
    public SOLRALIOTrophyRewardPopup trophyRewardPopup;
    public SOLRALIOTrophyRewardedPopup trophyRewaredPopup;

    [Header("Debug")]
    public TournamentState testState;
    [Range(0, 4)]
    public int qualificationTestCase;

    /// <summary>
    /// Copied into QualificationData.animateBadge for the QualifyForNextSeason state.
    /// </summary>
    public bool animate;

    [HideInInspector]
	public bool needToShowAdvancedTierPopup;

    /// <summary>
    /// Set by LoadLevel and read and cleared in AtLockerRoom, so only a fade started for qualifying
    /// loads a level.
    /// </summary>
    bool loadLevel;
    /// <summary>
    /// Non-null while the fade to the locker room runs, so GoBackToLockerRoom ignores repeated
    /// calls.
    /// </summary>
    Tween fadeTween;
    TournamentState m_state;
    TournamentSubScreens m_subScreen;

    public override void Init()
    {
        base.Init();

        qualificationScreen.Init();
        boardScreen.Init();
        prepareForNextSeasonScreen.Init();
        // Requalifying from the ghozts popup takes the same path as the main qualify button.
        myGhoztsPopup.requalifyCallback = OnQualify;
        myGhoztsPopup.Init();
        bonusPopup.Init();
        seasonRewardsPopup.Init();

        trophyRewardPopup.Init();
        // Refreshing from the trophy reward popup reloads progression through ProgressionLoaded.
        trophyRewardPopup.RefreshListCallback = OnRefreshProgressData;

        trophyRewaredPopup.Init();
        // Sets the close callback to reload data; ShowAdvancedTierPopup later overwrites it
        // depending on its argument.
        trophyRewaredPopup.closeCallback = OnTrophyRewardedPopupClosed;
    }


    public override void CleanUp()
    {
        base.CleanUp();
        qualificationScreen.CleanUp();
        boardScreen.CleanUp();
        prepareForNextSeasonScreen.CleanUp();
        myGhoztsPopup.CleanUp();
        bonusPopup.CleanUp();
        seasonRewardsPopup.CleanUp();
        trophyRewardPopup.CleanUp();
        trophyRewaredPopup.CleanUp();
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        // This debug branch loads nothing and starts no fade-out, so the fader keeps whatever
        // alpha it has.
        if(testState != TournamentState.None)
        {
            state = testState;
        }
        else
        {
            Debug.Log("<color=#00ff00>Services.TournamentService.tournamentState : </color>" + Services.TournamentService.tournamentState);
            // Only the third argument differs; it is true when progression has not yet been
            // loaded.
            if (Services.TournamentService.ProgressionLoaded)
            {
                Services.TournamentService.LoadTournamentData(ProgressionLoaded, true, false, true);
            }
            else
            {
                Services.TournamentService.LoadTournamentData(ProgressionLoaded, true, true, true);
            }
        }

        // Removing before adding keeps repeated Show calls from subscribing the handler twice.
        Services.MessageService.tournamentMessage -= OnTournamentMessage;
        Services.MessageService.tournamentMessage += OnTournamentMessage;

        GameEvents.gameStateEvent -= OnGameStateChanged;
        GameEvents.gameStateEvent += OnGameStateChanged;
        // The tutorial dialogue plays once: the flag is stored and the league button stops
        // flashing.
        if (!Services.UserService.User.tutorialModel.leagueTutorialViewed_v2)
        {
            UIManager.instance.menuTutorialManager.ShowDialogue(CrewMemberType.Trainer, "ID_DIALOG_T02_M17_V2");
            Services.UserService.User.tutorialModel.SetFlag("leagueTutorialViewed_v2", true);
            UiButtonHelper.SetButtonIsFlashing("LeagueButton", false);
        }
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
		
        qualificationScreen.Hide(false);
        prepareForNextSeasonScreen.Hide(false);
        boardScreen.Hide(false);

        // Detaches every handler Show attached, plus the GameSparks availability handler that
        // OnGameStateChanged may have added.
        Services.MessageService.tournamentMessage -= OnTournamentMessage;
        GameEvents.gameStateEvent -= OnGameStateChanged;
        GS.GameSparksAvailable -= OnGameSparksAvailable;
    }

    /// <summary>
    /// Maps service data to a screen state. If the service is in season, a new player with an
    /// active season gets NeverStarted; an empty instanceID gets QualifyForNextSeason; otherwise
    /// the board is loaded and BoardLoaded picks InSeason. Any other service state gives
    /// WaitingForQualification. On failure nothing changes and the fader stays up.
    /// </summary>
    void ProgressionLoaded(bool success)
	{
		if (success)
		{
            Backend.Model.TournamentProgressionModel progression = Services.TournamentService.progression;
			if (Services.TournamentService.tournamentState == Backend.Service.TournamentService.TournamentState.InSeason)
			{
                if (progression.isNewPlayer && Services.TournamentService.season.isActive)
                {
                    state = TournamentState.NeverStarted;
                    UnFade();
                }
                else
                {
                    /// If we are waiting for qualification
                    if (string.IsNullOrEmpty(progression.instanceID))
					{
						state = TournamentState.QualifyForNextSeason;
						UnFade();
					}
					else
					{
						Services.TournamentService.LoadTournamentBoardData(BoardLoaded);
					}
				}
			}
			else
			{
				state = TournamentState.WaitingForQualification;
				UnFade();
			}
		}
	}

    void BoardLoaded(bool success)
    {
        // The board state is set even when loading failed.
        state = TournamentState.InSeason;
        UnFade();
    }

	void UnFade ()
	{
		// An inactive fader starts no tween, so FaderFaded does not run and any pending advanced
		// tier popup stays pending.
		if (blackFader.gameObject.activeInHierarchy)
		{
			blackFader.DOFade (0f, 0.6f).OnComplete(FaderFaded);
		}
    }

	void FaderFaded ()
	{
		if(needToShowAdvancedTierPopup)
		{
			ShowAdvancedTierPopup();
			needToShowAdvancedTierPopup = false;
		}
	}
    public void ShowInfo()
    {
        AnalyticsManager.ScreenVisit("InfoPopup_Tournament");
        PopupManager.Show("ID_POPUP_LEAGUE_HEADER", "ID_POPUP_LEAGUE_INFO", PopupManager.PopupTypes.Information, 710f);
    }

	public TournamentState state
	{
		get { return m_state; }
		set 
		{ 
			m_state = value;
			// None changes no subscreen; both new-player and requalify states share the
			// qualification subscreen.
			switch(m_state)
			{
				case TournamentState.NeverStarted:
				case TournamentState.QualifyForNextSeason:
					subScreen = TournamentSubScreens.QualificationScreen;
					break;
				case TournamentState.WaitingForQualification:
					subScreen = TournamentSubScreens.PrepareForNextSeasonScreen;
					break; 
				case TournamentState.InSeason:
					subScreen = TournamentSubScreens.TournamentBoardScreen;
					break;	
				default: break;
			}
		}
	}

	public TournamentSubScreens subScreen	
	{
		get { return m_subScreen; }
		set 
		{ 
			m_subScreen = value;
			// At most one of these flags becomes true, so at most one child screen is shown after
			// the switch.
			bool showQual = false;
			bool showBoard = false;
			bool showForfit = false;
			switch(m_subScreen)
			{
				case TournamentSubScreens.QualificationScreen:
					showQual = true;
                    qualificationScreen.SetData(state, CreateQualificationData());
					break; 
				case TournamentSubScreens.TournamentBoardScreen:
					showBoard = true;
					break;	
				case TournamentSubScreens.PrepareForNextSeasonScreen:
					showForfit = true;
                    prepareForNextSeasonScreen.SetData("leagueCooldown");
					break;	
				default: break;
			}
			// The bottom bar gets the current state and the new subscreen.
			bottomBar.SetState(state, subScreen);
			qualificationScreen.showing = showQual;
			// The board refreshes only if it was already showing and stays showing. This check
			// must come before showing is reassigned below.
			if(boardScreen.showing)
			{
				if(showBoard)
				{
					boardScreen.RefreshData();
				}	
			}
			boardScreen.showing = showBoard;
			prepareForNextSeasonScreen.showing = showForfit;
		}
	}

	public void OnBackToMainMenu()
	{
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
	}

    public override void OnClose()
    {
        // The screen cannot close while any of the five popups is open.
        if (myGhoztsPopup.showing || bonusPopup.showing || seasonRewardsPopup.showing || trophyRewardPopup.showing || trophyRewaredPopup.showing)
            return;
        base.OnClose();
    }

    public void OnMainButtonClicked()
    {
        switch(m_state)
        {
            case TournamentState.NeverStarted:
            case TournamentState.QualifyForNextSeason: OnQualify(); break;
            // The main button does nothing while waiting for qualification.
            case TournamentState.WaitingForQualification: break;
            case TournamentState.InSeason: OnShowMyGhozts(); break;
			default: break;
        }
    }

    public void OnShowMyGhozts()
    {
        myGhoztsPopup.Show();
    }

    public void OnShowDivisionBonuses()
    {
        bonusPopup.Show();
    }

    public void OnShowSeasonRewards()
    {
        seasonRewardsPopup.Show();
    }

    public void OnShowTrophyRewards()
    {
        trophyRewardPopup.Show();
    }

    /// <summary>
    /// Clears the stored opponent and ghost ids and marks the run as qualifying before the level
    /// loads.
    /// </summary>
    public void OnQualify()
    {
        Services.TournamentService.CurrentOpponentId = string.Empty;
        Services.TournamentService.CurrentOpponentGhostId = string.Empty;
        Services.TournamentService.CurrentPlayerGhostId = string.Empty;
        Services.TournamentService.IsQualifying = true;

        LoadLevel();
    }

	public void LoadLevel()
	{
        NotificationManager.DismissAllNotifications();
        loadLevel = true;
		// Set before the fade starts, so the UI knows a level load is coming.
		UIManager.willLoadLevel = true;
        GoBackToLockerRoom(); 
	}

	void GoBackToLockerRoom()
	{
		if(fadeTween == null)
		{
			blackFader.gameObject.SetActive (true);
			// Fades the fader to opaque over one second, then switches to the locker room.
			fadeTween = blackFader.DOFade(1f, 1f).OnComplete(TurnOnLockerRoom);
		}
	}

	/// <summary>
	/// Fades back to transparent while showing the locker room. It is also reached from the
	/// load-failure popup; there loadLevel is already false, so AtLockerRoom only resets the fader.
	/// </summary>
	void TurnOnLockerRoom ()
	{
        UIEvents.LeftArena();
		fadeTween = blackFader.DOFade (0f, 0.6f).OnComplete (AtLockerRoom);
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
	}

	void AtLockerRoom ()
	{
		blackFader.gameObject.SetActive (false);
		fadeTween = null;

		// Test mode never loads a level.
		if (loadLevel && !UIManager.isTestMode) 
		{
            GameManager.CurrentGameMode = GameManager.GameModes.League;
            string levelId = Services.TournamentService.CurrLevelId();
            if (!string.IsNullOrEmpty(levelId))
            {
                UIManager.LoadLevel(levelId);
            }
            else
            {
                // If no level id is available, a warning popup is shown, and its callback clears
                // willLoadLevel.
                PopupManager.Show("ID_ERROR_LOAD_LEVEL_HEADER", "ID_ERROR_LOAD_LEVEL_MESSAGE", "ID_POPUP_OK", LoadFailedPopupCallback, PopupManager.PopupTypes.Warning);
            }
		}

		// Cleared on every path so a later fade does not load a level again.
		loadLevel = false;
    }


	void LoadFailedPopupCallback ()
	{
        UIManager.willLoadLevel = false;
		TurnOnLockerRoom ();
    }


    void OnTournamentMessage(ScriptMessage msg)
    {
        // The message's "reason" string picks the action; unknown reasons are ignored.
        string reason = msg.Data.GetString("reason");
        Debug.Log("Tournament Screen :: OnTournamentMessage : " + reason + " :: state : " + state);

        switch (reason)
        {
            case "season_start":
                // A new season only matters while waiting, so progression is reloaded from there.
                if (state == TournamentState.WaitingForQualification)
                {
                    Services.TournamentService.LoadTournamentData(ProgressionLoaded, true, false, true);
                }
                break;
            case "season_end":
                if (state == TournamentState.InSeason)
                {
                    // Popups are closed before the state change, which shows the
                    // prepare-for-next-season subscreen without reloading from the server.
                    CloseAllPopups();
                    state = TournamentState.WaitingForQualification;
                }
                break;
            case "instance_timer_expired":
                break;
            case "advancement_tier":
                // Passing true makes closing the popup reload progression.
                ShowAdvancedTierPopup(true);
                break;
        }
    }

    /// <summary>
    /// The parameter shadows the state property, so inside this method state means the game state.
    /// On resume from suspension, a refresh waits for GameSparks if it is unavailable, and
    /// otherwise runs at once if the screen is showing.
    /// </summary>
    void OnGameStateChanged(GameManager.State state)
    {
        if (state != GameManager.State.Suspended && GameManager.PreviousGameState == GameManager.State.Suspended)
        {
            if (!GS.Available)
            {
                GS.GameSparksAvailable -= OnGameSparksAvailable;
                GS.GameSparksAvailable += OnGameSparksAvailable;
            }
            else
            {
                if (showing)
                {
                    boardScreen.StartRefresh();
                    Services.TournamentService.GetRank(OnRankLoaded);
                }
            }
        }
        else if (state == GameManager.State.Suspended)
        {
            // Entering suspension also starts a board refresh.
            boardScreen.StartRefresh();
        }
    }

    /// <summary>
    /// Runs once GameSparks becomes available after a resume, and refreshes only while the screen
    /// is showing.
    /// </summary>
    void OnGameSparksAvailable(bool available)
    {
        if (available)
        {
            if (showing)
            {
                boardScreen.StartRefresh();
                Services.TournamentService.GetRank(OnRankLoaded);
            }
        }
    }

    void OnRankLoaded(bool success, int rank)
    {
        // On success progression is reloaded; on failure nothing happens.
        if (success)
        {
            Services.TournamentService.LoadTournamentData(ProgressionLoaded, true, false, true);
        }
    }

	/// <summary>
	/// Replaces the trophy reward popup with the trophy rewarded popup. reloadData decides whether
	/// closing it reloads progression: FaderFaded passes false, and tournament messages pass true.
	/// </summary>
	public void ShowAdvancedTierPopup(bool reloadData = false)
	{
        trophyRewardPopup.Hide(false);
		if(reloadData)
		{
            trophyRewaredPopup.closeCallback = OnTrophyRewardedPopupClosed;
		}
		else
		{
            trophyRewaredPopup.closeCallback = null;
		}
        trophyRewaredPopup.Show(false);
    }

    void OnTrophyRewardedPopupClosed()
    {
        Services.TournamentService.LoadTournamentData(ProgressionLoaded, true, false, true);
    }

    void CloseAllPopups()
    {
        myGhoztsPopup.Hide(false);
        bonusPopup.Hide(false);
        seasonRewardsPopup.Hide(false);
        trophyRewardPopup.Hide(false);
        trophyRewaredPopup.Hide(false);
    }

    public void OnRefreshProgressData()
    {
        Services.TournamentService.LoadTournamentData(ProgressionLoaded, true, false, true);
    }

    /// <summary>
    /// Builds the data for the qualification subscreen from the service's progression and division
    /// models. States other than the two handled ones return the defaults, with ints at -1.
    /// </summary>
    private QualificationData CreateQualificationData()
    {
        Backend.Model.TournamentProgressionModel progression = Services.TournamentService.progression;
        Backend.Model.TournamentDivisionModel divisionModel = Services.TournamentService.divisions;
        Backend.Model.TournamentDivisionModel.DivisionItem divItem = null;
        Backend.Model.TournamentDivisionModel.DivisionTierItem divTierItem = null;
        Backend.Model.TournamentDivisionModel.DivisionRewardItem divReward = null;

        QualificationData data = new QualificationData();

		switch(state)
		{
		    case TournamentState.NeverStarted : 
				{
                    divItem = divisionModel.divisions[progression.division];
                    // New players get the rewards of tier 0 of their current division.
                    divTierItem = divItem.tiers[0];
                    divReward = divTierItem.rewards;

                    data.currDiv = progression.division;
                     
                    /// New Players always get this reward for now
                    data.lootCrate = divReward.lootCrate;
                    data.sc = divReward.sc;
                    data.hc = divReward.hc;
                    data.lootCrateQuantity = divReward.lootCrateQuantity;
                    data.firstTimeEver = true;
                }
				break;
            case TournamentState.QualifyForNextSeason:
                {
                    data.animateBadge = animate;
                    if (testState == TournamentState.None)
                    {
                        Debug.Log("progression.missedSeasons " + progression.missedSeasons);
                        // A missed season counts as forfeited: the rewards come from tier 0 of the
                        // current division. Otherwise they come from the tier of the previous
                        // division matching the previous rank.
                        if (progression.missedSeasons > 0)
                        {
                            data.forfittedSeason = true;
                            divItem = divisionModel.divisions[progression.division];
                            divTierItem = divItem.tiers[0];
                            divReward = divTierItem.rewards;
                        }
                        else
                        {
                            divItem = divisionModel.divisions[progression.previousDivision];
                            // The stored rank is passed plus one, so a stored previousRank of 4 is
                            // looked up as rank 5.
                            divTierItem = divItem.tiers[divItem.GetTierIdxFromRank(progression.previousRank + 1)];
                            divReward = divTierItem.rewards;
                        }

                        data.prevDiv = progression.previousDivision;
                        data.currDiv = progression.division;
                        data.prevPos = progression.previousRank;
                        // Comes from whichever division was chosen above, which is the current
                        // division when the season was forfeited.
                        data.prevMemberCnt = divItem.maxMemberCount;
                        data.lootCrate = divReward.lootCrate;
                        data.lootCrateQuantity = divReward.lootCrateQuantity;
                        data.sc = divReward.sc;
                        data.hc = divReward.hc;
                    }
                    else
                    {
                        // The test cases leave animateBadge as set from animate; case 3 keeps
                        // lootCrate empty and hc at -1.
                        if (qualificationTestCase == 0)
                        {
                            data.prevDiv = 1;
                            data.currDiv = 0;
                            data.prevPos = 5;
                            data.prevMemberCnt = 50;
                            data.lootCrate = "Legendary";
                            data.sc = 100000;
                            data.hc = 500;
                        }

                        if (qualificationTestCase == 1)
                        {
                            data.prevDiv = 5;
                            data.currDiv = 4;
                            data.prevPos = 5;
                            data.prevMemberCnt = 50;
                            data.lootCrate = "Rare";
                            data.sc = 5000;
                            data.hc = 25;
                        }
                        if (qualificationTestCase == 2)
                        {
                            data.prevDiv = 4;
                            data.currDiv = 4;
                            data.prevPos = 25;
                            data.prevMemberCnt = 50;
                            data.sc = 3000;
                            data.hc = 10;
                        }
                        if (qualificationTestCase == 3)
                        {
                            data.prevDiv = 4;
                            data.currDiv = 5;
                            data.prevPos = 48;
                            data.prevMemberCnt = 50;
                            data.sc = 1000;
                        }
                        if (qualificationTestCase == 4)
                        {
                            data.prevDiv = 2;
                            data.currDiv = 5;
                            data.forfittedSeason = true;
                            data.lootCrate = "Rare";
                            data.sc = 5000;
                            data.hc = 25;
                        }
                    }
                }
                break;
		}

        return data;
    }

    /// <summary>
    /// A plain data holder; -1 and an empty lootCrate mark values that were never set.
    /// </summary>
    public class QualificationData
    {
        public int prevDiv = -1;
		public int currDiv = -1;
		public int prevPos = -1;
		public int prevMemberCnt = -1;
		public int sc = -1;
		public int hc = -1;
		public string lootCrate = string.Empty;
		public bool forfittedSeason;
        public bool animateBadge;
        public bool firstTimeEver;
        public int lootCrateQuantity;
    }
}
