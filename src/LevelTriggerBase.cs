/*
 * Base for level pieces that react to triggers. Init runs from Awake and records the Inspector
 * values of isEnabled and isOneTime. Enabled is mirrored onto the colliders, and Reset restores
 * both values when a Restart level event arrives. Subclasses override Init, Trigger, Reset and
 * VisuallyDisable.
 */
using UnityEngine;

public class LevelTriggerBase : SegmentPieceBase {

	public bool isEnabled = true;
	private bool initialIsEnabled;
	public Collider[] colliders;
    public bool isOneTime = true;
	private bool initialIsOneTime;
	public AudioClip[] triggerAudio;

	private void Awake() {
		Init();
	}

	protected virtual void Init() {
		initialIsEnabled = isEnabled;
		initialIsOneTime = isOneTime;

		// With no colliders assigned, every collider on this object is gathered so that Enabled
		// can toggle them.
		if (colliders == null || colliders.Length == 0) {
			colliders = GetComponents<Collider>();
		}

		// Setting the value through the property brings the colliders in line with isEnabled from
		// the start.
		Enabled = initialIsEnabled;
	}

	void OnEnable() {
		GameEvents.levelEvent += OnLevelEvent;
	}

	void OnDisable() {
		GameEvents.levelEvent -= OnLevelEvent;
	}

	void OnLevelEvent( GameEvents.LevelEventType type ) {
		switch(type) {
			case GameEvents.LevelEventType.Start:
				break;
			case GameEvents.LevelEventType.Restart:
				Reset();
				break;
		}
	}

    public virtual bool Enabled {
		get { return isEnabled; }
		set {
			isEnabled = value;

			if (colliders != null && colliders.Length > 0) {
				foreach (var col in colliders) {
					col.enabled = isEnabled;
				}
			}
		}
    }

	/// <summary>
	/// These shorthands pass zero vectors for a missing point and direction.
	/// </summary>
	public void Trigger() {
		Trigger(Vector3.zero, Vector3.zero);
	}

	public void Trigger(Vector3 point) {
		Trigger(point, Vector3.zero);
	}

	public virtual void Trigger(Vector3 point, Vector3 direction) {
	}

	public virtual void Reset() {
		Enabled = initialIsEnabled;
		isOneTime = initialIsOneTime;
	}

	public virtual void VisuallyDisable() {}
}
