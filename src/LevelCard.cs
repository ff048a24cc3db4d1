/*
 * Draws one level in a scrolling carousel of cards and drives its position, scale, layering and
 * shadow from a scroll percentage. A holder assigns each card a fixed slot (CardPosition) and
 * calls UpdateData or UpdateIndex with a level index. That index is looked up in
 * LevelSelectPanel's level list and in career progression, to pick the medal, background, lock and
 * boss overlay. Setting percentage lays the card out along the X range through the slot's curve.
 * OnClick asks the holder to scroll when a front side card is tapped at rest.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Backend.Model;
using Backend.Service;
using static Backend.Services;

public class LevelCard : MonoBehaviour
{
	[SerializeField] public Image BG;
	[SerializeField] [Header("Sprites")] public Sprite normalBg;
	[SerializeField] public Sprite resultBg;

    [HideInInspector] public AnimationCurve centerCardCurve;
    [HideInInspector] public AnimationCurve normalCardCurve;

    [HideInInspector] public AnimationCurve sizeCurve;
    [HideInInspector] public AnimationCurve centerShadowCurve;
    [HideInInspector] public AnimationCurve normalShadowCurve;

    [HideInInspector] public float minPosX;
    [HideInInspector] public float maxPosX;

    private AnimationCurve percentageCurve;

    /// <summary>
    /// Receives the scroll amount requested by OnClick, which is the negated offset of this card's
    /// slot.
    /// </summary>
    [HideInInspector] public UnityAction<float> scrollCallback;
    public UnityAction<int> selectCallback;


    /// <summary>
    /// lastIndex is the exclusive upper bound: only indices from 0 to lastIndex - 1 are drawn, and
    /// other indices hide the card.
    /// </summary>
    [HideInInspector] public int startIndex = -1;
    [HideInInspector] public int lastIndex = -1;

    [HideInInspector] public int arenaIndex = -1;

    public Image image;

    /// <summary>
    /// -3 lies outside every valid index, so the next UpdateData never matches it and always runs.
    /// </summary>
    private int m_index = -3;

    private CardHolder.CardPosition currPosition;

    private RectTransform m_rectTransform;

    private RectTransform m_shadowRect;

    public Image banner;

	[SerializeField] public ImagePivotAligner medal;
    public Text medalPositionLabel;
    public GameObject bossMedalLogo;

    public Image shadow;

    public GameObject lockOverlay;

    public GameObject gradientOverlay;

    public Image[] gradientImages;

    public Text indexLabel;

    public GameObject cardButton;

    private float m_percentage = 0;

    private bool updated = false;

    public LevelCardBossOverlay bossOverlay;

    private Color shadowStartColor;

    /// <summary>
    /// Calls UpdateData with updateData false, which takes the hide branch, so a freshly
    /// initialised card is inactive. It then resets m_index so the first real UpdateData is not
    /// skipped by the same-index guard.
    /// </summary>
    public void Init(CardHolder.CardPosition cardPosition, int index = 0)
    {
        m_shadowRect = shadow.rectTransform;
        shadowStartColor = shadow.color;

        SetupShadow(cardPosition);
        UpdateData(cardPosition, index, false);
        bossOverlay.SetActive(false);
        m_index = -3;

        indexLabel.gameObject.SetActive(Defines.DebugMode);
    }

    /// <summary>
    /// Subscribes to the static cache event only while enabled and unsubscribes on disable, so a
    /// disabled or destroyed card no longer receives image updates.
    /// </summary>
    private void OnEnable()
    {
        LevelSelectPanel.OnImageCacheUpdated += OnImageCacheUpdated;
    }

    private void OnDisable()
    {
        LevelSelectPanel.OnImageCacheUpdated -= OnImageCacheUpdated;
    }

    private void OnImageCacheUpdated(int index)
    {
        // Only the card currently showing that level index swaps its image.
        if (index == m_index)
        {
            SetLevelImage(LevelSelectPanel.GetLevelImage(index));
        }
    }

public void UpdateData(CardHolder.CardPosition cardPosition, int index = 0, bool updateData = true)
    {
        // The same index is ignored, so repeated calls during scrolling do no work; UpdateIndex
        // with force bypasses this.
        if (index == m_index)
        {
            return;
        }

        m_index = index;

        // The click target is hidden on the centre card, so only side cards respond to taps.
        cardButton.SetActive(cardPosition != CardHolder.CardPosition.centerFront);

        currPosition = cardPosition;
        gameObject.name = currPosition.ToString();

        if (updateData && m_index >= 0 && m_index < lastIndex)
        {

            if (Defines.DebugMode)
            {
                indexLabel.text = index.ToString();
            }

            CareerModel.Level level = LevelSelectPanel.GetLevels()[index];
            CareerProgressionModel.Level progression = Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

            int currPosition = -1;
            bool unlocked = false;

            if (progression != null)
            {
                currPosition = progression.position;

                // A boss level whose current streak has reached the level's streak is shown as
                // first place, whatever its stored position.
                if (level.type == CareerModel.Level.Type.Boss && progression.currentStreak == level.streak)
                    currPosition = 1;
                // A level counts as unlocked when any progression record exists for it.
                unlocked = true;
            }

            SetLevelImage(LevelSelectPanel.GetLevelImage(index));

            // updated stays false while the layout below runs, so the percentage setter also
            // positions back cards during this refresh.
            updated = false;

            percentageCurve = (cardPosition == CardHolder.CardPosition.centerFront) ? centerCardCurve : normalCardCurve;

            // Assigning the property runs the full layout through the setter at the resting value
            // 0.5.
            percentage = 0.5f;



            transform.SetSiblingIndex(CardHolder.GetLayerByCardPosition(cardPosition));

            if (currPosition > 0)
            {
                medal.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, GetMedalForPosition(currPosition));

                medalPositionLabel.text = currPosition.ToString();

                // Places 1 to 3 get the result background tinted with the medal colour. Place 4 or
                // worse keeps the normal white background but still shows the gradient and banner.
                if(currPosition < 4)
                {
                    BG.sprite = resultBg;
                    BG.color = ColorSettings.GetMedalColorForPosition(currPosition);
                    gradientColor = ColorSettings.GetMedalColorForPosition(currPosition, "gradient");

                    gradientOverlay.SetActive(true);
                }
                else
                {
                    BG.sprite = normalBg;
                    BG.color = Color.white;
                    gradientColor = ColorSettings.GetMedalColorForPosition(currPosition, "gradient");

                    gradientOverlay.SetActive(true);
                }

                if (level.type == CareerModel.Level.Type.Boss)
                {
                    medalPositionLabel.gameObject.SetActive(false);
                    bossMedalLogo.SetActive(true);
                }
                else
                {
                    medalPositionLabel.gameObject.SetActive(true);
                    bossMedalLogo.SetActive(false);
                }
                banner.color = ColorSettings.GetMedalColorForPosition(currPosition, "ribbon");
                banner.gameObject.SetActive(true);

            }
            else
            {
                // With no position, either no progression or a position of 0 or less, no medal
                // decoration is shown.
                gradientOverlay.SetActive(false);
                banner.gameObject.SetActive(false);
                BG.sprite = normalBg;
                BG.color = Color.white;
            }

            lockOverlay.SetActive(!unlocked);
            if (level.type == CareerModel.Level.Type.Boss)
            {
                bossOverlay.SetData(arenaIndex, level);
            }

            // The overlay is filled only for boss levels, but its visibility is set on every
            // refresh, so reused cards drop a previous boss overlay.
            bossOverlay.SetActive(level.type == CareerModel.Level.Type.Boss);
            updated = true;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetLevelImage(Sprite sprite)
    {
        if (sprite != null)
        {
            image.sprite = sprite;
        }
        else
        {
            image.sprite = IconData.GetSprite(IconData.UiIconCollections.LevelImages, "Default");
        }
    }

    /// <summary>
    /// force resets m_index so the card redraws even when the index is unchanged, for example after
    /// progression data changes.
    /// </summary>
    public void UpdateIndex(int index = 0, bool force = false)
    {
        if (force)
        {
            m_index = -3;
        }

        UpdateData(currPosition, index);
    }


    public float percentage
    {
        get { return m_percentage; }
        set
        {
            // Out-of-range cards ignore the value entirely, so their stored percentage and layout
            // stay as they were.
            if (m_index >= 0 && m_index < lastIndex)
            {
                // The raw value is reshaped by the slot's curve and shifted by the slot's offset,
                // so every card shares one scroll value but sits at a different place along it.
                m_percentage = percentageCurve.Evaluate(value) + CardHolder.GetPercentageOffsetByCardPosition(this.currPosition);

                // At exactly 0.5, a back card is sized and placed but kept hidden, so it stays
                // behind the front cards while the carousel rests.
                if (((currPosition == CardHolder.CardPosition.leftBack || currPosition == CardHolder.CardPosition.rightBack) && value == 0.5f))
                {
                    float tmpSize = sizeCurve.Evaluate(m_percentage);
                    rectTransform.localScale = new Vector3(tmpSize, tmpSize, 1.0f);
                    // The Lerp maps 0 to maxPosX and 1 to minPosX; for example, with maxPosX 400
                    // and minPosX -400, a percentage of 0.25 gives X = 200.
                    rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(maxPosX, minPosX, m_percentage), 0);

                    gameObject.SetActive(false);
                    return;
                }
                gameObject.SetActive(true);

                // After a refresh has finished, back cards keep their last position and scale and
                // are only re-enabled.
                if ((this.currPosition != CardHolder.CardPosition.leftBack && this.currPosition != CardHolder.CardPosition.rightBack) || !updated)
            {
                    rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(maxPosX, minPosX, m_percentage), 0);

                    float currSize = sizeCurve.Evaluate(m_percentage);
                    rectTransform.localScale = new Vector3(currSize, currSize, 1.0f);

                    // A card grown past 0.8 scale is moved to the centre card's layer so it draws
                    // above its neighbours.
                    if (currSize > 0.8f)
                    {
                        transform.SetSiblingIndex(CardHolder.GetLayerByCardPosition(CardHolder.CardPosition.centerFront));
                    }


                    bool showShadow = true;
                    if (this.currPosition == CardHolder.CardPosition.centerFront)
                    {
                        // side is true once the centre card has moved past the middle. The shadow
                        // is then anchored on the card's right edge and mirrored with scale -1;
                        // otherwise it sits on the left edge with scale 1.
                        bool side = (m_percentage > 0.5f);

                        bool refreshSize = false;

                        if (side && shadowScale != -1)
                        {

                            this.m_shadowRect.anchorMax = new Vector2(1, 0.5f);
                            this.m_shadowRect.anchorMin = new Vector2(1, 0.5f);

                            refreshSize = true;

                        }
                        else if (!side && shadowScale != 1)
                        {
                            this.m_shadowRect.anchorMax = new Vector2(0, 0.5f);
                            this.m_shadowRect.anchorMin = new Vector2(0, 0.5f);
                            refreshSize = true;
                        }

                        // Anchors and scale are rewritten only when the side actually flips,
                        // because shadowScale remembers the current side.
                        if (refreshSize)
                        {
                            this.m_shadowRect.anchoredPosition = Vector2.zero;
                            shadowScale = (side) ? -1 : 1;
                            this.m_shadowRect.localScale = new Vector3(shadowScale, 1, 1);
                        }



                        // No shadow is drawn toward an edge that has no neighbouring card: left of
                        // the first level or right of the last.
                        if ((m_index <= 0 && !side) || (m_index >= lastIndex - 1 && side == true))
                        {
                            showShadow = false;
                        }

                    }

                    if (showShadow)
                    {
                        float shadowValue = 1.0f;
                        shadowValue = (this.currPosition == CardHolder.CardPosition.centerFront) ? centerShadowCurve.Evaluate(m_percentage) : normalShadowCurve.Evaluate(m_percentage);

                        // Both the alpha and the horizontal stretch follow the curve value. For
                        // example, a curve value of 0.5 halves the start alpha and, with
                        // shadowScale -1, gives a width scale of -0.5.
                        shadow.color = ColorUtil.UpdateAlphaOnColor(shadowStartColor, shadowStartColor.a * shadowValue);
                        this.m_shadowRect.localScale = new Vector3(shadowScale * shadowValue, 1, 1);


                    }
                    else
                    {
                        shadow.color = ColorUtil.UpdateAlphaOnColor(shadowStartColor, 0);
                        }
                    }
            }
        }
    }


    /// <summary>
    /// The RectTransform is fetched once on first use and then served from the cache.
    /// </summary>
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
    /// Holds the shadow's mirroring: -1 means anchored right and flipped, 1 means anchored left.
    /// The percentage setter reads it to detect side changes.
    /// </summary>
    private float shadowScale = 1;
    public void SetupShadow(CardHolder.CardPosition pos)
    {

        // Cards in left slots cast their shadow to the right and all other slots to the left,
        // matching the centre card's two states in the percentage setter.
        switch (pos)
        {
            case CardHolder.CardPosition.leftBack:
            case CardHolder.CardPosition.leftFront:
                {
                    shadowScale = -1;
                    m_shadowRect.localScale = new Vector3(-1, 1, 1);
                    this.m_shadowRect.anchorMax = new Vector2(1, 0.5f);
                    this.m_shadowRect.anchorMin = new Vector2(1, 0.5f);
                    this.m_shadowRect.anchoredPosition = Vector2.zero;
                    break;
                }
            default:
                {
                    shadowScale = 1;
                    m_shadowRect.localScale = new Vector3(1, 1, 1);
                    this.m_shadowRect.anchorMax = new Vector2(0, 0.5f);
                    this.m_shadowRect.anchorMin = new Vector2(0, 0.5f);
                    this.m_shadowRect.anchoredPosition = Vector2.zero;
                    break;
                }
        }

    }

    /// <summary>
    /// Write-only helper that applies one colour to every gradient image.
    /// </summary>
    private Color gradientColor
    {
        set
        {
            int l = gradientImages.Length;
            for (int i = 0; i < l; i++)
                gradientImages[i].color = value;
        }
    }

    /// <summary>
    /// Returns an icon name for a finishing place; any place other than 1, 2 or 3 gets the "none"
    /// medal.
    /// </summary>
    private string GetMedalForPosition(int position)
    {
        switch (position)
        {
            case 1:
                return "medal_gold_medium";
            case 2:
                return "medal_silver_medium";
            case 3:
                return "medal_bronze_medium";
            default:
                return "medal_none_medium";
        }
    }

    public void OnClick()
    {
        // Taps are acted on only when the card is at its slot's default percentage, that is, while
        // the carousel is not moving.
        if (percentage == CardHolder.GetDefaultPercentageByCardPosition(this.currPosition))
        {

            if (currPosition != CardHolder.CardPosition.centerFront)
            {
                if (m_index >= 0 && m_index < lastIndex)
                {
                    // Only front side cards scroll. Back cards, or a card with no scrollCallback,
                    // ignore the tap silently.
                    if ((currPosition == CardHolder.CardPosition.leftFront || currPosition == CardHolder.CardPosition.rightFront) && scrollCallback != null)
                    {
                        AudioManager.PlayUIClip(UIButtonBase.ButtonSounds.DefaultButton.ToString(), 1.0f);
                        scrollCallback(-CardHolder.GetPercentageOffsetByCardPosition(this.currPosition));
                    }
                }
            }

        }
    }
}
