/*
 * Moves the camera between StoryCameraPos holders by parenting it to the chosen holder and
 * tweening its local position and rotation to zero. When the rotation tween ends, it fires the
 * caller's callback. After the holder's idle delay it starts idle motion on the holder itself:
 * tilt-driven drift in Update on gyroscope devices, otherwise an endless back-and-forth tween.
 * Each new SetCameraPos first stops the pending idle wait, the gyro drift and all tweens.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class StoryCamera : MonoBehaviour
{
	public bool verboseLogging;

	Tween moveTween, rotationTween, idleTween;
	StoryCameraPos currCamPos;
	bool m_moving = false;
	Coroutine idleWaiter;

	[Header("Gyro")]
	public float xMultiplier = 1;
	public float yMultiplier = 1;
	public float lerpMultiplier = 1;

	float overideTransitionTime = 0.2f;

	System.Action completeCallback;
	bool gyroEnabled;
	Vector3 startAcceleration;
	Vector3 camStartPos;

	public void SetCameraPos(StoryCameraPos camPos, System.Action completeCallback = null)
	{
		gyroEnabled = false;
		if (idleWaiter != null)
		{
			StopCoroutine(idleWaiter);
			idleWaiter = null;
		}
		// Killed tweens do not run their OnComplete, so a move that is replaced never fires its
		// callback.
		KillTweens();

		m_moving = true;

		if (currCamPos != null)
		{
			// In play mode, only the flagged holder keeps aiming at its target.
			currCamPos.isActiveHolder = false;
		}
		this.completeCallback = completeCallback;
		currCamPos = camPos;	
		currCamPos.isActiveHolder = true;	
		transform.parent = currCamPos.transform;
		moveTween = transform.DOLocalMove(Vector3.zero, camPos.transitionTime);
		rotationTween = transform.DOLocalRotate(Vector3.zero, camPos.transitionTime).OnComplete(PosAnimComplete);
	}

	void PosAnimComplete()
	{
        idleWaiter = StartCoroutine(DoIdleMovement());
        
		if (completeCallback != null)
			completeCallback();

		m_moving = false;
	}


	IEnumerator DoIdleMovement()
	{
		yield return new WaitForSeconds(currCamPos.idleDelay);
		idleWaiter = null;

		if (currCamPos.target != null)
		{			
			gyroEnabled = SystemInfo.supportsGyroscope;
			startAcceleration = Input.acceleration;
			camStartPos = currCamPos.transform.localPosition;
		
			if (!gyroEnabled)
			{
				// The drift heads 100 units toward the target's side on x and y, plus 10 on z, and
				// yoyos every 10 seconds.
				float x = (currCamPos.target.position.x > currCamPos.transform.position.x) ? 100 : -100;
				float y = (currCamPos.target.position.y > currCamPos.transform.position.y) ? 100 : -100;
				float z = 10;
				Vector3 idleMovementPath = new Vector3(x, y, z);
				idleTween = currCamPos.transform.DOMove(currCamPos.transform.position + idleMovementPath, 10f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
			}
		}
	}

	void Update()
	{
		if (gyroEnabled)
		{
			Vector3 offset = Input.acceleration - startAcceleration;
			// Tilt is inverted and scaled: an x change of 0.05 with an xMultiplier of 1000 moves
			// the holder by -50, eased in at deltaTime times lerpMultiplier.
			offset.x *= -xMultiplier;
			offset.y *= -yMultiplier;
			offset.z = 0;
			currCamPos.transform.localPosition = Vector3.Lerp(currCamPos.transform.localPosition, camStartPos + offset, Time.deltaTime * lerpMultiplier);

			if(Defines.VerboseLogging && verboseLogging)
				Debug.Log("Acceleration data :: camStartPos : " + camStartPos + " :: startAcceleration :  " + startAcceleration + " :: Input.acceleration : " + Input.acceleration + " :: offset : " + offset);
		}
	}

	void KillTweens()
	{
		if (moveTween != null)
			moveTween.Kill();
		if (rotationTween != null)
			rotationTween.Kill();
		if (idleTween != null)
			idleTween.Kill();
	}

	public bool moving { get { return m_moving; } }
}
