using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that is used in the popup only. Can have text right now and growes with content
/// </summary>
public class PopupButton : TextButton  {

  [Header("Popup button")]
  public Image icon;
  private LayoutElement m_layoutElement;

  /// <summary>
  /// Add buttondata to button that when clicked also closes this popup
  /// </summary>
  /// <param name="data">content data</param>
  public void SetPopupButtonData(PopupManager.PopupButtonData data) {
    SetText(data.text);

    SetClickCallbacks(data.callback, data.closeAction);
    buttonID = data.buttonID;
    disabled = data.disabled;
    if (!string.IsNullOrEmpty(data.iconId)) {
      Sprite iconSprite = IconData.GetSprite(data.iconCollection, data.iconId);
      if (iconSprite != null) {
        icon.sprite = iconSprite;
        icon.SetNativeSize();
        icon.gameObject.SetActive(true);
      }
      else {
        icon.gameObject.SetActive(false);
      }
    }
    else {
      icon.gameObject.SetActive(false);
    }
  }

  public void SetClickCallbacks(UnityEngine.Events.UnityAction callback, UnityEngine.Events.UnityAction closeAction = null) {
    // Buttons are reused, so old listeners are removed before new ones are added.
    button.onClick.RemoveAllListeners();
    // popup hide is always invoked if we get a action
    if (closeAction != null) {
      // Added before the callback, so the popup hides before the callback runs.
      button.onClick.AddListener(closeAction);
    }

    // Use callback as well as super hide
    if (callback != null) {
      button.onClick.AddListener(callback);
    }
  }

  public override float preferedWidth {
    get {
      // 80 of padding around the label, e.g. a 100 wide label gives 180, never below minWidth.
      float w = m_label.preferredWidth + 80f;
      return w > layoutElement.minWidth ? w : layoutElement.minWidth;
    }
  }

  public override float preferedHeight {
    get {
      float h = m_label.preferredHeight;
      return h > layoutElement.minHeight ? h : layoutElement.minHeight;
    }
  }

  /// <summary>
  /// Looked up on first use and cached.
  /// </summary>
  public LayoutElement layoutElement {
    get {
      if(m_layoutElement == null) {
        m_layoutElement = GetComponent<LayoutElement>();
      }
      return m_layoutElement;
    }
  }
}
