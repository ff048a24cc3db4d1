/*
 * Resizes and fades a UI line relative to the size it had at Init, which must run first; the
 * background keeps its own color with only its alpha changed, while the foreground is set to white
 * at that alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboLine : MonoBehaviour {
  public Image lineBg;
  public Image lineFg;

  RectTransform rt;

  float startWidth;
  float startHeight;

  float m_size = 1;
  float m_height = 1;
  float m_alpha = 1;

  public void Init() {
    rt = GetComponent<RectTransform>();

    startWidth = rt.sizeDelta.x;
    startHeight = rt.sizeDelta.y;
  }

  public void SetColor(Color color) {
    lineBg.color = color;
  }

  public float size {
    get {
      return m_size;
    }
    set {
      m_size = value;

      // Scales width and height together, which replaces any height set earlier.
      rt.sizeDelta = new Vector2(startWidth * m_size, startHeight * m_size);
    }
  }

  public float height {
    get {
      return m_height;
    }
    set {
      m_height = value;

      // Keeps the width from size and replaces only the height.
      rt.sizeDelta = new Vector2(startWidth * m_size, startHeight * m_height);
    }
  }

  public float alpha {
    get {
      return m_alpha;
    }
    set {
      m_alpha = value;

      lineBg.color = ColorUtil.UpdateAlphaOnColor(lineBg.color, m_alpha);
      lineFg.color = ColorUtil.GetWhite(m_alpha);
    }
  }
}
