/*
 * A static event hub for the menu and game UI, where each event has a delegate type, a static
 * event and a method that raises it only when it has subscribers. Screen navigation also keeps
 * shared state. Showing a screen records the current and previous screen and pushes the outgoing
 * screen onto a short history list. InvokeLastUIState pops that list and shows the popped screen
 * without pushing again, which gives back navigation. The shop and profile methods first check
 * maintenance status and show a warning popup instead of raising. A few methods also store a
 * value, such as the selected crew member or the intro flag, before raising.
 */
using System;
using System.Collections.Generic;
using Backend.Model;
using static Backend.Service.StoreService;
using static Backend.Service.CareerService;
using static Backend.Services;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Every member is static, so subscribers, the current screen and the screen history are shared by
/// the whole process however many instances of this component exist.
/// </summary>
public class UIEvents : MonoBehaviour
{
    public enum UIScreen
    {
        None,
        PressToStartScreen,
        LockerRoomScreen,
        CareerScreen,
        CrewScreen,
        LootCrateScreen,
        CustomizationScreen,
        SettingsScreen,
		ShareScreen,
		HudScreen,
        PauseScreen,
        ResultScreen,
        DebugScreen,
        TutorialScreen,
        LoadingScreen,
        LoadingPipeScreen,
        ShopScreen,
        Intro,
        PlayMenu,
        TournamentScreen,
        PlayWithFriendsScreen,
        FinishlineScreen,
        EventsScreen
    }

	/// <summary>
	/// Caps the history after each add. When the count reaches 6, the oldest entries are removed
	/// down to 5, so the list holds at most five screens once AddScreenToQueue returns.
	/// </summary>
	private const int MAX_NUM_SCREENS = 6;

	/// <summary>
	/// Updated before showUIScreenEvent is raised, so handlers already read the new screen here.
	/// </summary>
	public static UIScreen currScreen = UIScreen.None;
	public static UIScreen previousScreen = UIScreen.None;
	/// <summary>
	/// Used as a stack: the last element is the most recently left screen, and GetLastScreen reads
	/// or pops from that end.
	/// </summary>
	private static List<UIScreen> screenQueue = new List<UIScreen>();
	/// <summary>
	/// Written by InvokeCrewMemberChangedEvent before its event fires, so it holds the last id even
	/// when nobody subscribes.
	/// </summary>
	public static string currentSelectedCrewMember = string.Empty;

    public delegate void UIScreenEvent(UIScreen uiScreen);

    public static event UIScreenEvent showUIScreenEvent;

    public static void InvokeShowUIScreenEvent(UIScreen uiScreen, bool addToQueue = true)
    {
	    // No history is recorded while currScreen is None, which is the case for the first screen
	    // shown. Back navigation passes false so the screen being left is not pushed back.
	    if (addToQueue && currScreen != UIScreen.None)
	    {
		    // If the target is already the top of the history, the current screen is not pushed.
		    // For example, with history [LockerRoomScreen] and current CareerScreen, showing
		    // LockerRoomScreen leaves the history unchanged.
		    if (GetLastScreen() != uiScreen)
			    AddScreenToQueue(currScreen);
	    }

	    // previousScreen is set even when nothing is queued, so it always holds the screen shown
	    // just before this call.
	    previousScreen = currScreen;
	    currScreen     = uiScreen;
        // Runs after both fields are updated, so a handler that calls back into this class sees
        // the new state.
        if (showUIScreenEvent != null)
        {
            showUIScreenEvent(uiScreen);
        }
    }
    public static event UIScreenEvent uiScreenEnteredEvent;
    /// <summary>
    /// Only raises the event and does not touch currScreen or the history.
    /// </summary>
    public static void InvokeUIScreenEnteredEvent(UIScreen uiScreen)
    {
        if (uiScreenEnteredEvent != null)
        {
            uiScreenEnteredEvent(uiScreen);
        }
    }

