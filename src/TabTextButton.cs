/*
 * A text tab button that sizes itself the same way as the icon tab. It shows selection by toggling
 * an overlay object and passes its id to the holder's callback on pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class TabTextButton : TextButton, ITabButton
{
    [Header("Tab Button")]
    public GameObject selectionOverlay;
    public string id;

    private UnityAction<string> clickCallback;

    public LayoutElement layoutElement;
    public float widthOffset;

    public override void Awake()
    {
        base.Awake();

        float parentWidth = (rectTransform.parent as RectTransform).rect.width;
        layoutElement.preferredWidth = parentWidth / rectTransform.parent.childCount + widthOffset;
    }

    #region ITabButton

    public string Id { get { return id; } }
    public UIButtonBase ButtonBase { get { return this; } }
    public UnityAction<string> ClickCallback
    {
        get { return clickCallback; }
        set { clickCallback = value; }
    }

    /// <summary>
    /// There is nothing to set up here, but TabHolder.Init still calls it.
    /// </summary>
    public void Init()
    {
    }

    public void SetSelected(bool selected)
    {
        selectionOverlay.SetActive(selected);
    }

    #endregion

    public override void OnPointerUp(PointerEventData eventData)
    {
        // Base handling runs first, then the id goes to the callback, if one was assigned.
        base.OnPointerUp(eventData);
        if (clickCallback != null) clickCallback(id);
    }

    
}
