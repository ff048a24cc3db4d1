/*
 * A box showing a timer, with a header and two top lines that flank the header text. Start applies
 * the color and shortens both lines around the header width. SetTime turns a millisecond count
 * into minute, second and millisecond parameters for the time label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerBox : MonoBehaviour
{
    public Image bg;
    public Image leftTopLine;
    public Image rightTopLine;
    public Image glow;
    public LocalizedText headerLabel;
    public LocalizedText timeLabel;
    public Color color;
    public Color headerColor;
    public bool showGlow;

    void Start()
    {
        SetColor(color);
        float width = headerLabel.preferredWidth;
        Vector2 leftLineSize = leftTopLine.rectTransform.sizeDelta;
        Vector2 rightLineSize = rightTopLine.rectTransform.sizeDelta;
        // Each line loses half the header width plus 20: a 100-wide header shortens both lines by
        // 70.
        leftTopLine.rectTransform.sizeDelta = new Vector2(leftLineSize.x - (width * 0.5f + 20), leftLineSize.y);
        rightTopLine.rectTransform.sizeDelta = new Vector2(rightLineSize.x - (width * 0.5f + 20), rightLineSize.y);
    }

    public void SetHeaderSid(string sid)
    {
        headerLabel.key = sid;
    }

    public void SetColor(Color color)
    {
        this.color = color;
        bg.color = color;
        leftTopLine.color = color;
        rightTopLine.color = color;
        headerLabel.color = headerColor;
        if (showGlow)
        {
            glow.color = color;
            glow.gameObject.SetActive(true);
        }
        else
        {
            glow.gameObject.SetActive(false);
        }
    }

    public void SetTime(int time)
    {
        SetTime((long)time);
    }

    public void SetTime(long time)
    {
        // Only the components are passed, so hours are dropped: 83,250 ms gives 1, 23, 250, and
        // 3,600,000 ms gives 0, 0, 0.
        TimeSpan timeSpan = TimeSpan.FromMilliseconds(time);

		timeLabel.parameters = new object[] 
        { 
            timeSpan.Minutes, 
            timeSpan.Seconds, 
            timeSpan.Milliseconds 
        };
    }
}
