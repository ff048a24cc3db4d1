/*
 * Shows a collectable letter on only some spawns, using a chance that rises with each try and a
 * static flag that keeps more than one letter from showing at a time. Init calls ShouldShow. On
 * success it enables the pickup and shifts the texture to the current daily letter. Collecting the
 * letter, or destroying one that is still enabled, clears the flag.
 */
using static Backend.Services;
using UnityEngine;

public class LetterPickup : Pickup {
	
	/// <summary>
	/// Shared by every instance: set when a letter is shown, and cleared on collection or when an
	/// enabled one is destroyed.
	/// </summary>
	public static bool letterPickupIsActive;
	public static int letterPickupOccurances;

	[Header("Letter pickup settings")]
	public GameObject letterPickup;
	/// <summary>
	/// Indexed by the current daily letter, so that index has to stay below the array length.
	/// </summary>
	public float[] uvOffset = new float[] {0.00f, 1.165f, 1.34f, 1.505f, 1.67f, 1.84f};

	protected override void Init() {
		base.Init();

		if (ShouldShow()) {
			letterPickupIsActive = true;
			Enabled = true;
			letterPickup.SetActive(true);

			var meshRenderer = letterPickup.GetComponent<MeshRenderer>();
			meshRenderer.materials[0].SetTextureOffset( "_MainTex", new Vector2(uvOffset[MissionService.DailyLettersModel.currentLetter], 0f) );
		}
		else {
			Enabled = false;
			letterPickup.SetActive(false);
		}
	}

	void OnDestroy() {
		if (Enabled)
			letterPickupIsActive = false;
	}

	public override void OnAttractStart() {
	}

	public override void Trigger(Vector3 point, Vector3 direction) {
		base.Trigger(point, direction);
		letterPickupIsActive = false;
		letterPickup.SetActive(false);
		TrackingManager.Track(TrackingManager.Type.Pickups);
		TrackingManager.Track(TrackingManager.Type.LetterPickups);

		// Sound effect
		AudioManager.PlaySFXClip( triggerAudio, 1 );
	}

	bool ShouldShow() {
		if (GameMode.Current.Settings.letterPickupFrequency == 0 ||
			letterPickupIsActive ||
			MissionService.DailyLettersModel.completed ||
			UserService.User.stats.level < UserService.User.tutorialModel.dailyLettersUnlockLevel) {
			return false;
		}

		double randomPoint = GameMode.Current.Randomizer.NextDouble();
		// The chance rises by one step for each failed call. With frequency 4, calls give 0, 0.25,
		// 0.5, 0.75 and then 1.0. NextDouble stays below 1, so the fifth call at the latest
		// succeeds and resets the count.
		var pickupChance = (float) letterPickupOccurances++/( (float) GameMode.Current.Settings.letterPickupFrequency );

		if (pickupChance > randomPoint) {
			letterPickupOccurances = 0;
			return true;
		}

		return false;
	}

    void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
