/*
 * Manages a Unity UI button: it shows or hides its overlays and the new-content icon to match its
 * serialized flags, and it passes pointer events on to optional callbacks. Awake first stores the
 * flasher overlay's starting color, then re-applies each flag through its setter, then registers
 * the button under buttonID if one is set. Pointer down and up both check the disabled flag and
 * the UIManager block list for this buttonID. While neither applies, they keep Button.interactable
 * in step, run the callbacks and set or clear UIManager.interactingWithUI. A click plays the
 * chosen sound only after a press on this button with no exit since.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIButtonBase : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// OnPointerClick turns the member name into a string with ToString and passes it to
    /// AudioManager.PlayUIClip, so renaming a member changes the clip that is requested.
    /// </summary>
    public enum ButtonSounds
    {
        None,
        DefaultButton,
        DefaultClose,
        PopupButton,
        PopupClose,
        PlayButton,
    }

    [Header("Button Base")]
    [SerializeField]
    protected bool m_triggerInteractWithUI = true;
    [SerializeField]
    protected bool m_disabled = false;
    [SerializeField]
    protected Image disabledOverlay = null;
    [SerializeField]
    protected bool m_flashing = false;
    [SerializeField]
    protected Image flasherOverlay = null;

    public ButtonSounds buttonSound;

    public GameObject newContentIcon;

    public string buttonID = string.Empty;

    [HideInInspector]
    public UnityAction pointerDownCallback;
    [HideInInspector]
    public UnityAction pointerUpCallback;
    [HideInInspector]
    public UnityAction pointerExitCallback;

    protected RectTransform m_rectTransform;
    protected Button m_button;

    protected bool m_pointerInside;

    protected bool m_haveNewContent;

    /// <summary>
    /// Holds the overlay color read in Awake. Flashing fades from alpha 0 up to this color, and
    /// stopping puts this color back.
    /// </summary>
    protected Color flasherStartColor;
    /// <summary>
    /// Holds the running flash loop, or null when there is none. The Flashing setter checks it so
    /// that setting Flashing true again does not start a second tween.
    /// </summary>
    protected Tween flasherTween;

    public float width
    {
        get { return this.rectTransform.sizeDelta.x; }
        set
        {
            Vector2 sizeDelta = this.rectTransform.sizeDelta;
            sizeDelta.x = value;
            this.rectTransform.sizeDelta = sizeDelta;
        }
    }
    public RectTransform rectTransform
    {
        get
        {
            // GetComponent runs only on the first read. The result is cached after that.
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }

    public Button button
    {
        get
        {
            if (m_button == null)
            {
                m_button = GetComponent<Button>();
            }
            return m_button;
        }
    }

    /// <summary>
    /// The setter keeps three things in step: the stored flag, the overlay (shown while disabled)
    /// and Button.interactable (the opposite of disabled).
    /// </summary>
    public virtual bool disabled
    {
        set
        {
            m_disabled = value;
            
            if (disabledOverlay)
            {
                disabledOverlay.enabled = m_disabled;
            }

            if (button)
            {
                button.interactable = !value;
            }
        }
        get
        {
            return m_disabled;
        }
    }

    public virtual bool Flashing
    {
        get
        {
            return m_flashing;
        }
        set
        {
            m_flashing = value;

            if (flasherOverlay)
            {
                flasherOverlay.gameObject.SetActive(m_flashing);
                // Turning flashing on while a tween already exists leaves that tween running
                // untouched.
                if (m_flashing)
                {
                    if (flasherTween == null)
                    {
                        flasherOverlay.color = flasherStartColor.UpdateAlphaOnColor(0.0f);
                        // A loop count of -1 repeats forever. Yoyo runs 0.6 s up to the start
                        // color, then 0.6 s back to alpha 0, and so on.
                        flasherTween = flasherOverlay.DOColor(flasherStartColor, 0.6f).SetLoops(-1, LoopType.Yoyo);
                    }
                }
                else
                {
                    if (flasherTween != null)
                    {
                        flasherTween.Kill();
                        flasherTween = null;
                    }

                    // Leaves the overlay at its stored color instead of partway through a fade.
                    flasherOverlay.color = flasherStartColor;
                }
            }
        }
    }

    public bool haveNewContent
    {
        set
        {
            m_haveNewContent = value;

            if (this.newContentIcon != null)
            {
                this.newContentIcon.SetActive(m_haveNewContent);
            }
        }
    }

    public virtual void Awake()
    {
        // This must happen before Flashing is set below. Otherwise flasherStartColor is still the
        // default Color (0,0,0,0), and the flash would fade to transparent black.
        if (flasherOverlay != null)
        {
            flasherStartColor = flasherOverlay.color;
        }

        // Running the setters again pushes the inspector values onto the icon, the overlay and the
        // Button.
        this.haveNewContent = m_haveNewContent;

        this.disabled = m_disabled;

        this.Flashing = m_flashing;

        // Only buttons with a non-empty buttonID are registered.
        if (!string.IsNullOrEmpty(this.buttonID))
        {
            UiButtonHelper.RegisterButton(this.buttonID, this);
        }
    }

    public virtual void OnEnable()
    {
        // OnDisable kills the tween, so this starts it again on re-enable. In the
        // Awake-then-OnEnable sequence, the second call finds a tween already running and does
        // nothing.
        this.Flashing = m_flashing;
    }

    public virtual void OnDisable()
    {
        if (flasherTween != null)
        {
            flasherTween.Kill();
            flasherTween = null;
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // A blocked or disabled press turns interactable off and returns early. Callbacks, the
        // UI-interaction flag and m_pointerInside are all left unchanged.
        if (disabled || UIManager.IsButtonBlocked(this.buttonID))
        {
            if (button)
            {
                button.interactable = false;
            }

            return;
        }

        if (button)
        {
            // Turns interactable back on if an earlier blocked press had switched it off.
            button.interactable = !this.disabled;
        }

        if (pointerDownCallback != null)
        {
            pointerDownCallback.Invoke();
        }

        if (m_triggerInteractWithUI)
        {
            UIManager.interactingWithUI = true;
        }

        // Arms OnPointerClick and OnPointerExit for this press.
        m_pointerInside = true;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (disabled || UIManager.IsButtonBlocked(this.buttonID))
        {
            if (button)
            {
                button.interactable = false;
            }

            return;
        }

        if (button)
        {
            button.interactable = !this.disabled;
        }

        if (pointerUpCallback != null)
        {
            pointerUpCallback.Invoke();
        }

        if (m_triggerInteractWithUI)
        {
            // Clears the flag that OnPointerDown set.
            UIManager.interactingWithUI = false;
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        // The exit callback fires only once after a press: the flag is cleared here before the
        // callback runs.
        if (m_pointerInside)
        {
            m_pointerInside = false;

            if (pointerExitCallback != null)
            {
                pointerExitCallback.Invoke();
            }
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (disabled)
        {
            return;
        }

        // A click whose press was never armed, or that left the button since, plays no sound.
        if (!m_pointerInside)
        {
            return;
        }                      


        // play button sound
        if ((this.buttonSound != ButtonSounds.None) && AudioManager.exists)
        {
            if (Defines.VerboseLogging)
            {
                Debug.Log("<color=#E56602>♪ buttonSound : " + this.buttonSound + "</color>");
            }
            // Every sound takes the default branch, which plays a clip named after the enum member
            // at volume 1.
            switch (this.buttonSound)
            {
                default:
                {
                    AudioManager.PlayUIClip(buttonSound.ToString(), 1f);
                    break;
                }
            }
        }
    }

}
