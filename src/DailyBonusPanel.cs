/*
 * Builds and runs the daily bonus screen, which has two horizontal rows of bonus tiles: one for
 * daily rewards and one for the streak. Show creates a tile per service record and scrolls each
 * row to today's tile. It shows or hides the claim controls and adjusts the currency overlay when
 * today is still open. Update watches both scroll views and, once a drag has slowed, snaps the row
 * onto the tile grid. Claim adds today's coin and gem rewards, marks the day claimed in the
 * service and closes the popup. Hide destroys the tiles so the next Show rebuilds them.
 */
using System.Collections.Generic;
using static Backend.Services;
using DG.Tweening;
using Backend.Model;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusPanel : ScreenBase
{
    public bool isInProfile;
    public CurrencyOverlay currencyOverlay;
    public LocalizedText streakHeader;
    public LocalizedText totalHeader;

    public GameObject dailyBonusesDaysList;
    public GameObject dailyBonusesStreakList;
    public GameObject claimBackground;
    public GameObject dailyBonusPrefab;
    public TextButton claimButton;
    
    public DailyBonusPopup holder;

    public ScrollRect scrollRectDays;
    public ScrollRect scrollRectStreak;

    private bool isTouching;
    private Tween daysTween;
    private Tween streakTween;

    public RectTransform m_rectTransform;

    [Header("Audio")]
    public AudioClip claimDailyRewardClip;
    
    private readonly List<GameObject> dailyBonusesDays = new List<GameObject>();
    private readonly List<DailyBonusItem> dailyBonusesDayComps = new List<DailyBonusItem>();
    
    private readonly List<GameObject> dailyBonusesStreak = new List<GameObject>();
    private readonly List<DailyBonusItem> dailyBonusesStreakComps = new List<DailyBonusItem>();

    /// <summary>
    /// One grid step is tile width plus padding: 330 + 20 = 350 units.
    /// </summary>
    private float itemWidth = 330f;
    private float padding = 20f;
    /// <summary>
    /// Scroll offsets that put today's tile at the left edge. They are set only while still 0 and
    /// are not reset in Hide, so a later Show reuses the first value found.
    /// </summary>
    private float daysPosition;
    private float streakPosition;

    public void Update()
    {
        if (itemWidth == 0)
        {
            var todayDaysItem = dailyBonusesDayComps.Find(item => item.today == true);
            var todayDaysRect = (RectTransform)todayDaysItem.transform;
            itemWidth = todayDaysRect.localPosition.x;
        }
        
        if (m_rectTransform == null)
            m_rectTransform = GetComponent<RectTransform>();

        // Any touch or a held left mouse button counts as user input, and snapping waits until it
        // ends.
        isTouching = Input.touchCount > 0 || Input.GetMouseButton(0);

        var deadzone = 400;
        
        if (!isTouching && daysTween == null) {
            // A row snaps only when its speed lies strictly between -400 and 400 and is not zero,
            // so fast flings are left to slow down first and a row at rest is not snapped again.
            if (scrollRectDays.velocity.x < deadzone && scrollRectDays.velocity.x > -deadzone && scrollRectDays.velocity.x != 0) {
                SnapToGrid(daysTween, dailyBonusesDaysList, scrollRectDays, scrollRectDays.velocity.x);
            }
        }

        if (!isTouching && streakTween == null)
        {
            if (scrollRectStreak.velocity.x < deadzone && scrollRectStreak.velocity.x > -deadzone && scrollRectStreak.velocity.x != 0) {
                SnapToGrid(streakTween, dailyBonusesStreakList, scrollRectStreak, scrollRectStreak.velocity.x);
            }
        }
    }

    /// <summary>
    /// Moves a row to a multiple of 350. With currX -500 and a negative velocity, -500/350 = -1.43
    /// floors to -2, giving -700; a positive velocity ceils to -1, giving -350. The move distance
    /// sets both the mode and the duration.
    /// </summary>
    private void SnapToGrid(Tween tween, GameObject list, ScrollRect scroll, float velocity)
    {
        var rect = (RectTransform) list.transform;
        var scrollRect = (RectTransform) scroll.transform;

        var currX = (int) rect.offsetMin.x;
        var targetX = velocity < 0 ? (itemWidth + padding) * Mathf.Floor(currX / (itemWidth + padding)) : (itemWidth + padding) * Mathf.Ceil(currX / (itemWidth + padding));
        // Zeroing the velocity stops the scroll view's own inertia from working against the snap.
        scroll.velocity = Vector2.zero;
        
        if (targetX != currX) {
            var speed = (int) Mathf.Abs(currX - targetX);
            scroll.velocity = Vector2.zero;
            
            // Gaps under 40 units are applied at once; e.g. a gap of 200 tweens over 200 / 500 =
            // 0.4 seconds.
            if (speed < 40) {
                rect.offsetMin = new Vector2(targetX, rect.offsetMin.y);
            }
            else {
                tween = list.transform.DOLocalMoveX(targetX - scrollRect.rect.width, speed / 500f);
                tween.Play();
            }
        }
        
    }

    /// <summary>
    /// Destroys every tile of both rows and empties the object and component lists, so the next
    /// Show does not duplicate tiles.
    /// </summary>
    public void Hide()
    {
        for (var i = 0; i < dailyBonusesDays.Count; i++)
        {
            Destroy(dailyBonusesDays[i]);
        }

        dailyBonusesDays.Clear();
        dailyBonusesDayComps.Clear();

        for (var i = 0; i < dailyBonusesStreak.Count; i++)
        {
            Destroy(dailyBonusesStreak[i]);
        }

        dailyBonusesStreak.Clear();
        dailyBonusesStreakComps.Clear();
        
        base.Hide();
    }

    public void Show()
    {
        var daysIdx = 0;
        
        DailyBonusesService.dailyBonusesDays.ForEach(item =>
        {
            var bonusObject = Instantiate(dailyBonusPrefab, dailyBonusesDaysList.transform, false);
            dailyBonusesDays.Add(bonusObject);
            var bonus = bonusObject.GetComponent<DailyBonusItem>();
            bonus.SetData(item);
            dailyBonusesDayComps.Add(bonus);
            
            // Today's index times the step gives the offset, e.g. index 3 → -3 × 350 = -1050.
            if (item.today && daysPosition == 0) {
                daysPosition = -daysIdx * (itemWidth + padding) + 0;
            }

            daysIdx++;
        });

        var streakIdx = 0;
        
        DailyBonusesService.dailyBonusesStreak.ForEach(item =>
        {
            var bonusObject = Instantiate(dailyBonusPrefab, dailyBonusesStreakList.transform, false);
            dailyBonusesStreak.Add(bonusObject);
            var bonus = bonusObject.GetComponent<DailyBonusItem>();
            bonus.SetData(item);
            dailyBonusesStreakComps.Add(bonus);
            
            if (item.today && streakPosition == 0) {
                streakPosition = -streakIdx * (itemWidth + padding) + 0;
            }
            
            streakIdx++;
        });

        streakHeader.ClearParams();
        streakHeader.AddParam(DailyBonusesService.streakNumber, true);
        
        totalHeader.ClearParams();
        totalHeader.AddParam(DailyBonusesService.daysNumber, true);

        var daysRect = (RectTransform) dailyBonusesDaysList.transform;
        daysRect.offsetMin = new Vector2(daysPosition, daysRect.offsetMin.y);

        var streakRect = (RectTransform) dailyBonusesStreakList.transform;
        streakRect.offsetMin = new Vector2(streakPosition, streakRect.offsetMin.y);
        
        // In profile mode the claim button and background are left as they are; only the popup
        // version toggles them.
        if (DailyBonusesService.claimedToday)
        {
            if (!isInProfile)
            {
                claimButton.gameObject.SetActive(false);
                claimButton.disabled = true;
                claimBackground.SetActive(false);
            }
        }
        else
        {
            Debug.Log("Daily bonuses unclaimed");
            if (!isInProfile)
            {
                claimButton.gameObject.SetActive(true);
                claimButton.disabled = false;
                claimBackground.SetActive(true);
            }
            
            var dailyBonusDay = DailyBonusesService.dailyBonusesDays.Find(item => item.today == true);
            var dailyBonusStreak = DailyBonusesService.dailyBonusesStreak.Find(item => item.today == true);

            // While today is unclaimed, today's coin or gem amounts are taken off the overlay.
            // Claim later adds the same amounts back through AddHardCurrency and AddSoftCurrency.
            if (dailyBonusDay != null)
            {
                switch (dailyBonusDay.type)
                {
                    case "hc":
                        currencyOverlay.hardCurrency -= dailyBonusDay.amount;
                        break;
                    case "sc":
                        currencyOverlay.softCurrency -= dailyBonusDay.amount;
                        break;
                }
            }
            
            if (dailyBonusStreak != null)
            {
                switch (dailyBonusStreak.type)
                {
                    case "hc":
                        currencyOverlay.hardCurrency -= dailyBonusStreak.amount;
                        break;
                    case "sc":
                        currencyOverlay.softCurrency -= dailyBonusStreak.amount;
                        break;
                }
            }
        }

        base.Show();
    }

    /// <summary>
    /// Does nothing in profile mode. It uses the records flagged today in both lists and reads
    /// their type without a null check.
    /// </summary>
    public void Claim()
    {
        if(isInProfile)
            return;
        
        var dailyBonusDay = DailyBonusesService.dailyBonusesDays.Find(item => item.today == true);
        var dailyBonusStreak = DailyBonusesService.dailyBonusesStreak.Find(item => item.today == true);

        var hc = 0;
        var sc = 0;
        
        // Only "hc" and "sc" rewards add currency here; loot and token types add nothing in this
        // method.
        switch (dailyBonusDay.type)
        {
            case "hc":
                hc += dailyBonusDay.amount;
                break;
            case "sc":
                sc += dailyBonusDay.amount;
                break;
        }
        
        switch (dailyBonusStreak.type)
        {
            case "hc":
                hc += dailyBonusStreak.amount;
                break;
            case "sc":
                sc += dailyBonusStreak.amount;
                break;
        }

        currencyOverlay.AddHardCurrency(hc);
        currencyOverlay.AddSoftCurrency(sc);
        // Set before the event fires and the popup closes, so any tile or panel built after this
        // sees today as claimed.
        DailyBonusesService.claimedToday = true;
        Backend.Service.DailyBonusesService.InvokeDailyBonusesClaimedEvent();
        claimButton.disabled = true;
        holder.OnClose();
        AudioManager.PlayUIClip(claimDailyRewardClip);
        AudioManager.PlayVoiceClip(AudioLibrary.Category.RewardClaimed);
    }
}