    public static event UIScreenEvent uiScreenExitedEvent;
    public static void InvokeUIScreenExitedEvent(UIScreen uiScreen)
    {
        if (uiScreenExitedEvent != null)
        {
            uiScreenExitedEvent(uiScreen);
        }
    }

    /// <summary>
    /// Pops the top of the history and shows it with addToQueue false. If the screen being left
    /// were pushed, back would bounce between two screens. For example, history [LockerRoomScreen,
    /// CareerScreen] with current ShopScreen shows CareerScreen and leaves [LockerRoomScreen]. An
    /// empty history does nothing.
    /// </summary>
    public static void InvokeLastUIState()
    {
	    var lastScreen = GetLastScreen(true);
	    if (lastScreen != UIScreen.None)
		    InvokeShowUIScreenEvent( lastScreen, false );
    }

    /// <summary>
    /// Skips a screen equal to the current top, so consecutive duplicates never build up. The
    /// overflow trim then keeps at most MAX_NUM_SCREENS - 1 entries.
    /// </summary>
    public static void AddScreenToQueue(UIScreen uiScreen)
    {
	    if (GetLastScreen() != uiScreen)
	    {
		    screenQueue.Add( uiScreen );
		    if ( screenQueue.Count >= MAX_NUM_SCREENS )
			    screenQueue.RemoveRange( 0, screenQueue.Count - (MAX_NUM_SCREENS - 1) );
	    }
    }

    /// <summary>
    /// Returns None for an empty list, so None also means "no history" to callers. With clear set,
    /// the returned entry is removed as well.
    /// </summary>
    private static UIScreen GetLastScreen( bool clear = false )
    {
	    if ( screenQueue.Count == 0 )
		    return UIScreen.None;
	    
	    var lastIndex = screenQueue.Count - 1;
	    var screen = screenQueue[ lastIndex ];
	    if ( clear )
		    screenQueue.RemoveAt( lastIndex );
	    
	    return screen;
    }

    private static void LogScreeQueue()
    {
	    // Prints the history to the Unity console, oldest entry first.
	    for ( int i = 0, l = screenQueue.Count; i < l; i++ )
		    Debug.Log( screenQueue[i] );
    }
	
	#region Credits
	/// <summary>
	/// Subscribers receive None when the caller passes no identifier.
	/// </summary>
	public delegate void MenuTutorialEvent(MenuTutorialEventIdentifiers identifier = MenuTutorialEventIdentifiers.None);
	public static event MenuTutorialEvent menuTutorialEvent;

	
	public enum MenuTutorialEventIdentifiers
	{
		None = 0,
		LootCrateAtPosition = 1,
		LootCrateOpened = 2,
		EngramsCollected = 3,
		AtCustomization = 4,
		AtArenas = 5,
		AwayOnMissionPopupShowing = 6,
		MissionRewardPopupShowing = 7,
		Error = 8,
		MissionComplete = 9
	}
    public static void InvokeMenuTutorialEvent(MenuTutorialEventIdentifiers identifier = MenuTutorialEventIdentifiers.None)
    {
        if (menuTutorialEvent != null)
        {
            menuTutorialEvent(identifier);
        }
    }
	#endregion
	#region Shop
	

	public delegate void GoToStoreEvent(BoughtItem type = BoughtItem.None, UnityAction<BoughtItem> callback = null);
    public static event GoToStoreEvent goToStoreEvent;
	/// <summary>
	/// The maintenance check comes first and returns early. In that case the suppress flag keeps
	/// its earlier value, and subscribers are not told and never get the callback.
	/// </summary>
	public static void InvokeGoToStoreEvent( BoughtItem type = BoughtItem.None, UnityAction<BoughtItem> callback = null, bool suppressPurchaseCompletePopup = false )
	{
		if (SettingsService.IsGameFunctionInMaintenance("shop"))
		{
			var model = SettingsService.GetMaintenanceModelOfType("shop");
			PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
			return;
		}

		// Set as a static on ShopPanel before the event fires, even when there are no subscribers.
		// The flag therefore stays until the next call here changes it.
		ShopPanel.suppressPurchaseCompletePopup = suppressPurchaseCompletePopup;

        if (goToStoreEvent != null)
        {
			// The callback is passed on to the subscribers unchanged. When and whether it runs
			// depends on them.
			goToStoreEvent(type, callback);
        }
    }
	
