/*
 * Moves a player character through Idle, Falling and Sliding handlers named after PlayerState
 * values, with velocity set by those handlers and applied to the transform once per frame in
 * LateGlobalUpdate. EarlyGlobalUpdate refreshes the controller's up axis and ground surface first,
 * and the ground probes also refresh groundNormal, which Sliding reads. Aiming, charging, firing a
 * pooled projectile and teleporting to a live projectile all run inside IsAiming, which
 * LateGlobalUpdate calls every frame. Game and level events subscribed in OnEnable switch input on
 * or off and trigger Respawn.
 */
using System;
using UnityEngine;
using Lorviro;

[RequireComponent(typeof(Lorviro.Core.CharacterController))]
public class CharacterMotor : CharacterStateMachine
{
	[Header("Components")]

	[SerializeField] private InputController input;
	[SerializeField] private CharacterAnimator animator;
	[SerializeField] private CharacterEffects effects;
	
	private Lorviro.Core.CharacterController controller;
	public Transform characterMesh;
	public Transform customUp;

	private bool isAiming;
    private bool isCharging;
	private bool isCharged;
	/// <summary>
	/// Records that the gamepad face button was held on an earlier frame, so its release can be
	/// detected on the frame it goes up.
	/// </summary>
	private bool faceWasDown;
	private bool isRespawning;
    /// <summary>
    /// Grows by chargeSpeed per second while charging and is compared against 1 for the charged cue
    /// and the perfect window. It is fed to chargeCurve, and reset to 0 when aiming ends or a
    /// projectile fires.
    /// </summary>
    private float chargeTime;

	public Vector3 aimDirection { get; private set; }
	
	public GameObject projectilePrefab;
	public ProjectileBase projectile { get; private set; }

	[Header("Audio")]
	public CharacterAudio sfxPlayer;

	public Vector3 forward { get; private set; }
	/// <summary>
	/// World-space velocity written by the state handlers and TeleportTo, and integrated into the
	/// position in LateGlobalUpdate.
	/// </summary>
	private Vector3 velocity;

	[Header("Physics")]
	public bool enableGravity = true;
    public float gravity = 9.81f;
    public float friction = 2.0f;
    public float slideAngle = 20.0f;
    public float slideSpeed = 10.0f;

	[Header("Gameplay")]
	public CharacterSettings settings = new CharacterSettings();

	public enum PlayerState 
	{
		Idle,
		Falling,
		Sliding,
		Hovering
	}

	private void Awake()
	{
		controller = GetComponent<Lorviro.Core.CharacterController>();
		if (!input) { input = GetComponent<InputController>(); }
		forward = transform.forward;
		// Idle_Update moves to Falling on the first frame if no ground is within its 0.05 probe.
		currentState = PlayerState.Idle;
	}

    private void OnEnable()
    {
		GameEvents.gameStateEvent += OnGameState;
		GameEvents.levelEvent += OnLevelEvent;

	}

	private void OnDisable()
	{
		GameEvents.gameStateEvent -= OnGameState;
		GameEvents.levelEvent -= OnLevelEvent;
	}

	void OnLevelEvent(GameEvents.LevelEventType type)
	{
		switch (type)
		{
			case GameEvents.LevelEventType.Start:
				break;
			case GameEvents.LevelEventType.Restart:
				// Respawn itself raises Restart, so without this guard the handler would call
				// Respawn again recursively.
				if (!isRespawning) { Respawn(); }
				break;
			case GameEvents.LevelEventType.Checkpoint:
				break;
			case GameEvents.LevelEventType.Complete:
				break;
		}
	}

	void OnGameState(GameManager.State state)
	{
		switch (state)
		{
			case GameManager.State.None:
				break;
			case GameManager.State.Playing:
				// Only Playing and Paused change input; None and Cutscene leave it as it was.
				input.isEnabled = true;
				break;
			case GameManager.State.Paused:
				input.isEnabled = false;
				break;
			case GameManager.State.Cutscene:
				break;
		}
	}

    private void OnCheckpointEvent()
	{
		Respawn();
	}

	protected override void EarlyGlobalUpdate()
	{
		// Copies customUp's up axis into the controller before updating it, so this frame's ground
		// checks use the current gravity direction.
		controller.up = customUp.up;
		controller.UpdateController();

		if (controller.surfaceProperties != null)
		{
			// The surface is marked active only while the character stands on it;
			// MaintainingGround also refreshes groundNormal here.
			if (MaintainingGround())
			{
				controller.surfaceProperties.IsActive = true;
			}
			else
			{
				controller.surfaceProperties.IsActive = false;
			}
		}
	}

