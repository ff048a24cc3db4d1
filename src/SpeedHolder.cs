/*
 * Sizes and colours a speed bar. Init records the bar's full width and expands the colour ranges
 * into one colour per speed level. SetSpeedLevel scales the width to speedLevel out of 20 and
 * picks that level's colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpeedHolder : MonoBehaviour
{
    public Image barImg;
    public RectTransform barRt;

    [System.Serializable]
    public class SpeedColorRange
    {
        public int from;
        public int to;
        public Color color = Color.white;
    }
    public SpeedColorRange[] colorRanges;

    private float targetWidth;
    private bool initialized = false;

    private Color[] colors;
    
    public void Init()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;

        targetWidth = barRt.sizeDelta.x;

        List<Color> tempColors = new List<Color>();

        int count = colorRanges.Length;

        for (int i = 0; i < count; i++)
        {
            SpeedColorRange range = colorRanges[i];
            // Ranges are inclusive, so from 0 to 4 adds five entries. Entries are appended in
            // array order, so a level's colour is found by its position in the combined list, not
            // by from.
            int rangeCount = (range.to - range.from) + 1;

            for (int j = 0; j < rangeCount; j++)
            {
                tempColors.Add(range.color);
            }
        }

        colors = tempColors.ToArray();
    }

    public void SetSpeedLevel(int speedLevel)
    {
        if (!initialized)
        {
            Init();
        }

        // Level 10 gives half the recorded width; speedLevel must be a valid index into colors.
        barRt.sizeDelta = new Vector2(targetWidth * (speedLevel / 20f), barRt.sizeDelta.y);
        barImg.color = colors[speedLevel];
    }

}
