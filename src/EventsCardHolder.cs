/*
 * Runs a five-card carousel that the player drags, flicks or animates between indices 0 to
 * cardLimit - 1. Five pooled EventCard instances keep fixed offsets -2..2 from the selected index
 * currCard and are re-indexed whenever the selection moves. Pointer motion becomes touchOffset,
 * which sets percentage, where 0.5 rests on currCard and 0 or 1 means a full step to a neighbor.
 * Crossing a step shifts currCard, re-bases the position to 0.5 and reports the new index through
 * the callback given to Init. DOTween tweens drive the same chain for flicks, snapping,
 * card-requested scrolls and SetSelectedIndex.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System;

public class EventsCardHolder : MonoBehaviour
{
    public enum CardPosition
    {
        leftBack = 0,
        leftFront,
        centerFront,
        rightFront,
        rightBack,
    }

    public AnimationCurve sizeCurve;

    public AnimationCurve centerCardCurve;
    public AnimationCurve normalCardCurve;

    public AnimationCurve centerShadowCurve;
    public AnimationCurve normalShadowCurve;

    [Header("Prefabs")]
    public GameObject cardPrefab;

    /// <summary>
    /// Position within the current step: 0.5 rests on currCard, 0 reaches the previous card and 1
    /// the next; the percentage setter re-bases it to 0.5 whenever a bound is reached.
    /// </summary>
    private float m_percentage = 0.5f;

    /// <summary>
    /// Watched in Update; a change is applied to fullPercentage, moving the carousel to that
    /// fractional index.
    /// </summary>
    [Header("Debug")]
    public float fullP = 0;

    public float dragMultiplier = 1f;

    private bool initialized = false;

    private RectTransform m_rectTransform;

    /// <summary>
    /// Runs once; later calls are ignored, so the callback cannot be replaced. Must precede
    /// UpdateData, which walks the cards array made here.
    /// </summary>
    public void Init(UnityAction<int> callback)
    {
        if (initialized)
            return;

        initialized = true;

        selectionChangedCallback = callback;
        m_rectTransform = GetComponent<RectTransform>();

        // Slot i holds the card whose startIndex is i - 2, so slot 2 is the center.
        cards = new EventCard[5];

        // cardLimit and currCard are still 0 here, so cards start at indices -2..2 until
        // UpdateData re-indexes them. The center card is created last, taking the last sibling
        // slot under this transform.
        CreateCard(CardPosition.leftBack, -2);
        CreateCard(CardPosition.rightBack, 2);
        CreateCard(CardPosition.leftFront, -1);
        CreateCard(CardPosition.rightFront, 1);

        CreateCard(CardPosition.centerFront, 0);
    }

    private int cardLimit = 0;
    private int currCard;
    private EventCard[] cards;

    private void CreateCard(CardPosition position, int index)
    {
        GameObject go = Instantiate(cardPrefab, transform, false);
        EventCard card = go.GetComponent<EventCard>();

        card.sizeCurve = sizeCurve;
        card.centerCardCurve = centerCardCurve;
        card.normalCardCurve = normalCardCurve;
        card.normalShadowCurve = normalShadowCurve;
        card.centerShadowCurve = centerShadowCurve;

        card.minPosX = -190f;
        card.maxPosX = 190f;

        card.startIndex = index;
        card.lastIndex = cardLimit;

        card.scrollCallback = ScrollCallback;
        card.selectCallback = SelectCallback;

        card.Init(position, index + currCard);

        cards[ index + 2 ] = card;
    }

    /// <summary>
    /// Sets the count and selection without animation, re-indexes every card around selectedCard
    /// and invokes the Init callback directly, so Init must have supplied one. percentage is left
    /// as it was.
    /// </summary>
    public void UpdateData(int selectedCard, int cardCount)
    {
        cardLimit = cardCount;
        currCard = selectedCard;

        for (int i = 0, count = cards.Length; i < count; i++)
        {
            cards[ i ].lastIndex = cardLimit;
            cards[ i ].UpdateIndex(cards[ i ].startIndex + selectedCard, true);
        }

        selectionChangedCallback(currCard);
    }

    /// <summary>
    /// Tweens fullPercentage to idx over 0.4 s; each time the value passes a whole index the
    /// percentage setter steps currCard, so a jump from 1 to 3 passes through 2. The optional
    /// callback runs when the tween completes.
    /// </summary>
    public void SetSelectedIndex(int idx, UnityAction callback = null, float delay = 0)
    {
        Debug.Log("Set selected index : " + idx);

        DOTween.To(() => this.fullPercentage, x => this.fullPercentage = x, (float)idx, 0.4f)
            .SetDelay(delay)
            .OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });

        Debug.Log("Got here");
    }

    private UnityEngine.Events.UnityAction<int> selectionChangedCallback;

    private float startTouchPosX;

    private float m_touchPosX;
    private Tween releaseTween;

    private Vector3 lastTouchPos;

    private bool isTouching = false;

    void Update()
    {
        // While UI is blocked or dragging is off, a drag in progress is dropped without Release,
        // and the fullP check is skipped.
        if (UIManager.blocked || !dragEnabled)
        {
            isTouching = false;
            return;
        }

        if (RectTransformUtility.RectangleContainsScreenPoint(m_rectTransform, Input.mousePosition))
        {
            if (!isTouching)
            {
                if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) 
                    || Input.GetMouseButtonDown(0))
                {
                    // Stop scroll action
                    scrolling = false;

                    // A running flick or snap is completed at once, so the new drag starts from
                    // its end state.
                    if (releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying())
                    {
                        releaseTween.Kill(true);
                        releaseTween = null;
                    }

                    // Drag origin for touchOffset; UpdateCards moves it to the current pointer
                    // position after each card step.
                    startTouchPosX = Input.mousePosition.x;
                    m_touchPosX = startTouchPosX;
                    lastTouchPos = Input.mousePosition;
                    isTouching = true;
                }
            }
            else
            {
                if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))
                {
                    // Stop touch
                    isTouching = false;
                    Release(Input.mousePosition.x);
                }
                else
                {
                    if (isTouching)
                    {
                        // lastTouchPos trails the pointer by one frame, so Release sees only the
                        // latest frame's movement as the flick speed.
                        lastTouchPos = Input.mousePosition;
                        touchPosX = Input.mousePosition.x;
                    }
                }
            }
        }
        else
        {
            // Leaving the rect mid-drag counts as letting go.
            if (isTouching)
            {
                isTouching = false;
                Release(Input.mousePosition.x);
            }
        }

        if (lastFullP != fullP)
        {
            fullPercentage = fullP;
            lastFullP = fullP;
        }

    }

    /// <summary>
    /// Ignored after a card-requested scroll until a new press clears scrolling.
    /// </summary>
    private void Release(float mousePos)
    {
        if (scrolling)
            return;

        // With dragMultiplier 1, a 50 px last-frame move gives round(1.5) = 2, times 200 = 400,
        // above the 200 threshold, so the drag coasts; a 40 px move gives round(1.2) = 1, exactly
        // 200, so it only snaps.
        float additionalAmount = (float)System.Math.Round((mousePos - lastTouchPos.x) * 0.3f * 0.1f) * 100f * (dragMultiplier + 1f);
        float totalOffset = additionalAmount - (m_touchPosX - startTouchPosX);
        if (Mathf.Abs(additionalAmount) <= (dragMultiplier + 1f) * 100f)
        {
            RoundToClosestCard();
        }
        else
        {
            // Card steps during the coast must not stop it; since UpdateCards re-bases
            // startTouchPosX, the tween keeps moving touchPosX across several cards before a 0.05
            // s snap.
            killTweenOnRebuild = false;
            float targetTouch = touchPosX + totalOffset;
            // This tween is not speed based, so 0.3 is a duration in seconds.
            releaseTween = DOTween.To(() => this.touchPosX, x => this.touchPosX = x, targetTouch, 0.3f)
                                                           .SetSpeedBased(false)
                                                           .OnComplete(() =>
                                                           {
                                                               RoundToClosestCard(0.05f);
                                                           });
        }
    }

    /// <summary>
    /// Setting it recomputes touchOffset and therefore percentage, which is how both dragging and
    /// the coast tween move the cards.
    /// </summary>
    public float touchPosX
    {
        get { return m_touchPosX; }
        set
        {
            m_touchPosX = value;
            touchOffset = m_touchPosX - startTouchPosX;
        }
    }

    private void RoundToClosestCard(float animTime = 0.2f)
    {
        if (releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying())
        {
            releaseTween.Kill();
            releaseTween = null;
        }

        killTweenOnRebuild = true;

        // Rounds to the nearest half: 0.74 gives 1.48, rounded 1, so 0.5 and it stays; 0.76 gives
        // 2, so 1.0 and it steps forward; 0.25 gives 0.5, rounded away from zero to 1, so it
        // stays.
        float roundedPercentage = (float)System.Math.Round(percentage * 2f, MidpointRounding.AwayFromZero) * 0.5f;

        // At the first or last card a snap past the edge becomes a 0.2 s return to center.
        if ((currCard == 0 && roundedPercentage < 0.5f) || (currCard == cardLimit - 1 && roundedPercentage > 0.5f))
        {
            animTime = 0.2f;
            roundedPercentage = 0.5f;
        }

        // Because killTweenOnRebuild is set, reaching 0 or 1 steps currCard and UpdateCards stops
        // this tween.
        releaseTween = DOTween.To(() => this.percentage, x => this.percentage = x, roundedPercentage, animTime);
    }

    private bool killTweenOnRebuild = false;

    /// <summary>
    /// Re-indexes the pooled cards around the new currCard and re-bases the drag: percentage
    /// returns to 0.5 and the drag origin moves to the pointer, so touchOffset restarts from zero.
    /// </summary>
    private void UpdateCards()
    {
        for (int i = 0, count = cards.Length; i < count; i++)
        {
            cards[ i ].UpdateIndex(currCard + cards[ i ].startIndex);
        }

        m_percentage = 0.5f;
        startTouchPosX = m_touchPosX;

        // Kill tween if is still playing
        if (killTweenOnRebuild && releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying())
        {
            releaseTween.Kill();
            releaseTween = null;
        }

        // Call select callback
        if (selectionChangedCallback != null)
            selectionChangedCallback(currCard);
    }

    public float touchOffset
    {
        get { return m_touchOffset; }
        set
        {
            m_touchOffset = value;

            // Example: width 400, dragMultiplier 1; dragging 100 px right gives 0.5 - 0.25 = 0.25,
            // and 200 px reaches 0, stepping to the previous card. Dragging left raises it toward
            // the next card.
            percentage = 0.5f - m_touchOffset / m_rectTransform.rect.width * dragMultiplier;
        }
    }

    private float m_touchOffset;

    private float m_fullPercentage;

    public float fullPercentage
    {
        // Absolute position in card units: percentage 0.5 maps to currCard, 1 to currCard + 1.
        // Setting 3 with currCard 2 gives percentage 1, which steps to card 3.
        get { return (percentage - 0.5f) * 2f + currCard; }
        set
        {
            float newPercentage = (value - currCard) * 0.5f + 0.5f;
            percentage = newPercentage;
        }
    }

    float lastFullP = 0;

    public float percentage
    {
        get { return m_percentage; }
        set
        {
            m_percentage = value;

            float p = currCard + m_percentage;

            // Reaching 0 moves back while currCard is above 0; reaching 1 moves forward while
            // currCard + 1 is below cardLimit. UpdateCards then resets m_percentage to 0.5, which
            // the loop below passes to the cards.
            if (p <= currCard && p > 0)
            {
                currCard--;
                UpdateCards();
            }
            else
                if (p >= currCard + 1 && p < cardLimit)
                {
                    currCard++;
                    UpdateCards();
                }

            for (int i = 0, count = cards.Length; i < count; i++)
                cards[ i ].percentage = m_percentage;

            // Outside a drag, overshooting past the first or last card snaps back.
            if (!isTouching)
            {
                if (p < 0 || p > cardLimit)
                    RoundToClosestCard();
            }
        }
    }

    /// <summary>
    /// Selecting a card ends the drag without Release, so no flick or snap follows.
    /// </summary>
    void SelectCallback(int index)
    {
        isTouching = false;
    }

    bool scrolling = false;

    /// <summary>
    /// Drops the drag, finishes the running tween and eases percentage by offset over 0.3 s; the
    /// tween stops at the first card step, and Release is ignored until the next press.
    /// </summary>
    void ScrollCallback(float offset)
    {
        isTouching = false;
        scrolling = true;

        // Kill tween if is still playing
        if (releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying())
        {
            releaseTween.Kill(true);
            releaseTween = null;
        }

        float duration = 0.3f;

        killTweenOnRebuild = true;
        releaseTween = DOTween.To(() => this.percentage, x => this.percentage = x, percentage + offset, duration)
            .SetEase(Ease.InOutQuad);
    }

    public bool dragEnabled
    {
        // Dragging needs at least two cards.
        get { return m_dragEnabled && cardLimit > 1; }
        set { m_dragEnabled = value; }
    }

    private bool m_dragEnabled = true;

    /// <summary>
    /// Left cards rest at 1, right cards at 0, the center at 0.5; other values give 0.
    /// </summary>
    public static float GetDefaultPercentageByCardPosition(CardPosition pos)
    {
        switch (pos)
        {
            default:
                return 0f;
            case CardPosition.leftBack:
                return 1f;
            case CardPosition.leftFront:
                return 1f;
            case CardPosition.centerFront:
                return 0.5f;
            case CardPosition.rightFront:
                return 0f;
            case CardPosition.rightBack:
                return 0f;
        }
    }

    /// <summary>
    /// Left positions shift by +0.5, right ones by -0.5, the center by nothing.
    /// </summary>
    public static float GetPercentageOffsetByCardPosition(CardPosition pos)
    {
        switch (pos)
        {
            default:
                return 0;
            case CardPosition.leftBack:
                return 0.5f;
            case CardPosition.leftFront:
                return 0.5f;
            case CardPosition.centerFront:
                return 0f;
            case CardPosition.rightFront:
                return -0.5f;
            case CardPosition.rightBack:
                return -0.5f;
        }
    }

    /// <summary>
    /// Back cards take the lowest layers and the center the highest: leftBack 0, rightBack 1,
    /// leftFront 2, rightFront 3, centerFront 4.
    /// </summary>
    public static int GetLayerByCardPosition(CardPosition pos)
    {
        switch(pos)
        {
            default:
                return 0;
            case CardPosition.leftBack:
                return 0;
            case CardPosition.rightBack:
                return 1;
            case CardPosition.leftFront:
                return 2;
            case CardPosition.rightFront:
                return 3;
            case CardPosition.centerFront:
                return 4;
        }
    }
}
