/*
 * Serializable tuning values for aiming, kick charging and projectile bounces, editable in the
 * Unity inspector. ResetOverrides restores snap aiming and clears instant charge, leaving every
 * other field as it was set.
 */
using System;
using UnityEngine;


[Serializable]
public class MIMPlayerSettings
{
	[Tooltip("If true a kick is always instantly charged")]
	public bool instantCharge;

	[Header("Projectile settings")]
	[Tooltip("Should the amount of times a projectile can bounce be limited?")]
	public bool limitBounces;

	[Header("Player settings")]
	[Tooltip("How many pixels across the screen do you have to drag to initiate aiming")]
	public float aimDistance = 80.0f;

	[Tooltip("Is the aim inverted, if true dragging down will aim up")]
	public bool invertAim = true;

	[Tooltip("If enabled the aiming will snap to set degrees (using the value from snapAngle)")]
	public bool snapAiming = true;

	[Tooltip("Determines the angles snapAiming will snap to")]
	public float snapAngle = 45.0f;

	[Tooltip("How many times can this projectile bounce (if limitBounces is true)")]
	public int maxBounces = 3;

	[Tooltip("Should the player teleport to the ball when it is destroyed?")]
	public bool teleportOnDestruction = true;

	/// <summary>
	/// Both values match the field initializers, so after a call these two fields read as on a
	/// freshly created instance.
	/// </summary>
	public void ResetOverrides()
	{
		this.snapAiming = true;
        this.instantCharge = false;
    }
}
