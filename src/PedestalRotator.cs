/*
 * Turns a stage of five pedestals around its vertical axis, either by a drag or by a tween to a
 * given position, and snaps it to multiples of RotationStep. After a rotation settles,
 * RotationComplete maps the local yaw back to a position from 1 to 5 and calls the callback given
 * to Init, but only when that position changed. Every time the stage turns, each pedestal's world
 * yaw is forced back to 180. In endless mode, Show hides all pedestals but the first and blocks
 * dragging.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class PedestalRotator : MonoBehaviour
{
	public bool rotationEnabled = false;
	public Transform[] pedestals;
	public float rotationMultiplier = 1.0f;

	[Header("Endless mode")]
	public GameObject goldPedestal;
	public GameObject endlessPedestal;

	private float RotationStep = 72f;

	private bool isTouching = false;
	private Vector3 orgRotation = Vector3.zero;
	private Vector3 startTouchPos = Vector3.zero;
	private Vector3 startRotation = Vector3.zero;

	/// <summary>
	/// -1 means no position yet, so after Reset the next settled rotation always counts as a
	/// change.
	/// </summary>
	private int currentPosition = -1;
	private float m_rotation = 0f;
	private Tween rotationTween;

	private UnityAction<int> rotationCallback;

	/// <summary>
	/// Show clears this in endless mode; rotationEnabled is the switch set from outside, and both
	/// must be on for a drag.
	/// </summary>
	private bool rotationEnabledInternal = true;

	public void Init(UnityAction<int> rotationCallback)
	{
		this.rotationCallback = rotationCallback;
		orgRotation = transform.eulerAngles;
	}

	public void Reset()
	{
		currentPosition = -1;
	}

	public void Show(int playerPos)
	{
		currentPosition = playerPos;

		// Rotate to position
		float rot = GetRotationFromPosition(playerPos);
		// Jumps straight to the angle and records the position, so no callback follows.
		LocalRotation = new Vector3(0f, rot, 0f);

		int mimCount = pedestals.Length;
		rotationEnabledInternal = true;

		// Hide opponent MIMs in endless mode
		if (GameManager.CurrentGameMode == GameManager.GameModes.Endless)
		{
			for (int i = 1; i < mimCount; i++)
				pedestals[i].gameObject.SetActive(false);

			// Hide races pedestal (and booth) and show endless stuff
			goldPedestal.SetActive(false);
			endlessPedestal.SetActive(true);

			// The player is always at the center of the stage in endless, so disable rotation
			rotationEnabledInternal = false;
		}
		else
		{
			// REACTIVATE OTHER CHARACTERS ONLY IN RACE MODE
			for (int i = 0; i < mimCount; i++)
				pedestals[i].gameObject.SetActive(true);

			goldPedestal.SetActive(true);
			endlessPedestal.SetActive(false);
		}
	}

	public void RotateToPosition(int pos, float animTime = 0.6f)
	{
		rotationTween = transform.DOLocalRotate(new Vector3(0f, GetRotationFromPosition(pos), 0f), animTime).OnUpdate(() =>
		{
			for (int i = 0, c = pedestals.Length; i < c; i++)
			{
				pedestals[i].eulerAngles = new Vector3(0f, 180, 0f);
			}
		}).OnComplete(RotationComplete);
	}

	private void Update()
	{
		if (rotationEnabled && !UIManager.uiBlockingInput)
		{
			if (rotationEnabledInternal)
			{
				if (!isTouching &&
					((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0)))
				{
					// A new press kills any running snap or rotate tween before the drag takes
					// over.
					if (rotationTween != null)
					{
						rotationTween.Kill(false);
						rotationTween = null;
					}

					startTouchPos = Input.mousePosition;
					startRotation = transform.eulerAngles;
					isTouching = true;
				}
				// A finger or button let go while rotation was off or input blocked ends the drag
				// too.
				else if (isTouching && ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0)
					|| (Input.touchCount == 0 && !Input.GetMouseButton(0))))
				{
					isTouching = false;

					// Snaps to the nearest step: a local yaw of 100 gives round(1.39) = 1, so 72
					// (position 3), and 300 gives round(4.17) = 4, so 288 (position 2).
					Vector3 goalRot = new Vector3(0f, RotationStep * Mathf.Round(transform.localEulerAngles.y / RotationStep), 0f);
					rotationTween = DOTween.To(() => LocalRotation, x => LocalRotation = x, goalRot, 0.2f).OnComplete(RotationComplete);
				}

				if (isTouching)
					rotation = (Input.mousePosition.x - startTouchPos.x) * rotationMultiplier;
			}
		}
	}

	private void RotationComplete()
	{
		int newPosition = GetPositionFromRotation(LocalRotation.y);

		if (currentPosition == newPosition)
			return;

		currentPosition = newPosition;

		// We need to invoke our callback, but if its empty we want to make sure we dont invoke it (therefor !== null)
		if (rotationCallback != null)
			rotationCallback.Invoke(GetPositionFromRotation(LocalRotation.y));
	}

	public float rotation
	{
		get
		{
			return m_rotation;
		}
		set
		{
			m_rotation = value;

			// Applied to world angles relative to startRotation with the sign flipped, so a drag
			// to the right lowers the yaw.
			transform.eulerAngles = startRotation + new Vector3(0f, -m_rotation, 0f);

			for (int i = 0, c = pedestals.Length; i < c; i++)
			{
				pedestals[i].eulerAngles = new Vector3(0f, 180, 0f);
			}
		}
	}
    
    public Vector3 LocalRotation
    {
        get
        {
            return transform.localEulerAngles;
        }
        set
        {
            transform.localEulerAngles = value;
            
            for (int i = 0, c = pedestals.Length; i < c; i++)
            {
                pedestals[i].eulerAngles = new Vector3(0f, 180, 0f);
            }
        }
    }

	/// <summary>
	/// Position 1 is the center; even positions turn negative and odd ones above 1 turn positive,
	/// one or two steps; any other value gives 0.
	/// </summary>
	public float GetRotationFromPosition(int pos)
	{
		switch (pos)
		{
			case 1: return 0;
			case 2: return -RotationStep;
			case 3: return RotationStep;
			case 4: return -(RotationStep * 2);
			case 5: return RotationStep * 2;
			default: return 0;
		}
	}

	public int GetPositionFromRotation(float rotation)
	{
		// Local euler angles read back in 0..360, so negative targets appear as 360 minus the
		// step, e.g. -72 as 288; rounding lets 287.99 match, and any other angle counts as
		// position 1.
		rotation = Mathf.Round(rotation);

		if (rotation == 0)
			return 1;
		else if (rotation == 360f - RotationStep)
			return 2;
		else if (rotation == RotationStep)
			return 3;
		else if (rotation == 360f - (RotationStep * 2))
			return 4;
		else if (rotation == RotationStep * 2)
			return 5;

		// by default, return the center
		return 1;
	}

	public int CurrentPosition
	{
		get { return currentPosition; }
	}
}
