/*
 * Moves the platform through its waypoints while State is Activated, interpolating position and
 * rotation from where it stood to the next waypoint at constant speed. On arrival, loopType picks
 * the next index: Single stops after the last waypoint, Loop wraps to the first, and Bounce
 * reverses at either end. Level Start and Restart events call Reset, which snaps the platform to
 * the first waypoint and restores the default state.
 */
using UnityEngine;

public class MovingPlatform : InteractionTarget {

	public enum Type {
		Single, Loop, Bounce
	}
	public Transform[] waypoints;
	[Header("Moving platform settings")]
	public Type loopType = Type.Bounce;
	public float speed = 10f;
	private int currentTargetIndex;
	/// <summary>
	/// Bounce direction; true while heading back toward index 0.
	/// </summary>
	private bool reversing;

	Vector3 startPosition;
	Quaternion startRotation;
	float distance;
	float duration;
	float time;

    void OnEnable() {
        GameEvents.levelEvent += OnLevelEvent;
    }

    void OnDisable() {
        GameEvents.levelEvent -= OnLevelEvent;
    }

    void OnLevelEvent( GameEvents.LevelEventType type ) {
        switch(type) {
            case GameEvents.LevelEventType.Start:
				Reset();
                break;
			case GameEvents.LevelEventType.Restart:
				Reset();
				break;
            case GameEvents.LevelEventType.Checkpoint:
                break;
            case GameEvents.LevelEventType.Complete:
                break;
        }
    }
    
    public override void Reset() {
		// With one waypoint or none, nothing is reset, so position and state stay as they were.
		if (waypoints.Length > 1) {
			currentTargetIndex = 0;
			reversing = false;
			transform.position = waypoints[currentTargetIndex].position;
			State = defaultState;
		}
    }

	public override void UpdateState() {
		switch (State) {
			case ObjectState.Inactive:
				break;
			case ObjectState.Activated:
				break;
			case ObjectState.Disabled:
				break;
		}

		base.UpdateState();
	}

	void Update() {
		if (State == ObjectState.Activated && waypoints.Length > 0) {
			// Unity's Vector3 equality is approximate and Lerp clamps t at 1, so the last step
			// lands on the target and this branch picks the next one. After Reset the platform
			// sits on waypoint 0, so its first move is toward index 1.
			if (transform.position == waypoints[currentTargetIndex].position) {
				if (loopType == Type.Single) {
					if (currentTargetIndex + 1 < waypoints.Length) {
						currentTargetIndex++;
					} else {
						State = ObjectState.Inactive;
					}
				} else if (loopType == Type.Bounce) {
					// Bounce with one waypoint: the index stays at 0.
					if (!reversing && currentTargetIndex + 1 >= waypoints.Length) {
						reversing = true;
					} else if (reversing && (currentTargetIndex - 1) < 0) {
						reversing = false;
					}

					// With three waypoints the order is 0, 1, 2, 1, 0, 1: reaching index 2 sets
					// reversing, and reaching 0 clears it.
					if (reversing && currentTargetIndex > 0) {
						currentTargetIndex--;
					} else if (!reversing && currentTargetIndex + 1 < waypoints.Length) {
						currentTargetIndex++;
					}
				} else if (loopType == Type.Loop) {
					currentTargetIndex++;

					if (currentTargetIndex >= waypoints.Length) {
						currentTargetIndex = 0;
					}
				}

				startPosition = transform.position;
				startRotation = transform.rotation;
				distance = Vector3.Distance(startPosition, waypoints[currentTargetIndex].position);
				// Duration is in seconds, and time counts the fraction covered: 20 units at speed
				// 10 gives 2 s, so time grows by deltaTime/2 per frame.
				duration = distance / speed;
				time = 0f;
			}

			time += Time.deltaTime / duration;
			transform.position = Vector3.Lerp(startPosition, waypoints[currentTargetIndex].position, time);
			transform.rotation = Quaternion.Slerp(startRotation, waypoints[currentTargetIndex].rotation, time);
		}
	}

	void OnDrawGizmosSelected() {
		if (waypoints != null && waypoints.Length > 0) {
			var meshFilter = gameObject.GetComponent<MeshFilter>();

			if (!meshFilter) return;

			for (int i = 0; i < waypoints.Length; i++) {
				var tr = waypoints[i];

				if (!tr) continue;

				if (i == 0) {
					Gizmos.color = Color.green;
				}
				else {
					Gizmos.color = Color.yellow;
				}

				// Draws the platform's mesh at each waypoint, with the first one in green.
				Gizmos.DrawWireMesh(meshFilter.sharedMesh, tr.position, tr.rotation, tr.localScale);
			}
		}
	}
}
