/*
 * Adds a selection overlay to a text button, and SetSelected toggles the overlay's GameObject.
 */
using UnityEngine;

	public class SelectableTextButton : TextButton
	{
		[Header("Selectable text button")]
		public GameObject selectionOverlay;

		public override void Awake()
		{
			base.Awake();

		}

		public void SetSelected(bool selected)
		{
			selectionOverlay.SetActive(selected);
		}
	}
