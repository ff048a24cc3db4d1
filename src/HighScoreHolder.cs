/*
 * Displays the endless high score with thousands separators under a header whose decorative top
 * lines are shortened once to make room for the header text.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;
using System.Globalization;

public class HighScoreHolder : MonoBehaviour
{
	[Header("High score Holder")]
	public Image leftTopLine;
	public Image rightTopLine;
	public Image innerLeftTopLine;
	public Image innerRightTopLine;
	public LocalizedText headerLabel;
	public LocalizedText valueLabel;
	private bool headerInitialized = false;

	private void SetupHeader()
	{
		// The flag keeps the shrink to one pass; running it again would shorten the lines further
		// on every UpdateData.
		if (headerInitialized)
		{
			return;
		}

		headerInitialized = true;
		//adjust pos
		var headerExtent = headerLabel.preferredWidth;
		var size1 = leftTopLine.rectTransform.sizeDelta;
		var size2 = rightTopLine.rectTransform.sizeDelta;

		// Each line loses half the header width plus 20, e.g. a 200-wide header takes 120 off
		// every line.
		leftTopLine.rectTransform.sizeDelta = new Vector2(size1.x - (headerExtent * 0.5f + 20), size1.y);
		rightTopLine.rectTransform.sizeDelta = new Vector2(size2.x - (headerExtent * 0.5f + 20), size2.y);

		var size3 = innerLeftTopLine.rectTransform.sizeDelta;
		var size4 = innerRightTopLine.rectTransform.sizeDelta;

		innerLeftTopLine.rectTransform.sizeDelta = new Vector2(size3.x - (headerExtent * 0.5f + 20), size3.y);
		innerRightTopLine.rectTransform.sizeDelta = new Vector2(size4.x - (headerExtent * 0.5f + 20), size4.y);

	}

	public void UpdateData()
	{
		SetupHeader();

		valueLabel.text = EndlessService.EndlessModel.highScore.ToString("N0", CultureInfo.InstalledUICulture); ;
	}
}