	protected override void LateGlobalUpdate()
	{
		// Integrated after the state update, e.g. velocity (0, -5, 0) over a 0.02 s frame moves
		// the character 0.1 units down.
		transform.position += velocity * Time.deltaTime;
		characterMesh.rotation = Quaternion.LookRotation(forward, controller.up);
		// IsAiming does more than report: it reads aim input, fires or teleports and updates the
		// UI markers, so it must run every frame.
		if (IsAiming()) 
		{
			animator.SetAimDirection(aimDirection, chargeTime);
		}
	}

	#region Idle State Methods

	void Idle_EnterState()
	{
		controller.EnableSlopeLimiting(true);
	}

	void Idle_Update()
	{
		// Uses the looser 0.05 probe so small bumps do not start a fall. Friction removes speed
		// linearly, e.g. friction 2 brings 3 units/s to zero in 1.5 s.
		if (!MaintainingGround()) { currentState = PlayerState.Falling; return; }
		velocity = Vector3.MoveTowards(velocity, Vector3.zero, friction * Time.deltaTime);

		if (!animator.IKSolverEnabled && !isAiming)
		{
			animator.IKSolverEnabled = true;
		}

		// IsFalling is left set by Falling_Update, so the landing effect and sound play once, on
		// the first grounded frame.
		if (animator.IsFalling)
		{
			effects.Land();
			sfxPlayer.PlayHitGroundSFX();
			animator.IsFalling = false;
		}
	}

	void Idle_ExitState()
	{

	}

	#endregion

	#region Falling State Methods
	void Falling_EnterState()
	{
		// Ground clamping is off while airborne and is restored in Falling_ExitState.
		controller.EnableClamping(false);
		controller.EnableSlopeLimiting(false);
	}

	void Falling_Update()
	{
		// Landing needs the tighter 0.01 probe. The velocity part along up is removed so the fall
		// speed does not carry into Idle.
		if (AcquiringGround())
		{
			velocity = Vector3.ProjectOnPlane(velocity, controller.up);
			currentState = PlayerState.Idle;
			return;
		}

		if (enableGravity)
		{
			// Gravity pulls along negative controller.up; with gravity disabled, the speed instead
			// decays by dampeningSpeed per second.
			velocity -= controller.up * gravity * Time.deltaTime;
		} 
		else
		{
			velocity = Vector3.MoveTowards(velocity, Vector3.zero, settings.dampeningSpeed * Time.deltaTime);
		}

		if (animator.IKSolverEnabled) { animator.IKSolverEnabled = false; }
		if (!animator.IsFalling) { animator.IsFalling = true; }
	}

	void Falling_ExitState()
	{
		controller.EnableClamping(true);
	}
	#endregion

	#region Sliding State Methods
	void Sliding_EnterState()
	{
		controller.EnableClamping(true);
		controller.EnableSlopeLimiting(true);
		effects.EnableSlideEffect(true);
	}

	void Sliding_Update()
	{
		// Below slideAngle the slope counts as standable and control returns to Idle; this uses
		// groundNormal as last refreshed.
		if (Vector3.Angle(groundNormal, controller.up) < slideAngle) 
		{
			currentState = PlayerState.Idle; return; 
		}

		if (!MaintainingGround()) 
		{
			currentState = PlayerState.Falling; return; 
		}

		// Mirrors only the vertical part of the normal, e.g. normal (0.5, 0.87, 0) gives (0.5,
		// -0.87, 0), pointing down and away from the slope.
		Vector3 slideDirection = new Vector3(groundNormal.x, -groundNormal.y, groundNormal.z);
		// Acceleration scales with one minus surface friction, so friction 1 gives no slide and
		// friction 0 gives the full slideSpeed.
		velocity += (slideDirection * (slideSpeed * (1.0f - controller.surfaceProperties.friction))) * Time.deltaTime;

		if (!animator.IKSolverEnabled && !isAiming)
		{
			animator.IKSolverEnabled = true;
		}

		if (animator.IsFalling)
		{
			animator.IsFalling = false;
		}
	}

	void Sliding_ExitState()
	{
		effects.EnableSlideEffect(false);
	}
	#endregion

	#region Gameplay
	public void TeleportTo(Vector3 target, Vector3 velocity)
	{
		//move the target down to the ground
		RaycastHit hit;
		// A hit 0.3 above the target lowers it by 1 + 0.7 = 1.7.
		if (Physics.Raycast(target, transform.up, out hit, 1, controller.walkable))
		{
			target.y -= (1 + (1-hit.distance)); //move it down to compensate for being too close to the top of the found ground
		}
		else if (Physics.Raycast(target, -transform.up, out hit, 3, controller.walkable))
		{
			target.y -= hit.distance; //move the target down to sit on top of the ground
			// Dust spawns only when ground lies within three units below the target.
			effects.TeleportDust(hit, velocity);
		}
		else 
		{
			target.y -= 1; // general padding for a safety case
		}
		effects.TeleportOut(transform.position);
		// The arrival effect is placed one unit above the lowered target.
		effects.TeleportIn(new Vector3(target.x, target.y + 1, target.z));
		sfxPlayer.PlayTeleportSFX();
		// Always falls after teleporting; Falling returns to Idle once it acquires ground.
		currentState = PlayerState.Falling;
		transform.position = target;
		// The carried velocity is capped, e.g. a projectile moving at 10 units/s leaves the
		// character drifting at the default 2.
		this.velocity = Vector3.ClampMagnitude(velocity, settings.maxDriftMagnitude);
	}

