/*
 * Init stretches a screen's rect into the top or bottom extents, and the showing flag, read lazily
 * from the GameObject's active state, lets Show and Hide skip repeated calls.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base for UI screens: Show/Hide toggle the GameObject, notify visibilityListener and raise
/// enter/exit events unless uiScreen is None.
/// </summary>
public class ScreenBase : MonoBehaviour
{
    public UIEvents.UIScreen uiScreen;
    public bool triggerEnterEvent = true;
    public bool triggerExitEvent = true;

	[Header("Extents")]
	public bool supportsTopExtend = false;
	public bool supportsBottomExtend = false;

	/// <summary>
	/// Rects that get the applied extent subtracted from their offsets, pulling them back as the
	/// screen expands.
	/// </summary>
	public RectTransform[] excludedExtents;

	[Header("Background")]
	public bool showBackground;

    [HideInInspector]
    public UnityAction<bool> visibilityListener;

	protected bool m_showing;
    private bool showingInitialized = false;

	public virtual void Init()
	{
		if (supportsTopExtend)
		{
			RectTransform rectTransform = GetComponent<RectTransform>();

			Vector2 offsetMax = rectTransform.offsetMax;
			// The screen's own offset is set outright, but excluded rects shift relative to their
			// current value, so a second Init shifts them again; e.g. TopExtent 40 sets
			// offsetMax.y to 40 and moves an excluded offsetMax.y from 0 to -40.
			offsetMax.y = Defines.TopExtent;
			rectTransform.offsetMax = offsetMax;

			for (int i = 0; i < excludedExtents.Length; i++)
			{
				offsetMax = excludedExtents[i].offsetMax;
				offsetMax.y -= Defines.TopExtent;
				excludedExtents[i].offsetMax = offsetMax;
			}
		}

		if (supportsBottomExtend)
		{
			RectTransform rectTransform = GetComponent<RectTransform>();

			Vector2 offsetMin = rectTransform.offsetMin;
			offsetMin.y = Defines.BottomExtent;
			rectTransform.offsetMin = offsetMin;

			for (int i = 0; i < excludedExtents.Length; i++)
			{
				offsetMin = excludedExtents[i].offsetMin;
				offsetMin.y -= Defines.BottomExtent;
				excludedExtents[i].offsetMin = offsetMin;
			}
		}
	}

	public virtual void CleanUp()
	{

	}

	public virtual void Show(bool instant = false)
	{
		if (showing)
			return;

		if (showBackground)
			UIEvents.InvokeBackgroundVisibilityEvent(true, transform.GetSiblingIndex() - 1);

		gameObject.SetActive(true);

        // Set before the listener runs so it sees the new state.
        m_showing = true;

        if(visibilityListener != null)
        {
            visibilityListener.Invoke(m_showing); 
        }

		if (triggerEnterEvent && uiScreen != UIEvents.UIScreen.None)
			UIEvents.InvokeUIScreenEnteredEvent(uiScreen);
	}

	public virtual void Hide(bool instant = false)
	{
		if (!showing)
			return;

		if (showBackground)
			UIEvents.InvokeBackgroundVisibilityEvent(false);

		gameObject.SetActive(false);

        m_showing = false;

        if (visibilityListener != null)
        {
            visibilityListener.Invoke(m_showing);
        }

		if (triggerExitEvent && uiScreen != UIEvents.UIScreen.None)
			UIEvents.InvokeUIScreenExitedEvent(uiScreen);
	}

	public virtual void OnClose()
	{
		UIEvents.InvokeLastUIState();
	}

    public void SetShowing(bool show, bool instant = false)
    {
        if (show)
            Show(instant);
        else
            Hide(instant);
            
    }

	public bool showing
	{
		get 
        {
            // The first read adopts the GameObject's active state, so Hide works on a screen that
            // starts active in the scene.
            if (!showingInitialized)
            {
                m_showing = gameObject.activeSelf;
                showingInitialized = true;
            }
            //if 'm_showing' has ever been explicitly set, return that value
            return m_showing;
        }
		set
		{
            //Do not update if we try to set showing to the same value that we already have
            if (value == m_showing && showingInitialized)
                return;
            
            if (value)
				Show();
			else
				Hide();
		}
	}
}
