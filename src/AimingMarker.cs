using UnityEngine;
using DG.Tweening;

public class AimingMarker : MonoBehaviour 
{
	CanvasGroup canvasGroup;
	RectTransform rectTransform;
	
	[SerializeField]
	RectTransform directionMarker;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public void SetPosition(Vector3 position)
	{
		rectTransform.anchoredPosition = UIManager.WorldToUI (position);
	}
	
	public void SetDirection(Vector3 direction)
	{
		// Converts to degrees and subtracts 90 so the marker, drawn pointing up, faces the direction;
		// for (1,0) the angle is -90.
		float angle = Mathf.Atan2 (direction.y, direction.x) * 180.0f / Mathf.PI - 90.0f;
		directionMarker.transform.localEulerAngles = new Vector3 (0, 0, angle);
	}

	public bool Visible
	{
		get
		{
			// Visible means any alpha above zero, not only full alpha.
			return canvasGroup.alpha > 0f;
		}
		set
		{
			if (value) 
			{
				canvasGroup.alpha = 1f;
			} 
			else 
			{
				canvasGroup.alpha = 0f;
			}
		}
	}
}