	public void Respawn()
	{
		velocity = Vector3.zero;
		var p = LevelManager.CurrentLevelData.GetCheckpoint(false);
		transform.position = p;
		currentState = PlayerState.Falling;
		// This raises Restart; OnLevelEvent skips Respawn while isRespawning is set.
		isRespawning = true;
		// The finally block clears the flag even if a Restart handler throws.
		try { GameEvents.LevelEvent(GameEvents.LevelEventType.Restart); }
		finally { isRespawning = false; }
		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.HudScreen, true);
		animator.PlayIntro();
	}

	public void RotateGravity(Vector3 up)
	{
		// Turns forward by the rotation that takes the current transform up onto the new up, so
		// facing follows the gravity change.
		forward = Quaternion.FromToRotation(transform.up, up) * forward;
	}

	public bool EnableGravity { 
		get { return enableGravity; } 
		set { enableGravity = value; } }
	#endregion
	#region Helper Methods

	private Vector3 groundNormal = Vector3.zero;

    private bool AcquiringGround()
    {
        // Both probes write groundNormal; the smaller distance makes landing stricter than staying
        // grounded.
        return controller.IsGrounded(0.01f, out groundNormal);
    }

	private bool MaintainingGround()
	{
		return controller.IsGrounded(0.05f, out groundNormal);
	}

	private Vector3 GetInputDelta() 
	{
		Vector3 aimDirection = Vector3.zero;

		if (input.current.type == InputController.InputType.Gamepad)
		{
			aimDirection = input.current.leftStick;
		}
		else
		{
			// The normalized vector is zero if the two mouse points coincide.
			aimDirection = (input.current.mousePosition - input.current.mouseDownPosition).normalized;
		}

		return aimDirection;
	}

    private bool IsAiming()
    {
        Vector3 aimDirection = Vector3.zero;
		float dragDistance = 0;

		if (input.current.type == InputController.InputType.Gamepad)
		{
			if (input.current.leftStick != Vector3.zero) 
			{
				isAiming = true;
				// The stick is negated, and invertAim negates it back; the result is snapped to
				// 45-degree steps.
				aimDirection = -input.current.leftStick;
				if (settings.invertAim) { aimDirection = -aimDirection; }
				this.aimDirection = MathUtils.SnapToAngle(aimDirection, 45.0f);
			}
			else 
			{
				isAiming = false;
			}

			if (input.current.faceDown) 
			{
				faceWasDown = true;
				// A press released before chargeThreshold works as a tap: it teleports to a live
				// projectile or fires.
				if (input.current.faceDownTime >= settings.chargeThreshold)
				{
					if (!isCharging) { sfxPlayer.StartCharge(); }
					isCharging = true;
				} 
			}
			else if (faceWasDown)
			{
				// On release, a tap with a live projectile teleports to it and destroys it, and a
				// tap or charge without one fires. A charged release while a projectile is live
				// only ends the charge.
				faceWasDown = false;
				if (isCharging) { sfxPlayer.StopCharge(); }
				if (!isCharging && HasProjectile())
				{
					TeleportTo(projectile.Position, projectile.velocity);
					projectile.Destroy(true);
				}
				else if (!HasProjectile())
				{
					if (chargeTime < 1 + settings.perfectChargeThreshold && chargeTime > 1 - settings.perfectChargeThreshold)
					{
						// this hit qualifies as a perfect charge
					}
					// For example, a curve value of 0.5 with the default chargePower of 20 gives a
					// boost of 10.
					FireProjectile(this.aimDirection, settings.chargePower * settings.chargeCurve.Evaluate(chargeTime));
				}
				isCharging = false;
				isCharged = false;
			}
		}
		else if (input.current.leftMouseDown)
		{
			// While the mouse is held, a drag of at least triggerDistance aims; a shorter drag
			// acts as a click and teleports to a live projectile if there is one.
			dragDistance = Vector3.Distance(input.current.mouseDownPosition, input.current.mousePosition);
			if (dragDistance >= settings.triggerDistance)
			{
				isAiming = true;
				aimDirection = input.current.mousePosition - input.current.mouseDownPosition;
				if (settings.invertAim) { aimDirection = -aimDirection; }
				this.aimDirection = MathUtils.SnapToAngle(aimDirection, 45.0f);
				if (input.current.mouseHoldTime >= settings.chargeThreshold) 
				{
					if (!isCharging) { sfxPlayer.StartCharge(); }
					isCharging = true;
				}
			}
			else 
			{
				if (HasProjectile())
				{
					TeleportTo(projectile.Position, projectile.velocity);
					projectile.Destroy(true);
				}
				isAiming = false;
			}
		}
		else if (isAiming)
        {
			// Mouse released after aiming: fires if no projectile is live, otherwise only ends
			// aiming.
			if (chargeTime < 1 + settings.perfectChargeThreshold && chargeTime > 1 - settings.perfectChargeThreshold)
			{
				// this hit qualifies as a perfect charge
			}
			sfxPlayer.StopCharge();
			if (!HasProjectile()) { FireProjectile(this.aimDirection, settings.chargePower * settings.chargeCurve.Evaluate(chargeTime)); }
			isAiming = false;
		}

		if (isAiming) 
		{
			UIManager.instance.aimingMarker.Visible = true;
			UIManager.instance.aimingMarker.SetPosition(transform.position + controller.up);
			UIManager.instance.aimingMarker.SetDirection(this.aimDirection);

			UIManager.instance.inputMarker.Visible = true;
			UIManager.instance.inputMarker.SetPosition(input.current.mouseDownPosition);
			UIManager.instance.inputMarker.SetDirection(-this.aimDirection);

			if (isCharging)
			{
				// Clamp01 caps only the per-frame step, so chargeTime can pass 1. With the default
				// chargeSpeed of 2 it reaches 1 half a second after charging starts.
				chargeTime += Mathf.Clamp01(settings.chargeSpeed * Time.deltaTime);
				// isCharged makes the charged cue play once per charge.
				if (chargeTime >= 1 && !isCharged) 
				{
					sfxPlayer.StopCharge();
					sfxPlayer.PlayChargedSFX();
					isCharged = true;
				}

				UIManager.instance.focusTimer.Visible = true;
				UIManager.instance.focusTimer.SetProgress(chargeTime);
				UIManager.instance.focusTimer.SetPosition(transform.position + controller.up);
			} 
        }
        else
        {
			// Markers are hidden only while the HUD screen is active, but the charge state is
			// reset either way.
			if (UIManager.instance.hudScreen.isActiveAndEnabled) 
			{
				UIManager.instance.focusTimer.Visible = false;
				UIManager.instance.aimingMarker.Visible = false;
				UIManager.instance.inputMarker.Visible = false;
			}
            chargeTime = 0;
			isCharging = false;
			isCharged = false;
		}
		animator.SetAiming(isAiming);
		return isAiming;
    }

    public void FireProjectile(Vector3 direction, float boost)
	{
		// Spawns one unit along up from the character. If the pool returns null, nothing fires and
		// chargeTime is kept.
		GameObject instance = ObjectPool.instance.GetObject(projectilePrefab.name, transform.position + controller.up, Quaternion.identity);

		if (instance != null)
		{
			animator.Kick(direction);
			// The camera punch happens only when chargeCurve evaluates to 1 or more.
			if (boost >= settings.chargePower)
			{
				ProceduralCamera.current.Punch(Vector3.forward);
			}
			// Replaces the previous reference; HasProjectile treats the projectile as gone once
			// its object is inactive in the hierarchy.
			projectile = instance.GetComponent<ProjectileBase>();
			projectile.Launch(direction, settings.basePower, boost);
			sfxPlayer.PlayShotSFX();
			chargeTime = 0;
		}
	}

	public bool HasProjectile() {
		if (projectile == null || !projectile.gameObject.activeInHierarchy)
        {
			return false;
        }
		return true;
	}

	#endregion
}

/// <summary>
/// Tuning values serialized inline on CharacterMotor and read from its settings field.
/// </summary>
[Serializable]
public class CharacterSettings
{
    [Header("Hovering")]
	public float maxDriftMagnitude = 2.0f;
	public float dampeningSpeed = 4.0f;
    public AnimationCurve dampeningCurve;

    [Header("Aiming and shooting")]
	public bool invertAim = true;
	/// <summary>
	/// Compared with the distance between mouse-down and current mouse positions, in the same
	/// units.
	/// </summary>
	public float triggerDistance = 30.0f;
	public float cancelDistance = 30.0f;

	public float basePower = 7.0f;
    /// <summary>
    /// Hold time a press must reach before charging starts; shorter presses count as taps.
    /// </summary>
    public float chargeThreshold = 0.2f;
    public float chargeSpeed = 2.0f;
    public float chargePower = 20.0f;
    /// <summary>
    /// Half-width of the window around chargeTime 1; with 0.02, values strictly between 0.98 and
    /// 1.02 qualify.
    /// </summary>
    public float perfectChargeThreshold = 0.02f;
    public AnimationCurve chargeCurve;
}
