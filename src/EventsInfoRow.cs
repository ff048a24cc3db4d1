/*
 * Row view that sets its localized label by key or by raw text, and sets its icon sprite only when
 * an icon image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventsInfoRow : MonoBehaviour {
  public LocalizedText label;
  public Image icon;

  public void SetKey(string sid) {
    label.key = sid;
  }

  public void SetText(string text) {
    label.text = text;
  }

  public void SetIcon(Sprite icon) {
    if (this.icon != null) {
      this.icon.sprite = icon;
    }
  }
}
