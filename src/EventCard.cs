/*
 * Drives one card of a carousel of event cards. The holder gives the card a slot (CardPosition)
 * and an event index; UpdateData fills it from EventsService metadata, and writes to the
 * percentage property then map through AnimationCurves into x position, scale, draw layer and
 * shadow alpha. The level image is swapped when LevelSelectPanel reports a cache update for this
 * card's index. Clicking a side front card at rest asks the holder to scroll through
 * scrollCallback. An index outside 0 to lastIndex - 1 hides the card.
 */
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class EventCard : MonoBehaviour
{
    public Image BG;
    public Image image;
    public Image shadow;
    public GameObject lockOverlay;
    public GameObject gradientOverlay;
    public Image[] gradientImages;
    public Text indexLabel;
    public EventCardRewardHolder rewardHolder;
    public GameObject cardButton;

    [Header("Sprites")]
    public Sprite normalBg;
    public Sprite resultBg;

    [HideInInspector] 
    public AnimationCurve centerCardCurve;
    [HideInInspector]
    public AnimationCurve normalCardCurve;
    [HideInInspector] 
    public AnimationCurve sizeCurve;
    [HideInInspector]
    public AnimationCurve centerShadowCurve;
    [HideInInspector]
    public AnimationCurve normalShadowCurve;
    [HideInInspector] 
    public float minPosX;
    [HideInInspector] 
    public float maxPosX;
    [HideInInspector] 
    public int startIndex = -1;
    [HideInInspector]
    public int lastIndex = -1; //the index after the last
    [HideInInspector]
    public UnityAction<float> scrollCallback;
    [HideInInspector]
    public UnityAction<int> selectCallback;

    AnimationCurve percentageCurve;
    EventsCardHolder.CardPosition currPosition;
    RectTransform m_rectTransform;
    RectTransform m_shadowRect;
    float m_percentage;

    /// <summary>
    /// -3 is a sentinel that matches no event index, so the next UpdateData never takes its
    /// same-index early return.
    /// </summary>
    int m_index = -3;
    /// <summary>
    /// Holds +1 or -1 for which way the shadow is mirrored; it is also multiplied by the shadow
    /// alpha for the shadow's x scale.
    /// </summary>
    float shadowScale = 1;
    /// <summary>
    /// Stays false while UpdateData fills the card, so back cards still accept the layout written
    /// during that pass.
    /// </summary>
    bool updated;

    Color shadowStartColor;

    /// <summary>
    /// UpdateData runs here with updateData false, which records slot and index but hides the card;
    /// m_index is then reset so the first UpdateIndex always loads data.
    /// </summary>
    public void Init(EventsCardHolder.CardPosition cardPosition, int index = 0)
    {
        // Must be cached before SetupShadow, which writes through m_shadowRect.
        m_shadowRect = shadow.rectTransform;
        shadowStartColor = shadow.color;
        SetupShadow(cardPosition);
        UpdateData(cardPosition, index, false);
        m_index = -3;
        indexLabel.gameObject.SetActive(Defines.DebugMode);
    }

    private void OnEnable()
    {
        LevelSelectPanel.OnImageCacheUpdated += OnImageCacheUpdated;
    }

    private void OnDisable()
    {
        LevelSelectPanel.OnImageCacheUpdated -= OnImageCacheUpdated;
    }

    void OnImageCacheUpdated(int index)
    {
        if (index == m_index)
        {
            image.sprite = LevelSelectPanel.GetLevelImage(index);
        }
    }

    public void UpdateData(EventsCardHolder.CardPosition cardPosition, int index = 0, bool updateData = true)
    {
        // An unchanged index returns before anything else, so a new slot passed with the same
        // index is not applied, including currPosition and the button state.
        if (index == m_index)
        {
            return;
        }

        m_index = index;

        // The centre card has no click button; every other slot stays clickable for scrolling.
        cardButton.SetActive(cardPosition != EventsCardHolder.CardPosition.centerFront);

        currPosition = cardPosition;
        gameObject.name = currPosition.ToString();

        
        // With updateData false or an index outside the valid range, the card is hidden instead.
        // lastIndex starts at -1, so no card shows until the holder sets it.
        if (updateData && m_index >= 0 && m_index < lastIndex)
        {
            if (Defines.DebugMode)
            {
                indexLabel.text = index.ToString();
            }
            var data = EventsService.MetaData.events[index];
            bool active = data.active;
            image.sprite = IconData.GetSprite(IconData.UiIconCollections.LevelImages, data.imageId);

            // Cleared before setting percentage so the setter still positions back cards on this
            // pass.
            updated = false;

            // The centre slot uses centerCardCurve; every other slot uses normalCardCurve.
            percentageCurve = cardPosition == EventsCardHolder.CardPosition.centerFront ? centerCardCurve : normalCardCurve;
            // Setting 0.5 runs the setter; for back slots this lays the card out and then hides
            // it.
            percentage = 0.5f; 
            // Runs after the percentage set, so it overrides any raise to the centre layer that
            // the setter made.
            transform.SetSiblingIndex(EventsCardHolder.GetLayerByCardPosition(cardPosition));

            if (data.containsCardColor)
            {
                BG.sprite = resultBg;
                BG.color = data.cardColor;

                gradientColor = data.cardGlowColor;
                gradientOverlay.SetActive(true);
            }
            else
            {
                BG.sprite = normalBg;
                BG.color = Color.white;
                
                gradientColor = Color.white;
                gradientOverlay.SetActive(false);
            }

            lockOverlay.SetActive(!active);
            rewardHolder.SetData(data);
            // From here on the setter leaves back cards' position, scale and shadow untouched.
            updated = true;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void UpdateIndex(int index = 0, bool force = false)
    {
        if (force)
        {
            // Resetting to the sentinel makes UpdateData reload even when the index is unchanged.
            m_index = -3;
        }
        UpdateData(currPosition, index, true);
    }

    public float percentage
    {
        get
        {
            return m_percentage;
        }
        set
        {
            if (m_index >= 0 && m_index < lastIndex)
            {
                // The curve output plus the slot's offset gives the track position. Example: if
                // the curve returns 0.5 and the slot offset is 0.25, m_percentage is 0.75, and the
                // x below lies three quarters of the way from maxPosX to minPosX.
                m_percentage = percentageCurve.Evaluate(value) + EventsCardHolder.GetPercentageOffsetByCardPosition(currPosition);
                // A back card at exactly 0.5 is placed and scaled but then hidden, so back cards
                // are not visible at rest.
                if ((currPosition == EventsCardHolder.CardPosition.leftBack
                    || currPosition == EventsCardHolder.CardPosition.rightBack)
                    && value == 0.5f)
                {
                    float size0 = sizeCurve.Evaluate(m_percentage);
                    rectTransform.localScale = new Vector3(size0, size0, 1);
                    // Lerp runs from maxPosX to minPosX, so percentage 0 sits at maxPosX and 1 at
                    // minPosX.
                    rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(maxPosX, minPosX, m_percentage), 0);
                    gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(true);

                    //back cards don't allow value updates after the data update has been completed
                    if (
                        (currPosition != EventsCardHolder.CardPosition.leftBack
                        && currPosition != EventsCardHolder.CardPosition.rightBack)
                        || !updated)
                    {
                        rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(maxPosX, minPosX, m_percentage), 0);
                        float size = sizeCurve.Evaluate(m_percentage);
                        rectTransform.localScale = new Vector3(size, size, 1);

                        // Any card scaled above 0.8 is moved to the centre-front layer so it draws
                        // over its neighbours.
                        if (size > 0.8f)
                        {
                            transform.SetSiblingIndex(EventsCardHolder.GetLayerByCardPosition(EventsCardHolder.CardPosition.centerFront));
                        }

                        bool shadowOn = true;
                        if (currPosition == EventsCardHolder.CardPosition.centerFront)
                        {
                            // Past the midpoint the centre card's shadow is moved to the right
                            // anchor and mirrored; otherwise it sits on the left anchor
                            // unmirrored.
                            bool right = m_percentage > 0.5f;
                            bool changed = false;
                            // Checking shadowScale makes the anchors change only when the side
                            // actually switches, not on every update.
                            if (right && shadowScale != -1)
                            {
                                m_shadowRect.anchorMax = new Vector2(1, 0.5f);
                                m_shadowRect.anchorMin = new Vector2(1, 0.5f);
                                changed = true;
                            }
                            else if (!right && shadowScale != 1)
                            {
                                m_shadowRect.anchorMax = new Vector2(0, 0.5f);
                                m_shadowRect.anchorMin = new Vector2(0, 0.5f);
                                changed = true;
                            }

                            if (changed)
                            {
                                m_shadowRect.anchoredPosition = Vector2.zero;
                                shadowScale = right ? -1 : 1;
                                m_shadowRect.localScale = new Vector3(shadowScale, 1, 1);
                            }

                            // The first event moving left, or the last event moving right, has no
                            // neighbour card, so its shadow is hidden.
                            if (
                                (m_index <= 0 && !right) 
                                || (m_index >= lastIndex - 1 && right))
                            {
                                shadowOn = false;
                            }
                        }

                        if (shadowOn)
                        {
                            //shadow alpha
                            float shadowAlpha = currPosition == EventsCardHolder.CardPosition.centerFront ? centerShadowCurve.Evaluate(m_percentage) : normalShadowCurve.Evaluate(m_percentage);
                            shadow.color = ColorUtil.UpdateAlphaOnColor(shadowStartColor, shadowStartColor.a * shadowAlpha);
                            // The x scale is the mirror sign times alpha, so the shadow narrows as
                            // it fades but keeps its side.
                            m_shadowRect.localScale = new Vector3(shadowScale * shadowAlpha, 1, 1);
                        }
                        else
                        {
                            shadow.color = ColorUtil.UpdateAlphaOnColor(shadowStartColor, 0);
                        }
                    }
                }
            }
        }
    }

    public RectTransform rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }

            return m_rectTransform;
        }
    }

    /// <summary>
    /// Left slots get a mirrored shadow on the right anchor; all other slots get an unmirrored
    /// shadow on the left anchor. It needs m_shadowRect, which Init caches.
    /// </summary>
    public void SetupShadow(EventsCardHolder.CardPosition pos)
    {
        switch (pos)
        {
            case EventsCardHolder.CardPosition.leftBack:
            case EventsCardHolder.CardPosition.leftFront:
                shadowScale = -1;
                m_shadowRect.localScale = new Vector3(-1, 1, 1);

                m_shadowRect.anchorMax = new Vector2(1, 0.5f);
                m_shadowRect.anchorMin = new Vector2(1, 0.5f);
                m_shadowRect.anchoredPosition = Vector2.zero;
                break;
            default:
                shadowScale = 1;
                m_shadowRect.localScale = new Vector3(1, 1, 1);

                m_shadowRect.anchorMax = new Vector2(0, 0.5f);
                m_shadowRect.anchorMin = new Vector2(0, 0.5f);
                m_shadowRect.anchoredPosition = Vector2.zero;
                break;
        }
    }

    Color gradientColor
    {
        set
        {
            for (int i = 0, len = gradientImages.Length; i < len; i++)
            {
                gradientImages[i].color = value;
            }
        }
    }

    public void OnClick()
    {
        // Clicks count only when the card rests exactly at its slot's default percentage, so
        // clicks during a scroll are ignored.
        if (percentage != EventsCardHolder.GetDefaultPercentageByCardPosition(currPosition))
            return;

        if (currPosition != EventsCardHolder.CardPosition.centerFront)
        {
            if (m_index >= 0 && m_index < lastIndex)
            {
                if (currPosition == EventsCardHolder.CardPosition.leftFront 
                    || currPosition == EventsCardHolder.CardPosition.rightFront)
                {
                    if (scrollCallback != null)
                    {
                        AudioManager.PlayUIClip(UIButtonBase.ButtonSounds.DefaultButton.ToString());
                        // The holder receives the negated offset of this slot; the click sound
                        // plays only when a callback is set.
                        scrollCallback(-EventsCardHolder.GetPercentageOffsetByCardPosition(currPosition));
                    }
                }
            }
        }
    }
}
