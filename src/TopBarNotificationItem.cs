/*
 * Shows a count badge on a top-bar icon, hiding the number and dimming the icon when the count is
 * zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class TopBarNotificationItem : MonoBehaviour
{
    public Image icon;
    public Text label;

    public void SetNotificationCount(int cnt)
    {
        if (cnt <= 0)
        {
            label.gameObject.SetActive(false);
            icon.color = ColorUtil.GetWhite(0.2f);
        }
        else
        {
            label.gameObject.SetActive(true);
            icon.color = Color.white;
            // N0 formats 12000 as "12,000" under an English culture.
            label.text = cnt.ToString("N0", CultureInfo.InstalledUICulture);
        }
    }

}
