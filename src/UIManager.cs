/*
 * Central Unity component that holds every menu, in-game and misc screen and exposes many of them
 * through static members backed by a single instance. Awake sets that instance, initialises each
 * screen and icon set, and then raises readiness. Screen changes travel as
 * UIEvents.showUIScreenEvent to OnShowUIScreenEvent, which turns one screen id into a showing flag
 * for each listed screen. Level loads and returns to the lobby are chained through a coroutine
 * delay and one-shot subscriptions to loading-pipe and locker-room events. Input blocking, button
 * gating and canvas coordinate conversion live in static state shared by all callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy. Many static members below dereference it without
	/// a null check, so they throw if called before Awake or after destruction.
	/// </summary>
	public static UIManager instance;
	/// <summary>
	/// Set to true by Awake once the screen Init calls and icon loads have finished.
	/// </summary>
	public static bool isReady = false;

	public RectTransform canvasRect;
	public FocusTimer focusTimer;
	public InputMarker inputMarker;
	public AimingMarker aimingMarker;
	public HighlightTrailManager highlightTrailManager;
	public MenuTutorialManager menuTutorialManager;
	public bool showOldLoadingScreen = true;

	[Header("Main Menu Screens")]
	public PressToStartScreen pressToStartScreen;
	public MenuTopBarScreen topBarScreen;
	public LockerRoomScreen lockerRoomScreen;
	public PlayMenu playMenu;
	public CareerScreen careerScreen;
	public TournamentScreen tournamentScreen;
	public EventsScreen eventsScreen;
	public CrewScreen crewScreen;
	public LootCrateScreen lootCrateScreen;
	public CustomizationScreen customizationScreen;
	public SettingsScreen settingsScreen;
	public PlayWithFriendsPanel playWithFriendsPanel;
	public ShareScreen shareScreen;
	public ShopPanel shopPanel;
	public MixedContentScreen mixedContentScreen;
	public ProfilePanel profilePanel;
	public MissionsPanel missionsPanel;
	public EndlessMissionsPanel endlessMissionsPanel;
	public DailyBonusPopup dailyBonusPopup;
	public IntroScreen introScreen;

	[Header("Ingame Screens")]
	public ResultScreen resultScreen;
	public HUDScreen hudScreen;
	public DebugPanel debugPanel;
	public PauseScreen pauseScreen;
	public OverlayScreen overlayScreen;
	public FinishLineScreen finishLineScreen;

	[Header("Misc Screens")]
	public UIBackground background;
	public LoadingScreen loadingScreen;
	public LevelLoadingScreen levelLoadingScreen;
	public PopupManager popupManager;
	public DialogueManager dialogueManager;
	public NotificationManager notificationManager;
	public MissionNotificationManager missionNotificationManager;
	public ConnectionScreen connectionScreen;
	public ConnectionIndicator connectionIndicator;

	[Header("Debug")]
	public UIEvents.UIScreen startScreen;
	public GameObject mainMenuTestObjects;
	public GameObject iphoneXOverlay;

	[Header("Icon Data")]
	public IconData icons;
	public IconData flags;
	public IconData levels;
	public IconData currencies;
 	public IconData popupImages;

	/// <summary>
	/// Set through interactingWithUI and combined with m_isBlockingInput in uiBlockingInput.
	/// </summary>
	private static bool m_interactingWithUI = false;
	/// <summary>
	/// True while the blockers set is non-empty; SetInputBlocker maintains it.
	/// </summary>
	private static bool m_isBlockingInput = false;
	private CanvasScaler m_canvasScaler;
	/// <summary>
	/// Screen size and root scale seen when the scale offsets were last computed; a change in
	/// either discards the cached offset.
	/// </summary>
	private float lastScreenWidth, lastScreenHeight, lastScreenScaleX, lastScreenScaleY;
	private static bool m_isLive = true;
	private static bool m_isPurpleTickets = false;
	private static bool m_isTestMode = false;
	/// <summary>
	/// -1 means not yet computed; the screen scale getters recompute and cache when they see it.
	/// </summary>
	private float m_screenHeightScaleOffset = -1;
	private float m_screenWidthScaleOffset = -1;

	/// <summary>
	/// Pushed to EventSystem.current by ApplySettings, and editable from the debug panel entry
	/// registered in Awake.
	/// </summary>
	public int pixelDragThreshold = 15;

	/// <summary>
	/// While true, a LockerRoomScreen request leaves the locker room and top bar hidden;
	/// DelayLoadLevel clears it.
	/// </summary>
	private static bool m_willLoadLevel = false;

	/// <summary>
	/// Identifiers of active input blockers. Values are only written as true, so it acts as a set,
	/// and a repeated block of one identifier is released by a single unblock.
	/// </summary>
	private static Dictionary<string, bool> blockers = new Dictionary<string, bool>();

	[HideInInspector]
	public static UIEvents.UIScreen currentUIScreen;


	/// <summary>
	/// Assigns instance before the screen Init calls, so static members used during initialisation
	/// reach this manager. Without a main camera it enters test mode, spawns mainMenuTestObjects
	/// and hands them startScreen.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			// Destroys only the previous UIManager component, not its GameObject.
			Destroy(instance);
		}

		// Resets the playedTutorial preference to 0 on every Awake and saves it immediately.
		PlayerPrefs.SetInt("playedTutorial", 0);
		PlayerPrefs.Save();

		instance = this;

		if (Camera.main == null)
		{
			m_isTestMode = true;
			GameObject uiUserTestObjects = Instantiate(mainMenuTestObjects);
			MainUITestPrefab testObjectsData = uiUserTestObjects.GetComponent<MainUITestPrefab>() as MainUITestPrefab;
			testObjectsData.startScreen = startScreen;
			testObjectsData.Init();
		}

		bool isIPhoneXActive = false;
		iphoneXOverlay.gameObject.SetActive(isIPhoneXActive);
		

		connectionScreen.Init();
		topBarScreen.Init();
		lockerRoomScreen.Init();
		playMenu.Init();
		careerScreen.Init();
		tournamentScreen.Init();
		eventsScreen.Init();
		crewScreen.Init();
		lootCrateScreen.Init();
		customizationScreen.Init();
		settingsScreen.Init();
		playWithFriendsPanel.Init();
		shareScreen.Init();
		levelLoadingScreen.Init();
		profilePanel.Init();
		dailyBonusPopup.Init();
		endlessMissionsPanel.Init();
		introScreen.Init();
		resultScreen.Init();
		hudScreen.Init();
		debugPanel.Init();
		background.Init();
		overlayScreen.Init();
		pauseScreen.Init();
		shopPanel.Init();
		mixedContentScreen.Init();
		finishLineScreen.Init();
		popupManager.Init();
		dialogueManager.Init();
		notificationManager.Init();
		missionNotificationManager.Init();

		// Set sorting to the main camera
		GetComponent<Canvas>().worldCamera = Camera.main;

		// We put this in the Debug Panel
		DebugTools.AddHeaderToDebugPanel("UI Settings", "UI");
		DebugTools.AddPropertyToDebugPanel<UIManager>(this, "pixelDragThreshold", "UI");
		DebugTools.AddButtonToDebugPanel("Apply UI Settings", ApplySettings, "UI", "Apply");

		// EventSystem.current must exist at this point, since ApplySettings writes to it.
		ApplySettings();

		// Load icons for the entire UI now to avoid lag later
		icons.Init();
		flags.Init();
		currencies.Init();
		levels.Init();
		popupImages.Init();

		isReady = true;

		connectionIndicator.showing = true;
		// Only sets the connection screen's showing flag and raises no screen event; OnEnable has
		// not subscribed yet at this point of Awake.
		ShowConnectionScreen();

		// Called for its side effect: the scale-offset getters it uses compute and cache their
		// values from the canvas size. The returned Rect is discarded.
		GetScreenCoordinates(GetComponent<RectTransform>()); // init
	}

	/// <summary>
	/// The subscription lives only while the component is enabled, so screen events raised while it
	/// is disabled change no screen here.
	/// </summary>
	private void OnEnable()
	{
		UIEvents.showUIScreenEvent += OnShowUIScreenEvent;
	}

	private void OnDisable()
	{
		UIEvents.showUIScreenEvent -= OnShowUIScreenEvent;
	}

	/// <summary>
	/// Clears the static handle first, when it still refers to this manager, so static calls made
	/// during the screen clean-ups do not reach it.
	/// </summary>
	private void OnDestroy()
	{
		if (instance == this)
			instance = null;

		connectionScreen.CleanUp();
		topBarScreen.CleanUp();
		lockerRoomScreen.CleanUp();
		playMenu.CleanUp();
		careerScreen.CleanUp();
		tournamentScreen.CleanUp();
		eventsScreen.CleanUp();
		crewScreen.CleanUp();
		lootCrateScreen.CleanUp();
		customizationScreen.CleanUp();
		settingsScreen.CleanUp();
		playWithFriendsPanel.CleanUp();
		shareScreen.CleanUp();
		levelLoadingScreen.CleanUp();
		dailyBonusPopup.CleanUp();
		endlessMissionsPanel.CleanUp();
		introScreen.CleanUp();
		resultScreen.CleanUp();
		hudScreen.CleanUp();
		background.CleanUp();
		debugPanel.CleanUp();
		overlayScreen.CleanUp();
		pauseScreen.CleanUp();
		shopPanel.CleanUp();
		finishLineScreen.CleanUp();
		popupManager.CleanUp();
		dialogueManager.CleanUp();
		notificationManager.CleanUp();
		missionNotificationManager.CleanUp();
	}

	/*
	 * The main function to show/hide a UI screen. Maybe not the best looking code but works for now
	 */

	public static void ShowScreen(UIEvents.UIScreen screen)
	{
		if (!instance)
		{
			Debug.LogWarning("Call to ShowScreen happened before instance was ready");
			return;
		}

		UIEvents.InvokeShowUIScreenEvent(screen);
	}

	/// <summary>
	/// Ignored without an instance.
	/// </summary>
	public static void ShowConnectionScreen()
	{
		if (instance)
			instance.connectionScreen.showing = true;
	}

	/// <summary>
	/// Every flag starts false and only the matching case sets some true, so each screen assigned
	/// below is hidden unless the chosen id asks for it. None, PressToStartScreen and unknown ids
	/// hide them all. For example, PauseScreen sets showPause and showOverlay, which hides the HUD,
	/// shows the pause screen and stops time. In-game ids turn on purple-ticket mode unless the
	/// current game mode is Endless.
	/// </summary>
	private void OnShowUIScreenEvent(UIEvents.UIScreen uiScreen)
	{
		bool showOverlay = false;

		bool showTopBar = false;
		bool showLockerRoom = false;
		bool showPlayMenu = false;
		bool showCareerPage = false;
		bool showTournamentPage = false;
		bool showEventsPage = false;
		bool showCrewPage = false;
		bool showLootCratePage = false;
		bool showCustomizationPage = false;
		bool showSettingsPage = false;
		bool showPlayWithFriendsPage = false;
		bool showSharePage = false;
		bool showHud = false;
		bool showResult = false;
		bool showDebug = false;
		bool showLoading = false;
		bool showLoadingPipe = false;
		bool showFinishLine = false;
		bool showIntro = false;
		bool showPause = false;
		bool updateTrails = false;
		bool isPurpleTicketScreen = false;
		bool showRatePopup = false;

		switch (uiScreen)
		{
			case UIEvents.UIScreen.PressToStartScreen:
				break;

			case UIEvents.UIScreen.LockerRoomScreen:
				// While a level load is pending, a locker room request still refreshes trails but
				// shows no screen, plays no music and triggers no rate popup.
				if (!willLoadLevel)
				{
					showTopBar = true;
					showLockerRoom = true;
					// Reads UserService.User directly, so the user model must be loaded before the
					// locker room is shown.
					if (Backend.Services.UserService.User.tutorialModel.watchedIntro)
					{

						AudioManager.PlayMenuMusic();
					}

					showRatePopup = true;
				}
				updateTrails = true;
				break;

			case UIEvents.UIScreen.PlayMenu:
				isPurpleTicketScreen = true;
				showTopBar = true;
				showPlayMenu = true;
				AnalyticsManager.ScreenVisit("PlayMenu");
				updateTrails = true;

				AudioManager.PlayCareerMenuMusic();
				break;

			case UIEvents.UIScreen.CareerScreen:
				isPurpleTicketScreen = true;
				showTopBar = true;
				showCareerPage = true;
				AnalyticsManager.ScreenVisit("Career");
				updateTrails = true;

				AudioManager.PlayCareerMenuMusic();
				showRatePopup = true;
				break;

			case UIEvents.UIScreen.TournamentScreen:
				isPurpleTicketScreen = true;
				showTopBar = true;
				showTournamentPage = true;
				AnalyticsManager.ScreenVisit("Tournament");
				AudioManager.PlayCareerMenuMusic();

				updateTrails = true;
				showRatePopup = true;
				break;

			case UIEvents.UIScreen.EventsScreen:
				isPurpleTicketScreen = true;
				showTopBar = true;
				showEventsPage = true;
				AnalyticsManager.ScreenVisit("Events");
				AudioManager.PlayCareerMenuMusic();

				updateTrails = true;
				showRatePopup = true;
				break;

			case UIEvents.UIScreen.CrewScreen:
				showTopBar = true;
				showCrewPage = true;
				AnalyticsManager.ScreenVisit("Crew");
				break;

			case UIEvents.UIScreen.LootCrateScreen:
				showTopBar = true;
				showLootCratePage = true;
				AnalyticsManager.ScreenVisit("LootCrate");
				break;

			case UIEvents.UIScreen.CustomizationScreen:
				showTopBar = true;
				showCustomizationPage = true;
				AnalyticsManager.ScreenVisit("Customization");
				break;

			case UIEvents.UIScreen.SettingsScreen:
				showTopBar = true;
				showSettingsPage = true;
				break;

			case UIEvents.UIScreen.ShareScreen:
				showSharePage = true;
				break;

			case UIEvents.UIScreen.HudScreen:
				isPurpleTicketScreen = GameManager.CurrentGameMode != GameManager.GameModes.Endless;
				showHud = true;
				break;

			case UIEvents.UIScreen.PauseScreen:
				isPurpleTicketScreen = GameManager.CurrentGameMode != GameManager.GameModes.Endless;
				showPause = true;
				showOverlay = true;
				break;

			case UIEvents.UIScreen.ResultScreen:
				isPurpleTicketScreen = GameManager.CurrentGameMode != GameManager.GameModes.Endless;
				showResult = true;
				break;

			case UIEvents.UIScreen.DebugScreen:
				showDebug = true;
				break;

			case UIEvents.UIScreen.LoadingScreen:
				isPurpleTicketScreen = GameManager.CurrentGameMode != GameManager.GameModes.Endless;
				showLoading = true;
				break;

			case UIEvents.UIScreen.LoadingPipeScreen:
				isPurpleTicketScreen = GameManager.CurrentGameMode != GameManager.GameModes.Endless;
				showLoadingPipe = true;
				break;

			case UIEvents.UIScreen.PlayWithFriendsScreen:
				showTopBar = true;
				showPlayWithFriendsPage = true;
				break;

			case UIEvents.UIScreen.FinishlineScreen:
				isPurpleTicketScreen = GameManager.CurrentGameMode != GameManager.GameModes.Endless;
				showFinishLine = true;
				break;

			case UIEvents.UIScreen.Intro:
				showIntro = true;
				break;

			case UIEvents.UIScreen.None:    // Fall through
			default:

				break;
		}

		// Stored before the time-scale and showing changes below. Every screen change sets
		// Time.timeScale back to 1 except PauseScreen, the only case that sets showOverlay, so
		// leaving pause through any other screen resumes time.
		currentUIScreen = uiScreen;

		// Pause Time
		if (showOverlay)
			Time.timeScale = 0;
		else
			Time.timeScale = 1;

		// Base screens
		topBarScreen.showing = showTopBar;
		lockerRoomScreen.showing = showLockerRoom;
		playMenu.showing = showPlayMenu;
		careerScreen.showing = showCareerPage;
		tournamentScreen.showing = showTournamentPage;
		eventsScreen.showing = showEventsPage;
		crewScreen.showing = showCrewPage;
		lootCrateScreen.showing = showLootCratePage;
		customizationScreen.showing = showCustomizationPage;
		settingsScreen.showing = showSettingsPage;
		playWithFriendsPanel.showing = showPlayWithFriendsPage;
		shareScreen.showing = showSharePage;
		loadingScreen.showing = showLoading;
		levelLoadingScreen.showing = showLoadingPipe;
		introScreen.showing = showIntro;

		finishLineScreen.showing = showFinishLine;
		// Ingame screens
		hudScreen.showing = showHud;
		resultScreen.showing = showResult;
		debugPanel.showing = showDebug;
		pauseScreen.showing = showPause;

		// Refreshes highlight trails and level-bar notifications only for the five ids that set
		// updateTrails: locker room, play menu, career, tournament and events.
		if (updateTrails)
		{
			highlightTrailManager.UpdateTrails();
			topBarScreen.levelbarOverlay.UpdateNotifications();
		}


		// Startup extras run only when the locker room actually shows and the endless tutorial is
		// done, or intros are skipped. An unclaimed daily bonus opens its popup and defers the
		// messages page until DailyBonusPopupHidden; otherwise messages open at once if flagged
		// for startup.
		if (showLockerRoom)
		{
			if ((Backend.Services.UserService.IsReady && Backend.Services.UserService.GetUser().tutorialModel.endlessTutorial)
				|| Defines.skipIntroAndTutorials)
			{
				if (!Backend.Services.DailyBonusesService.claimedToday)
				{
					UIEvents.InvokeShowDailyBonusPopupEvent();
					UIEvents.dailyBonusPopupHiddenEvent += DailyBonusPopupHidden;
				}
				else if (Backend.Services.MessagesService.showAtStartUp)
				{
					UIEvents.InvokeShowProfileSubPageEvent("messages");
				}
			}
		}

		// Locker room, career, tournament and events may ask for the rate popup; CheckRatePopup
		// decides whether it appears.
		if (showRatePopup)
		{
			CheckRatePopup();
		}

		// Setting the property rather than the field also switches the top-bar ticket overlay
		// mode.
		isPurpleTickets = isPurpleTicketScreen;

		// Runs last, after every showing flag above has been assigned.
		menuTutorialManager.UpdateTutorials();


	}

	/// <summary>
	/// Unsubscribes first, so each subscription made in OnShowUIScreenEvent fires once. It then
	/// opens the messages page if that page is flagged for startup.
	/// </summary>
	private void DailyBonusPopupHidden()
	{
		UIEvents.dailyBonusPopupHiddenEvent -= DailyBonusPopupHidden;
		if (Backend.Services.MessagesService.showAtStartUp)
		{
			UIEvents.InvokeShowProfileSubPageEvent("messages");
		}
		else
			Backend.Services.MessagesService.showAtStartUp = false;
	}

	/*
	 * Load a level
	 */
	public static void LoadLevel(string levelID, float delay = 0.4f)
	{
		GameData.currLevelID = levelID;
		instance.StartCoroutine(instance.DelayLoadLevel(delay));
	}

	/// <summary>
	/// Clears willLoadLevel so later locker-room requests show normally again. It subscribes to
	/// loading-pipe events before starting LoadingSequence, so no status raised by the start is
	/// missed.
	/// </summary>
	IEnumerator DelayLoadLevel(float delay)
	{	
		yield return new WaitForSeconds(delay);
		willLoadLevel = false;

		// Register here for the loading pipe events, which will then let UIManager know when the loading screen can be hidden for transitions
		// between levels
		GameEvents.loadingPipeEvent += instance.OnLoadingPipeEvent;
		LoadingSequence.Start();
	}

	/// <summary>
	/// Entering shows the loading-pipe screen. Entered unsubscribes this handler and loads the
	/// level stored by LoadLevel. Exiting requests the None screen, which hides every listed screen
	/// and restores time scale. Exited does nothing.
	/// </summary>
	private void OnLoadingPipeEvent(GameEvents.LoadingPipeStatus status)
	{
		switch (status)
		{
			case GameEvents.LoadingPipeStatus.Entering:

				UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LoadingPipeScreen);
				break;

			case GameEvents.LoadingPipeStatus.Entered:

				// Unregister, we don't need to listen to these events anymore
				GameEvents.loadingPipeEvent -= instance.OnLoadingPipeEvent;
				LevelManager.LoadLevel(GameData.currLevelID);
				break;

			case GameEvents.LoadingPipeStatus.Exiting:

				UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.None);
				break;

			case GameEvents.LoadingPipeStatus.Exited:
				break;
		}
	}

	/// <summary>
	/// Also bound to the debug panel's Apply button, so edits to pixelDragThreshold there take
	/// effect on demand.
	/// </summary>
	public void ApplySettings()
	{
		EventSystem.current.pixelDragThreshold = pixelDragThreshold;
	}

	/// <summary>
	/// Requests the rate prompt at most once per stored preference: once ratePopupShown is set, it
	/// returns immediately. The player qualifies at level 3 or above, or with a progression
	/// position of 1 on career level index 4 of arena 0, tier 0, when that level is unlocked. For
	/// example, a level 2 player with position 1 there qualifies, and the flag is saved right after
	/// the request.
	/// </summary>
	private void CheckRatePopup()
	{
		if (PlayerPrefs.GetInt("ratePopupShown", 0) != 0)
		{
			return;
		}

		bool readyForRate = false;

		if (Backend.Services.UserService.User.stats.level >= 3) {
			readyForRate = true;
		}

		var arenaModel = Backend.Services.CareerService.GetArenaByIndex(0);
		var tierModel = Backend.Services.CareerService.GetTierByIndex(0, 0);
		var levelModel = Backend.Services.CareerService.GetLevelByIndex(0, 4);

		if (Backend.Services.CareerService.IsLevelUnlocked(arenaModel.id, tierModel.id, levelModel.id))
		{
			var progression =  Backend.Services.CareerService.GetLevelProgression(arenaModel.id, tierModel.id, levelModel.id);

			if (progression.position == 1)
			{
				readyForRate = true;
			}
		}
		
		if (readyForRate)
		{
			Backend.Services.LorviroIOSPluginManager.RequestRatePopup();
			PlayerPrefs.SetInt("ratePopupShown", 1);
			PlayerPrefs.Save();
			
		}
	}

	/*
	 * Call back for going back to the lobby
	 */
	public static UnityAction BackToMenuCallback()
	{
		return instance.OnBackToMenu;
	}

	/// <summary>
	/// Subscribes before LoadLockerRoom, so the locker-room activation is caught even if it is
	/// raised during that call. OnLockerRoomActiveEvent then shows the locker room.
	/// </summary>
	void OnBackToMenu()
	{
		topBarScreen.UpdateOverlays();

		LevelManager.UnloadLevel();
		LevelEvents.lockerRoomActiveEvent += OnLockerRoomActiveEvent;
		LevelManager.LoadLockerRoom();
	}

	/// <summary>
	/// Ignores the active argument and unsubscribes itself, so only the first activation after
	/// OnBackToMenu is handled.
	/// </summary>
	void OnLockerRoomActiveEvent(bool active)
	{
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
		LevelEvents.lockerRoomActiveEvent -= OnLockerRoomActiveEvent;
	}

	/*
	 * Call back for going back to the lobby
	 */
	public static UnityAction BackToCareerCallback()
	{
		return instance.OnBackToCareer;
	}

	void OnBackToCareer()
	{
		topBarScreen.UpdateOverlays();

		LevelManager.UnloadLevel();
		LevelEvents.lockerRoomActiveEvent += OnShowCareer;
		LevelManager.LoadLockerRoom();
	}

	/// <summary>
	/// Queues the locker room and play menu before showing the career screen, with the same
	/// one-shot unsubscribe as OnLockerRoomActiveEvent. The tournament and events returns below
	/// follow this pattern.
	/// </summary>
	void OnShowCareer(bool active)
	{
		UIEvents.AddScreenToQueue(UIEvents.UIScreen.LockerRoomScreen);
		UIEvents.AddScreenToQueue(UIEvents.UIScreen.PlayMenu);
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.CareerScreen, false);
		LevelEvents.lockerRoomActiveEvent -= OnShowCareer;
	}

	/*
	 * Call back for going back to the lobby
	 */
	public static UnityAction BackToTournamentCallback()
	{
		return instance.OnBackToTournament;
	}

	void OnBackToTournament()
	{
		topBarScreen.UpdateOverlays();

		LevelManager.UnloadLevel();
		LevelEvents.lockerRoomActiveEvent += OnShowTournament;
		LevelManager.LoadLockerRoom();
	}

	void OnShowTournament(bool active)
	{
		UIEvents.AddScreenToQueue(UIEvents.UIScreen.LockerRoomScreen);
		UIEvents.AddScreenToQueue(UIEvents.UIScreen.PlayMenu);
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.TournamentScreen, false);
		LevelEvents.lockerRoomActiveEvent -= OnShowTournament;
	}

	/*
	 * Call back for going back to the lobby
	 */
	public static UnityAction BackToEventsCallback()
	{
		return instance.OnBackToEvents;
	}

	void OnBackToEvents()
	{
		topBarScreen.UpdateOverlays();

		LevelManager.UnloadLevel();
		LevelEvents.lockerRoomActiveEvent += OnShowEvents;
		LevelManager.LoadLockerRoom();
	}

	void OnShowEvents(bool active)
	{
		UIEvents.AddScreenToQueue(UIEvents.UIScreen.LockerRoomScreen);
		UIEvents.AddScreenToQueue(UIEvents.UIScreen.PlayMenu);
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.EventsScreen, false);
		LevelEvents.lockerRoomActiveEvent -= OnShowEvents;
	}

	public static void AbortLoading()
	{
	}

	/// <summary>
	/// Handles a back press with a fixed precedence. It is ignored while loading or while a popup
	/// shows. Otherwise the first showing panel in the order profile, shop, missions, mixed
	/// content, endless missions, daily bonus, play with friends is closed and the press ends. Only
	/// then does currentUIScreen choose: the locker room quits the application, and ids with no
	/// case, such as EventsScreen, do nothing. For example, with shop and missions both open, one
	/// press closes only the shop.
	/// </summary>
	public static void OnEscape()
	{
		// Don't allow exit while loading
		if (GameManager.GameState == GameManager.State.Loading)
			return;

		Debug.Log("Escape/Back button pressed");

		// Do nothing while a popup is showing
		if (instance.popupManager.showing)
			return;

		// If profile is going on, close it
		if (instance.profilePanel.showing)
		{
			instance.profilePanel.OnClose();
			return;
		}

		if (instance.shopPanel.showing)
		{
			instance.shopPanel.OnClose();
			return;
		}

		if (instance.missionsPanel.showing)
		{
			instance.missionsPanel.OnClose();
			return;
		}

		if (instance.mixedContentScreen.showing)
		{
			instance.mixedContentScreen.OnClose();
			return;
		}

		if (instance.endlessMissionsPanel.showing)
		{
			instance.endlessMissionsPanel.OnClose();
			return;
		}

		if (instance.dailyBonusPopup.showing)
		{
			instance.dailyBonusPopup.OnClose();
			return;
		}

		if (instance.playWithFriendsPanel.showing)
		{
			instance.playWithFriendsPanel.OnClose();
			return;
		}


		switch (currentUIScreen)
		{
			case UIEvents.UIScreen.LockerRoomScreen:

				Application.Quit();
				break;

			case UIEvents.UIScreen.CareerScreen:

				instance.careerScreen.OnClose();
				break;

			case UIEvents.UIScreen.CrewScreen:

				instance.crewScreen.OnClose();
				break;

			case UIEvents.UIScreen.LootCrateScreen:

				instance.lootCrateScreen.OnClose();
				break;

			case UIEvents.UIScreen.CustomizationScreen:

				instance.customizationScreen.Back();
				break;

			case UIEvents.UIScreen.SettingsScreen:

				instance.settingsScreen.OnClose();
				break;

			case UIEvents.UIScreen.ShareScreen:

				instance.shareScreen.OnClose();
				break;

			case UIEvents.UIScreen.HudScreen:
				// Disabled because we need to let the achievement show
				break;

			case UIEvents.UIScreen.PauseScreen:
				// Disabled because we need to let the achievement show
				break;
			
			case UIEvents.UIScreen.Intro:
				// Disabled so the intro can't be skipped by this
				break;

			case UIEvents.UIScreen.PlayMenu:
				instance.playMenu.OnClose();
				break;
				
			case UIEvents.UIScreen.TournamentScreen:
				instance.tournamentScreen.OnClose();
				break;

		}

	}

	/*
	 * Properties to get a reference to certain screens
	 */
	public static HUDScreen HUDScreen
	{
		get
		{
			if (!instance) return null;
			return instance.hudScreen;
		}
	}

	/*
	 * Properties for getting/setting certain data in this screen
	 */

	public static bool topScreenShowing
	{
		// Unlike HUDScreen, this has no instance check.
		get { return instance.topBarScreen.showing; }
		set { instance.topBarScreen.showing = value; }
	}

	/*
	 * Properties for getting/setting certain data in this screen
	 */

	public static bool uiBlockingInput
	{
		// True while the pointer is interacting with UI or any blocker identifier is registered.
		get { return m_interactingWithUI || m_isBlockingInput; }
	}

	public static bool interactingWithUI
	{
		set { m_interactingWithUI = value; }
	}

	public static bool blocked
	{
		get { return m_isBlockingInput; }
	}

	/// <summary>
	/// Blocking adds the identifier to the set. Unblocking removes it, or clears every blocker when
	/// the identifier is "all" in any letter case. Input unblocks only once the set is empty: with
	/// "shop" and "popup" blocked, releasing "shop" keeps input blocked and releasing "popup" frees
	/// it. Null or empty identifiers are logged and ignored.
	/// </summary>
	public static void SetInputBlocker(string identifier, bool isBlocked)
	{
		if (string.IsNullOrEmpty(identifier))
		{
			Debug.LogWarning("HandleBlockInputEvent :: Identifier is null or empty");
			return;
		}

		if (isBlocked) {
			blockers[identifier] = true;
			m_isBlockingInput = true;
		} else {
			if (identifier.ToLower() == "all") {
				blockers.Clear();
			}
			else if (blockers.ContainsKey(identifier)) {
				blockers.Remove(identifier);
			}

			if(blockers.Count == 0) {
				m_isBlockingInput = false;
			}
		}

	}

	/// <summary>
	/// Logs the blocker count, the interaction flag and each registered identifier.
	/// </summary>
	public static void LogBlockers()
	{
		Debug.Log("Blockers : " + blockers.Count + " :: interactingWithUI : " + m_interactingWithUI);

		foreach (string blocker in blockers.Keys) {
			Debug.Log("Blocker : " + blocker);
		}
	}

	/*
	 * Quickly gets the UI for an object in the world
	 */
	public static Vector2 WorldToUI(Vector3 position)
	{
		Vector2 ViewportPosition=  Camera.main.WorldToViewportPoint(position);
		return new Vector2(ViewportPosition.x * instance.canvasRect.sizeDelta.x - instance.canvasRect.sizeDelta.x*0.5f,
		                   ViewportPosition.y * instance.canvasRect.sizeDelta.y - instance.canvasRect.sizeDelta.y*0.5f);
	}

	/*
	 * Quickly gets the UI for an object in the world
	 */
	public static Vector2 ScreenToUI(Vector3 position)
	{
		Vector2 ViewportPosition = Camera.main.ScreenToViewportPoint(position);
		return new Vector2(ViewportPosition.x * instance.canvasRect.sizeDelta.x - instance.canvasRect.sizeDelta.x * 0.5f,
						   ViewportPosition.y * instance.canvasRect.sizeDelta.y - instance.canvasRect.sizeDelta.y * 0.5f);
	}


	/// <summary>
	/// Builds a screen-space Rect from the element's world corners, which Unity returns as
	/// bottom-left, top-left, top-right, bottom-right. The corner spans are scaled by the cached
	/// width and height offsets. The position is the scaled bottom-left corner plus half of the
	/// element's local rect size.
	/// </summary>
	public static Rect GetScreenCoordinates(RectTransform uiElement)
	{
		Vector3[] worldCorners = new Vector3[4];
		uiElement.GetWorldCorners(worldCorners);

		// A negative x scale mirrors the corners, so their x values are swapped to keep indices 0
		// and 1 on the left edge and the width positive.
		if (uiElement.localScale.x < 0)
		{
			// We are reversed so we need to invert
			float tmp = worldCorners[2].x;
			float tmpLeft = worldCorners[0].x;
			worldCorners[0].x = worldCorners[1].x = tmp;

			worldCorners[2].x = worldCorners[3].x = tmpLeft;
		}

		Vector2  pos = new Vector2(worldCorners[0].x * screenWidthScaleOffset + uiElement.rect.width * 0.5f,
										 worldCorners[0].y* screenHeightScaleOffset + uiElement.rect.height * 0.5f);
		Vector2 size = Vector2.one * 128;

		size = new Vector2((worldCorners[2].x - worldCorners[0].x) * screenWidthScaleOffset,
										(worldCorners[2].y - worldCorners[0].y) * screenHeightScaleOffset);
		Rect rect = new Rect(pos.x, pos.y, size.x, size.y);



		return rect;
	}

	// Cached referenceResolution from Canvas Scaler.
	public static Vector2 referenceResolution
	{
		get {

			if (instance == null) {
				return Vector2.zero;
			}

			if (instance.m_canvasScaler == null) {
				instance.m_canvasScaler = instance.GetComponent<CanvasScaler>();
			}

			return instance.m_canvasScaler.referenceResolution;

			
		}
	}

	/// <summary>
	/// Ratio of canvas width to screen width, cached until Screen.width or the root's x scale
	/// changes. For a canvas rect 1080 wide on a 2160-pixel screen it is 0.5.
	/// </summary>
	public static float screenWidthScaleOffset {
		get {
			if (instance.lastScreenWidth != Screen.width || instance.lastScreenScaleX != instance.transform.localScale.x) {
				instance.lastScreenWidth = Screen.width;
				instance.lastScreenScaleX = instance.transform.localScale.x;
				instance.m_screenWidthScaleOffset = -1;
			}
			if(instance.m_screenWidthScaleOffset == -1) { 
				float canvasWidth = instance.GetComponent<RectTransform>().rect.width;
				instance.m_screenWidthScaleOffset = canvasWidth / Screen.width;
			}
			return instance.m_screenWidthScaleOffset;
		}
	}

	/// <summary>
	/// Height counterpart of screenWidthScaleOffset, with its own cache, invalidated when
	/// Screen.height or the y scale changes.
	/// </summary>
	public static float screenHeightScaleOffset {
		get { 
			if (instance.lastScreenHeight != Screen.height || instance.lastScreenScaleY != instance.transform.localScale.y) {
				instance.lastScreenHeight = Screen.height;
				instance.lastScreenScaleY = instance.transform.localScale.y;
				instance.m_screenHeightScaleOffset = -1;
			}
			if(instance.m_screenHeightScaleOffset == -1) {
				float canvasHeight  = instance.GetComponent<RectTransform> ().rect.height;
				instance.m_screenHeightScaleOffset = canvasHeight / Screen.height;
			}


			return instance.m_screenHeightScaleOffset;
		}
	}

	/**
	 * Properties to support a live UI or allow "demo/development-mode" from in-editor (locker room).
	 */
	public static bool isLive
	{
		get { return m_isLive; }
		set { m_isLive = value; }
	}

	/// <summary>
	/// The setter also switches the top-bar ticket overlay between League and Regular, but only
	/// when UserService is ready; before that only the field changes.
	/// </summary>
	public static bool isPurpleTickets
	{
		get { return m_isPurpleTickets; }
		set
		{
			m_isPurpleTickets = value;

			if (Backend.Services.UserService.IsReady)
			{
				instance.topBarScreen.ticketOverlay.ticketMode = m_isPurpleTickets ? TicketOverlay.TicketMode.League : TicketOverlay.TicketMode.Regular;
			}
		}
	}

	public static bool willLoadLevel
	{
		get { return m_willLoadLevel; }
		set { m_willLoadLevel = value; }
	}

	/// <summary>
	/// Set by Awake when no main camera exists at startup.
	/// </summary>
	public static bool isTestMode
	{
		get { return m_isTestMode; }
	}

	public static bool exists
	{
		get { return instance != null; }
	}





	// BUTTON ID HANDLING

	private static string m_buttonEventId = string.Empty;

	/// <summary>
	/// A button is allowed when it carries the override id, when no button event id is set, or when
	/// it matches the current id. For example, with buttonEventId "play", "play" passes and "shop"
	/// is blocked.
	/// </summary>
	public static bool IsButtonBlocked(string buttonId)
	{
		if (buttonId == "OVERIDE_ALL_BLOCKERS" || string.IsNullOrEmpty(buttonEventId) || buttonId == buttonEventId)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Clearing the id lets every button through IsButtonBlocked again.
	/// </summary>
	public static void ClearButtonEventId()
	{
		buttonEventId = string.Empty;
	}

	public static string buttonEventId
	{
		get { return m_buttonEventId; }
		set 
		{	
			m_buttonEventId = value; 
		}
	}

}
