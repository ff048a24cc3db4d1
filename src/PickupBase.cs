/*
 * Uses the same attraction scheme as Pickup, but in world space, without the magnet switch or
 * OnAttractStart, and with a visual variant loaded from an asset bundle. LoadVariant requests the
 * prefab asynchronously, and OnVariantLoaded instantiates it under this transform. Trigger and
 * Reset then drive its collected and idle looks. Trigger leaves the colliders on, and Reset sets
 * Enabled to true whatever the initial value was.
 */
using UnityEngine;
using static Backend.Service.AssetBundleService;

public class PickupBase : LevelTriggerBase {
	[Header("Pickup settings")]
	public float maxRadius = 4f;
	public float pickupDistance = 0.5f;
	public float attractTime = 0.6f;

	protected float attractRadius = 0.5f;
	protected Transform attractTarget;
	protected bool attracting;
	protected float elapsedTime;
	protected Vector3 initialPosition;

	protected PickupVariant variant;

	protected override void Init() {
		base.Init();

		if (initialPosition == Vector3.zero) {
			initialPosition = transform.position;
		}
	}

	protected virtual void LoadVariant(string variant, string prefab) {
		// An empty variant name falls back to the Abstract folder, so the asset path ends in
		// pickups/Abstract.
		if (string.IsNullOrEmpty(variant)) {
			variant = "Abstract";
		}

		Loader.LoadAssetAsync<PickupVariant>("environments/assets/pickups/" + variant, prefab, null, OnVariantLoaded);
	}

	protected virtual void OnVariantLoaded(bool success, PickupVariant variant) {
		if (success) {
			// The variant exists only after the load finishes. Trigger and Reset skip it until
			// then.
			this.variant = Instantiate(variant, transform) as PickupVariant;
		}
	}

	public void CollectorEnteredRange(Transform target, float activeRadius) {
		attractTarget = target;

		if (activeRadius != 0) {
			attractRadius = activeRadius;
		}
	}

	void Update() {
		if (attractTarget != null) {
			float distance = Vector3.Distance(attractTarget.position, transform.position);

			Debug.DrawLine(attractTarget.position, transform.position);

			// Unlike Pickup, attracting is set again on every frame inside the radius, and no
			// start callback runs.
			if (distance <= attractRadius) {
				attracting = true;
			}

			if (distance > maxRadius + 1f) {
				attracting = false;
				elapsedTime = 0f;
				attractTarget = null;
			}

			if (attracting) {
				Debug.Log("Attracting!");
				transform.position = Vector3.Lerp(transform.position, attractTarget.position, elapsedTime / attractTime);
				elapsedTime += Time.deltaTime;

				if (elapsedTime >= attractTime || distance <= pickupDistance) {
					Trigger();
				}
			}

		}
	}

	public override void Trigger(Vector3 point, Vector3 direction) {
		Debug.Log("TRIGGER!");
		elapsedTime = 0f;
		attracting = false;
		attractTarget = null;

		if (variant != null) {
			variant.Collect();
		}
	}

	/// <summary>
	/// base.Reset restores the initial Enabled value, which the next line then overrides with true.
	/// </summary>
	public override void Reset() {
		base.Reset();

		Enabled = true;

		if (variant != null) {
			variant.Reset();
		}

		transform.position = initialPosition;
	}


}
