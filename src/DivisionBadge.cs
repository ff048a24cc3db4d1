/*
 * Renders a league division badge whose look comes from parallel per-division tables. SetDivision
 * resizes a mask, places or hides two side glows and a background glow, picks a character sprite,
 * and switches between the regular holder and the zero-division holder. When a next division is
 * passed, it also fires an Animator trigger chosen by comparing that division with the current
 * one, and it stores the target in divAfterAnim. Anim_UpdateDivision later applies and clears that
 * target. On an inactive object the trigger is deferred through animateWhenActive and replayed
 * from Update, and debug inspector flags drive the same calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class DivisionBadge : MonoBehaviour
{
    public GameObject regularDivisionHolder;
    public GameObject divisionZ;

    public RectTransform maskHolder;
    public RectTransform leftGlow;
    public RectTransform rightGlow;
    public RectTransform bgGlow;

    public Image textImage;
    public Animator anim;

    [Header("Debug")]
    public bool debugEnabled;
    public bool increaseDivision;
    public bool stayDivision;
    public bool decreaseDivision;

    public int staticDivision = -2; //if > -2 the badge will be set to this division upon Start(). 

    public bool showBgGlow = true;

    bool initialized;
    /// <summary>
    /// Captured once on the first SetDivision, so the mask keeps its original width while only its
    /// height changes per division.
    /// </summary>
    Vector2 maskStartSize;

    /// <summary>
    /// -1 is the ghost division, 0 is the Z division, and 1 to 5 index the tables directly.
    /// </summary>
    [Range(-1, 5)]
    public int division = 5;
    int lastDivision = 5;

    /// <summary>
    /// -1 means no pending target here, so SetDivision cannot be asked to animate toward division
    /// -1.
    /// </summary>
    int divAfterAnim = -1;

    /// <summary>
    /// Tables are indexed 0 to 5. Division -1 also reads index 5, whose zero entries give a
    /// zero-height mask, hidden side glows and a hidden background glow.
    /// </summary>
    float[] maskHeights = new float[6] { 258, 258, 185, 121, 65, 0 };                   //D, DP, C, B, A, Ghozt
    float[] glowPositions = new float[6] { 0, 0, 113, 90, 52, 0 };                      //D, DP, C, B, A, Ghozt
    float[] bgGlowPositions = new float[6] { 150, 142, 123, 84, 53, 0 };
    Vector2[] bgGlowSizes = new Vector2[6] { new Vector2(5, 4), new Vector2(3.3f, 2.6f),
                                                new Vector2(2.85f, 2.2f), new Vector2(2.3f, 1.4f), 
                                                new Vector2(1.4f, 1f), Vector2.zero };                  //D, DP, C, B, A, Ghozt

    /// <summary>
    /// Set when a transition is requested while the badge is inactive; Update replays it once the
    /// badge is active in the hierarchy.
    /// </summary>
    bool animateWhenActive;

    void Start()
    {
        // Copying division into lastDivision stops Update from applying the same division again on
        // the first frame.
        if (debugEnabled)
        {
            lastDivision = division;
            SetDivision(division);
        }
        else if (staticDivision > -2)
        {
            SetDivision(staticDivision);
        }
    }

    void Init()
    {
        if (initialized)
            return;

        initialized = true;
        maskStartSize = maskHolder.sizeDelta;
    }

    void Update()
    {
        if (debugEnabled)
        {
            if (division != lastDivision)
            {
                lastDivision = division;
                SetDivision(division);
            }

            if (increaseDivision)
            {
                // A lower number is a better division, so increasing subtracts one, clamped at 0:
                // 3 becomes 2, and 0 stays 0.
                int nextDivision = Mathf.Max(division - 1, 0);

                Debug.Log(nextDivision);
                SetDivision(division, nextDivision);

                increaseDivision = false;
            }
            else if (stayDivision)
            {
                int nextDivision = division;

                Debug.Log(nextDivision);
                SetDivision(division, nextDivision);

                stayDivision = false;
            }
            else if (decreaseDivision)
            {
                // Decreasing adds one, clamped at 5: 4 becomes 5, and 5 stays 5.
                int nextDivision = Mathf.Min(division + 1, 5);

                Debug.Log(nextDivision);
                SetDivision(division, nextDivision);

                decreaseDivision = false;
            }
        }

        if(animateWhenActive && gameObject.activeInHierarchy)
        {
            // Repeats the stored request now that the object is active, so the Animator trigger
            // fires this time.
            SetDivision(division, divAfterAnim);
            animateWhenActive = false;
        }
    }

    /// <summary>
    /// Applies division immediately. A nextDivision other than -1 only adds a trigger; the current
    /// division's visuals are still applied below unless the object is inactive, in which case the
    /// method returns before touching any visuals.
    /// </summary>
    public void SetDivision(int division, int nextDivision = -1)
    {
        if (!initialized)
            Init();

        this.division = division;
        if (nextDivision != -1)
        {
            divAfterAnim = nextDivision;
            Debug.Log("divAfterAnim " + divAfterAnim + " curr div : " + this.division);
            if (!gameObject.activeInHierarchy)
            {
                animateWhenActive = true;
                return;
            }
            else
            {
                // The order matters because a target of 0 always plays ZDivision. Otherwise the
                // target is compared with the current division: current 3 with target 2 gives
                // Increase, 3 with 3 gives Stay, and 3 with 4 gives Decrease.
                if(divAfterAnim == 0)
                {
                    anim.SetTrigger("ZDivision");
                }
                else if (divAfterAnim < this.division)
                {
                    anim.SetTrigger("Increase");
                }
                else if (divAfterAnim == this.division)
                {
                    anim.SetTrigger("Stay");
                }
                else if (divAfterAnim > this.division )
                {
                    anim.SetTrigger("Decrease");

                }
            }
        }

        // Clamps -1 to 0 only for the Z branch's lookups; the non-zero branch remaps negatives to
        // index 5.
        int divIndex = Mathf.Max(division, 0);
        if (division != 0)
        {
            //Handle ghozt exception
            if (division < 0)
                divIndex = maskHeights.Length - 1;                   //maskHeights has no ghozt position so we take the last one [Ghozt from maskHeights]

            // For example, division 3 gives a mask height of 121, side glows at x ±90 and y 121,
            // and a background glow at y 84 scaled 2.3 by 1.4.
            maskHolder.sizeDelta = new Vector2(maskStartSize.x, maskHeights[divIndex]);
            //Handle glows
            if (glowPositions[divIndex] != 0)
            {
                leftGlow.anchoredPosition = new Vector2(-glowPositions[divIndex], maskHeights[divIndex]);
                leftGlow.gameObject.SetActive(true);
                rightGlow.anchoredPosition = new Vector2(glowPositions[divIndex], maskHeights[divIndex]);
                rightGlow.gameObject.SetActive(true);
            }
            else
            {
                leftGlow.gameObject.SetActive(false);
                rightGlow.gameObject.SetActive(false);
            }

            //Handle bgGlow
            if (showBgGlow && bgGlowSizes[divIndex] != Vector2.zero)
            {
                bgGlow.anchoredPosition = new Vector2(0, bgGlowPositions[divIndex]);
                Vector2 glowSize = bgGlowSizes[divIndex];
                bgGlow.localScale = new Vector3(glowSize.x, glowSize.y, 1);
                bgGlow.gameObject.SetActive(true);
            }
            else
            {
                bgGlow.gameObject.SetActive(false);
            }

            //Set text image
            string spriteName = "Chars_5";
            // Division -1 shows the question-mark sprite; every other non-zero division uses its
            // own number, as in Chars_3.
            if (division == -1) //if Ghozt
                spriteName = "Chars_QuestionMark";
            else
                spriteName = "Chars_" + division;

            textImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, spriteName);
            textImage.SetNativeSize();
        }
        else
        {
            // Division 0 only positions and scales the background glow, using the index 0 values
            // of y 150 and scale 5 by 4. The mask, side glows and text stay as they were, because
            // the regular holder is hidden below.
            bgGlow.anchoredPosition = new Vector2(0, bgGlowPositions[divIndex]);
            if (showBgGlow)
            {
                Vector2 glowSize = bgGlowSizes[divIndex];
                bgGlow.localScale = new Vector3(glowSize.x, glowSize.y, 1);
                bgGlow.gameObject.SetActive(true);
            }
            else
            {
                bgGlow.gameObject.SetActive(false);
            }
        }

        divisionZ.SetActive(this.division == 0);
        regularDivisionHolder.SetActive(this.division != 0);
    }

    /// <summary>
    /// Applies the stored target with no nextDivision, so no further trigger fires, then clears the
    /// target to -1.
    /// </summary>
    public void Anim_UpdateDivision()
    {       
        SetDivision(divAfterAnim);
        divAfterAnim = -1;
    }
}
