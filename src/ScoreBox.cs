/*
 * Displays a score in a label and widens the box as the formatted text gets longer. The Score
 * setter formats the value with thousands separators, writes it either as a localization parameter
 * or as plain text, then resizes the box. Init records the base size and sets the score to 0, so
 * Init must run before resizing has a correct base. m_score starts at -1 so that setting 0 in Init
 * is not skipped as unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class ScoreBox : MonoBehaviour {
    public LocalizedText label;
    public float digitWidth;
    protected RectTransform m_rectTransform;

    protected Vector2 startSize;
    protected int currDigitCnt;

    public int minDigitsCount = 1;
    protected int m_score = -1;
    public virtual int Score
    {
        get
        {
            return m_score;
        }
        set
        {
            if(value == m_score)
            {
                return;
            }
            m_score = value;

            if(label.localize)
            {
                label.SetParam(m_score.ToString("N0", CultureInfo.InstalledUICulture), false, true);
            }
            else
            {
                label.text = m_score.ToString("N0", CultureInfo.InstalledUICulture);
            }
            // Uses the length of the full label text, which includes separators.
            UpdateSize(label.text.Length);
        }
    }

    public virtual RectTransform rectTransform
    {
        get
        {
            if(m_rectTransform == null)
            {
                // Looked up once, then cached.
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }

    public virtual void Init()
    {
        startSize = rectTransform.sizeDelta;

        Score = 0;
    }

    protected virtual void UpdateSize(int newDigitsCnt)
    {
        if(newDigitsCnt != currDigitCnt)
        {
            currDigitCnt = newDigitsCnt;
            float addWidth = 0f;
            if(newDigitsCnt > minDigitsCount)
            {
                // For example, minDigitsCount 1, digitWidth 20 and the text "1,234" (5 characters)
                // add 80 to the start width.
                addWidth = (newDigitsCnt - minDigitsCount) * digitWidth;
            }
            rectTransform.sizeDelta = new Vector2(startSize.x + addWidth, startSize.y);
        }
    }
}
