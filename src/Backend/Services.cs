/*
 * Runs the game's backend startup: it creates lazily cached service singletons, listens for
 * GameSparks availability and game state changes, and connects the services one at a time whenever
 * a GameSparks connection becomes available. ProcessService walks serviceList in order, waits for
 * each service's OnConnect callback, updates the progress and task fields, and calls
 * OnServicesLoaded once the end of the list is reached. OnServicesLoaded raises servicesReadyEvent
 * with true. Losing the connection tells every listed service to disconnect and raises the same
 * event with false. The ConnectionStatus setter broadcasts each status change and starts a timeout
 * coroutine that reports an error if GameSparks is still unavailable when it ends. Initialize must
 * run first, because it builds serviceList and the GameObject that hosts the Unity components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Backend.Model;
using Backend.Helper;
using GameSparks.Api.Messages;
using GameSparks.Core;
using Backend.Service;

namespace Backend
{
    public static class Services
    {
        #region events
        /// <summary>
        /// Subscribers receive true once every listed service has connected, and false when the
        /// GameSparks connection is lost.
        /// </summary>
        public delegate void ServicesReadyEventHandler(bool ready);
        public static event ServicesReadyEventHandler servicesReadyEvent;
        /// <summary>
        /// The null-conditional invoke means raising the event with no subscribers does nothing
        /// instead of throwing.
        /// </summary>
        public static void ServicesReadyEvent(bool ready)
        {
            servicesReadyEvent?.Invoke(ready);
        }
        #endregion

        #region startup information
        /// <summary>
        /// Only gates the per-service success log in ProcessService; failures are logged
        /// regardless.
        /// </summary>
        static bool verboseLogging = true;
        #endregion


        /// <summary>
        /// Starts the initialization of services
        /// </summary>
        public static void Initialize()
        {
            // Repeated calls return here, so event handlers are not subscribed twice and no second
            // GSU object is created. The flag is set only at the end of the method.
            if (initialized)
                return;

            Debug.Log("Initializing services...");

            // Stays false until OnServicesLoaded, so OnGameStateChanged ignores suspend and resume
            // until the whole list has connected.
            isStartupComplete = false;

            // Create default Message Service if it does not exist
            if (messageService == null)
            {
                // MessageService is created up front but is not in serviceList, so ProcessService
                // never connects it.
                messageService = new MessageService();
            }

            // List order is connection order, and each service starts only after the previous one
            // reports success. Each entry goes through its getter, so the list holds the same
            // cached instances that the getters return later. The list has 14 entries, which is
            // the denominator of connectionProgress.
            serviceList = new List<ServiceBase>()
            {
                AuthService,
                AssetBundleService,
                SettingsService,
                LocalizationService,
                UserService,
                StoreService,
                CareerService,
                DailyBonusesService,
                TournamentService,
                EventsService,
                AchievementsService,
                DailyMissionsService,
                HighlightTrailService,
                TimerService,
            };

            // Availability changes drive the whole connect and disconnect flow through
            // OnGameSparksAvailable.
            GS.GameSparksAvailable += OnGameSparksAvailable;
            GS.GameSparksAuthenticated += OnGameSparksAuthenticated;

            GameEvents.gameStateEvent += OnGameStateChanged;

            // The GSU object hosts the GameSparksUnity component and later receives the PushHelper
            // and plugin manager components through their getters.
            gsuObject = new GameObject("GSU").AddComponent<GameSparksUnity>();


            // Assigning the field here means the LorviroIOSPluginManager getter finds it set and
            // does not add a second component.
            lorviroIOSPluginManager = gsuObject.gameObject.AddComponent<LorviroIOSNativePluginManager>();

            UIManager.ShowConnectionScreen();
            // Going into Connecting raises ConnectionEvent and starts the WaitForConnection
            // timeout through the setter.
            ConnectionStatus = ConnectionStatusType.Connecting;
            AdManager.Init();

            initialized = true;
        }

        /// <summary>
        /// Each availability restarts the sequential load at index 0. Services that already report
        /// IsReady are skipped there, so only unfinished ones reconnect.
        /// </summary>
        private static void OnGameSparksAvailable(bool available)
        {
            if (available)
            {
                if (AuthService.IsAuthenticated)
                {
                }
                OnConnectionEstablished();
            }
            else
            {
                OnConnectionLost();
            }
        }

        private static void OnGameSparksAuthenticated(string playerId)
        {

        }

        private static void OnGameStateChanged(GameManager.State state)
        {
            // State changes arriving before startup completes, or while GameSparks is down, are
            // dropped and not queued.
            if (!initialized || !isStartupComplete || !GS.Available)
            {
                Debug.Log("GameStateChanged but services wasn't ready");
                return;
            }

            // Suspended sends OnSuspend to every service. The first non-Suspended state after that
            // sends OnResumed once. Other states while not suspended do nothing.
            if (state == GameManager.State.Suspended)
            {
                isSuspended = true;
                Debug.Log("Tell the services we're entering suspended mode");
                for (int i = 0; i < serviceList.Count; i++)
                {
                    serviceList[i].OnSuspend();
                }
            }
            else if (isSuspended)
            {
                isSuspended = false;
                Debug.Log("Tell the services we've returned from suspension");
                for (int i = 0; i < serviceList.Count; i++)
                {
                    serviceList[i].OnResumed();
                }

                // After resuming, the server is asked for fresh currency data and the app badge is
                // reset.
                ServiceHelper.SendEventData("PLAYER_REFRESH_CURRENCIES");
                PushHelper.ResetAppBadgeIcon();
            }
        }

        #region CONNECTION
        // Helpers
        public static bool ConnectionCapable =>
            Application.internetReachability != NetworkReachability.NotReachable;
        public static bool GamesparksReady => GS.Available;
        public static bool IsConnected => ConnectionStatus == ConnectionStatusType.Connected;
        /// <summary>
        /// True only after Initialize when every listed service reports IsReady. A null or empty
        /// list counts as ready. This reads the services' live state, unlike isStartupComplete,
        /// which is set once in OnServicesLoaded.
        /// </summary>
        public static bool ServicesReady
        {
            get
            {
                if (!initialized) return false;
                if (serviceList != null && serviceList.Count > 0)
                {
                    for (int i = 0; i < serviceList.Count; i++)
                    {
                        if (!serviceList[i].IsReady) return false;
                    }
                }

                return true;
            }
        }
        public static string CurrentTask => connectionTask;
        public static float ConnectionProgress => connectionProgress;
        private static bool initialized = false;
        private static bool gamesparksReady = false;
        private static bool isSuspended = false;
        private static bool isStartupComplete = false;
        /// <summary>
        /// A single WaitForSeconds instance is shared by every timeout coroutine; each one waits
        /// Defines.connectionTimeout seconds.
        /// </summary>
        private static WaitForSeconds connectionWaiter = new WaitForSeconds(Defines.connectionTimeout);
        private static ConnectionStatusType connectionStatus = ConnectionStatusType.None;
        /// <summary>
        /// Used only to log the total load duration in OnServicesLoaded.
        /// </summary>
        private static float connectionStartTime = 0;
        private static float connectionProgress = 0;
        private static string connectionTask = string.Empty;
        /// <summary>
        /// Assigning the current value again does nothing, so repeated assignments neither re-raise
        /// ConnectionEvent nor start another timeout.
        /// </summary>
        public static ConnectionStatusType ConnectionStatus
        {
            get => connectionStatus;
            set
            {
                // Every change into Connecting, Disconnected or Unavailable starts a new
                // WaitForConnection coroutine. Coroutines started earlier keep running, and each
                // one checks the state when it ends.
                if (value != connectionStatus)
                {
                    connectionStatus = value;
                    GameEvents.ConnectionEvent(connectionStatus);

                    Debug.Log($"{nameof(Services)}.{nameof(ConnectionStatus)}: {connectionStatus}");
                    switch (connectionStatus)
                    {
                        // Hide connection popup when connected
                        case ConnectionStatusType.Connected:
                            if (ServiceErrorManager.connectionPopup != null &&
                                ServiceErrorManager.connectionPopup.showing)
                                ServiceErrorManager.connectionPopup.Hide();
                            break;
                        // Start connection timeout count
                        case ConnectionStatusType.Connecting:
                        case ConnectionStatusType.Disconnected:
                        case ConnectionStatusType.Unavailable:
                            GameManager.Coroutine(WaitForConnection());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The error is chosen from the status at the end of the wait, not when the wait began. For
        /// example, a wait started by Connecting that finds Unavailable reports
        /// CONNECTION_UNAVAILABLE. If GameSparks has become available by then, nothing is reported.
        /// </summary>
        static IEnumerator WaitForConnection()
        {
            Debug.Log($"{nameof(Services)}.{nameof(WaitForConnection)} Waiting...");

            yield return connectionWaiter; // wait
            // If there's still no connection to gamesparks
            if (!GS.Available)
            {
                // A Connected status while GameSparks is unavailable matches no case, so nothing
                // is reported.
                switch (ConnectionStatus)
                {
                    case ConnectionStatusType.None:
                        Debug.LogError($"{nameof(Services)}.{nameof(WaitForConnection)}: Unknown error occured, no {nameof(ConnectionStatus)} available");
                        break;
                    case ConnectionStatusType.Connecting:
                        ServiceErrorManager.HandleResponseError("CONNECTION_TIMEOUT", "Connection timed out");
                        break;
                    case ConnectionStatusType.Disconnected:
                        ServiceErrorManager.HandleResponseError("CONNECTION_LOST", "Connection lost");
                        break;
                    case ConnectionStatusType.Unavailable:
                        ServiceErrorManager.HandleResponseError("CONNECTION_UNAVAILABLE", "Connection unavailable");
                        break;
                }
            }
        }

        /// <summary>
        /// Connected is set first, which hides any connection popup before the service chain starts
        /// from the first entry.
        /// </summary>
        private static void OnConnectionEstablished()
        {
            Debug.Log($"{nameof(Services)}.{nameof(OnConnectionEstablished)}: Connection to GameSparks is <color=green>available</color>");
            ConnectionStatus = ConnectionStatusType.Connected;
            // start connection session
            connectionStartTime = Time.realtimeSinceStartup;
            connectionProgress = 0;
            ProcessService(0);
        }

        private static void OnConnectionLost()
        {
            Debug.Log($"{nameof(Services)}.{nameof(OnConnectionLost)}: Connection to GameSparks is <color=red>unavailable</color>");
            // Unavailable means the device itself has no network reachability. Disconnected means
            // the device is reachable but GameSparks is not.
            if (!ConnectionCapable)
                ConnectionStatus = ConnectionStatusType.Unavailable;
            else
                ConnectionStatus = ConnectionStatusType.Disconnected;

            // Clearing task and progress means a later reconnect starts its progress display from
            // zero.
            connectionTask = string.Empty;
            connectionProgress = 0;

            if (serviceList != null || serviceList.Count > 0)
            {
                for (int i = 0; i < serviceList.Count; i++)
                {
                    serviceList[i].OnDisconnect();
                }
            }
            ServicesReadyEvent(false);
        }

        /// <summary>
        /// Connects serviceList[index] and recurses from its callback, so the services connect
        /// strictly one after another. An index past the end, or a null or empty list, finishes
        /// with OnServicesLoaded.
        /// </summary>
        private static void ProcessService(int index)
        {
            if (serviceList == null || serviceList.Count == 0 || index >= serviceList.Count)
            {
                OnServicesLoaded();
                return;
            }

            float startTime = Time.realtimeSinceStartup;
            ServiceBase service = serviceList[index];
            // Progress counts the services already completed. For example, index 3 of 14 gives
            // 3/14 ≈ 0.214, which is shown as 21%.
            connectionProgress = (float)index / (float)serviceList.Count;
            // Keeps the text after the last '.' of the service's ToString. With the default type
            // name, "Backend.Service.UserService" becomes "UserService".
            connectionTask = service.ToString().Substring(service.ToString().LastIndexOf('.') + 1);
            DebugDraw.Log($"Loading service {index + 1}/{serviceList.Count}... ({Mathf.Round(ConnectionProgress * 100)}%)", $"ServicesTask");
            DebugDraw.Log($"{CurrentTask}...", $"ServicesReady{index}");

            // In case service was started already - skip to next service
            if (service.IsReady)
            {
                Debug.Log($"Service: {service} already ready");
                DebugDraw.Log($"{CurrentTask} loaded", 0, $"ServicesReady{index}");
                // The pre-increment passes the next index, and recursion continues synchronously
                // without waiting for a callback.
                ProcessService(++index);
                return;

            }
            // Connect service
            service.OnConnect(success =>
            {
                // The callback captures startTime and index, so the logged duration covers only
                // this service's connect.
                DebugDraw.Log($"{CurrentTask}{(success ? $" loaded ({Time.realtimeSinceStartup - startTime}s)" : " failed")}", 5, $"ServicesReady{index}");
                // On failure the chain stops at this service. OnServicesLoaded is not reached
                // until RefreshServices or a new availability event restarts from index 0.
                if (success)
                {
                    if (verboseLogging) Debug.Log($"{nameof(Services)}.{nameof(ProcessService)} successfully processed \"{service}\" in {Time.realtimeSinceStartup - startTime} seconds");
                    ProcessService(++index);
                }
                else
                    Debug.LogError($"{nameof(Services)}.{nameof(ProcessService)} failed to process \"{service}\" after {Time.realtimeSinceStartup - startTime} seconds");
            });

        }

        /// <summary>
        /// Runs only after the last service in the list succeeds.
        /// </summary>
        private static void OnServicesLoaded()
        {
            Debug.Log("Services.OnServicesLoaded");
            DebugDraw.Log($"Loading services completed in {Time.realtimeSinceStartup - connectionStartTime} seconds", 10, "ServicesTask");
            // Progress is set to exactly 1 here, because ProcessService only computes fractions
            // below 1.
            connectionProgress = 1;
            isStartupComplete = true;

            // The ready event fires before push setup and the customization updates, so
            // subscribers run before those steps.
            ServicesReadyEvent(true);

            PushService.SetupPushNotifications();

            PushHelper.ResetAppBadgeIcon();

            // Update customization rarity
            CustomizationHelper.UpdateCustomizationRarities();
            CustomizationHelper.UpdateCustomizationStats();
            // Forces a full garbage collection once loading is done.
            GC.Collect();
        }

        /// <summary>
        /// Needs serviceList, so it must not run before Initialize.
        /// </summary>
        private static void ResetServices()
        {
            Debug.Log("Services.ResetServices");
            for (int i = 0; i < serviceList.Count; i++)
            {
                serviceList[i].Reset();
            }
        }

        /// <summary>
        /// Resets every service, shows the connection screen and sets Connecting. It then reloads
        /// the chain directly if GameSparks is already available; otherwise GS.Reconnect is asked
        /// to reconnect and OnGameSparksAvailable continues the flow. If the status was already
        /// Connecting, no new timeout starts.
        /// </summary>
        public static void RefreshServices()
        {
            Debug.Log("Services.ConnectToGamesparks");
            UIManager.ShowConnectionScreen();
            ResetServices();
            ConnectionStatus = ConnectionStatusType.Connecting;

            if (GS.Available)
            {
                OnConnectionEstablished();
            }
            else
            {
                GS.Reconnect();
            }
        }
        #endregion

        #region services
        /// <summary>
        /// Backing fields for the lazy getters below; each one stays null until its getter is first
        /// read.
        /// </summary>
        private static GameSparksUnity gsuObject;
        private static Helper.PushHelper pushHelper;
        private static Service.AuthService authService;
        private static Service.UserService userService;
        private static Service.AssetBundleService assetBundleService;
        private static Service.CareerService careerService;
        private static Service.TournamentService tournamentService;
        private static Service.EventsService eventsService;
        private static Service.GhostService ghostService;
        private static Service.RaceService raceService;
        private static Service.StoreService storeService;
        private static Service.MessageService messageService;
        private static Service.MessagesService messagesService;
        private static Service.FileService fileService;
        private static Service.LootService lootService;
        private static Service.CrewService crewService;
        private static Service.BonusesService bonusesService;
        private static Service.SettingsService settingsService;
        private static Service.LocalizationService localizationService;
        private static Service.TimerService timerService;
        private static Service.PushService pushService;
        private static Service.AchievementsService achievementsService;
        private static Service.DailyBonusesService dailyBonusesService;
        private static Service.DailyMissionsService dailyMissionsService;
        private static LorviroIOSNativePluginManager lorviroIOSPluginManager;
        private static Service.HighlightTrailService highlightTrailService;
        private static Service.EndlessService endlessService;
        private static Service.MissionService missionService;

        #region SERVICE LIST
        /// <summary>
        /// Null until Initialize builds it; ServicesReady, OnGameStateChanged and ProcessService
        /// all iterate it.
        /// </summary>
        private static List<ServiceBase> serviceList;

        #endregion

        // Services
        internal static Service.AuthService AuthService
        {
            // Creates the instance on first read and returns the same one afterwards; the other
            // service getters follow the same pattern.
            get
            {
                if (authService == null)
                {
                    authService = new Service.AuthService();
                }
                return authService;
            }
        }

        internal static Service.UserService UserService
        {
            get
            {
                if (userService == null)
                {
                    userService = new Service.UserService();
                }
                return userService;
            }
        }

        internal static Service.AssetBundleService AssetBundleService
        {
            get
            {
                if (assetBundleService == null)
                {
                    assetBundleService = new Service.AssetBundleService();
                }
                return assetBundleService;
            }
        }

        internal static Service.CareerService CareerService
        {
            get
            {
                if (careerService == null)
                {
                    careerService = new Service.CareerService();
                }

                return careerService;
            }
        }

        internal static Service.TournamentService TournamentService
        {
            get
            {
                if (tournamentService == null)
                {
                    tournamentService = new Service.TournamentService();
                }

                return tournamentService;
            }
        }

        internal static Service.EventsService EventsService
        {
            get
            {
                if (eventsService == null)
                {
                    eventsService = new Service.EventsService();
                }
                return eventsService;
            }
        }

        /// <summary>
        /// Ghost, race, messages, loot, crew, bonuses, push, endless and mission services are
        /// created on demand but are not in serviceList, so ProcessService never connects them.
        /// </summary>
        internal static Service.GhostService GhostService
        {
            get
            {
                if (ghostService == null)
                {
                    ghostService = new Service.GhostService();
                }
                return ghostService;
            }
        }

        internal static Service.RaceService RaceService
        {
            get
            {
                if (raceService == null)
                {
                    raceService = new Service.RaceService();
                }
                return raceService;
            }
        }

        internal static Service.StoreService StoreService
        {
            get
            {
                if (storeService == null)
                {
                    storeService = new Service.StoreService();
                }
                return storeService;
            }
        }
        internal static Service.MessageService MessageService
        {
            get
            {
                if (messageService == null)
                {
                    messageService = new Service.MessageService();
                }
                return messageService;
            }
        }
        internal static Service.MessagesService MessagesService
        {
            get
            {
                if (messagesService == null)
                {
                    messagesService = new Service.MessagesService();
                }
                return messagesService;
            }
        }
        internal static Service.LootService LootService
        {
            get
            {
                if (lootService == null)
                {
                    lootService = new Service.LootService();
                }
                return lootService;
            }
        }
        internal static Service.CrewService CrewService
        {
            get
            {
                if (crewService == null)
                {
                    crewService = new Service.CrewService();
                }
                return crewService;
            }
        }
        internal static Service.BonusesService BonusesService
        {
            get
            {
                if (bonusesService == null)
                {
                    bonusesService = new Service.BonusesService();
                }
                return bonusesService;
            }
        }
        internal static Service.SettingsService SettingsService
        {
            get
            {
                if (settingsService == null)
                {
                    settingsService = new Service.SettingsService();
                }
                return settingsService;
            }
        }
        internal static Service.LocalizationService LocalizationService
        {
            get
            {
                if (localizationService == null)
                {
                    localizationService = new Service.LocalizationService();
                }
                return localizationService;
            }
        }
        internal static Service.TimerService TimerService
        {
            get
            {
                if (timerService == null)
                {
                    timerService = new Service.TimerService();
                }
                return timerService;
            }
        }

        internal static AchievementsService AchievementsService
        {
            get
            {
                if (achievementsService == null)
                {
                    achievementsService = new AchievementsService();
                }
                return achievementsService;
            }
        }

        internal static DailyMissionsService DailyMissionsService
        {
            get
            {
                if (dailyMissionsService == null)
                {
                    dailyMissionsService = new DailyMissionsService();
                }
                return dailyMissionsService;
            }
        }

        internal static DailyBonusesService DailyBonusesService
        {
            get
            {
                if (dailyBonusesService == null)
                {
                    dailyBonusesService = new DailyBonusesService();
                }
                return dailyBonusesService;
            }
        }

        internal static Service.PushService PushService
        {
            get
            {
                if (pushService == null)
                {
                    pushService = new Service.PushService();
                }
                return pushService;
            }
        }
        /// <summary>
        /// Adds the component to gsuObject on first read, so it needs Initialize to have created
        /// that object first.
        /// </summary>
        internal static PushHelper PushHelper
        {
            get
            {
                if (pushHelper == null)
                {
                    pushHelper = gsuObject.gameObject.AddComponent<PushHelper>();
                }
                return pushHelper;
            }
        }
        /// <summary>
        /// Initialize normally sets this field already; the getter adds the component only if it is
        /// still null.
        /// </summary>
        internal static LorviroIOSNativePluginManager LorviroIOSPluginManager
        {
            get
            {
                if (lorviroIOSPluginManager == null)
                {
                    lorviroIOSPluginManager = gsuObject.gameObject.AddComponent<LorviroIOSNativePluginManager>();
                }
                return lorviroIOSPluginManager;
            }
        }


        internal static Service.HighlightTrailService HighlightTrailService
        {
            get
            {
                if (highlightTrailService == null)
                {
                    highlightTrailService = new Service.HighlightTrailService();
                }
                return highlightTrailService;
            }
        }

        internal static Service.EndlessService EndlessService
        {
            get
            {
                if (endlessService == null)
                {
                    endlessService = new Service.EndlessService();
                }
                return endlessService;
            }
        }
        internal static Service.MissionService MissionService
        {
            get
            {
                if (missionService == null)
                {
                    missionService = new Service.MissionService();
                }
                return missionService;
            }
        }

        #endregion

        #region Additional Services
        public static void ReloadItems()
        {
            if (ServicesReady)
            {
            }
        }

        #endregion

    }
}
