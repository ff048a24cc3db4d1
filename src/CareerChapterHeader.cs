/*
 * Sets a chapter header's label key, but leaves the label unchanged for the tutorial chapter.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;

public class CareerChapterHeader : MonoBehaviour {
    public LocalizedText label;

    public void Init(string header) {
        if(header != "ID_LEVEL_CHAPTER_TUTORIAL")
            label.key = header;
    }
}
