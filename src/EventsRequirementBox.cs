/*
 * Shows whether requirements are met by recoloring the box and switching header and description
 * keys between a green state and a red state. The state starts as met, and SetRequirementsMet
 * repaints only on a change. Init records the top lines' original sizes once and then paints the
 * current state.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventsRequirementBox : MonoBehaviour {
  public Image bg;
  public Image leftTopLine;
  public Image rightTopLine;
  public Image glow;

  public LocalizedText headerLabel;
  public LocalizedText infoLabel;

  [Header("Colors")]
  public Color greenColor;
  public Color redColor;

  private bool reqsMet = true;

  private bool initialized = false;

  private Vector2 lOrgSize;
  private Vector2 rOrgSize;

  public void Init() {
    if (initialized) {
      return;
    }

    // The flag is set before painting because painting calls UpdateHeader, which calls Init again
    // and must return early.
    initialized = true;

    lOrgSize = leftTopLine.rectTransform.sizeDelta;
    rOrgSize = rightTopLine.rectTransform.sizeDelta;

    // A SetRequirementsMet(false) that ran before Init keeps its red state.
    if (reqsMet) {
      SetIsGreen();
    } else {
      SetIsRed();
    }
  }

  public void SetRequirementsMet(bool requirementsMet) {
    if (requirementsMet != reqsMet) {
      reqsMet = requirementsMet;

      if (reqsMet) {
        SetIsGreen();
      } else {
        SetIsRed();
      }
    }
  }

  private void SetIsGreen() {
    UpdateColors(greenColor);
    UpdateHeader("ID_EVENTS_INFO_REQ_MET_HEADER");
    UpdateInfoLabel("ID_EVENTS_INFO_REQ_MET_DESC");
  }

  private void SetIsRed() {
    UpdateColors(redColor);
    UpdateHeader("ID_EVENTS_INFO_REQ_NOT_MET_HEADER");
    UpdateInfoLabel("ID_EVENTS_INFO_REQ_NOT_MET_DESC");
  }

  private void UpdateColors(Color color) {
    bg.color = color;
    leftTopLine.color = color;
    rightTopLine.color = color;
    glow.color = color;
    headerLabel.color = color;
  }

  private void UpdateHeader(string sid) {
    // This call makes sure the original line sizes are recorded even when a state change arrives
    // before Init.
    Init();

    headerLabel.key = sid;

    float w = headerLabel.preferredWidth;
    // Each line loses half the header width plus 20, so an original width of 300 with a header 160
    // wide leaves 200.
    leftTopLine.rectTransform.sizeDelta = new Vector2(lOrgSize.x - (w * 0.5f + 20), lOrgSize.y);
    rightTopLine.rectTransform.sizeDelta = new Vector2(rOrgSize.x - (w * 0.5f + 20), rOrgSize.y);
  }

  private void UpdateInfoLabel(string sid) {
    infoLabel.key = sid;
  }
}