	public delegate void CloseStoreEvent();
    public static event CloseStoreEvent closeStoreEvent;
	public static void InvokeCloseStoreEvent()
    {
        if (closeStoreEvent != null)
        {
            closeStoreEvent();
        }
    }
	
	public delegate void StartPurchaseEvent();
    public static event StartPurchaseEvent startPurchaseEvent;
	public static void InvokeStartPurchaseEvent()
    {
        if (startPurchaseEvent != null)
        {
            startPurchaseEvent();
        }
    }
	
	public delegate void PurchaseCompleteEvent(BoughtItem boughtItem);
    public static event PurchaseCompleteEvent purchaseCompleteEvent;
	/// <summary>
	/// The debug log is written only when there are subscribers, so a purchase with no listeners
	/// leaves no trace in the console.
	/// </summary>
	public static void InvokePurchaseCompleteEvent(BoughtItem boughtItem)
    {
        if (purchaseCompleteEvent != null)
        {
			Debug.Log("<color=pink>purchaseCompleteEvent "+boughtItem+"</color>");
	        purchaseCompleteEvent(boughtItem);
        }
    }
	#endregion
	#region Profile
	public delegate void ShowProfileEvent(string playerId);
    public static event ShowProfileEvent showProfileEvent;
	/// <summary>
	/// Follows the same maintenance guard as the shop. A profile under maintenance shows the
	/// warning popup and raises nothing.
	/// </summary>
	public static void InvokeShowProfileEvent( string playerId )
	{
		if (SettingsService.IsGameFunctionInMaintenance("profile"))
		{
			var model = SettingsService.GetMaintenanceModelOfType("profile");
			PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
			return;
		}
		
		if (showProfileEvent != null)
		{
			showProfileEvent(playerId);
		}
	}
	
	public delegate void ShowProfileSubPageEvent(string subPage);
    public static event ShowProfileSubPageEvent showProfileSubPageEvent;
	public static void InvokeShowProfileSubPageEvent(string subPage)
    {
        if (showProfileSubPageEvent != null)
        {
            showProfileSubPageEvent(subPage);
        }
    }
	#endregion
	#region LootCrate
	public delegate void ShowLootItemEvent(LootCrateItemModel item, bool previouslyOwned = false, string rewardLabel = null, Tier tier = Tier.None, string arenaLabel = null, bool haveNextScreen = false);
    public static event ShowLootItemEvent showLootItemEvent;
    /// <summary>
    /// All six arguments are passed through unchanged, and the optional ones default to false, null
    /// or Tier.None.
    /// </summary>
    public static void InvokeShowLootItemEvent(LootCrateItemModel item, bool previouslyOwned = false, string rewardLabel = null, Tier tier = Tier.None, string arenaLabel = null, bool haveNextScreen = false)
    {
        if (showLootItemEvent != null)
        {
            showLootItemEvent(item, previouslyOwned, rewardLabel, tier, arenaLabel, haveNextScreen);
        }
    }
	
