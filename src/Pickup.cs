/*
 * A pickup that a collector can draw in. CollectorEnteredRange sets the target. Update pulls the
 * pickup toward it once inside attractRadius, then triggers collection after attractTime or on
 * reaching pickupDistance. Trigger disables the colliders and switches the variant to its
 * collected look. Reset restores the enabled state, the variant and the starting local position.
 */
using UnityEngine;

public class Pickup : LevelTriggerBase {
	[Header("Pickup settings")]
	public float maxRadius = 4f;
	public float pickupDistance = 0.5f;
	public float attractTime = 0.6f;
	public bool magnetEnabled = true;

	protected float attractRadius = 0.5f;
	protected Transform attractTarget;
	protected bool attracting;
	protected float elapsedTime;
	protected Vector3 initialPosition;

	protected PickupVariant variant;

	protected override void Init() {
		base.Init();

		// Captured only while still zero, so a value that is already set is kept.
		if (initialPosition == Vector3.zero) {
			initialPosition = transform.localPosition;
		}
	}

	public void CollectorEnteredRange(Transform target, float activeRadius) {
		if (!magnetEnabled) {
			return;
		}

		attractTarget = target;

		// A radius of 0 keeps the previous attractRadius, which is 0.5 by default.
		if (activeRadius != 0f) {
			attractRadius = activeRadius;
		}
	}

	void Update() {
		if (attractTarget != null) {
			float distance = Vector3.Distance(attractTarget.position, transform.position);

			if (distance <= attractRadius && !attracting) {
				attracting = true;
				OnAttractStart();
			}

			// Beyond maxRadius plus one unit the target is dropped, and attraction waits for
			// another CollectorEnteredRange call.
			if (distance > maxRadius + 1f) {
				attracting = false;
				elapsedTime = 0f;
				attractTarget = null;
			}

			if (attracting) {
				// The lerp fraction rises from 0 to 1 over attractTime, so each frame closes a
				// growing share of the remaining gap.
				transform.position = Vector3.Lerp(transform.position, attractTarget.position, elapsedTime / attractTime);
				elapsedTime += Time.deltaTime;

				if (elapsedTime >= attractTime || distance <= pickupDistance) {
					Trigger();
				}
			}
		}
	}

	public virtual void OnAttractStart() {}

	public override void Trigger(Vector3 point, Vector3 direction) {
		Enabled = false;
		elapsedTime = 0f;
		attracting = false;
		attractTarget = null;

		if (variant != null) {
			variant.Collect();
		}
	}

	public override void Reset() {
		base.Reset();

		if (variant) {
			variant.Reset();
		}

		transform.localPosition = initialPosition;
	}
}
