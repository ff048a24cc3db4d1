/*
 * Marks a division badge as selected by showing its selection object and tinting it white, or
 * hides the selection and tints it ColorUtil.GetWhite(0.2f).
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileDivBadge : MonoBehaviour
{
	public Image badge;
	public GameObject selection;

	public void SetSelected(bool value)
	{
		selection.SetActive(value);
		badge.color = value ? Color.white : ColorUtil.GetWhite(0.2f);
	}
}
