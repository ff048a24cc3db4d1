/*
 * Extends the result row with a time label. The label is set either from preformatted text or from
 * a TimeSpan's minutes, seconds and milliseconds passed as three label parameters.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScoreResultScreenPositionRow : ScoreResultScreenRow
{
	public LocalizedText	timeLabel;

	public void SetTime(string formattedTime)
	{
		timeLabel.text	= formattedTime;
	}

	public void SetTime(System.TimeSpan timeSpan)
	{
		// Clearing first keeps the label at three parameters when the time is set again.
		timeLabel.ClearParams();
		timeLabel.AddParam(timeSpan.Minutes, false);
		timeLabel.AddParam(timeSpan.Seconds, false);
		timeLabel.AddParam(timeSpan.Milliseconds, true);
	}
}
