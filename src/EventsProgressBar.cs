/*
 * Scales a bar's width by the ratio of a current value to a target and hands both values to a
 * localized label, copying that label's text into a shadow label. Init must run first to record
 * the bar's full size, which every later update scales from.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventsProgressBar : MonoBehaviour {
  public RectTransform bar;
  public LocalizedText label;
  public LocalizedText shadowLabel;

  private float m_targetValue;
  private float m_currentValue;
  private float m_percentage;
  private Vector2 barStartSize;
  private object[] labelParams = new object[2];

  public void Init() {
    barStartSize = bar.sizeDelta;
    labelParams[0] = m_currentValue;
    labelParams[1] = m_targetValue;
  }

  public void SetTarget(int target) {
    m_targetValue = target;
    labelParams[1] = target;
    UpdateBar();
    UpdateLabel();
  }

  public void SetCurrent(int current) {
    m_currentValue = current;
    labelParams[0] = current;
    UpdateBar();
    UpdateLabel();
  }

  /// <summary>
  /// For example, a full width of 400 with current 30 and target 120 gives 0.25, so the bar becomes
  /// 100 wide and its height is unchanged.
  /// </summary>
  private void UpdateBar() {
    m_percentage = m_currentValue / m_targetValue;

    bar.sizeDelta = new Vector2(barStartSize.x * m_percentage, barStartSize.y);
  }

  private void UpdateLabel() {
    label.parameters = labelParams;
    shadowLabel.text = label.text;
  }
}
