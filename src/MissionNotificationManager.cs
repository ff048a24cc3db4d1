/*
 * Shows queued mission and daily-letter notifications one at a time by sliding a holder panel
 * down, waiting, then sliding it back out. The static entry points enqueue data and call
 * ShowNotification, which sizes and positions the chosen holder and starts a show tween. When that
 * tween ends, a coroutine waits two seconds before the hide tween runs, and HideComplete calls
 * ShowNotification again to take the next item. notificationTween stays set from the start of a
 * show until HideComplete, so it works as the busy flag. Init must run before the static methods,
 * because they go through the static instance.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class MissionNotificationManager : ScreenBase
{
    [Header("Mission Notification Manager")]
    public RectTransform missionNotificationHolder;
    public RectTransform letterNotificationHolder;

    [Header("Mission Notification Holder")]
    public UnityEngine.UI.LocalizedText headerLabel;
    public UnityEngine.UI.LocalizedText messageLabel;

    [Header("Letter Notification Holder")]
    public DailyLetterDisplay[] letters;

    public class MissionNotificationData
    {
        public enum Types
        {
            None,
            Mission,
            Letters,
        }

        public Types type;
        public string missionId;
        public int currLetter;
        public int missionCnt;

        public MissionNotificationData() { }

        public MissionNotificationData(string missionId, int missionCnt)
        {
            type = Types.Mission;
            this.missionId = missionId;
            this.missionCnt = missionCnt;
        }

        public MissionNotificationData(int currLetter)
        {
            type = Types.Letters;
            this.currLetter = currLetter;
        }
    }

    static MissionNotificationManager instance;

    Queue<MissionNotificationData> notificationQueue = new Queue<MissionNotificationData>();
    RectTransform currHolder;
    Coroutine hideWaiter;
    Tween notificationTween;
    Vector2 missionHolderStartSize;

    public override void Init()
    {
        base.Init();

        showing = false;
        instance = this;
        // Keeps the unresized size so each mission notification grows from the original height
        // rather than from the previous one.
        missionHolderStartSize = missionNotificationHolder.sizeDelta;
        missionNotificationHolder.gameObject.SetActive(false);
        letterNotificationHolder.gameObject.SetActive(false);
    }

    public static void ShowMissionNotification(string missionId, int missionCnt)
    {
        instance.ShowMissionNotificationInternal(missionId, missionCnt);
    }

    public static void ShowDailyLetters(int currLetter)
    {
        instance.ShowDailyLettersInternal(currLetter);
    }

    private void ShowMissionNotificationInternal(string missionId, int missionCnt)
    {
        notificationQueue.Enqueue(new MissionNotificationData(missionId, missionCnt));
        ShowNotification();
    }

    private void ShowDailyLettersInternal(int currLetter)
    {
        notificationQueue.Enqueue(new MissionNotificationData(currLetter));
        ShowNotification();
    }

    private void ShowNotification()
    {
        // While a notification is showing, waiting or hiding, new items only wait in the queue;
        // HideComplete picks them up later.
        if (notificationTween != null) return;

        if (notificationQueue.Count == 0)
        {
            showing = false;
            return;
        }

        MissionNotificationData data = notificationQueue.Dequeue();
        currHolder = null;
        switch(data.type)
        {
            case MissionNotificationData.Types.Mission:
                UpdateMissionsHolder(data);
                currHolder = missionNotificationHolder;
                break;
            case MissionNotificationData.Types.Letters:
                UpdateDailyLettersHolder(data);
                currHolder = letterNotificationHolder;
                break;
        }

        if(currHolder != null)
        {
            currHolder.gameObject.SetActive(true);
            // Each Update method first places the holder above its resting spot at y = its own
            // height, so this slides it down to y = 0.
            notificationTween = currHolder.DOAnchorPosY(0f, 0.2f).OnComplete(ShowComplete);
        }

        showing = true;
    }

    private void ShowComplete()
    {
        hideWaiter = StartCoroutine(DelayHideNotification());
    }

    private IEnumerator DelayHideNotification()
    {
        yield return new WaitForSecondsRealtime(2f);
        hideWaiter = null;
        HideNotification();
    }

    private void HideNotification()
    {
        // Slides back to y = sizeDelta.y, the same spot the Update method started it from.
        notificationTween = currHolder.DOAnchorPosY(currHolder.sizeDelta.y, 0.2f).OnComplete(HideComplete);
    }

    private void HideComplete()
    {
        // Clearing the tween before recursing lets ShowNotification dequeue the next item instead
        // of returning early.
        notificationTween = null;
        currHolder.gameObject.SetActive(false);
        ShowNotification();
    }

    public void OnCloseCurrentNotification()
    {
        if(hideWaiter != null)
        {
            StopCoroutine(hideWaiter);
            hideWaiter = null;
            HideNotification();
        }
        else if(notificationTween != null)
        {
            // Killing without completing keeps the killed tween's OnComplete from firing, so
            // ShowComplete cannot start a wait after the early hide. A hide tween that is already
            // running is simply restarted.
            notificationTween.Kill(false);
            HideNotification();
        }
    }

    private void UpdateMissionsHolder(MissionNotificationData data)
    {
        messageLabel.key = "ID_EM_" + data.missionId;
        float currHeight = messageLabel.preferredHeight;
        float heightDiff = 0f;
        // Only text taller than 48 grows the holder. For example, a preferred height of 70 gives
        // heightDiff 22, so the holder becomes the start height plus 22.
        if(currHeight > 48f)
        {
            heightDiff = currHeight - 48f;
        }
        Vector2 newSize = missionHolderStartSize;
        newSize.y += heightDiff;
        missionNotificationHolder.sizeDelta = newSize;
        missionNotificationHolder.anchoredPosition = new Vector2(0, newSize.y);
    }

    private void UpdateDailyLettersHolder(MissionNotificationData data)
    {
        int cnt = letters.Length;
        for(int i=0; i<cnt; i++)
        {
            // Letters below currLetter are active. With 5 letters and currLetter 3, letters 0 to 2
            // are active, letter 2 flashes, and 3 and 4 are off. With currLetter 5, all five are
            // active and all flash.
            if(i < data.currLetter)
            {
                letters[i].SetIsActive(true);
                if(i == data.currLetter-1 || data.currLetter == cnt)
                {
                    letters[i].SetIsFlashing(true);
                }
            }
            else
            {
                letters[i].SetIsActive(false);
            }
        }

        letterNotificationHolder.anchoredPosition = new Vector2(0, letterNotificationHolder.sizeDelta.y);
    }
}
