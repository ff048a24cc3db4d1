/*
 * Draws a level bar: a fill image, a glow whose rotation follows the fill, and a label with the
 * level number.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBarGraphics : MonoBehaviour
{
    /* Public variables */
    [SerializeField]
    public Image bar;

    [SerializeField]
    public RectTransform glow;

    [SerializeField]
    public Text levelLabel;


    /* Private variables */
    private int m_level = 0;
    private float m_percentage = 1.0f;


    /* Public methods */

    public float percentage
    {
        get { return m_percentage; }
        set
        {
            // Input is clamped to 0..1, and the glow turns by -360 degrees times the fill about Z,
            // so 0.25 gives -90 degrees.
            m_percentage = Mathf.Clamp01(value);
            bar.fillAmount = m_percentage;
            glow.localEulerAngles = new Vector3(0.0f, 0.0f, -(360.0f * m_percentage));
        }
    }

    public void LevelUpPopupDismissed()
    {
        Debug.Log("Collect reward!");
    }

    public int level
    {
        get { return m_level; }
        set
        {
            m_level = value;
            levelLabel.text = m_level.ToString();

        }
    }
}
