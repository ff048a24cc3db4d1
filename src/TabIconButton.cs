/*
 * A tab button drawn from two images whose sprites depend on its position in the tab row: left,
 * center or right. Awake sizes it to an equal share of its parent, and Init picks the sprites.
 * SetSelected swaps the background between its bg and fg sprite. OnPointerUp reports the id to the
 * callback set by the holder.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class TabIconButton : IconButton, ITabButton
{
    public enum TabButtonTypes
    {
        Left,
        Center,
        Right,
        DefaultButton
    }

    [Header("Tab Button")]
    public TabButtonTypes type = TabButtonTypes.Left;
    public string id;
    public Color selectedColor;
    public Sprite leftBg;
    public Sprite leftFg;
    public Sprite centerBg;
    public Sprite centerFg;
    public Sprite rightBg;
    public Sprite rightFg;
    public LayoutElement layoutElement;
    public float widthOffset;

    private UnityAction<string> clickCallback;

    private Image bg;
    private Image overlay;
    
    public override void Awake()
    {
        base.Awake();

        float parentWidth = (rectTransform.parent as RectTransform).rect.width;
        // Width is an equal share of the parent plus an offset: a 600-wide parent with 3 children
        // and an offset of -4 gives 196.
        layoutElement.preferredWidth = parentWidth / rectTransform.parent.childCount + widthOffset;
    }

    public string Id { get { return id; } }
    public UIButtonBase ButtonBase { get { return this; } }
    public UnityAction<string> ClickCallback
    {
        get { return clickCallback; }
        set { clickCallback = value; }
    }

    /// <summary>
    /// Must run before SetSelected, since bg and overlay are only looked up here.
    /// </summary>
    public void Init()
    {
        bg = GetComponent<Image>();
        overlay = button.targetGraphic.GetComponent<Image>();
        bg.sprite = GetBgForType(type);
        overlay.sprite = GetFgForType(type);
        disabledOverlay.sprite = GetFgForType(type);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (clickCallback != null) clickCallback(id);
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            // The selected state shows the fg sprite on the background and tints it; deselecting
            // restores the bg sprite with white, which leaves the sprite untinted.
            bg.sprite = GetFgForType(type);
            bg.color = selectedColor;
        }
        else
        {
            bg.sprite = GetBgForType(type);
            bg.color = Color.white;
        }
    }

    private Sprite GetBgForType(TabButtonTypes type)
    {
        switch (type)
        {
            case TabButtonTypes.Left: return leftBg;
            case TabButtonTypes.Center: return centerBg;
            case TabButtonTypes.Right: return rightBg;
        }
        return leftBg;
    }

    private Sprite GetFgForType(TabButtonTypes type)
    {
        switch (type)
        {
            case TabButtonTypes.Left: return leftFg;
            case TabButtonTypes.Center: return centerFg;
            case TabButtonTypes.Right: return rightFg;
        }
        return leftBg;
    }
}
