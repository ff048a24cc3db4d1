/*
 * Switches a pickup's visual pieces between an idle look, with the core and idle effect shown, and
 * a collected look, with only the pickup effect shown.
 */
using UnityEngine;

public class PickupVariant : MonoBehaviour {
	public string variantName;
	public GameObject[] cores;
	public GameObject core;
	public GameObject idleEffect;
	public GameObject pickupEffect;
	public bool sequentialSoundEffects;
	public AudioClip[] triggerAudio;

	public void Start() {
		// When cores is filled, one of them is chosen at random and replaces core; integer
		// Random.Range excludes the upper bound, so every index can be picked.
		if (cores != null && cores.Length > 0) {
			if (cores.Length == 1) {
				core = cores[0];
			} else {
				core = cores[Random.Range(0, cores.Length)];
			}
		}
		Reset();
	}

	public void Collect() {
		Activate(pickupEffect);
		Deactivate(core);
		Deactivate(idleEffect);
	}

	public void Reset() {
		Activate(core);
		Activate(idleEffect);
		Deactivate(pickupEffect);
	}

	/// <summary>
	/// Null or destroyed targets are skipped here and in Deactivate.
	/// </summary>
	public void Activate(GameObject target) {
		if (target) {
			target.SetActive(true);
		}
	}

	public void Deactivate(GameObject target) {
		if (target) {
			target.SetActive(false);
		}
	}
}
