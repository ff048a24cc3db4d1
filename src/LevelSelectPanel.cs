/*
 * Drives the level select screen for one arena. SetData fills the card holder, restores the last
 * selected level from PlayerPrefs or falls back to the last unlocked level, and optionally
 * animates onto a newly unlocked card. It also starts a coroutine that loads level card images
 * into a static cache and announces each slot through OnImageCacheUpdated. The card holder calls
 * SelectionChanged when the chosen card changes; it stores the current level with the career
 * service and sets the info box, buttons and callout. Boss timers, boss duel messages, ticket
 * changes and successful skips all call SelectionChanged(-1) to refresh the same level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using static Backend.Model.CareerModel;
using Backend;
using static Backend.Services;
using GameSparks.Api.Messages;

using Type = Backend.Model.CareerModel.Level.Type;

/// <summary>
/// Level select screen and logic
/// </summary>
public class LevelSelectPanel : ScreenBase
{
    [Header("Level Select Panel")]
    //
    // UI
    public CardHolder cardHolder;
    public LeagueDisplay leagueDisplay;
    public LevelInfoBox infoBox;
    public CalloutHolder callOutHolder;

    //
    // Buttons
    [Header("Misc")]
    public LeaderboardPanel leaderboard;
    public TextButton playButton;
    public TextButton payToSkipButton;
    public UIButtonBase leaderboardButton;

    [Header("Double Button")]
    public TextButton doubleTextButton;
    public LocalizedText doubleButtonHeader;
    public GameObject doubleButtonIcon;
    public Image doubleButtonOverlay;
    public Sprite liveOverlay;
    public Sprite trainingOverlay;

    public Color callOutColor;

    public CareerScreen careerScreen;

    [Header("Audio")]
    public AudioClip levelChangedClip;
    public AudioClip newLevelClip;

    // Animate new level
    //
    [HideInInspector]
    public bool animateNewLevel = false;

    public delegate void ImageCacheUpdatedEvent(int index);
    /// <summary>
    /// Raised once per level as its image slot is filled or fails to load; the int is the level's
    /// index within the arena.
    /// </summary>
    public static event ImageCacheUpdatedEvent OnImageCacheUpdated;

    private int currArenaIndex = 0;
    [HideInInspector]
    public int selectedLevelIndex;
    /// <summary>
    /// Levels of the arena last passed to SetData, held statically so GetLevels can return them;
    /// SelectionChanged indexes into this array.
    /// </summary>
    private static Level[] levels;

    // The timer we're looking at
    private string timerID;

    // The image caching coroutine started by SetData
    private Coroutine cacheRoutine;

    //
    // ImageCaching
    //
    private static Sprite[] levelImageCache = null;
    /// <summary>
    /// The static event is invoked only when it has subscribers, which avoids calling a null
    /// delegate.
    /// </summary>
    public static void ImageCacheUpdate(int index)
    {
        if (OnImageCacheUpdated != null)
        {
            OnImageCacheUpdated(index);
        }
    }

    //
    // Events
    void OnDisable()
    {
        // Drops every subscription the panel may hold; the boss timer handler is removed only
        // while a timer ID is set.
        MessageService.bossDuelEvent -= OnBossDuelEvent;
        UserService.userEnergyTicketsChangedEvent -= OnTicketsChanged;

        if (!string.IsNullOrEmpty(timerID))
        {
            TimerService.GetTimer(timerID).timerUpdatedEvent -= OnTimerUpdated;
        }
    }

    void OnEnable()
    {
        // Only the ticket subscription is made on enable; the timer and boss duel handlers are
        // added by SelectionChanged.
        UserService.userEnergyTicketsChangedEvent += OnTicketsChanged;
    }

    public override void Init()
    {
        base.Init();

        callOutHolder.Init();

        leaderboard.Init();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);

        this.callOutHolder.HideMessage(true);

        leaderboardButton.gameObject.SetActive(false);

        // Releases the blocker set while cards animate, in case the panel is hidden before
        // CardAnimComplete runs.
        UIManager.SetInputBlocker("LevelCardAnim", false);
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        leaderboardButton.gameObject.SetActive(true);
    }


    public void SetData(int arenaIndex)
    {
        currArenaIndex = arenaIndex;

        cardHolder.Init(arenaIndex, SelectionChanged);

        //
        // 1. Figure out how many levels are available in this Arena
        // 2. Show number of levels and find the last to be unlocked
        // 3. Cache cards
        string arenaId = CareerService.GetArenaByIndex(currArenaIndex).id;
        var arenaProgression = CareerService.GetArenaProgression(arenaId);

        // Create a collection of all levels in this arena.
        levels = CareerService.Career.GetLevelsForArena(currArenaIndex);

        // Fetch cached data
        string cachedArenaId = PlayerPrefs.GetString("lastSelectedArenaId", string.Empty);
        // A saved level is reused only if the saved arena is the one being shown; otherwise the
        // index stays -1 and the unlock scan picks the starting card.
        int cachedArenaIndex = !string.IsNullOrEmpty(cachedArenaId) ? CareerService.GetArenaIndexById(cachedArenaId) : -1;

        int cachedLevelIndex = -1;
        if (cachedArenaIndex == currArenaIndex) // if currently viewing cached arena
        {
            string cachedLevelId = PlayerPrefs.GetString("lastSelectedLevelId", string.Empty);

            cachedLevelIndex = !string.IsNullOrEmpty(cachedLevelId) ? CareerService.GetLevelIndexById(cachedArenaId, PlayerPrefs.GetString("lastSelectedTierId", string.Empty), cachedLevelId, true) : -1;
        }


        //
        // initial loop to determine how many levels have been unlocked
        // need to determine if the level is unlocked so we know what index
        // to show first
        int currIndex = 0;

        if (cachedLevelIndex > -1)
        {
            currIndex = cachedLevelIndex;
        }
        else
        {
            // The loop does not stop early, so currIndex ends on the last unlocked level. With
            // four levels where 0 to 2 are unlocked it becomes 2, or 1 when a new level is being
            // animated, so the animation can move onto it. If no level is unlocked it stays 0.
            int count = levels.Length;
            for (int i = 0; i < count; i++)
            {
                Level lvl = levels[i];
                if (CareerService.IsLevelUnlocked(lvl.arenaId, lvl.tierId, lvl.id))
                {
                    if (animateNewLevel == true && i > 0)
                    {
                        currIndex = i - 1;
                    }
                    else
                    {
                        currIndex = i;
                    }
                }
            }
        }

        //
        // Show cards view for this arena
        cardHolder.UpdateData(arenaIndex, currIndex, levels.Length);

        if (animateNewLevel) //last level was just unlocked so we need to animate the change over
        {
            //now animate the cards view so it looks fresh
            UIManager.SetInputBlocker("LevelCardAnim", true);
            // Starts from the previous card and moves to the next one; input stays blocked until
            // CardAnimComplete.
            cardHolder.SetSelectedIndex(currIndex + 1, CardAnimComplete);
        }

        //we are done animating now so assume false
        animateNewLevel = false;

        showing = true;

        // Stopping the old routine first keeps two loaders from writing into the shared cache when
        // arenas switch quickly.
        if (cacheRoutine != null)
        {
            this.StopCoroutine(cacheRoutine);
        }
        cacheRoutine = this.StartCoroutine(CacheLevelImages(arenaIndex));
    }

    private void CardAnimComplete()
    {
        UIManager.SetInputBlocker("LevelCardAnim", false);
    }

#region Data Updated

    public void SelectionChanged(int index)
    {
        // A selection can arrive before SetData has loaded any levels; in that case nothing is
        // updated.
        if (levels == null)
        {
            return;
        }

        Level selectedLevel = null;
        // A negative index reuses the stored selectedLevelIndex, which is how the timer, ticket,
        // boss and skip handlers refresh the current level.
        if (index >= 0)
        {
            selectedLevelIndex = index;
            selectedLevel = levels[index];
        }
        else
        {
            selectedLevel = levels[selectedLevelIndex];
        }

        CareerService.SetCurrentLevel(currArenaIndex, CareerService.GetTierIndexById(currArenaIndex, selectedLevel.tierId), selectedLevelIndex);

        //
        // Fetch this levels progression
        var progData = CareerService.GetLevelProgression(selectedLevel.arenaId, selectedLevel.tierId, selectedLevel.id);        

        //
        // Update the ui these local data have changed
        leagueDisplay.SetData(currArenaIndex, selectedLevel);
        infoBox.SetData(currArenaIndex, selectedLevel);

        // A level counts as live when it has progression data.
        bool showLive = (progData != null);

        int position = -1;

        //is the level live ?
        if (!string.IsNullOrEmpty(timerID))
        {
            TimerModel timer = TimerService.GetTimer(timerID);
            // The previous level's timer handler is removed before timerID is reset; otherwise it
            // would keep firing for a level no longer selected.
            timer.timerUpdatedEvent -= OnTimerUpdated;
        }

        timerID = string.Empty;

        if (showLive)
        {
            if (selectedLevel.type == Level.Type.Boss)
            {
                // Boss position is 1 once the streak has reached the level's required streak and
                // -1 before that, so an unfinished boss level counts as unplaced for the callout.
                position = progData.currentStreak != selectedLevel.streak ? -1 : 1;
            }
            else
            {
                position = progData.position;
            }

            if (selectedLevel.type == Level.Type.Boss)
            {
                timerID = progData.timerId; // Set the timer for boss counter
            }

            //
            // Set Buttons text
            playButton.gameObject.SetActive(false);
            doubleTextButton.disabled = false;

            doubleButtonOverlay.gameObject.SetActive(true);
            doubleTextButton.gameObject.SetActive(true);

            doubleTextButton.SetText("ID_PLAY");
            doubleButtonHeader.key = "ID_LIVE_UC";

            doubleButtonIcon.SetActive(true);
            doubleButtonOverlay.sprite = liveOverlay;
        }
        else
        {

            // Locked levels disable play unless Defines.ignoreLevelLock is set.
            playButton.disabled = Defines.ignoreLevelLock ? false : true;
            playButton.SetText("ID_LOCKED");

            //
            // Disable/Enable Buttons
            playButton.gameObject.SetActive(true);
            doubleTextButton.gameObject.SetActive(false);
            payToSkipButton.gameObject.SetActive(false);
        }

        //
        // Only update timers and show "pay to skip" button if it's a boss level
        if (selectedLevel.type == Level.Type.Boss)
        {
            // A boss level with a running timer shows only the pay to skip button, priced from the
            // timer and kept current by OnTimerUpdated.
            if (!string.IsNullOrEmpty(timerID))
            {

                Debug.Log("Boss timer is not empty : " + timerID);
                int costToSkip = TimerService.GetTimer(timerID).costToSkip;
                TimerService.GetTimer(timerID).timerUpdatedEvent += OnTimerUpdated;
                payToSkipButton.SetText(costToSkip.ToString());
                payToSkipButton.gameObject.SetActive(true);

                playButton.gameObject.SetActive(false);
                doubleTextButton.gameObject.SetActive(false);

                // Removing before adding keeps a single boss duel subscription, however many times
                // the same level is reselected.
                MessageService.bossDuelEvent -= OnBossDuelEvent;
                MessageService.bossDuelEvent += OnBossDuelEvent;
            }
            else
            {
                MessageService.bossDuelEvent -= OnBossDuelEvent;
                payToSkipButton.gameObject.SetActive(false);
            }

            if (showLive)
            {
                // A boss streak that matches the level's streak replaces the live button with a
                // disabled completed button.
                bool alreadyCompleted = (progData.currentStreak == selectedLevel.streak);
                
                if (alreadyCompleted)
                {
                    //
                    // Set Buttons text
                    doubleTextButton.gameObject.SetActive(false);
                    playButton.gameObject.SetActive(true);
                    playButton.SetText("ID_COMPLETED");
                    playButton.disabled = true;
                }
            }
        }
        else
        {
            payToSkipButton.gameObject.SetActive(false);
        }

        bool haveTrailToShow = HighlightTrailService.LevelHaveTrail(selectedLevel.arenaId,selectedLevel.tierId,selectedLevel.id);

        // The new item callout shows for a level with an unseen trail, or for a live level whose
        // position is zero or below; a trail is marked seen once the callout shows it.
        if (haveTrailToShow || (position <=0 && showLive != false))
        {
            callOutHolder.ShowMessage("ID_CUSTOMIZATION_NEW_ITEM", callOutColor, false);
            AudioManager.PlayUIClip(newLevelClip);
            
            if (haveTrailToShow == true)
            {
                HighlightTrailService.SetHaveSeenLevel(selectedLevel.arenaId, selectedLevel.tierId, selectedLevel.id);
            }
        }
        else
        {
            callOutHolder.HideMessage();
        }

        AudioManager.PlayUIClip(levelChangedClip);
    }

    //
    //
    private void OnTimerUpdated()
    {
        int costToSkip = TimerService.GetTimer(timerID).costToSkip;
        payToSkipButton.SetText(costToSkip.ToString());
    }
    
    //
    //
    public void OnPayToSkip()
    {
        ShowPayToSkipPopup(6);
    }

    // Ask the player to confirm skipping the timer
    private void ShowPayToSkipPopup(int cost)
    {
        // The yes button is labelled with the timer's current skip cost and runs
        // PayToSkipConfirmed, while the no button only closes the popup.
        var buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData(Localization.GetLocalizedString("ID_POPUP_YES_COST", TimerService.GetTimer(timerID).costToSkip), PayToSkipConfirmed),
            new PopupManager.PopupButtonData("ID_POPUP_NO"),
        };

        buttons[0].iconId = "HC_SMALL";

        PopupManager.PopupOptions options = new PopupManager.PopupOptions();
        options.forceVerticalButtonLayout = true;

        PopupManager.Show("ID_POPUP_SKIP_CHAMPION_TIMER_CONFIRM_HEADER", "ID_POPUP_SKIP_CHAMPION_TIMER_CONFIRM_MESSAGE", buttons, options: options);
    }
    
    private void PayToSkipConfirmed()
    {
        // The level at the stored selection supplies the arena and tier that go to the server with
        // the timer ID.
        var level = CareerService.GetLevelByIndex(currArenaIndex, selectedLevelIndex);

        //skip function on the server
        RaceService.PayToSkipStreakWait(timerID, level.arenaId, level.tierId, OnPayedToSkip);
    }

    private void OnPayedToSkip(bool success)
    {
        if (success == true)
        {
            // After a successful skip the same level is redrawn, so the timer and buttons reflect
            // the new state.
            SelectionChanged(-1);
        }
    }
    
    // Listen to the game server, the boss is ready
    private void OnBossDuelEvent(ScriptMessage message)
    {
        // The handler refreshes once and then removes itself; SelectionChanged subscribes it again
        // while the boss timer is still set.
        SelectionChanged(-1);

        // stop listening to event
        MessageService.bossDuelEvent -= OnBossDuelEvent;
    }
    
    private void OnTicketsChanged(int debit, int credit, int balance)
    {
        SelectionChanged(-1);
    }

    //
    //
	public void OnShowLeaderBoards()
    {
        leaderboard.Show(false);
    }

#endregion Data Updated

#region Static Functions

    public static Level[] GetLevels()
    {
        // Returns null until SetData has run.
        return levels;
    }
#endregion


#region Cache images

    private IEnumerator CacheLevelImages(int arenaIndex)
    {
        // The old cache is dropped before an array of one slot per level is made, so GetLevelImage
        // returns null for slots not yet loaded.
        ClearImageCache();

        Level[] levels = CareerService.Career.GetLevelsForArena(arenaIndex);

        levelImageCache = new Sprite[levels.Length];
        for (int i = 0; i < levels.Length; i++)
        {
            // Create icon path based on format [IMAGE_NAME]_T + TIER INDEX
            int tierIndex = CareerService.GetTierIndexById(arenaIndex, levels[i].tierId);
            // The path is LevelCards/ plus the level ID, _T and the tier index, so level ab in
            // tier 2 loads LevelCards/ab_T2; each load is awaited before the next one starts.
            ResourceRequest request = Resources.LoadAsync<Texture2D>("LevelCards/" + levels[i].id + "_T" + tierIndex);
            yield return request;
            if (request.asset != null)
            {
                Texture2D tex = request.asset as Texture2D;
                // The sprite covers the whole texture, with its pivot at the centre.
                Sprite newImage = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                levelImageCache[i] = newImage;
            }
            else
            {
                Debug.LogWarning("Failed to cache image: LevelCards/" + levels[i].id + "_T" + tierIndex);
            }

            // Listeners are notified even when loading failed, in which case the slot stays null.
            ImageCacheUpdate(i);
        }
    }

    public static Sprite GetLevelImage(int levelIndex)
    {
        // Returns null when the cache is not built, is empty, or is shorter than the requested
        // index.
        if (levelImageCache != null && levelImageCache.Length > 0 && levelImageCache.Length > levelIndex)
        {
            return levelImageCache[levelIndex];
        }

        return null;
    }
    
    public static void ClearImageCache()
    {
        if (levelImageCache != null)
        {
            Debug.Log("LevelSelectPanel.ClearImageCache");

            levelImageCache = null;
            // Unloading unused assets lets textures referenced only by the dropped sprites be
            // freed.
            Resources.UnloadUnusedAssets();
        }
    }
#endregion
}
