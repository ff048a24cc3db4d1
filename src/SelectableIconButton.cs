/*
 * Adds a selection overlay to an icon button, shown or hidden through SetSelected.
 */
using UnityEngine;
using UnityEngine.UI;

	public class SelectableIconButton : IconButton
	{
		[Header("Selectable Icon Button")]
		public GameObject selectionOverlay;

		public void SetSelected(bool selected)
		{
			selectionOverlay.SetActive(selected);
		}
	}
