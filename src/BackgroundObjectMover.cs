/*
 * Moves the object through the waypoints in an endless loop at constant speed, and adds
 * endRotationOffset to its rotation on each arrival.
 */
using UnityEngine;
using DG.Tweening;

public class BackgroundObjectMover : MonoBehaviour {

	public Transform[] wayPoints;
	public float speed = 1;
	public Vector3 endRotationOffset = Vector3.zero;

	private int currWayPoint;

	// Use this for initialization
	void Start () {
		OnMove ();
	}

	void OnMove()
	{
		// SetSpeedBased makes speed a rate in units per second rather than a duration.
		transform.DOLocalMove(wayPoints[currWayPoint].localPosition, speed).SetSpeedBased().SetEase(Ease.Linear).OnComplete(OnMoveComplete);
	}

	void OnMoveComplete()
	{
		currWayPoint++;
		// Wraps back to the first waypoint after the last.
		if (currWayPoint >= wayPoints.Length) {
			currWayPoint = 0;		
		}

		transform.eulerAngles += endRotationOffset;

		OnMove ();
	}
}
