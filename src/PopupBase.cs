/*
 * Shared show/hide logic for popups: Init records the starting size and button holder layout and
 * deactivates the object, Show wires every button to Hide, builds the button layout and brings the
 * popup to the front, and Hide restores the size, clears the buttons and then runs the caller's
 * close action. isShowing guards Hide so repeated calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Basic popup object. contains a buttonholder to add button from PopupData
/// </summary>
public class PopupBase : MonoBehaviour {

  public ButtonLayout m_buttonLayout; // if not set (0,0,0) popup has now buttons

  protected RectTransform rectTransform;
  protected UnityEngine.Events.UnityAction m_extCloseAction;
  protected float orgWidth;
  protected float orgHeight;
  protected float orgMessageHeight;
  protected float orgBtnHolderHeight;
  protected Vector3 orgBthHolderPos;

  protected bool isShowing;
	#region Show/Hide
	public virtual void Init() {
    rectTransform = this.GetComponent<RectTransform>();
    orgWidth = rectTransform.sizeDelta.x;
    orgHeight = rectTransform.sizeDelta.y;
    if (m_buttonLayout != null) {
      m_buttonLayout.Init();
      orgBtnHolderHeight = m_buttonLayout.height;
      orgBthHolderPos = m_buttonLayout.rectTransform.anchoredPosition;
    }
    this.gameObject.SetActive(false);
  }

  public virtual void Show(PopupManager.PopupButtonData[] buttons, UnityEngine.Events.UnityAction closeAction = null, bool forceVerticalButtonLayout = false) {
    m_extCloseAction = closeAction;
    AddHideActionToButtonData(buttons);
    // Add buttons to content
    if (m_buttonLayout != null) {
      m_buttonLayout.AddButtons(buttons, forceVerticalButtonLayout);
      m_buttonLayout.UpdateLayout();
    }
    
    transform.SetAsLastSibling();
    gameObject.SetActive(true);
    isShowing = true;
  }

  protected void AddHideActionToButtonData(PopupManager.PopupButtonData[] buttons) {
    // buttons must not be null; each entry's closeAction is overwritten with Hide, so PopupButton
    // adds it before the button's own callback and a click closes the popup first.
    int len = buttons.Length;
    for(int i = 0; i < len; i++) {
      buttons[i].closeAction = Hide;
    }
  }

  public virtual void Hide() {
    if (!isShowing)return;
    // Restores the size recorded in Init, undoing growth by subclasses that add rows while shown.
    rectTransform.sizeDelta = new Vector2(orgWidth, orgHeight);
    gameObject.SetActive(false);
    if (m_buttonLayout != null) {
      m_buttonLayout.Clear();
    }
    isShowing = false;

    if (m_extCloseAction != null) {
      m_extCloseAction();
    }
  }

  public virtual void SetWidth(float width) {
    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    if(m_buttonLayout != null) {
      m_buttonLayout.UpdateLayout();
    }
  }

  public bool showing {
    get {
      return isShowing;
    }
  }
	#endregion
}
