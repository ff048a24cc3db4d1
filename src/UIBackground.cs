/*
 * A shared background screen driven by the UIEvents.BackgroundVisibility event. Each request can
 * move it under a new parent, change its draw order and show it.
 */
using UnityEngine;

public class UIBackground : ScreenBase
{
    public static UIBackground instance;
    public Transform defaultParent;
    public CanvasGroup canvasGroup;

    public float alpha
    {
        get { return canvasGroup.alpha; }
        set { canvasGroup.alpha = value; }
    }

    public int siblingIndex
    {
        get { return transform.GetSiblingIndex(); }
        set { transform.SetSiblingIndex(value); }
    }

    public Transform parent
    {
        get { return transform.parent; }
        set { transform.SetParent(value, false); }
    }

	public override void Init ()
	{
        base.Init();

        // Only the most recently initialized instance survives; an earlier one is destroyed.
        if (instance != null && instance != this) Destroy(instance.gameObject);
        instance = this;
        showing = false;

        // Removing before adding keeps a repeated Init from subscribing twice.
        UIEvents.BackgroundVisibility -= OnBackgroundVisibility;
        UIEvents.BackgroundVisibility += OnBackgroundVisibility;
	}

    public override void CleanUp()
    {
        base.CleanUp();

        UIEvents.BackgroundVisibility -= OnBackgroundVisibility;
    }

    void OnBackgroundVisibility(bool show, int layerIndex, Transform newParent = null)
	{
        if (newParent == null && parent != defaultParent)
        {
            parent = defaultParent;
        }
        else if (newParent != null)
        {
            parent = newParent;
        }

        // A layer index of -1 keeps the current order; hiding leaves alpha as it is and only
        // clears showing.
        if (layerIndex > -1) siblingIndex = layerIndex;
        if (show) alpha = 1;
	    showing = show;
	}
}
