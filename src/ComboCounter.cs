/*
 * Drives a combo meter. Added points raise an internal score, which maps to a multiplier from 1 to
 * 5 and to a fill fraction within that multiplier's score band. A linear tween then drains the
 * score back toward zero, one band at a time. The score setter is the hub: it clamps the score,
 * derives the multiplier (whose setter pushes it to ScoreManager and the label) and sets the bar
 * fill on the image and overlay. AddScore also plays punch, glow and lightning tweens, stronger
 * and with a tilt of the holder when the multiplier rose. Init must run before use, and the
 * setters only act between Show and Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ComboCounter : MonoBehaviour {
  public Image comboBlueGlow;
  public Image comboLightning;
  public Image comboBar;
  public Text multiplierLabel;
  public RectTransform graphicsHolder;
  public ComboBarOverlay barOverlay;
  public AnimationCurve timeCurve;

  public float comboDeclineTime = 5f;
  public float declineMultiplier = 0.9f;

  public float scoreDeclineDelay = 0.2f;
  public float multiplierDeclineDelay = 1f;

  public float powerValue = 1.3f;

  int m_score = 0;

  private int currMultiplier = 1;
  private int lastMultiplier = 1;
  /// <summary>
  /// Drain time in seconds for a full bar at each multiplier, indexed by multiplier minus one and
  /// filled in Init from timeCurve.
  /// </summary>
  private float[] multiplierTimeCache = new float[5];

  RectTransform barRTR;
  RectTransform blueGlowRTR;
  RectTransform lightningRTR;

  int lightningSiblingIndex;

  /// <summary>
  /// Tilt targets for the holder, stepped through once per multiplier increase and wrapping after
  /// the sixth; currRotation indexes this array.
  /// </summary>
  Vector3[] graphicRotations = new Vector3[] {
    new Vector3(20, 0, 0),
    new Vector3(20, 20, -5),
    new Vector3(0, 20, -5),
    new Vector3(-20, 0, 0),
    new Vector3(-20, -20, 5),
    new Vector3(0, -20, 5)
  };

  Tween circleTween;
  Sequence barSequence;
  Sequence blueGlowSequence;
  Tween lightningFadeTween;
  Tween lightningScaleTween;
  Tween holderRotationTween;
  Tween blueGlowFade;

  Color blueGlowStartColor;
  Color blueGlowFadeColor;

  int currRotation = 0;
  bool showing = false;

  public void Init() {
    currMultiplier = 1;
    // This goes through the property, which does nothing while hidden, so the bar is reset here
    // only if Show ran first.
    comboBarFill = 0f;

    int cacheSize = multiplierTimeCache.Length;

    float prevCacheTime = comboDeclineTime;
    for (int i = 0; i < cacheSize; i++) {
      // Samples the curve at 0, 0.2, 0.4, 0.6 and 0.8, so entry i scales comboDeclineTime for
      // multiplier i + 1.
      prevCacheTime = comboDeclineTime * timeCurve.Evaluate((i * 1f) / cacheSize);

      multiplierTimeCache[i] = prevCacheTime;
    }

    barRTR = comboBar.rectTransform;

    blueGlowStartColor = comboBlueGlow.color;
    // The glow starts transparent, and AddScore flashes it back to its start color.
    blueGlowFadeColor = ColorUtil.UpdateAlphaOnColor(blueGlowStartColor, 0f);
    comboBlueGlow.color = blueGlowFadeColor;
    blueGlowRTR = comboBlueGlow.rectTransform;

    comboLightning.color = ColorUtil.ClearWhite;
    lightningRTR = comboLightning.rectTransform;
    // Kept so AddScore can lift the lightning one place among its siblings on a multiplier
    // increase and restore it otherwise.
    lightningSiblingIndex = lightningRTR.GetSiblingIndex();
  }

  public void Show() {
    gameObject.SetActive(true);
    showing = true;
  }

  public void Hide() {
    gameObject.SetActive(false);
    // This clears showing, so the guards on score, multiplier and comboBarFill
    // close after hiding.
    showing = false;
  }

  public void DepleteCombo() {
    KillTweens();

    // Multiplier is reset before score; with score 0 the setter derives multiplier 1 again, since
    // (0 + 1000) / 1000 is 1.
    multiplier = 1;
    comboBarFill = 0;
    score = 0;
    graphicsHolder.localEulerAngles = Vector3.zero;
  }

  /// <summary>
  /// With complete false, each tween stops where it is and leaves its graphic at the in-between
  /// value.
  /// </summary>
  void KillTweens(bool complete = false) {
    if (circleTween != null) circleTween.Kill(complete);
    if (barSequence != null) barSequence.Kill(complete);
    if (blueGlowSequence != null) blueGlowSequence.Kill(complete);
    if (lightningFadeTween != null) lightningFadeTween.Kill(complete);
    if (lightningScaleTween != null) lightningScaleTween.Kill(complete);
    if (holderRotationTween != null) holderRotationTween.Kill(complete);
    if (blueGlowFade != null) blueGlowFade.Kill(complete);
  }

  public void OnKillTweens() {
    KillTweens();
  }

  bool loggingEnabled = false;

  public void AddScore(int newScore) {
    // Tweens are killed before the showing check, so even a hidden counter stops its animations
    // here.
    KillTweens();
    if (!showing) return;
    
    loggingEnabled = true;
    // Goes through the score setter, which clamps the score, updates multiplier and
    // lastMultiplier, and sets the fill.
    score += newScore;
    loggingEnabled = false;

    float circleDelay = scoreDeclineDelay;

    // lastMultiplier holds the value from before the setter ran, so this is true only when the
    // added points crossed into a higher band.
    if (multiplier > lastMultiplier) {
      circleDelay = multiplierDeclineDelay;

      holderRotationTween = graphicsHolder.DOLocalRotate(graphicRotations[currRotation], 0.1f);
      currRotation += 1;
      if (currRotation == graphicRotations.Length) currRotation = 0;

      barSequence = DOTween.Sequence();
      barRTR.localScale = new Vector3(1.2f, 1.2f, 1);
      barSequence.Append(barRTR.DOScale(new Vector3(0.95f, 0.95f, 1), 0.05f));
      barSequence.Append(barRTR.DOScale(Vector3.one, 0.1f));

      float blueGlowTime = 0.2f;
      comboBlueGlow.color = blueGlowStartColor;
      blueGlowFade = comboBlueGlow.DOFade(0, blueGlowTime);
      blueGlowSequence = DOTween.Sequence();
      blueGlowRTR.localScale = new Vector3(1.1f, 1.1f, 1);
      blueGlowSequence.Append(blueGlowRTR.DOScale(1f, blueGlowTime * 0.5f));
      blueGlowSequence.Append(blueGlowRTR.DOScale(1.5f, blueGlowTime * 0.5f));

      lightningRTR.SetSiblingIndex(lightningSiblingIndex + 1);
      lightningRTR.localPosition = new Vector3(0, 0, -10);
      float lightningTime = 0.15f;
      comboLightning.color = Color.white;
      lightningFadeTween = comboLightning.DOFade(0, lightningTime);
      lightningRTR.localPosition = Vector3.zero;
      lightningRTR.localScale = new Vector3(1.1f, 1.1f, 1);
      lightningScaleTween = lightningRTR.DOScale(1, lightningTime);
    } else {
      barSequence = DOTween.Sequence();
      barRTR.localScale = new Vector3(1.1f, 1.1f, 1);
      barSequence.Append(barRTR.DOScale(new Vector3(0.95f, 0.95f, 1), 0.1f));
      barSequence.Append(barRTR.DOScale(Vector3.one, 0.2f));

      float blueGlowTime = 0.2f;
      comboBlueGlow.color = blueGlowStartColor;
      blueGlowFade = comboBlueGlow.DOFade(0, blueGlowTime);
      blueGlowSequence = DOTween.Sequence();
      blueGlowRTR.localScale = new Vector3(1.2f, 1.2f, 1);
      blueGlowSequence.Append(blueGlowRTR.DOScale(new Vector3(0.9f, 0.9f, 1), blueGlowTime * 0.5f));
      blueGlowSequence.Append(blueGlowRTR.DOScale(1.5f, blueGlowTime * 0.5f));

      lightningRTR.SetSiblingIndex(lightningSiblingIndex);
      float lightningTime = 0.15f;
      comboLightning.color = Color.white;
      lightningFadeTween = comboLightning.DOFade(0, lightningTime);
      lightningRTR.localPosition = Vector3.zero;
      lightningRTR.localScale = new Vector3(1.1f, 1.1f, 1);
      lightningScaleTween = lightningRTR.DOScale(1, lightningTime);
    }

    // After an increase the drain waits multiplierDeclineDelay; otherwise it waits
    // scoreDeclineDelay.
    AnimateCircle(circleDelay);
  }

  /// <summary>
  /// Each tween lowers score linearly to the floor of the current band's limit, and its completion
  /// calls this again with no delay. Because that floor lies just under the limit, the setter drops
  /// the multiplier by one at the end of each step. Once score reaches 0, the holder tilt is
  /// undone.
  /// </summary>
  void AnimateCircle(float delay) {
    if (score > 0) {
      if (comboBarFill == 0) {
        comboBarFill = 1;
        // Stepping the score down by one makes the setter recompute multiplier and fill, which
        // replaces the 1 set just above.
        score -= 1;
      }

      float prevFill = comboBarFill;
      // Duration scales with the remaining fill, so a full bar at multiplier 2 drains in
      // multiplierTimeCache[1] seconds and a half-full one in half that time.
      float animationSpeed = multiplierTimeCache[multiplier - 1] * prevFill;

      int scoreInt = Mathf.FloorToInt(GetCurrMultiplierLimit());

      if (circleTween != null) circleTween.Kill();
      circleTween = DOTween.To(() => score, x => score = x, scoreInt, animationSpeed).SetDelay(delay).SetEase(Ease.Linear).OnComplete(() => {
        AnimateCircle(0);
      });
    } else {
      holderRotationTween = graphicsHolder.DOLocalRotate(Vector3.zero, 0.1f);
      currRotation = 0;
    }
  }

  public int score {
    get {
      return m_score;
    }
    set {
      // While hidden, the value is stored raw, with no cap and no multiplier or fill update.
      if (!showing) {
        m_score = value;
        return;
      }

      // The cap is the lower limit of multiplier 6, the top of the multiplier 5 band; with
      // powerValue 1.3 that is about 9272.
      if (value <= GetMultiplierLimit(multiplierTimeCache.Length + 1)) {
        m_score = value;
      } else {
        m_score = Mathf.FloorToInt(GetMultiplierLimit(multiplierTimeCache.Length + 1));
      }

      // With powerValue 1.3, a score of 2000 gives 3.0 to the power 1/1.3, about 2.33, so
      // multiplier 2.
      int newMultiplier = GetCurrMultiplierFromScore(m_score);
      multiplier = newMultiplier;

      if (multiplier > lastMultiplier) {
        barOverlay.ResetLastValue();
      }

      // Fraction of the way through the current band; continuing the example, (2000 - 1462) /
      // (3171 - 1462) is about 0.31.
      comboBarFill = (m_score - GetCurrMultiplierLimit()) / (GetNextMultiplierLimit() - GetCurrMultiplierLimit());
    }
  }

  public int multiplier {
    get {
      return currMultiplier;
    }
    set {
      if (!showing) return;
      
      lastMultiplier = currMultiplier;
      // Clamped to the cache length, so AnimateCircle's multiplier - 1 index stays inside
      // multiplierTimeCache.
      currMultiplier = Mathf.Clamp(value, 0, multiplierTimeCache.Length);
      ScoreManager.multiplier = currMultiplier;
      multiplierLabel.text = "x" + currMultiplier;
    }
  }

  public float comboBarFill {
    get {
      return comboBar.fillAmount;
    }
    set {
      if (!showing) return;
      
      comboBar.fillAmount = Mathf.Clamp01(value);
      barOverlay.SetNewFillAmount(Mathf.Clamp01(value));
    }
  }

  float GetCurrMultiplierLimit() {
    return GetMultiplierLimit(multiplier, 0);
  }

  float GetNextMultiplierLimit() {
    return GetMultiplierLimit(multiplier, 1);
  }

  /// <summary>
  /// Lower score bound of a band, 1000 * m^powerValue - 1000: multiplier 1 starts at 0, and with
  /// 1.3 multiplier 2 starts at about 1462 and multiplier 3 at about 3171.
  /// </summary>
  float GetMultiplierLimit(float currMultiplier, float multiplierOffset = 0) {
    float newValue = Mathf.Pow(currMultiplier + multiplierOffset, powerValue);
    float lerped = newValue * 1000 - 1000;
    return lerped;
  }

  /// <summary>
  /// Inverse of GetMultiplierLimit, floored: the largest m whose limit does not exceed the score,
  /// up to float rounding.
  /// </summary>
  int GetCurrMultiplierFromScore(int score) {
    return Mathf.FloorToInt(Mathf.Pow((score + 1000) / 1000f, 1 / powerValue));
  }
}