	public delegate void ShowMixedContentPopupEvent(MessageModel message, string headerSid, string contentHeaderSid = null, List<RewardModel> rewards = null, Action<Action> callback = null);
    public static event ShowMixedContentPopupEvent showMixedContentPopupEvent;
    /// <summary>
    /// The callback is handed to subscribers as is. This method never invokes it.
    /// </summary>
    public static void InvokeShowMixedContentPopupEvent(MessageModel message, string headerSid, string contentHeaderSid = null, List<RewardModel> rewards = null, Action<Action> callback = null)
    {
        if (showMixedContentPopupEvent != null)
        {
            showMixedContentPopupEvent(message, headerSid, contentHeaderSid, rewards, callback);
        }
    }
	public delegate void BackgroundVisibilityEvent(bool show = true, int layerIndex = -1, Transform newParent = null);
    public static event BackgroundVisibilityEvent BackgroundVisibility;
    /// <summary>
    /// The -1 layer index and the null parent are passed through as they are. The meaning of these
    /// defaults is up to the subscribers.
    /// </summary>
    public static void InvokeBackgroundVisibilityEvent(bool show = true, int layerIndex = -1, Transform newParent = null)
    {
        if (BackgroundVisibility != null)
        {
            BackgroundVisibility(show, layerIndex, newParent);
        }
    }
	#endregion
	#region DailyBonus
	public delegate void ShowDailyBonusPopupEvent();
    public static event ShowDailyBonusPopupEvent showDailyBonusPopupEvent;
    public static void InvokeShowDailyBonusPopupEvent()
    {
        if (showDailyBonusPopupEvent != null)
        {
            showDailyBonusPopupEvent();
        }
    }
	public delegate void DailyBonusPopupHiddenEvent();
    public static event DailyBonusPopupHiddenEvent dailyBonusPopupHiddenEvent;
	public static void InvokeDailyBonusPopupHiddenEvent()
    {
        if (dailyBonusPopupHiddenEvent != null)
        {
            dailyBonusPopupHiddenEvent();
        }
    }
	#endregion
	#region Crew
	public delegate void CrewMemberChangedEvent(string memberID);
    public static event CrewMemberChangedEvent crewMemberChanged;
    /// <summary>
    /// The id is stored before raising, so a handler that reads currentSelectedCrewMember gets the
    /// new value.
    /// </summary>
    public static void InvokeCrewMemberChangedEvent(string memberID)
    {
		currentSelectedCrewMember = memberID;
        if (crewMemberChanged != null)
        {
            crewMemberChanged(memberID);
        }
    }
	#endregion
	#region Lootcrates
	public delegate void EngramOpenedEvent();
    public static event EngramOpenedEvent engramOpened;
    public static void EngramOpened()
    {
        if (engramOpened != null)
        {
            engramOpened();
        }
    }
	
	public delegate void EngramCollectedEvent( LootCrateItemModel item, bool haveNextScreen = false );
    public static event EngramCollectedEvent engramCollected;
    /// <summary>
    /// haveNextScreen defaults to false and reaches subscribers unchanged.
    /// </summary>
    public static void EngramCollected(LootCrateItemModel item, bool haveNextScreen = false)
    {
        if (engramCollected != null)
        {
            engramCollected(item, haveNextScreen);
        }
    }
	
	public delegate void EngramAllCollectedEvent();
    public static event EngramAllCollectedEvent engramAllCollected;
    public static void EngramAllCollected()
    {
        if (engramAllCollected != null)
        {
            engramAllCollected();
        }
    }
	#endregion
	#region Menu
	public delegate void BottomBarVisiblityEvent(bool visible);
    public static event BottomBarVisiblityEvent bottomBarVisiblity;
    /// <summary>
    /// The method shares its name apart from case with the event it raises, so a misspelling in
    /// either name is easy to mix up.
    /// </summary>
    public static void BottomBarVisiblity(bool visible)
    {
        if (bottomBarVisiblity != null)
        {
            bottomBarVisiblity(visible);
        }
    }
	#endregion
	#region Customization
	public delegate void CustomizationUpdateEventHandler(CustomizationData data);
    public static event CustomizationUpdateEventHandler customizationUpdateEvent;
    public static void CustomizationUpdateEvent(CustomizationData data)
    {
        if (customizationUpdateEvent != null)
        {
            customizationUpdateEvent(data);
        }
    }

	public delegate void ShowTrailCustomizationPreviewEventHandler(bool show);
    public static event ShowTrailCustomizationPreviewEventHandler showTrailCustomizationPreview;
    public static void ShowTrailCustomizationPreview(bool show)
    {
        if (showTrailCustomizationPreview != null)
        {
            showTrailCustomizationPreview(show);
        }
    }
	#endregion
	#region Career
	public delegate void ForceExitCareerScreenEventHandler();
    public static event ForceExitCareerScreenEventHandler forceExitCareerScreen;
    public static void ForceExitCareerScreen()
    {
        if (forceExitCareerScreen != null)
        {
            forceExitCareerScreen();
        }
    }

