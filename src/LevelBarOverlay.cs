/*
 * Drives the top-bar level display. It keeps the level, XP and the current level's XP limits,
 * turns XP into a 0..1 fill and pushes it to a LevelBarGraphics and an optional extra bar.
 * UpdateData loads these values from the user's stats once services are ready and again whenever
 * the stats change. After a match, SetXpData hands in a list of XP steps and TallyXP animates them
 * one at a time. A plain step advances the index, a level-up step opens the level-up popup, and
 * dismissing that popup moves on to the next step.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PopupType = PopupManager.PopupTypes;
using UnityEngine.
Events;

public class LevelBarOverlay : MonoBehaviour
{
    /* Instance */
    private static LevelBarOverlay m_instance = null;

    /* Public variables */
    [SerializeField]
    public LevelBarGraphics levelBarGraphics;

    public TopBarNotificationItem achievementsNotification;
    public TopBarNotificationItem inboxNotification;

    [HideInInspector]
    public LevelBarGraphics aditionalLevelBar;

    /* Private variables */
    private int m_level = 0;

    private long m_xp = 0;

    private long currentXPLimit = 0;
    private long nextXPLimit = 0;

    [HideInInspector]
    public Action<int> levelUpDismissedCallback;

    /* Objects */
    private float m_percentage = 1.0f;

    /// <summary>
    /// Index into xpData of the step being tallied. For level-up steps it only advances after the
    /// popup is dismissed, so LevelUp can read the same entry.
    /// </summary>
    private int currXpDataIndex = 0;
    private List<ScoreManager.ResultScoreData.XpData> xpData;
    private Tween tallyTween;

    /* Public methods */

    void Awake()
    {
        m_instance = this;
    }

    public void Init()
    {
        //We have to wait for services to be ready before update data
        if (Backend.Services.ServicesReady)
        {
            UpdateData();
        }
        else
        {
            Backend.Services.servicesReadyEvent += OnServicesReady;
        }

        // Registered on every Init call and removed in OnDestroy.
        UserStatsModel.userStatsUpdatedEvent += OnUserStatsUpdatedEvent;

    }

    private void OnUserStatsUpdatedEvent()
    {
        Debug.Log("<color=#ffdd00>User stats updated</color>");
        UpdateData();
    }

    private void Start()
    {
    }

    void OnDestroy()
    {
        Backend.Services.servicesReadyEvent -= OnServicesReady;
        UserStatsModel.userStatsUpdatedEvent -= OnUserStatsUpdatedEvent;

        m_instance = null;
    }

    private void OnServicesReady(bool ready)
    {
        // A false readiness report keeps the subscription, so a later ready event still triggers
        // the first load.
        if (ready == true)
        {
            UpdateData();
            Backend.Services.servicesReadyEvent -= OnServicesReady;
        }
    }

    public void UpdateData(bool animated = false)
    {
        UserStatsModel stats = Backend.Services.UserService.User.GetStats();
        // The order matters: both limits must be set before xp, because the xp setter computes the
        // fill from them. With limits 1000 and 1500 and XP 1250, the bar shows 0.5.
        level = stats.level;

        currentXPLimit = stats.currentXPLimit;
        nextXPLimit = stats.nextXPLimit;
        xp = stats.XP;

        if (Defines.VerboseLogging)
        {
            Debug.Log("Update level overlay :: level : " + level + " :: XP : " + xp + " :: currentXPLimit : " + currentXPLimit + " :: nextXPLimit : " + nextXPLimit);
        }
    }

    public void UpdateNotifications()
    {
        int achievementsCnt = 0;
        // Achievements are counted only when there is new content; otherwise the badge gets 0 and
        // is dimmed.
        if (Backend.Services.AchievementsService.haveNewContent)
        {
            achievementsCnt = Backend.Services.AchievementsService.AchievementCount;
            Debug.Log("achievementsCnt " + achievementsCnt);
        }

        achievementsNotification.SetNotificationCount(achievementsCnt);

        int inboxMessagecnt = 0;
        //iterate to find all message that are 'unread'
        if (Backend.Services.MessagesService.haveUnreadMessages || Backend.Services.MessagesService.haveUnreadInboxMessages)
        {
            // When either unread flag is set, the badge shows unread inbox and unread message
            // counts added together.
            inboxMessagecnt = Backend.Services.MessagesService.UnreadInboxCount + Backend.Services.MessagesService.UnreadMessageCount;
        }
        inboxNotification.SetNotificationCount(inboxMessagecnt);
    }

    public void SetXpData(List<ScoreManager.ResultScoreData.XpData> xpData)
    {
        // Restarts the tally at the first step; this must be called before TallyXP, which indexes
        // into the list.
        currXpDataIndex = 0;
        this.xpData = xpData;
    }

    public void TallyXP(float delay = 0.0f)
    {
        ScoreManager.ResultScoreData.XpData currXpData = xpData[currXpDataIndex];

        if (Defines.VerboseLogging)
        {
            Debug.Log("Begin XP tally :: currXpDataIndex : " + currXpDataIndex + "/" + xpData.Count + " :: xp : " + xp + "/" + currXpData.XP + " :: percentage : " + percentage + " :: Level up : " + currXpData.levelUp);
        }

        // Only the limits change here, not the stored fill, so the duration below still uses the
        // fill from before this step.
        currentXPLimit = currXpData.currentXPLimit;
        nextXPLimit = currXpData.nextXPLimit;

        UserStatsModel stats = Backend.Services.UserService.User.GetStats();

        // The user's stats get the step's final values up front, while the bar catches up through
        // the tween.
        stats.currentXPLimit = currentXPLimit;
        stats.nextXPLimit = nextXPLimit;
        stats.level = currXpData.level;
        stats.XP = currXpData.XP;

        if (tallyTween != null)
        {
            // Kill without completing stops the old tween where it is and skips its OnComplete.
            tallyTween.Kill();
        }

        // The duration shrinks as the bar fills: at 0.25 it runs 0.75 seconds, and a full bar
        // finishes at once. Each value goes through the xp setter, which refills the bar against
        // the new limits.
        tallyTween = DOTween.To(() => { return xp; }, val => { xp = val; }, currXpData.XP, 1.0f * (1.0f - percentage)).SetDelay(delay);

        if (currXpData.levelUp)
        {
            Debug.Log("Tally Should level up!");
            tallyTween.OnComplete(LevelUp);
        }
        else
        {
            // Plain steps advance the index now; level-up steps keep it for LevelUp and the popup.
            currXpDataIndex++;
            Debug.Log("Tally Should <color=#ff0000>NOT</color> level up!");

            tallyTween.OnComplete(TallyComplete);
        }
    }

    public void TallyComplete()
    {
        Debug.Log("Tally complete!");
        tallyTween.Kill();
    }

    private void LevelUp()
    {
        ScoreManager.ResultScoreData.XpData currXpData = xpData[currXpDataIndex];

        if (Defines.VerboseLogging)
        {
            Debug.Log("Level up, XP: " + xp + ", currentXPLimit: " + currentXPLimit + ", nextXPLimit: " + nextXPLimit + " currXpData.level :: " + currXpData.level);
        }

        currentXPLimit = currXpData.currentXPLimit;
        nextXPLimit = currXpData.nextXPLimit;

        UserStatsModel stats = Backend.Services.UserService.User.GetStats();

        stats.currentXPLimit = currentXPLimit;
        stats.nextXPLimit = nextXPLimit;
        stats.level = currXpData.level;
        stats.XP = currXpData.XP;

        // Passes the bar's displayed level together with the step's level from the stats model.
        AnalyticsManager.LevelUp(level, stats.level);

        PopupManager.LevelUpPopupData levelUpData = new PopupManager.LevelUpPopupData();
        levelUpData.lastLevel = level;

        List<GameSparks.Core.GSData> rewards = currXpData.rewards;

        if (rewards != null)
        {
            int length = rewards.Count;
            for (int i = 0; i < length; ++i)
            {
                GameSparks.Core.GSData reward = rewards[i];
                Debug.Log("Reward : " + reward.GetString("type"));
                // An amount is copied only when it is positive, a later reward of the same type
                // overwrites an earlier one, and unknown types are ignored.
                switch (reward.GetString("type"))
                {
                    case "tickets":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.liveTickets = reward.GetInt("amount").Value;
                        break;
                    case "sc":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.softCurrency = reward.GetInt("amount").Value;
                        break;
                    case "hc":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.hardCurrency = reward.GetInt("amount").Value;
                        break;
                    case "lootTokens":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.lootTokens = reward.GetInt("amount").Value;
                        break;
                    case "trainerTokens":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.trainerTokens = reward.GetInt("amount").Value;
                        break;
                    case "vanityTokens":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.vanityTokens = reward.GetInt("amount").Value;
                        break;
                    case "energyTokens":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.energyTokens = reward.GetInt("amount").Value;
                        break;
                    case "boosterTokens":
                        if (reward.GetInt("amount").Value > 0)
                            levelUpData.boosterTokens = reward.GetInt("amount").Value;
                        break;
                    case "lootCrate":
                        int raritySourceValue = reward.GetInt("rarity").Value;

                        LootCrateModel.Rarity rarity = LootCrateModel.Rarity.Common;
                        // Codes 0 to 5 map to the listed rarities; any other code leaves Common.
                        switch (raritySourceValue)
                        {
                            case 0: rarity = LootCrateModel.Rarity.Common; break;
                            case 1: rarity = LootCrateModel.Rarity.Rare; break;
                            case 2: rarity = LootCrateModel.Rarity.Epic; break;
                            case 3: rarity = LootCrateModel.Rarity.Legendary; break;
                            case 4: rarity = LootCrateModel.Rarity.Tokens; break;
                            case 5: rarity = LootCrateModel.Rarity.SuperTokens; break;
                        }

                        levelUpData.lootCrateRarity = rarity;
                        break;
                }
            }
        }

        // Empties the bar so the next step fills the new level from zero.
        percentage = 0.0f;

        PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
        {
            new PopupManager.PopupButtonData("ID_POPUP_LVLUP_COLLECT_BUTTON", OnLevelUpPopupDismissed)
        };

        PopupManager.ShowLevelUpPopup(levelUpData, buttons);
    }

    private void OnLevelUpPopupDismissed()
    {
        // Keeps the index of the step whose popup was just dismissed, to hand to the callback.
        int xpDataIndex = currXpDataIndex;
        currXpDataIndex++;

        ScoreManager.ResultScoreData.XpData nextXpData = xpData[currXpDataIndex];
        // Only a plain next step is tallied from here; a following level-up step is not started by
        // this method.
        if (nextXpData.levelUp == false)
        {
            TallyXP();
        }

        if (levelUpDismissedCallback != null)
        {
            levelUpDismissedCallback(xpDataIndex);
        }
    }

    public long xp
    {
        get
        {
            return m_xp;
        }

        private set
        {
            m_xp = value;
            // Values outside the level's range are clamped by the percentage setter: with limits
            // 1000 and 1500, XP 1600 gives 1.2, which shows as a full bar.
            percentage = (float)(m_xp - currentXPLimit) / (float)(nextXPLimit - currentXPLimit);
        }
    }

    public float percentage
    {
        get { return m_percentage; }
        set
        {
            m_percentage = Mathf.Clamp01(value);
            levelBarGraphics.percentage = m_percentage;

            if (aditionalLevelBar != null)
            {
                aditionalLevelBar.percentage = m_percentage;
            }
        }
    }

    public int level
    {
        get { return m_level; }
        set
        {
            m_level = value;
            levelBarGraphics.level = m_level;

            if (aditionalLevelBar != null)
            {
                aditionalLevelBar.level = m_level;
            }
        }
    }

    public bool HaveAdditionalLevelUps
    {
        // True while steps remain at or after the current index.
        get { return currXpDataIndex < xpData.Count; }
    }

    public static LevelBarOverlay instance
    {
        get
        {
            return m_instance;
        }
    }
}
