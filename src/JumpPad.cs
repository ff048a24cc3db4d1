/*
 * In edit mode it keeps the collider's z size at colliderDepth whenever the size is edited. At
 * runtime it caches the CharacterMotor of the first Player-tagged collider to enter.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class JumpPad : MonoBehaviour {

	public BoxCollider jumpPadCollider;
	public float jumpHeight = 1f;
	public float colliderDepth = 2f;

	private Vector3 lastColliderSize;

	CharacterMotor charMotor;

	private void Start () {
	}

	private void OnEnable() {
		if (jumpPadCollider != null) {
			lastColliderSize = jumpPadCollider.size;
		}
	}

	private void Update () {
		if (!Application.isPlaying && jumpPadCollider != null) {
			// Comparing with the cached size means the depth is enforced only after an edit, not
			// written every frame.
			if (lastColliderSize != jumpPadCollider.size) {
				lastColliderSize = jumpPadCollider.size;

				if (lastColliderSize.z != colliderDepth) {
					lastColliderSize.z = colliderDepth;
					jumpPadCollider.size = lastColliderSize;
				}

			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.tag == "Player" && charMotor == null) {
			charMotor = other.GetComponent<CharacterMotor>();
		}
	}
}
