/*
 * Provides UI list rows. UIRowBase reports size values read from a LayoutElement, or from the
 * RectTransform rect when there is no LayoutElement, and caches each value on first read. Its
 * Awake hooks the attached Button's onClick so that a click plays the chosen sound. ButtonRow
 * fills a debug row from DebugRowButtonData and runs that data's callback when ButtonClick is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;


public class UIRowBase : MonoBehaviour
{
    public UIButtonBase.ButtonSounds buttonSound;

    protected LayoutElement m_layoutElement;
    protected RectTransform m_rectTransform;
    protected Button m_button;

    /// <summary>
    /// These flags cache a failed lookup. Once GetComponent returns null, the getters return null
    /// from then on without searching again, so a component added later is never picked up.
    /// </summary>
    bool haveButton = true;
    bool haveLayoutElement = true;
        
    /// <summary>
    /// -1 means the value has not been read yet. If the source value itself is -1, which
    /// LayoutElement uses for unset sizes, the getter reads it again on every call.
    /// </summary>
    float m_preferedWidth = -1;
    float m_preferedHeight = -1;

    float m_minWidth = -1;
    float m_minHeight = -1;

    public virtual float minWidth
    {
        get
        {
            if (m_minWidth == -1)
            {
                // The value is stored on first read. Later changes to the LayoutElement or the
                // rect are not picked up.
                m_minWidth = (layoutElement != null) ? layoutElement.minWidth : rectTransform.rect.width;
            }
            return m_minWidth;
        }
    }

    public virtual float minHeight
    {
        get
        {
            if (m_minHeight == -1)
            {
                m_minHeight = (layoutElement != null) ? layoutElement.minHeight : rectTransform.rect.height;
            }
            return m_minHeight;
        }
    }

    public virtual float preferedWidth
    {
        get
        {
            if (m_preferedWidth == -1)
            {
                // The rect width is used only when there is no LayoutElement.
                m_preferedWidth = (layoutElement != null) ? layoutElement.preferredWidth : rectTransform.rect.width;
            }
            return m_preferedWidth;
        }
    }

    public virtual float preferedHeight
    {
        get
        {
            if (m_preferedHeight == -1)
            {
                m_preferedHeight = (layoutElement != null) ? layoutElement.preferredHeight : rectTransform.rect.height;
            }

            return m_preferedHeight;
        }
    }

    public LayoutElement layoutElement
    {
        get
        {
            // After one failed lookup, this skips GetComponent entirely.
            if (haveLayoutElement)
            {
                if (m_layoutElement == null)
                {
                    m_layoutElement = GetComponent<LayoutElement>();
                }
                
                if (m_layoutElement == null)
                {
                    haveLayoutElement = false;
                }
                else
                {
                    return m_layoutElement;
                }
            }

            return null;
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

    public Button button
    {
        get
        {
            if (haveButton)
            {
                if (m_button == null)
                {
                    m_button = GetComponent<Button>();
                }
                
                if (m_button == null)
                {
                    haveButton = false;
                }
                else
                {
                    return m_button;
                }
            }

            return null;
        }
    }

    #region Unity lifecycle

    public virtual void Awake()
    {
        #region Connect Events

        // Rows without a Button skip the hookup, and OnClick never runs for them.
        if (button != null)
        {
            // The listener is added once per Awake. Subclasses that override Awake must call base
            // to keep the click sound.
            button.onClick.AddListener(OnClick);
        }

        #endregion
    }
        
    #endregion


    #region Callbacks

    protected virtual void OnClick()
    {
        // play button sound
        if ((this.buttonSound != UIButtonBase.ButtonSounds.None) && AudioManager.exists)
        {
            AudioManager.PlayUIClip(buttonSound.ToString(), 1f);
        }
    }
        
    #endregion

    /// <summary>
    /// An empty hook that subclasses can override for setup.
    /// </summary>
    public virtual void Init()
    {

    }
}

public class ButtonRow : DebugListRow
{
    #region Fields

    public Text headerLabel;
    public Text ButtonLabel;

    private UIButtonEvent m_callback;

    #endregion


    #region Public API

    public override void SetData(DebugRowDataBase data)
    {
        // The data must be a DebugRowButtonData. With any other type, the cast gives null and the
        // next line throws.
        DebugRowButtonData d = data as DebugRowButtonData;
        this.m_callback = d.m_callback;

        // The labels are set once here. Changing the data object later does not update them.
        this.headerLabel.text = d.m_header;
        this.ButtonLabel.text = d.m_buttonText;
    }

    #endregion


    #region UI Event Handlers

    /// <summary>
    /// Forwards to InvokeCallback. It does nothing when SetData stored no callback.
    /// </summary>
    public void ButtonClick()
    {
        InvokeCallback();
    }

    #endregion


    #region Private 

    private void InvokeCallback()
    {
        if (m_callback != null)
        {
            m_callback.Invoke();
        }
    }

    #endregion

}
