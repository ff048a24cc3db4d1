/*
 * Label for a pickup amount: SetData restores full opacity and prints the amount with group
 * separators, while Disable fades the group to half opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class PickupRewardHolder : MonoBehaviour
{
	public Text		valueLabel;
	public CanvasGroup canvasGroup;
	
	public void SetData(int amount)
	{
		canvasGroup.alpha = 1.0f;
		valueLabel.text = amount.ToString("N0", CultureInfo.InstalledUICulture);
	}

	public void Disable()
	{
		canvasGroup.alpha 	= 0.5f;
	}
}
