/*
 * A header with a background tint and a localized label. SetData picks the tint from the header
 * type and stores the type and label key, and OnValidate reapplies them whenever the component
 * changes in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class TiltedHeader : MonoBehaviour {

    public enum HeaderType
    {
        Positive,
        Neutral
    }

    public Image backgroundColor;
    public LocalizedText label;
    public HeaderType type = HeaderType.Neutral;


    private void OnValidate() { SetData(type, label.key); }

    public void SetData(HeaderType _type, string SID)
    {
        Color testColor;
        switch (_type)
        {
            case HeaderType.Positive:
                ColorUtility.TryParseHtmlString("#FFD904", out testColor);
                break;

            case HeaderType.Neutral:
                // Neutral and any unlisted type both use white.
                ColorUtility.TryParseHtmlString("#fff", out testColor);
                break;

            default:
                ColorUtility.TryParseHtmlString("#fff", out testColor);
                break;
        }
        backgroundColor.color = testColor;

        // Stored so that OnValidate reapplies the same type.
        type = _type;
        label.key = SID;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

}
