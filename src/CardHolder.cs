/*
 * Drives a five-card carousel of level cards that the player drags, flings or taps to choose the
 * level. The scroll position is kept as percentage, where 0.5 means centred on currCard. Crossing
 * 0 or 1 shifts currCard by one, and UpdateCards then re-indexes all five cards and resets
 * percentage to 0.5. Touch input sets touchPosX, which feeds touchOffset and then percentage. On
 * release, DOTween tweens either touchPosX (a fling) or percentage (a snap or scroll). Init must
 * run before UpdateData, because UpdateData walks the card array that Init builds.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class CardHolder : MonoBehaviour {
    /// <summary>
    /// Back positions sit behind front positions; see GetLayerByCardPosition.
    /// </summary>
    public enum CardPosition { leftBack, leftFront, centerFront, rightFront, rightBack };

    public CareerScreen careerScreen;

    public AnimationCurve sizeCurve;
    public AnimationCurve centerCardCurve, normalCardCurve, centerShadowCurve, normalShadowCurve;

    [Header("Prefabs")]
    public GameObject cardPrefab;

    [Header("Debug")]
    public float fullP;

    private int currArenaIndex;
    public float dragMultiplier = 1f;

    private bool initialized;

    private RectTransform m_rectTransform;

    /// <summary>
    /// Number of selectable cards. It stays 0 until UpdateData sets it, and it bounds scrolling
    /// forward in the percentage setter.
    /// </summary>
    private int cardLimit;
    private int currCard;
    /// <summary>
    /// Holds the five cards in slots 0 to 4, for offsets -2 to 2 from currCard (slot = offset + 2).
    /// </summary>
    private LevelCard[] cards;

    private float m_percentage = 0.5f;
    private float m_touchOffset;

    private Tween releaseTween;

    private float startTouchPosX;

    private Vector3 lastTouchPos;
    private bool isTouching = false;

    private float m_touchPosX;
    private bool m_dragEnabled = true;

    /// <summary>
    /// When true, a running snap or scroll tween is killed once currCard changes, because its
    /// target was relative to the old card. A fling tween leaves it false so the fling keeps
    /// running.
    /// </summary>
    private bool killTweenOnRebuild = false;
    /// <summary>
    /// Set during a tap-to-scroll, so the touch release that follows does not start a fling or snap
    /// of its own.
    /// </summary>
    private bool scrolling = false;

    private UnityAction<int> selectionChangedCallback;

    private float m_fullPercentage;
    private float lastFullP;

    /// <summary>
    /// Runs only once. Back cards are created first, then front cards, then the centre card, so
    /// later siblings draw on top and the centre card ends up frontmost.
    /// </summary>
    public void Init(int arenaIndex, UnityAction<int> callback) {
        if(initialized) {
            return;
        }

        currArenaIndex = arenaIndex;
        initialized = true;
        this.selectionChangedCallback = callback;
        m_rectTransform = GetComponent<RectTransform>();
        cards = new LevelCard[5];

        CreateCard(CardPosition.leftBack, -2);
        CreateCard(CardPosition.rightBack, 2);

        CreateCard(CardPosition.leftFront, -1);
        CreateCard(CardPosition.rightFront, 1);

        CreateCard(CardPosition.centerFront, 0);
    }

    /// <summary>
    /// Each card gets the shared curves, its fixed offset from the selected card and callbacks into
    /// this holder. It starts at index offset + currCard.
    /// </summary>
    private void CreateCard(CardPosition position, int index) {
        var obj = GameObject.Instantiate(cardPrefab, transform, false);

        var card = obj.GetComponent<LevelCard>();
        card.sizeCurve = sizeCurve;
        card.centerCardCurve = centerCardCurve;
        card.normalCardCurve = normalCardCurve;
        card.normalShadowCurve = normalShadowCurve;
        card.centerShadowCurve = centerShadowCurve;
        card.minPosX = -190f;
        card.maxPosX = 190;
        card.startIndex = index;

        card.lastIndex = cardLimit;

        card.arenaIndex = currArenaIndex;
        card.scrollCallback = ScrollCallback;

        card.selectCallback = SelectCallback;

        card.Init(position, index + currCard);

        cards[index + 2] = card;
    }

    /// <summary>
    /// Sets the arena, the card count and the selected card, then points every card at startIndex +
    /// selectedCard. With selectedCard 4, for example, the cards show indices 2 to 6.
    /// </summary>
    public void UpdateData(int arenaIndex, int selectedCard, int cardCount) {
        currArenaIndex = arenaIndex;
        cardLimit = cardCount;
        currCard = selectedCard;
        for(int i = 0; i < cards.Length; i++) {
            cards[i].arenaIndex = currArenaIndex;
            cards[i].lastIndex = cardLimit;
            cards[i].UpdateIndex(cards[i].startIndex + selectedCard, true);
        }

        selectionChangedCallback(currCard);
    }

    /// <summary>
    /// Tweens fullPercentage to idx over 0.4 seconds. The percentage setter then steps currCard one
    /// card at a time as each boundary is crossed.
    /// </summary>
    public void SetSelectedIndex(int idx, UnityAction callback = null, float delay = 0f) {
        Debug.Log("Set selected index : " + idx);
        DOTween.To(() => fullPercentage, x => fullPercentage = x, (float)idx, .4f).SetDelay(delay).OnComplete(() => {
            if(callback != null) {
                callback();
            }
        });

        Debug.Log("Got here");
    }

    /// <summary>
    /// Touches are only handled while the pointer is inside this rect. Leaving the rect mid-drag
    /// counts as a release. While the UI is blocked or dragging is off, any touch in progress is
    /// dropped without a release.
    /// </summary>
    void Update() {
        if(UIManager.blocked || !dragEnabled) {
            isTouching = false;
            return;
        }

        if(RectTransformUtility.RectangleContainsScreenPoint(m_rectTransform, Input.mousePosition)) {
            if(!isTouching && ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)))) {
                scrolling = false;
                // A new touch finishes any running release tween at its end value before the drag
                // restarts from here.
                if(releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying()) {
                    releaseTween.Kill(true);
                    releaseTween = null;
                }
                startTouchPosX = Input.mousePosition.x;
                m_touchPosX = startTouchPosX;
                lastTouchPos = Input.mousePosition;
                isTouching = true; 
            } else if(isTouching && ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))) {
                isTouching = false;
                Release(Input.mousePosition.x);
            } else if(isTouching) {
                lastTouchPos = Input.mousePosition;
                touchPosX = Input.mousePosition.x;
            }
        } else if(isTouching) {
            isTouching = false;
            Release(Input.mousePosition.x);
        }

        // Compared with the last applied value, so an inspector edit is applied once rather than
        // every frame.
        if(lastFullP != fullP) {
            fullPercentage = fullP;
            lastFullP = fullP;
        }
    }

    /// <summary>
    /// Uses the movement since the previous frame as the fling speed. A slow release snaps to the
    /// nearest card; a faster one tweens the drag on past the release point and snaps afterwards.
    /// </summary>
    private void Release(float mousePos) {
        if(scrolling) {
            return;
        }

        // For example, with dragMultiplier 1 and a 50px move in the last frame, Round(1.5) = 2,
        // giving 2 * 100 * 2 = 400. That is above the 200 threshold, so it flings. A 20px move
        // gives Round(0.6) = 1, which equals 200 and snaps instead.
        var speed = Mathf.Round((mousePos - lastTouchPos.x) * 0.3f * 0.1f)* 100 * (dragMultiplier + 1);
        var offset = speed - (m_touchPosX - startTouchPosX);
        if(Mathf.Abs(speed) <= (dragMultiplier+1) * 100) {
            RoundToClosestCard(0.2f);
        } else {
            killTweenOnRebuild = false;
            // Since offset = speed - (touchPosX - startTouchPosX), the target works out to
            // startTouchPosX + speed, which is measured from where the drag began or last
            // re-based.
            float target = touchPosX + offset;

            releaseTween = DOTween.To(() => touchPosX, x => touchPosX = x, target, .3f).SetSpeedBased(false).OnComplete(() => {
                RoundToClosestCard(.05f);
            });
        }
    }

    /// <summary>
    /// Snaps percentage to the nearest half step and tweens there. A value of 0 or 1 lands on the
    /// neighbouring card via the percentage setter.
    /// </summary>
    private void RoundToClosestCard(float animTime = 0.2f) {
        if(releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying()) {
            releaseTween.Kill();
            releaseTween = null;
        }

        killTweenOnRebuild = true;
        // Rounding percentage*2 and halving it gives 0, 0.5 or 1. For example, 0.8 → 1.6 → 2 →
        // 1.0, and 0.7 → 1.4 → 1 → 0.5.
        var t = (float)System.Math.Round(percentage*2, System.MidpointRounding.AwayFromZero) * 0.5f;
        // At the first card a snap backwards, or at the last card a snap forwards, is pulled back
        // to 0.5 so it stays on the current card.
        if(currCard == 0 && t < 0.5f||
           currCard == cardLimit-1 && t > .5f) {
            animTime = 0.2f;
            t = .5f;
        }

        releaseTween = DOTween.To(() => percentage, x => percentage = x, t, animTime);
    }

    /// <summary>
    /// Called after currCard changes. It re-indexes the cards, recentres percentage at 0.5 and
    /// moves the drag origin to the current touch, so a continuing drag carries on from the new
    /// card.
    /// </summary>
    private void UpdateCards() {
        for(int i = 0; i < cards.Length; i++) {
            cards[i].UpdateIndex(currCard + cards[i].startIndex, false);
        }

        m_percentage = 0.5f;
        startTouchPosX = m_touchPosX;

        if(killTweenOnRebuild && releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying()) {
            releaseTween.Kill();
            releaseTween = null;
        }

        if(selectionChangedCallback != null) {
            selectionChangedCallback(currCard);
        }
    }

    /// <summary>
    /// Setting the touch position recomputes touchOffset from the drag origin, which in turn
    /// updates percentage.
    /// </summary>
    public float touchPosX {
        get {
            return m_touchPosX;
        }
        set {
            m_touchPosX = value;
            touchOffset = m_touchPosX - startTouchPosX; ;
        }
    }
    public float touchOffset {
        get {
            return m_touchOffset;
        }
        set {
            m_touchOffset = value;
            // Dragging right lowers percentage. For example, with a width of 400 and
            // dragMultiplier 1, a 100px drag gives 0.5 - 0.25 = 0.25, which is fullPercentage =
            // currCard - 0.5.
            percentage = 0.5f - m_touchOffset / m_rectTransform.rect.width * dragMultiplier;
        }
    }

    /// <summary>
    /// Gets or sets the full percentage, where an integer value represents a whole card
    /// and anything in between represents the percentage between card A and B.
    /// </summary>
    /// <value>The full percentage.</value>
    public float fullPercentage {
        // For example, currCard 3 with percentage 0.75 gives (0.25 * 2) + 3 = 3.5.
        get {
            return (percentage - 0.5f) * 2f + currCard;
        } set {
            // Inverse of the getter. For example, setting 4 while currCard is 3 gives 2 - 1.5 +
            // 0.5 = 1.0, which the percentage setter turns into currCard 4.
            float f = value * 0.5f - currCard * 0.5f + 0.5f;
            percentage = f;
        }
    }

    /// <summary>
    /// Shifts currCard by at most one per set. Going back needs percentage ≤ 0 without falling
    /// below card 0; going forward needs percentage ≥ 1 and currCard + percentage below cardLimit.
    /// Once no touch is active, a value outside 0 to cardLimit starts a snap back.
    /// </summary>
    public float percentage {
        get {
            return m_percentage;
        }
        set {
            m_percentage = value;

            var t = currCard + m_percentage;
            if(t <= currCard && t > .0f) {
                currCard--;
                UpdateCards();
            } else if(t >= currCard + 1 && t < cardLimit) {
                currCard++;
                UpdateCards();
            }

            for(int i = 0; i < cards.Length; i++) {
                // After a card shift this pushes the reset 0.5, not the value that was passed in.
                cards[i].percentage = m_percentage;
            }

            if(!isTouching) {
                if(t < 0 || t > cardLimit) {
                    RoundToClosestCard(0.2f);
                }
            }
        }
    }

    /// <summary>
    /// Any tap on a card ends the current touch and loads the level. The index passed in is not
    /// used.
    /// </summary>
    private void SelectCallback(int index) {
        isTouching = false;
        careerScreen.LoadLevel();
    }

    /// <summary>
    /// A card asks to scroll by offset. Any running tween is finished first, then percentage eases
    /// to the new value, so a crossing of 0 or 1 shifts the card as usual.
    /// </summary>
    private void ScrollCallback(float offset) {
        isTouching = false;
        scrolling = true;
        if(releaseTween != null && releaseTween.IsActive() && releaseTween.IsPlaying()) {
            releaseTween.Kill(true);
            releaseTween = null;
        }

        float time = 0.3f;
        killTweenOnRebuild = true;
        releaseTween = DOTween.To(() => percentage, x => percentage = x, percentage + offset, time).SetEase(Ease.InOutQuad);
    }

    public bool dragEnabled {
        get {
            return m_dragEnabled;
        }
        set {
            m_dragEnabled = value;
        }
    }

    /// <summary>
    /// Left cards default to 1, the centre card to 0.5 and right cards to 0.
    /// </summary>
    public static float GetDefaultPercentageByCardPosition(CardPosition pos) {
        switch(pos) {
            case CardPosition.leftBack:
            case CardPosition.leftFront:
                return 1;
            case CardPosition.centerFront:
                return .5f;
            case CardPosition.rightBack:
            case CardPosition.rightFront:
                return 0;
        }
        return 0;
    }
    public static float GetPercentageOffsetByCardPosition(CardPosition pos) {
        switch(pos) {
            case CardPosition.leftBack:
            case CardPosition.leftFront:
                return 0.5f;
            case CardPosition.centerFront:
                return 0;
            case CardPosition.rightBack:
            case CardPosition.rightFront:
                return -0.5f;
        }
        return 0;
    }

    /// <summary>
    /// Draw layers run from back to front: leftBack 0, rightBack 1, leftFront 2, rightFront 3,
    /// centerFront 4, the same order in which Init creates the cards.
    /// </summary>
    public static int GetLayerByCardPosition(CardPosition pos) {
        switch(pos) {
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
        return 0;
    }
}
