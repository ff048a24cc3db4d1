/*
 * Labels a chapter row by mapping a tier name to a localized difficulty key and setting the label
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class CareerChapterRow : MonoBehaviour {
    public LocalizedText label;
    public RectTransform listHolder;

    public void Init(string header) {
        label.key = GetLocalizedLabel(header);
        label.color = GetColorForChapter(header);
    }

    /// <summary>
    /// Only "Tutorial", "Regular", "Pro" and "Elite" have keys. Any other name logs an error and is
    /// used as the key itself.
    /// </summary>
    private string GetLocalizedLabel(string header) {
        switch(header) {
            case "Tutorial":
                return "ID_LEVEL_DIFFICULTY_TUTORIAL";
            case "Regular":
                return "ID_LEVEL_DIFFICULTY_EASY";
            case "Pro":
                return "ID_LEVEL_DIFFICULTY_MEDIUM";
            case "Elite":
                return "ID_LEVEL_DIFFICULTY_HARD";
        }
        Debug.LogError("Couldn't find localization string for difficulty " + header);
        return header;
    }

    /// <summary>
    /// Returns white for every chapter.
    /// </summary>
    private Color32 GetColorForChapter(string chapter) {
        var col = Color.white;

        return col;
    }
}
