// The start: the scenes of the build. No scene files exist, so each scene names the root objects it holds;
// the engine stand-in gives their serialized references blank objects, as the scene would have wired them.
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        /// <summary>Registers the scenes in build order: the bootstrap scene is index 0, "Main" index 1.</summary>
        public static void Register()
        {
            Engine.AddScene("Bootstrap", () =>
            {
                new GameObject("GameLoader", typeof(GameLoader));
            });

            Engine.AddScene(LevelManager.MAIN_SCENE, () =>
            {
                new GameObject("GameManager", typeof(GameManager));
                new GameObject("Main Camera", typeof(Camera), typeof(Lorviro.IBCamera), typeof(InterpolatedTransform)).tag = "MainCamera";
                new GameObject("Player", typeof(MIMPlayer), typeof(InterpolatedTransform));
                new GameObject("SimulationManager", typeof(SimulationManager));
                new GameObject("LoadingSequence", typeof(LoadingSequence));
                new GameObject("LoadingPipe", typeof(LoadingPipe));
                new GameObject("EndOfRaceSequence", typeof(EndOfRaceSequence));
                new GameObject("ObjectPool", typeof(ObjectPool));
                new GameObject("AudioManager", typeof(AudioManager));
                new GameObject("EnvironmentManager", typeof(EnvironmentManager));
                new GameObject("WeatherManager", typeof(WeatherManager));
                new GameObject("LevelDirectionalLight", typeof(Light), typeof(LevelDirectionalLight));
                new GameObject("LevelManager", typeof(LevelManager));
            });

            Engine.AddScene(LevelManager.UI_SCENE, () =>
            {
                new GameObject("EventSystem", typeof(EventSystem));
                var ui = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(UIManager)).GetComponent<UIManager>();
                ui.icons = Icons(IconData.UiIconCollections.Icons);
                ui.flags = Icons(IconData.UiIconCollections.Flags);
                ui.levels = Icons(IconData.UiIconCollections.LevelImages);
                ui.currencies = Icons(IconData.UiIconCollections.Currencies);
                ui.popupImages = Icons(IconData.UiIconCollections.popupImages);
                ui.topBarScreen = TopBar(ui.transform);
                ui.dailyBonusPopup = DailyBonusPopup(ui.transform);
                ui.dailyBonusPopup.dailyBonusPanel.currencyOverlay = ui.topBarScreen.currencyOverlay;
                ui.profilePanel = ProfilePanel(ui.transform);
                ui.popupManager = Popups(ui.transform);
                ui.flags.icons = WithFlags(ui.flags.icons, "DE", "FR", "GB", "SE", "US");
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                new GameObject("LockerRoomManager", typeof(LockerRoomManger));
            });

            Engine.AddScene(LevelManager.INTRO_SCENE, () =>
            {
                new GameObject("StoryManager", typeof(StoryManager));
            });

            Engine.AddScene(LevelManager.PROCEDURAL, () =>
            {
                new GameObject("LevelData", typeof(LevelData));
                new GameObject("LevelBuilder", typeof(LevelBuilder));
            });

            // Level scenes are named by the server's level ids.
            Engine.UnknownScene = name => () =>
            {
                new GameObject("LevelData", typeof(LevelData));
            };
        }

        /// <summary>The top bar: its currency, ticket and level overlays, its endless stats and its energizer button are objects of their own.</summary>
        private static MenuTopBarScreen TopBar(Transform canvas)
        {
            var topBar = UIObject<MenuTopBarScreen>("topBarScreen", canvas);
            topBar.currencyOverlay = UIObject<CurrencyOverlay>("currencyOverlay", topBar.transform);
            topBar.ticketOverlay = UIObject<TicketOverlay>("ticketOverlay", topBar.transform);
            topBar.levelbarOverlay = UIObject<LevelBarOverlay>("levelbarOverlay", topBar.transform);
            topBar.endlessStatsHolder = UIObject<EndlessStatsHolder>("endlessStatsHolder", topBar.transform);
            topBar.energizerButton = UIObject<TextButton>("energizerButton", topBar.transform);
            return topBar;
        }

        /// <summary>The daily bonus popup: its panel's two card lists, claim background and card prefab are objects of their own.</summary>
        private static DailyBonusPopup DailyBonusPopup(Transform canvas)
        {
            var popup = UIObject<DailyBonusPopup>("dailyBonusPopup", canvas);
            popup.dailyBonusPanel = DailyBonusPanel(popup.transform);
            popup.dailyBonusPanel.holder = popup;
            return popup;
        }

        private static DailyBonusPanel DailyBonusPanel(Transform parent)
        {
            var panel = UIObject<DailyBonusPanel>("dailyBonusPanel", parent);
            panel.dailyBonusesDaysList = UIObject("dailyBonusesDaysList", panel.transform);
            panel.dailyBonusesStreakList = UIObject("dailyBonusesStreakList", panel.transform);
            panel.claimBackground = UIObject("claimBackground", panel.transform);
            panel.dailyBonusPrefab = BlankPrefab("dailyBonusPrefab");
            return panel;
        }

        /// <summary>The profile panel: its tab bar and its pages (profile, inbox with two tabs, achievements with the daily bonus track) are objects of their own.</summary>
        private static ProfilePanel ProfilePanel(Transform canvas)
        {
            var panel = UIObject<ProfilePanel>("profilePanel", canvas);
            panel.tabHolder = UIObject<TabHolder>("tabHolder", panel.transform);
            panel.profileHolder = ProfileHolder(panel.transform);
            panel.profileHolder.profilePanel = panel;

            var inbox = UIObject<InboxScreen>("inboxScreen", panel.transform);
            inbox.profilePanel = panel;
            inbox.tabHolder = UIObject<TabHolder>("tabHolder", inbox.transform);
            inbox.inboxPanel = UIObject<InboxPanel>("inboxPanel", inbox.transform);
            inbox.inboxPanel.inboxScreen = inbox;
            ListOf(inbox.inboxPanel.adapterParams, inbox.inboxPanel.transform, out inbox.inboxPanel.adapterParams.rowPrefab);
            inbox.messagesPanel = UIObject<MessagesPanel>("messagesPanel", inbox.transform);
            inbox.messagesPanel.inboxScreen = inbox;
            ListOf(inbox.messagesPanel.adapterParams, inbox.messagesPanel.transform, out inbox.messagesPanel.adapterParams.rowPrefab);
            panel.inboxScreen = inbox;

            var missions = UIObject<MissionsHolder>("missionsHolder", panel.transform);
            missions.profilePanel = panel;
            missions.tabHolder = UIObject<TabHolder>("tabHolder", missions.transform);
            missions.achievementsPanel = UIObject<AchievementsPanel>("achievementsPanel", missions.transform);
            ListOf(missions.achievementsPanel.adapterParams, missions.achievementsPanel.transform, out missions.achievementsPanel.adapterParams.rowPrefab);
            missions.dailyBonusPanel = DailyBonusPanel(missions.transform);
            missions.dailyBonusPanel.isInProfile = true;
            panel.missionsHolder = missions;
            return panel;
        }

        /// <summary>A prefab the build holds but whose content is missing: a blank prefab asset.</summary>
        private static GameObject BlankPrefab(string name)
        {
            return Resources.Load<GameObject>(name);
        }

        /// <summary>A list view of a screen: its scroll view with its own content, and its row prefab (a blank prefab).</summary>
        private static void ListOf(frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseParams list, Transform screen, out RectTransform rowPrefab)
        {
            list.scrollRect = UIObject<ScrollRect>("scrollRect", screen);
            list.content = UIObject("content", list.scrollRect.transform).GetComponent<RectTransform>();
            list.scrollRect.content = list.content;
            rowPrefab = BlankPrefab("rowPrefab").GetComponent<RectTransform>();
        }

        /// <summary>
        /// The popup manager: the level-up popup (its bar with its callout, its reward list, its row and button prefabs)
        /// and the edit user popup (its tabs and its name and flag pages with their lists) are objects of their own.
        /// </summary>
        private static PopupManager Popups(Transform canvas)
        {
            var popups = UIObject<PopupManager>("popupManager", canvas);

            var levelUp = UIObject<LevelUpPopup>("levelUpPopup", popups.transform);
            levelUp.bar = UIObject<LevelUpPupBar>("bar", levelUp.transform);
            levelUp.bar.levelUpPopup = levelUp;
            levelUp.bar.calloutHolder = UIObject<CalloutHolder>("calloutHolder", levelUp.bar.transform);
            levelUp.rewardList = (RectTransform)UIObject("rewardList", levelUp.transform).transform;
            levelUp.rewardRowPrefab = BlankPrefab("rewardRowPrefab");
            levelUp.m_buttonLayout = UIObject<ButtonLayout>("buttonLayout", levelUp.transform);
            levelUp.m_buttonLayout.popupButtonPrefab = BlankPrefab("popupButtonPrefab");
            levelUp.m_buttonLayout.hSpacedPopupButtonPrefab = BlankPrefab("hSpacedPopupButtonPrefab");
            popups.levelUpPopup = levelUp;

            var editUser = UIObject<EditUserPopup>("editUserPopup", popups.transform);
            editUser.tabHolder = UIObject<TabHolder>("tabHolder", editUser.transform);
            editUser.nameHolder = UIObject<NameSelectorHolder>("nameHolder", editUser.transform);
            editUser.nameHolder.rowHolder = (RectTransform)UIObject("rowHolder", editUser.nameHolder.transform).transform;
            editUser.flagsHolder = UIObject<FlagSelectorHolder>("flagsHolder", editUser.transform);
            editUser.flagsHolder.flagHolder = (RectTransform)UIObject("flagHolder", editUser.flagsHolder.transform).transform;
            popups.editUserPopup = editUser;
            return popups;
        }

        /// <summary>The profile page: each of its labels and pictures is an object of its own.</summary>
        private static ProfileHolder ProfileHolder(Transform parent)
        {
            var holder = UIObject<ProfileHolder>("profileHolder", parent);
            Transform t = holder.transform;
            holder.playerImage = UIObject<Image>("playerImage", t);
            holder.playerFlag = UIObject<Image>("playerFlag", t);
            holder.playerNameLabel = UIObject<Text>("playerNameLabel", t);
            holder.playerLevelLabel = UIObject<Text>("playerLevelLabel", t);
            holder.endlessHighscoreLabel = UIObject<Text>("endlessHighscoreLabel", t);
            holder.currentDivisionLabel = UIObject<LocalizedText>("currentDivisionLabel", t);
            holder.racesWonLabel = UIObject<LocalizedText>("racesWonLabel", t);
            holder.dailyLettersLabel = UIObject<LocalizedText>("dailyLettersLabel", t);
            holder.careerGoldMedalsLabel = UIObject<LocalizedText>("careerGoldMedalsLabel", t);
            holder.eventStagesLabel = UIObject<LocalizedText>("eventStagesLabel", t);
            holder.leagueTrophiesLabel = UIObject<LocalizedText>("leagueTrophiesLabel", t);
            holder.topDivisionLabel = UIObject<LocalizedText>("topDivisionLabel", t);
            holder.achievementsLabel = UIObject<LocalizedText>("achievementsLabel", t);
            holder.crewMissionsLabel = UIObject<LocalizedText>("crewMissionsLabel", t);
            return holder;
        }

        private static T UIObject<T>(string name, Transform parent) where T : Component
        {
            return UIObject(name, parent).AddComponent<T>();
        }

        private static GameObject UIObject(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The flag collection holds a flag for each country of the content (the edit user popup offers them).</summary>
        private static IconData.iconInfo[] WithFlags(IconData.iconInfo[] icons, params string[] countries)
        {
            var all = new System.Collections.Generic.List<IconData.iconInfo>(icons);
            foreach (string country in countries)
            {
                all.Add(new IconData.iconInfo { imageID = country, image = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) });
            }
            return all.ToArray();
        }

        /// <summary>An icon collection asset of the UI scene: its art is missing, so it holds its Default entry.</summary>
        private static IconData Icons(IconData.UiIconCollections collection)
        {
            var data = ScriptableObject.CreateInstance<IconData>();
            data.name = collection.ToString();
            data.collectionIdentifier = collection;
            data.icons = new[] { new IconData.iconInfo { imageID = "Default", image = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) } };
            return data;
        }
    }
}
