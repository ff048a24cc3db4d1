using System.Collections.Generic;
using UnityEngine;

public class ButtonLayout : MonoBehaviour
{
    public GameObject popupButtonPrefab;
    public GameObject hSpacedPopupButtonPrefab;
    public float spacing;
	/// <summary>
	/// Pool of buttons: Clear deactivates and returns them here, and AddButtons takes from the
	/// front before instantiating new ones.
	/// </summary>
	public List<PopupButton> buttonCache = new List<PopupButton>();

    /// <summary>
    /// -1 marks "not measured yet"; DoLayout tests holderWidth against it.
    /// </summary>
    private float orgHeight = -1f;
    private float holderWidth = -1f;
    private RectTransform m_rectTransform;
    private PopupButton[] buttonComps;                                               // array of references to buttons.
    private float[] buttonWidths;                                                    // array of cached popup button widths
    private bool needVerticalLayout;                                                 // whether we need vertical button layout

    /// <summary>
    /// Must run before AddButtons so one- and two-button layouts get the original height; orgHeight
    /// is -1 until then.
    /// </summary>
    public void Init()
    {
        orgHeight = height;
        holderWidth = rectTransform.rect.width;
    }

    /// <summary>
    /// Adds the specified buttons to the button holder.  Dynamically determines the proper layout to use for the button
    /// holder widget.  If only a single button is added, the button will be wrapped to the size of the holder.
    /// </summary>
    /// <param name="buttons">An array of popup button data that describes the buttons to add</param>
    public void AddButtons(PopupManager.PopupButtonData[] buttons, bool forceVerticalButtonLayout = false)
    {
        buttonComps = new PopupButton[buttons.Length];               // cache off popup button references for layout
        buttonWidths = new float[buttons.Length];                    // cache off button widths
        int buttonCount = buttons.Length;
        // More than two buttons always stack; two stack only if either is too wide.
        needVerticalLayout = buttonCount > 2 || forceVerticalButtonLayout;

        for (int i = 0; i < buttonCount; i++)
        {
            // get cleared instance of last button
            GameObject go = null;
            PopupButton newButton = null;

            if (buttonCache.Count == 0)
            {
				go = Instantiate(popupButtonPrefab);
                go.name = "PopupButton_" + i;
                Transform goTx = go.transform;
                // Position and scale are reset after parenting, so the prefab sits at the holder's
                // origin at unit scale.
                goTx.SetParent(transform);
                goTx.localPosition = Vector3.zero;
                goTx.localScale = Vector3.one;
                newButton = go.GetComponent<PopupButton>();
			}
            else
            {
                newButton = buttonCache[0];
                newButton.gameObject.SetActive(true);
                buttonCache.RemoveAt(0);
            }
			newButton.SetPopupButtonData(buttons[i]);

            // determine preferred width.  If we're going to use horizontal button layout, check to make sure we won't overlap cancel and accept
            float prefWidth = newButton.preferedWidth;
            // Each of two side-by-side buttons must fit half the holder less spacing. With
            // holderWidth 400 and spacing 20, a width over 180 forces stacking.
            if (!needVerticalLayout && prefWidth > holderWidth * 0.5f - spacing)
            {
                needVerticalLayout = true;
            }

            // assign width of button.
            newButton.width = prefWidth;
            buttonWidths[i] = prefWidth;

            // cache reference to button RectTransform for layout
            buttonComps[i] = newButton;
        }

        DoLayout(needVerticalLayout);
    }

    public void UpdateLayout()
    {
        // Re-reads the width after a resize but keeps the stacking choice of the last AddButtons;
        // widths are not rechecked.
        holderWidth = rectTransform.rect.width;
        DoLayout(needVerticalLayout);
    }

    private void DoLayout(bool needVerticalLayout)
    {
        // cache off holder width if this hasn't been done yet (i.e. UpdateLayout called without this ever being enabled)
        if (holderWidth == -1f)
        {
            holderWidth = rectTransform.rect.width;
        }

        if (buttonComps == null || buttonComps.Length == 0)
        {
            // set widget height.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
            return;
        }
        
        int numButtons = buttonComps.Length;

        // layout our buttons
        if (numButtons == 1)
        {
            // set widget height.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, orgHeight);

            // center the button
            PopupButton button = buttonComps[0];
            // Centred: holderWidth 400 and button width 150 give x 125.
            button.rectTransform.anchoredPosition = new Vector2(Mathf.Round(holderWidth * 0.5f - button.width * 0.5f), 0f);
        }
        else if (!needVerticalLayout && numButtons == 2)
        {
            // set widget height.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, orgHeight);

            // horizontal button placement.  check our preferred width and pad the edges based on space available
            buttonComps[0].rectTransform.anchoredPosition = new Vector2(0, 0f);
            // The second button sits flush right at holderWidth minus its width, with the first at
            // the left edge.
            buttonComps[1].rectTransform.anchoredPosition = new Vector2(holderWidth - buttonComps[1].width, 0f);
        }
        else
        {
            float yPos = 0;

            // iterate through and place buttons vertically
            for (int i = 0; i < numButtons; i++)
            {
                PopupButton button = buttonComps[i];

                // set button width
                button.width = holderWidth;
                // Width equals the holder here, so x is always 0.
                button.rectTransform.anchoredPosition = new Vector2(Mathf.Round(holderWidth * 0.5f - button.width * 0.5f), yPos);

                // Height is the sum of button heights plus spacing between them. Three 50-high
                // buttons with spacing 10 end at yPos -180 for a height of 170.
                yPos -= button.preferedHeight + spacing;
            }

            // set widget height.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, -yPos - spacing);
        }
    }

    public void Clear()
    {
        // Needs buttonComps from a prior AddButtons; after Clear it is null, so a second Clear
        // throws.
        int len = buttonComps.Length;
        for (int i = 0; i < len; i++)
        {
            buttonComps[i].gameObject.SetActive(false);
            buttonCache.Add(buttonComps[i]);
        }
		needVerticalLayout = false;
        // With null, DoLayout sets the widget height to 0.
        buttonComps = null;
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

    public float height
    {
        get { return rectTransform.rect.height; }
    }
}