	public delegate void ForceExitResultScreenEventHandler();
    public static event ForceExitResultScreenEventHandler forceExitResultScreen;
    public static void ForceExitResultScreen()
    {
        if (forceExitResultScreen != null)
        {
            forceExitResultScreen();
        }
    }

	public delegate void AtArenaEvent(int arenaIdx, bool jumpToLevelSelect = false);
    public static event AtArenaEvent atArena;
    /// <summary>
    /// jumpToLevelSelect defaults to false and is passed along with the arena index.
    /// </summary>
    public static void AtArena(int arenaIdx, bool jumpToLevelSelect = false)
    {
        if (atArena != null)
        {
            atArena(arenaIdx, jumpToLevelSelect);
        }
    }
	
	public delegate void LeftArenaEvent();
    public static event LeftArenaEvent leftArena;
    public static void LeftArena()
    {
        if (leftArena != null)
        {
            leftArena();
        }
    }
	#endregion
	#region Arcade
	public delegate void IntroActiveEvent(bool active);
	public static event IntroActiveEvent introActiveEvent;
	/// <summary>
	/// Holds the last value given to IntroRoomActiveEvent, so code can read it without subscribing.
	/// </summary>
	public static bool introActive = false; 
	public static void IntroRoomActiveEvent(bool active)
	{
		// Stored first and then raised from the stored field, so subscribers and later readers see
		// the same value.
		introActive = active;
		if(introActiveEvent != null)
			introActiveEvent(introActive);
	}

	public delegate void SpecialPickupCollectedEvent(int index);
	public static event SpecialPickupCollectedEvent OnSpecialPickupCollected;
	/// <summary>
	/// The index is passed through unchecked. Its range is whatever the caller and the subscribers
	/// agree on.
	/// </summary>
	public static void SpecialPickupCollected(int index)
	{
		if (OnSpecialPickupCollected != null)
			OnSpecialPickupCollected(index);
	}
	#endregion
	
	public delegate void EnableCharacterRotatorEvent(bool enable, bool reset = false);
    public static event EnableCharacterRotatorEvent OnEnableCharacterRotator;
    /// <summary>
    /// reset defaults to false, so callers that only toggle the rotator don't request a reset.
    /// </summary>
    public static void EnableCharacterRotator(bool enable, bool reset = false)
    {
        if (OnEnableCharacterRotator != null)
        {
            OnEnableCharacterRotator(enable, reset);
        }
    }
	
	#region Flags
	public delegate void FlagChangedEvent(string flagID);
    public static event FlagChangedEvent flagChanged;
    public static void InvokeFlagChangedEvent(string flagID)
    {
        if (flagChanged != null)
        {
            flagChanged(flagID);
        }
    }
	#endregion
	#region Sharing - 
	public delegate void TakeEveryPlayThumbnailEvent();
	public static event TakeEveryPlayThumbnailEvent takeEveryPlayThumbnail;
	public static void InvokeTakeEveryPlayThumbnailEvent()
	{
		if (takeEveryPlayThumbnail != null)
		{
			takeEveryPlayThumbnail();
		}
	}
	#endregion
	#region Score
	public delegate void ScoreAddedEvent(ScoreManager.ScoreType type, int additionalScore, int totalScore);
	public static event ScoreAddedEvent scoreAdded;
	/// <summary>
	/// Subscribers receive the score type, the amount just added and the running total, which they
	/// don't have to add up themselves.
	/// </summary>
	public static void InvokeScoreAddedEvent(ScoreManager.ScoreType type, int additionalScore, int totalScore)
	{
		if (scoreAdded != null) {
			scoreAdded(type, additionalScore, totalScore);
		}
        
	}
	#endregion
}
