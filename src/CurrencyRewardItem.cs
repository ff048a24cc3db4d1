/*
 * Shows a currency reward as an icon plus a formatted amount, and stretches its own RectTransform
 * sideways so the row fits the label text. The first SetData call records the label width and row
 * size as a baseline, and every later call resizes against that baseline rather than the current
 * size.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyRewardItem : MonoBehaviour
{
    public Image icon;
    public Text label;

    private Vector2 startSize;
    private RectTransform m_rectTransform;
    /// <summary>
    /// -1 means the baseline label width and row size have not been recorded yet.
    /// </summary>
    private float labelStartWidth = -1;

    public void SetData(int amount, Backend.Currency type)
    {
        // An amount of -1 hides the item, but the icon, text and size below are still updated.
        if (amount == -1)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        if (labelStartWidth == -1)
        {
            labelStartWidth = label.rectTransform.rect.width;
            startSize = rectTransform.sizeDelta;
        }
            
        SetType(type);
        // The "N0" format adds group separators and no decimals, using the installed UI culture.
        label.text = amount.ToString("N0", CultureInfo.InstalledUICulture);

        //resize recttransform
        float diff = label.preferredWidth - labelStartWidth;
        rectTransform.sizeDelta = new Vector2(startSize.x + diff, startSize.y);
    }

    private void SetType(Backend.Currency type)
    {
        icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, ServiceHelper.GetCurrencyIconId(type));
        icon.SetNativeSize();
    }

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
}
