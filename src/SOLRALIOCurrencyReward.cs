/*
 * Displays a currency amount formatted with thousands separators and grows or shrinks its own
 * RectTransform width by the difference between the label's preferred width and its original
 * width. An amount of -1 hides the element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class SOLRALIOCurrencyReward : MonoBehaviour
{
    public Text label;

    Vector2 startSize;

    RectTransform m_rectTransform;
    public RectTransform rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }

    float labelStartWidth = -1;
    public void SetAmount(int amount)
    {
        // An amount of -1 hides the object, yet the label and size below are still updated.
        if (amount == -1)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);

        // -1 marks the baseline as not yet captured. The first call records the label's width and
        // this element's size, and later calls measure against them.
        if(labelStartWidth == -1)
        {
            labelStartWidth = label.rectTransform.rect.width;
            startSize = rectTransform.sizeDelta;
        }

        label.text = amount.ToString("N0", CultureInfo.InstalledUICulture);
        // For example, a starting label width of 100 and a preferred width of 130 widen the
        // element by 30; a shorter text gives a negative value that narrows it.
        float extraSize = label.preferredWidth - labelStartWidth;
        rectTransform.sizeDelta = new Vector2(startSize.x + extraSize, startSize.y);
    }
}
