/*
 * Fills one credits row, treating the text as a localization key when the label localizes and as
 * literal text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;

public class CreditsTextRow : MonoBehaviour
{
	public LocalizedText label;

	public void SetText(string text)
	{
		if (label.localize)
		{
			label.key = text;
		}
		else
		{
			label.text = text;
		}
	}
}
