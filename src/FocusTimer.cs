/*
 * Shows a radial charge indicator placed over a world point. SetPosition converts the point to UI
 * coordinates, and SetProgress or Progress sets the fill and shows the full-charge image only at 1
 * or above. TriggerFullCharge plays a short pulse, and Visible switches the CanvasGroup alpha
 * between 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FocusTimer : MonoBehaviour {

  private CanvasGroup canvasGroup;
  private RectTransform rectTransform;

  [SerializeField]
  private CanvasGroup fullchargePulseGroup;
  [SerializeField]
  private Image fullchargePulseImage;
  [SerializeField]
  private Image fullChargeImage;

  [SerializeField]
  private Image fill;

  [SerializeField]
  private RectTransform canvasRect;

  // Use this for initialization
  void Awake() {
    rectTransform = GetComponent<RectTransform>();
    canvasGroup = GetComponent<CanvasGroup>();
  }

  public void SetPosition(Vector3 position) {
    rectTransform.anchoredPosition = UIManager.WorldToUI(position);
  }

  /// <summary>
  /// Has the same effect as the Progress setter.
  /// </summary>
  public void SetProgress(float progress) {
    if (progress < 1) {
      fullChargeImage.enabled = false;
    } else {
      fullChargeImage.enabled = true;
    }
    fill.fillAmount = progress;
  }

  public void TriggerFullCharge() {
    fullchargePulseGroup.alpha = 1;
    // The pulse fades out over 0.15 seconds while growing from scale 1.15 to 1.3; both start
    // values are reset first, so each call restarts it.
    fullchargePulseGroup.DOFade(0, 0.15f).SetEase(Ease.Linear);
    fullchargePulseImage.rectTransform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
    fullchargePulseImage.rectTransform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.15f).SetEase(Ease.OutQuad);
  }

  public bool Visible {
    get {
      return canvasGroup.alpha > 0;
    }
    set {
      if (value) {
        canvasGroup.alpha = 1;
      } else {
        canvasGroup.alpha = 0;
      }
    }
  }

  public float Progress {
    get {
      return fill.fillAmount;
    }
    set {
      if (value < 1) {
        fullChargeImage.enabled = false;
      } else {
        fullChargeImage.enabled = true;
      }
      fill.fillAmount = value;
    }
  }
}
