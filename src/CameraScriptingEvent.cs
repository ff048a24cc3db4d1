/*
 * Drives the shared game camera when triggered: it retargets it to a transform or the player, or
 * dollies, zooms, punches or shakes it, then runs the base trigger. The player reference is read
 * again from GameManager on every trigger.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using Lorviro;

public class CameraScriptingEvent : ScriptingEvent
{
	public enum Type { FocusOnTarget, FocusOnPlayer, MoveTo, Dolly, Zoom, Punch, Shake }

	public Type type = Type.FocusOnTarget;
	public Transform cameraTarget = null;
	public bool disableTracking = false;
	public bool shakeForDuration = false;
	public float force = 0f;
	public float zoomValue = 0f;
	public float dollyValue = 0f;
	public float animationSpeed = 0f;
	public float animationProgress = 0f;
	public Vector3 punchDirection = Vector3.zero;
	public AnimationCurve animationCurve = null;

	private MIMPlayer character = null;
	public float shakeDuration = -1f;

	public override void OnTrigger()
	{
		Debug.Log("Trigger camera event: " + type.ToString());

		character = GameManager.Player;

		switch (type)
		{
			case Type.FocusOnTarget:
				if (cameraTarget != null)
				{
					Debug.Log("Focusing on target: " + cameraTarget);
					IBCamera.SetCurrentTarget(cameraTarget);
					// Tracking stays on unless disableTracking is set; focusing on the player
					// follows the same rule.
					IBCamera.current.trackObjects = !disableTracking;
				}
			break;

			case Type.FocusOnPlayer:
				Debug.Log("Focusing on player");
				IBCamera.SetCurrentTarget(character.transform);
				IBCamera.current.trackObjects = !disableTracking;
			break;

			case Type.MoveTo:
			break;

			case Type.Dolly:
				IBCamera.Dolly(dollyValue);
			break;

			case Type.Zoom:
				IBCamera.Zoom(zoomValue);
			break;

			case Type.Punch:
				IBCamera.Punch(punchDirection, force);
				break;

			case Type.Shake:
				// Without shakeForDuration the shake is requested with -1 in place of
				// shakeDuration.
				if (shakeForDuration)
					IBCamera.Shake(force, shakeDuration);
				else
					IBCamera.Shake(force, -1);
			break;
		}

       base.OnTrigger();
	}

	/// <summary>
	/// Samples animationCurve at progress clamped to 0..1, e.g. 1.4 reads the curve at 1; with no
	/// curve it returns 0.
	/// </summary>
	private float GetValueFromCurve(float progress)
	{
		if(animationCurve != null)
			return animationCurve.Evaluate(Mathf.Clamp01(progress));

		return 0f;
	}
}
