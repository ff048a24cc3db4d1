/*
 * Detects a shake by high-pass filtering the accelerometer and raises InputEvents.UndoEvent above
 * a threshold that can be tuned from the debug list; once the gyro reports disabled, detection
 * stops for good.
 */
using UnityEngine;

public class GlobalInputController : MonoBehaviour {
    static float accelerometerUpdateInterval = (1.0f / 60.0f);
    static float lowPassKernelWidthInSeconds = 1.0f;
	static float shakeDetectionThreshold = 2.5f;
	/// <summary>
	/// With the values above, 1/60 ÷ 1 ≈ 0.0167, so the smoothed value moves about 1.7% toward each
	/// sample.
	/// </summary>
	private float lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
	private Vector3 lowPassValue = Vector3.zero;
	private bool gyroEnabled = true;

	void Start() {
		lowPassValue = Input.acceleration;
		
		DebugList.AddFloatRow("Shake Threshold", ShakeThresholdChanged, shakeDetectionThreshold, 0.1f, 0f, 100f);
	}

	private void ShakeThresholdChanged(float value) {
		shakeDetectionThreshold = value;
	}
	
	void Update(){
		if(gyroEnabled) {
			UpdateShakeDetection();
		}
	}

	private void UpdateShakeDetection() {
		if(!Input.gyro.enabled) {
			gyroEnabled = false;
			return;
		}

		Vector3 acceleration = Input.acceleration;
		lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
		Vector3 deltaAcceleration = acceleration - lowPassValue;

		// The squared magnitude is compared, so a threshold of 2.5 means a deviation of about 1.58
		// g. This fires on every frame that stays above the threshold.
		if(deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold) {
			InputEvents.UndoEvent();
		}
	}
}
