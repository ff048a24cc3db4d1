/*
 * Animates the level badge in the level-up popup: Show puts the old level on the badge and scales
 * it in, then a delayed tween start runs DoLevelUp, which shows the new level here and on the top
 * bar, slides the badge up and lets the popup fade in. Init must run first, as it caches the
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelUpPupBar : MonoBehaviour {
  public Image bar;
  public Text label;
  public RectTransform glowStreakHolder; // only for later
  public LevelUpPopup levelUpPopup;  // parent. used to notify when anim is done
  public CalloutHolder calloutHolder;

  private LevelBarOverlay topBarLevelBar;   // top bar levelbar, so we can update it when we win a level
  private RectTransform rectTransform;

  private int m_currLevel;
  private float endPos;

  public Color levelUpColor = Color.white;

  public void Init() {
    calloutHolder.Init();
    rectTransform = this.GetComponent<RectTransform>();
  }

  public void Show(int level, float windowHeight) {
    if(topBarLevelBar == null) {
      topBarLevelBar = LevelBarOverlay.instance;
    }
    // Half the window height plus 80, so a 400-high window gives a target y of 280; the height
    // passed in already includes any reward rows added before Show.
    endPos = windowHeight * 0.5f + 80;
    m_currLevel = level;
    label.text = m_currLevel.ToString();
    topBarLevelBar.level = m_currLevel;

    calloutHolder.Reset();

    rectTransform.localScale = Vector3.zero;
    rectTransform.anchoredPosition = Vector2.zero;
    rectTransform.DOScale(1, 0.3f)
      .SetEase(Ease.OutBack)
    ;
    rectTransform.DOPunchScale(Vector3.zero, 0.2f, 10, 1)
      .SetDelay(0.6f)
      .OnStart(DoLevelUp)
    ;
  }

  void DoLevelUp() {
    label.text = (m_currLevel + 1).ToString();
    topBarLevelBar.level = m_currLevel + 1;
    calloutHolder.ShowMessage("ID_LEVEL_UP", levelUpColor, false, 0f);

    rectTransform.DOAnchorPosY(endPos, 0.4f, false)
      .SetDelay(0.4f)
      .OnComplete(LevelUpComplete)
    ;
    levelUpPopup.LevelUpAnimDone();
  }

  void LevelUpComplete() {
  }
}
