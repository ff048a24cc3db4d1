/*
 * Draws one numbered stage marker: a check mark replaces the number once complete, and complete or
 * current stages use the active colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageMarker : MonoBehaviour 
{
	public Image bg;
	public Text label;
	public GameObject checkMark;

	[Header("Colors")]
	public Color bgInactiveColor;
	public Color labelInactiveColor;
	public Color bgActiveColor;
	public Color labelActiveColor;

	public void SetData(int index, bool complete = false, bool current = false)
	{
		// Index is zero-based, so index 0 shows "1".
		label.text = (index + 1).ToString();

		checkMark.SetActive(complete);
		label.gameObject.SetActive(!complete);

		if(complete || current)
		{
			bg.color = bgActiveColor;
			label.color = labelActiveColor;
		}
		else
		{
			bg.color = bgInactiveColor;
			label.color = labelInactiveColor;
		}
	}
}
