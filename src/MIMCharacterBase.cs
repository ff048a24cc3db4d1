/*
 * Drives a player character through a state machine of idle, aiming, kicking, teleporting, stunned
 * and finished phases, moving it in the XY plane from a velocity that each state damps or sets.
 * Each fixed step first updates the character controller and probes a short distance ahead for
 * level triggers, which dispatch to hit handlers that can switch state; the late step then slides
 * velocity off any push-back surface and integrates position while the game is playing. Aiming
 * builds a charge from mouse-drag input, and kicking launches the shared projectile with that
 * charge; teleporting later moves the character to where the projectile is. Level events reset the
 * character and gate which actions are allowed, and the enabled-action flags are checked before
 * aiming, shooting or teleporting.
 */
using UnityEngine;
using Lorviro.Core;
using Backend.Model;
using Lorviro.Recording;

public class MIMCharacterBase : StateMachine
{
    /// <summary>
    /// Bit flags so several actions can be enabled at once; the stun state clears and restores them
    /// as a group with bitwise masks.
    /// </summary>
    [System.Flags]
	public enum Actions {
		None = 0,
		Aim = 1 << 0,
		Shoot = 1 << 1,
		Teleport = 1 << 2
	}

	public enum CharacterState {
		Idle,
		Aiming,
		Kicking,
		Teleport,
		Stunned,
		Finished,
        Checkpoint,
        SuperKick
	}

    /// <summary>
    /// Backing field for EnabledActions; Reset and several level events set it to zero, which
    /// blocks aiming, shooting and teleporting until OnLevelStart or OnLevelCountdown turns them
    /// back on.
    /// </summary>
    private Actions enabledActions;

	[Header("Character components")]
    [SerializeField]
    protected Lorviro.Core.CharacterController controller;

    public CharacterRig rig;

    [SerializeField]
    protected MIMProjectileBase projectile;

    public Collider ballCatcher;

    private InterpolatedTransform interpolatedTransform;

    /// <summary>
    /// Only written through the Velocity setter, which forces z to zero, so the stored value always
    /// lies in the XY plane.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

	protected Vector3 aimDirection = Vector3.zero;
    /// <summary>
    /// Smoothed copy of AimDirection that eases toward the current aim each fixed step, so the rig
    /// turns gradually rather than snapping.
    /// </summary>
    protected Vector3 interpolatedDirection = Vector3.zero;

    protected MIMInput.InputData inputData;

	/// <summary>
	/// Unclamped charge accumulator; Charge clamps it to 0..1 for display and launch, while the
	/// perfect-stop test in Kicking_EnterState reads the raw value above 1.
	/// </summary>
	protected float chargeTime;
    protected float visualCharge;
    /// <summary>
    /// Value of chargeTime one fixed step earlier, kept so Aiming_Update can interpolate between
    /// the last two steps for smooth visuals.
    /// </summary>
    private float oldChargeTime;

    protected Vector3 teleportTarget;
    protected Vector3 teleportVelocity;
    protected float teleportDelay;

    protected Vector3 landingPosition;

    public MIMPlayerSettings settings;
    public PowerUpModel powerups;

    private RecordingData recording;
    [HideInInspector]
    public RecordingData.FrameData currentFrameData;

    [Header("Debugging")]
    public bool verboseLogging;
    public bool debugGraphics;

    protected bool isInitialized;

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Guarded by isInitialized so it runs at most once, whether Awake reaches it first or an
    /// overriding subclass calls it earlier.
    /// </summary>
    protected virtual void Initialize()
    {
        if (isInitialized)
            return;

        isInitialized = true;

        inputData = new MIMInput.InputData();

        interpolatedTransform = GetComponent<InterpolatedTransform>();

        Velocity = Vector3.zero;
        CurrentState = CharacterState.Idle;

        Projectile.CurrentState = MIMProjectileBase.ProjectileState.Idle;
    }

    /// <summary>
    /// The controller is given the current up vector and updated before the probe, so ProbeAhead
    /// works against the controller's fresh state; a zero velocity normalizes to the zero vector,
    /// giving a zero probe direction.
    /// </summary>
    protected override void EarlyGlobalFixedUpdate()
    {
        controller.up = transform.up;
        controller.UpdateController();

        ProbeAhead(Position, Velocity.normalized, 0.05f);
    }

    protected override void LateGlobalFixedUpdate()
    {
        // Removes the part of the velocity that points into the surface the controller pushed back
        // from; for example velocity (2, -3, 0) with normal (0, 1, 0) becomes (2, 0, 0), so the
        // character slides along the surface.
        if(controller.PushBackNormal != Vector3.zero)
        {
            Velocity = Vector3.ProjectOnPlane(Velocity, controller.PushBackNormal);  

            if (Defines.VerboseLogging && verboseLogging)
                Debug.Log(name + "(" + GetHashCode() + ").LateGlobalFixedUpdate: PushBackNormal: " + controller.PushBackNormal);                      
        }


        // Position only advances and power-up timers only tick during play, so during intro or
        // countdown the velocity is kept but not applied.
        if (GameManager.GameState == GameManager.State.Playing)
        {
            Position += Velocity * fixedDeltaTime;

            UpdatePowerUpTimers();

            // An active super kick forces the SuperKick state every fixed step during play,
            // overriding whatever state the other handlers chose.
            if (powerups.SuperKickEnabled)
                CurrentState = CharacterState.SuperKick;
        }
    }

    protected virtual void Idle_EnterState()
	{
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + "(" + GetHashCode() + ").Idle_EnterState()");

        controller.EnableClamping(false);
        controller.EnableSlopeLimiting(false);

        // Clearing the charge here means a later aim always starts building from zero.
        Charge = 0f;
    }
	
	protected virtual void Idle_FixedUpdate()
	{
		// IsAiming is checked first, so a drag that begins aiming takes priority over a teleport
		// request in the same step.
		if( IsAiming ) {
            CurrentState = CharacterState.Aiming;
			return;
		}

        // A teleport needs the button held while the projectile is in flight and the Teleport flag
        // set; the character jumps to the projectile with its velocity and no delay.
        if(inputData.leftMouseDown && projectile.Active && (EnabledActions & Actions.Teleport) != 0)
        {
            TeleportTo(projectile.Position, projectile.Velocity, 0f);
        }

        // Drifts velocity toward zero by at most driftSpeedDrag times the step length; with a drag
        // of 2 and a 0.02 s step, speed drops by 0.04 per step until it reaches zero.
        Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Upgrades.driftSpeedDrag.Value * fixedDeltaTime);
	}

    protected virtual void Aiming_EnterState()
    {
        rig.SetBool("IsAiming", true);

        Charge = 0f;
        visualCharge = 0f;
        oldChargeTime = 0f;

        interpolatedDirection = AimDirection;
    }

    /// <summary>
    /// Charge grows linearly with time; with chargeBuildSpeed 2 and a 0.02 s step each step adds
    /// 0.04, so Charge reaches its cap of 1 after 25 steps, while chargeTime keeps climbing.
    /// </summary>
    protected virtual void Aiming_FixedUpdate()
    {
        oldChargeTime = chargeTime;
        chargeTime += Upgrades.chargeBuildSpeed.Value * fixedDeltaTime;

        interpolatedDirection = Vector3.Lerp(interpolatedDirection, AimDirection, 10f * fixedDeltaTime);

        rig.SetDirection(interpolatedDirection);
        rig.SetFloat("Charge", Charge);

        Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Upgrades.driftSpeedDrag.Value * fixedDeltaTime);

        // Leaving the aim region decides the outcome: releasing the button with no projectile in
        // flight and Shoot enabled kicks, and any other case, such as a drag shortened below
        // aimDistance while still held, cancels back to Idle.
        if (!IsAiming)
        {
            if (!inputData.leftMouseDown && !projectile.Active && (EnabledActions & Actions.Shoot) != 0)
            {
                CurrentState = CharacterState.Kicking;
                return;
            }
            else
            {
                CurrentState = CharacterState.Idle;
                return;
            }
        }
    }

    protected virtual void Aiming_Update()
    {
        // Blends between the previous and current fixed-step charge by the render interpolation
        // factor, so the displayed charge moves smoothly between physics steps.
        visualCharge = Mathf.Lerp(oldChargeTime, chargeTime, SimulationManager.InterpolationFactor);
    }

    protected virtual void Aiming_ExitState()
    {
        rig.SetBool("IsAiming", false);
    }

    protected virtual void Kicking_EnterState()
	{
        // With instantCharge set the full chargeSpeed is used; otherwise it is scaled by the
        // clamped Charge, so a half charge gives half the charge speed.
        float chargeSpeed = Upgrades.chargeSpeed.Value * (settings.instantCharge ? 1f:Charge);

        // A perfect stop means the raw chargeTime passed 1 but by no more than perfectChargeRange;
        // the boost is granted only if that stop happens early in the simulation, with the range
        // given in seconds and compared against a time the code multiplies into milliseconds.
        bool goodStop = chargeTime >= 1f && chargeTime <= 1f + Defines.perfectChargeRange;
        if(goodStop && SimulationManager.SimulationTime > 0 && SimulationManager.SimulationTime <= Defines.perfectStartRange * 1000f)
        {
            chargeSpeed += Defines.perfectStartBoost;
        }

        rig.SetDirection(AimDirection);
        rig.SetTrigger("Kick");

        // The last argument flags a full charge, which is true only once the clamped Charge has
        // reached 1.
        projectile.Launch(Position, AimDirection, Upgrades.baseSpeed.Value, chargeSpeed, Charge >= 1f ? true : false);
    }
	
	protected virtual void Kicking_FixedUpdate()
	{
        // Kicking lasts a single fixed step: the launch happens on entry and the next step returns
        // to Idle.
        CurrentState = CharacterState.Idle;
	}

    protected virtual void Kicking_ExitState()
    {

    }

    protected virtual void Teleport_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + "(" + GetHashCode() + ").Teleport_EnterState()");

        // The rig is hidden for the teleport, which also makes IsAiming false until
        // Teleport_ExitState shows it again.
        rig.Hide();
        Projectile.Return();

        Position = teleportTarget;

        //Clamp the position to see if there're any surfaces nearby to prevent clipping
        Position = controller.SetSafePosition();

        SetPosition(Position, false);//using Position setter doesn't set InterpolatedTransform.fixedPosition

        // Keeps the direction of the carried velocity but caps its length at driftSpeed; a speed
        // of 10 with a driftSpeed of 4 becomes 4 along the same direction.
        Velocity = Vector3.ClampMagnitude(teleportVelocity, Upgrades.driftSpeed.Value);

        controller.PushBackNormal = Vector3.zero;//TeleportProbeAhead sometimes set this causing the character to be stuck in a loop
    }

    protected virtual void Teleport_FixedUpdate()
    {
        // The delay is measured from the state's entry time; with a delay of 0 the character
        // returns to Idle on the first fixed step after arriving.
        if(Time.time - enteredStateTime >= teleportDelay)
        {
            CurrentState = CharacterState.Idle;
        }
    }

    protected virtual void Teleport_ExitState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + "(" + GetHashCode() + ").Teleport_ExitState()");

        teleportTarget = Vector3.zero;
        teleportDelay = 0f;

        rig.Show();
    }

    protected virtual void Stunned_EnterState()
    {
        // Entering the stun removes all three action flags so input cannot aim, shoot or teleport
        // while stunned.
        EnabledActions &= ~(Actions.Aim | Actions.Shoot | Actions.Teleport);
    }

    protected virtual void Stunned_FixedUpdate()
    {
        // Braking uses laserBreakPower rather than the drift drag used in the other states.
        Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Defines.laserBreakPower * fixedDeltaTime);

        // The stun ends after laserRecoveryDuration or as soon as a shield is active.
        if( Time.time - enteredStateTime >= Upgrades.laserRecoveryDuration.Value ||
            powerups.ShieldEnabled)
        {
            CurrentState = CharacterState.Idle;
        }
    }

    protected virtual void Stunned_ExitState()
    {
        // Exiting sets all three flags back on regardless of which were enabled before the stun
        // began.
        EnabledActions |= (Actions.Aim | Actions.Shoot | Actions.Teleport);
    }

    protected virtual void Finished_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").Finished_EnterState()");

        Projectile.Reset();        
    }

    protected virtual void Finished_FixedUpdate()
    {
        // Stays in Finished for finishRaceDelay seconds after entry while drifting to a stop, then
        // returns to Idle.
        if (Time.time - enteredStateTime >= Defines.finishRaceDelay)
        {
            CurrentState = CharacterState.Idle;
            return;
        }

        Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Upgrades.driftSpeedDrag.Value * fixedDeltaTime);              
    }

    protected virtual void Finished_ExitState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").Finished_ExitState()");
    }

    protected virtual void Checkpoint_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").Checkpoint_EnterState()");
    }

    protected virtual void Checkpoint_FixedUpdate()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").Checkpoint_FixedUpdate()");
    }

    protected virtual void Checkpoint_ExitState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").Checkpoint_ExitState()");
    }

    protected virtual void SuperKick_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").SuperKick_EnterState()");
    }

    protected virtual void SuperKick_FixedUpdate()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").SuperKick_FixedUpdate()");
    }

    protected virtual void SuperKick_ExitState()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").SuperKick_ExitState()");
    }

    public virtual void ApplyCustomization(CustomizationModel model)
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").ApplyCustomization()");

        // Four independent asynchronous loads share one callback, so OnCustomizationLoaded may run
        // up to four times in any order, once per item.
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.suitId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.trailId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.emoteId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.projectileId, null, OnCustomizationLoaded);

    }

    protected virtual void OnCustomizationLoaded(bool success, CustomizationData data)
    {
        // Failed loads are ignored, leaving the rig's current customization for that slot
        // unchanged.
        if (success)
        {
            if (Defines.VerboseLogging && verboseLogging)
                Debug.Log(name + " (" + GetHashCode() + ") OnCustomizationLoaded("+data.id + ")");

            rig.customization.ApplyCustomization(data);
        }

    }

    public virtual void UnloadCustomization()
    {
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Suit.id, false);
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Projectile.id, false);
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Trail.id, false);
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Emote.id, false);
    }

    protected virtual void ProbeAhead(Vector3 position, Vector3 velocity, float distance)
    {
        RaycastHit[] hitInfo;
        // hitCount, not the array length, bounds the loop, so stale entries past the real hits are
        // never processed.
        int hitCount = controller.ProbeAhead(position, velocity, distance, out hitInfo);

        // Only the first hitCount entries are read; the array may be longer than the number of hits.
        if (hitInfo != null && hitInfo.Length > 0)
        {           
            for (int i = 0; i < hitCount; i++)
            {
                RaycastHit hit = hitInfo[i];
                if (hit.collider != null)
                {
                    LevelTriggerBase trigger = hit.collider.GetComponent<LevelTriggerBase>();
                    if (trigger)
                    {
                        // Type checks run in order and the first match wins, so a trigger that
                        // fits more than one type is handled only by the earliest branch; triggers
                        // of any other type are ignored.
                        if (trigger is Pickup)
                        {
                            OnHitPickup(trigger as Pickup, hit);
                        }
                        else if (trigger is FinishLine)
                        {
                            OnHitFinish(trigger as FinishLine, hit);
                        }
                        else if (trigger is ScriptingTrigger)
                        {
                            OnHitScriptingTrigger(trigger as ScriptingTrigger, hit);
                        }
                        else if (trigger is Laser)
                        {
                            OnHitLaser(trigger as Laser, hit);
                        }
                        else if (trigger is Checkpoint)
                        {
                            OnHitCheckpoint(trigger as Checkpoint, hit);
                        }    
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts the character back at the current checkpoint one unit up, clears motion, aim,
    /// projectile and ignored colliders, and disables all actions until a level event enables them
    /// again.
    /// </summary>
    public virtual void Reset()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").Reset()");

        // The state is set to Idle before moving the character, so Idle_EnterState clears the
        // charge as part of the reset.
        CurrentState = CharacterState.Idle;

        transform.parent = null;
        rig.SetBool("Floating", true);
        Velocity = Vector3.zero;
        AimDirection = Vector3.zero;

        SetPosition(LevelManager.GetCheckpoint() + Vector3.up, false);

        rig.HideProjectile();
        rig.Show();

        Projectile.Reset();

        // Clearing ignored colliders lets finish lines and lasers that were already hit trigger
        // again on the next attempt.
        controller.ClearIgnoredColliders();

        EnabledActions = 0;
    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Aim comes from the drag vector from mouse-down to current mouse position, optionally
    /// inverted and snapped to settings.snapAngle, then normalized; outside aiming the last stored
    /// direction is returned unchanged.
    /// </summary>
    protected virtual Vector3 GetAimDirection()
    {
        if(!IsAiming)
        {
            return aimDirection;
        }

        Vector3 direction = inputData.mousePosition - inputData.mouseDownPosition;

        if (settings.invertAim)
            direction = -direction;

        if (settings.snapAiming)
            direction = MathUtils.SnapToAngle(direction, settings.snapAngle);

        return direction.normalized;
    }

    public virtual void TeleportTo(Vector3 position, Vector3 velocity, float delay)
	{
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").TeleportTo(" + position + ", " + velocity + ", " + delay + ")");

        teleportDelay = delay;
        // The target is set 0.1 units back along the projectile's direction, so the character
        // lands slightly behind the projectile rather than exactly on it.
        teleportTarget = position - (Projectile.Direction * 0.1f);
        teleportVelocity = velocity;

        CurrentState = CharacterState.Teleport;
    }

    public void SetPosition(Vector3 position, bool local = false)
	{
		if( local ) {
			transform.localPosition = position;
		} else {
			Position = position;
		}

        // Resetting the interpolated transform after every move stops the renderer from
        // interpolating across the jump between the old and new positions.
        interpolatedTransform.ResetTransforms();
    }

    public virtual void OffsetPosition(Vector3 offset)
    {
        SetPosition(Position + offset);
    }

    /// <summary>
    /// Only timers of power-ups that are currently enabled count down by one fixed step each; their
    /// expiry is handled by PowerUpModel.
    /// </summary>
    protected virtual void UpdatePowerUpTimers()
    {
        if(powerups.ShieldEnabled)
        {
            powerups.ShieldTime -= fixedDeltaTime;
            if(Defines.VerboseLogging)
                DebugDraw.Log("Shield " + powerups.ShieldTime + "s", 2f, "ShieldPowerupTimer");
        }

        if (powerups.SuperMagnetEnabled)
        {
            powerups.SuperMagnetTime -= fixedDeltaTime;
            if (Defines.VerboseLogging)
                DebugDraw.Log("SuperMagnet " + powerups.SuperMagnetTime + "s", 2f, "SuperMagnetPowerupTimer");
        }

        if (powerups.CoinMultiplierEnabled)
        {
            powerups.CoinMultiplierTime -= fixedDeltaTime;
            if (Defines.VerboseLogging)
                DebugDraw.Log("CoinMultiplier " + powerups.CoinMultiplierTime + "s", 2f, "CoinMultiplierPowerupTimer");
        }

        if (powerups.ScoreMultiplierEnabled)
        {
            powerups.ScoreMultiplierTime -= fixedDeltaTime;
            if (Defines.VerboseLogging)
                DebugDraw.Log("ScoreMultiplier " + powerups.ScoreMultiplierTime + "s", 2f, "ScoreMultiplierPowerupTimer");
        }
    }

    public virtual Vector3 Position
    {
        get {
            return transform.position;
        }
        set {
            transform.position = value;
        }
    }

    public virtual Vector3 Velocity
    {
        get {
            return velocity;
        }
        protected set {
            velocity = value;
            // Forcing z to zero keeps all motion in the XY plane; assigning (3, 4, 5) stores (3,
            // 4, 0).
            velocity.z = 0f;
        }
    }

    public virtual Vector3 AimDirection
    {
        get {
            return aimDirection;
        }
        protected set {
            aimDirection = value;
        }
    }

    public virtual float Charge
    {
        get {
            // Reads clamp to 0..1 while the setter writes the raw value, so chargeTime can exceed
            // 1 while Charge stays at 1.
            return Mathf.Clamp01(chargeTime);
        }
        protected set {
            chargeTime = value;
        }

    }

    public virtual bool IsAiming
    {
        get {
            // Aiming needs all of: the game playing or counting down, the Aim flag, the button
            // held, no projectile in flight and a visible rig, plus a drag of at least
            // aimDistance; a short drag below aimDistance does not count.
            if ((GameManager.GameState == GameManager.State.Playing || GameManager.GameState == GameManager.State.CountDown) &&
                (EnabledActions & Actions.Aim) != 0 && inputData.leftMouseDown && !projectile.Active && !rig.Hidden) 
            {
                float distance = Vector3.Distance(inputData.mouseDownPosition, inputData.mousePosition);
                if (distance >= settings.aimDistance)
                {
                    return true;
                }
            }

			return false;
        }
    }

    public virtual Actions EnabledActions
    {
        get {
            return enabledActions;
        }
        set {
            // Writes only when the value changes, so assigning the same flags again has no effect.
            if (value != enabledActions)
            {
                enabledActions = value;                
            }
        }
    }

    public virtual PowerUpModel.Powerups EnabledPowerups
    {
        get
        {
            return powerups.enabledPowerups;
        }
        set
        {
            if(value != powerups.enabledPowerups)
            {
                powerups.enabledPowerups = value;
                Debug.Log("Player.EnabledPowerups: " + powerups.enabledPowerups);
            }
        }
    }

    public virtual RecordingData Recording
    {
        get {
            // Created lazily on first read, so the getter never returns null even after the setter
            // stored null.
            if (recording == null)
                recording = new RecordingData();

            return recording;
        }

        set {
            if (Defines.VerboseLogging && verboseLogging)
                Debug.Log(name + " (" + GetHashCode() + ").Recording = " + (value != null ? "RecordingData" : "null"));

            recording = value;
        }
    }

    public MIMProjectileBase Projectile { get { return projectile; } }
    public Lorviro.Core.CharacterController Controller { get { return controller; } }
    public UpgradeModel Upgrades { get { return Backend.Services.UserService.User.Upgrades; } }

    public float CurrentVerticalPosition
    {
        get
        {
            float dist;
            // Tracks the projectile's height while it is in flight and the character's height
            // otherwise.
            if (Projectile.Active)
            {
                dist = Projectile.Position.y;
            }
            else
            {
                dist = Position.y;
            }

            return dist;
        }
    }

    public float HighestVerticalPosition
    {
        get
        {
            // Uses the projectile's position even when it is not active, so the result also
            // depends on where an idle projectile sits.
            return Mathf.Max(Position.y, Projectile.Position.y);
        }
    }
    #region Level events and State Handling
    /// <summary>
    /// Subscriptions are tied to enable and disable, so a disabled character receives no level or
    /// offset events.
    /// </summary>
    private void OnEnable()
    {
        GameEvents.levelEvent += OnLevelEvent;
        LevelEvents.offsetEvent += OnOffsetEvent;
    }

    private void OnDisable()
    {
        GameEvents.levelEvent -= OnLevelEvent;
        LevelEvents.offsetEvent -= OnOffsetEvent;
    }

    void OnLevelEvent(GameEvents.LevelEventType type)
    {
        switch (type)
        {
            case GameEvents.LevelEventType.Activated: OnLevelActivated(); break;
            case GameEvents.LevelEventType.Intro: OnLevelIntro(); break;
            case GameEvents.LevelEventType.Countdown: OnLevelCountdown(); break;
            case GameEvents.LevelEventType.Start: OnLevelStart(); break;
            case GameEvents.LevelEventType.Restart: OnLevelRestart(); break;
            case GameEvents.LevelEventType.Complete: OnLevelComplete(); break;
            case GameEvents.LevelEventType.Continue: OnLevelContinue(); break;
            case GameEvents.LevelEventType.Unload: OnLevelUnload(); break;
        }
    }

    void OnOffsetEvent(Vector3 offset)
    {
        // Moves through SetPosition, so a world offset also resets interpolation instead of
        // showing a smeared jump.
        OffsetPosition(offset);
    }

    protected virtual void OnLevelActivated()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelActivated()");

        Velocity = Vector3.zero;
    }

    protected virtual void OnLevelIntro()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelIntro()");

        // Actions are cleared before Reset, which clears them again, so the intro always begins
        // with nothing enabled.
        EnabledActions = 0;

        Reset();

        rig.SetBool("Floating", true);
        rig.SetTrigger("Intro");

		rig.HideProjectile();
    }

    protected virtual void OnLevelCountdown()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelCountdown()");

        Reset();

        // In endless mode the countdown allows no actions if the endless tutorial flag is unset or
        // a super kick is active; otherwise only aiming is allowed, so the player can start a drag
        // before shooting and teleporting open at start.
        if (GameManager.CurrentGameMode == GameManager.GameModes.Endless &&
            (!Backend.Services.UserService.User.tutorialModel.endlessTutorial || powerups.SuperKickEnabled))
            EnabledActions = 0;
        else
            EnabledActions = Actions.Aim;
    }

    protected virtual void OnLevelStart()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelStart()");

        EnabledActions = Actions.Aim | Actions.Shoot | Actions.Teleport;
    }

    protected virtual void OnLevelRestart()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelRestart()");

        Reset();
    }

    protected virtual void OnLevelComplete()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelComplete()");

        Projectile.ClearIgnoredColliders();
        controller.ClearIgnoredColliders();

        EnabledActions = 0;
    }

    protected virtual void OnLevelContinue()
    {
        powerups.Reset();
    }

    protected virtual void OnLevelUnload()
    {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" + GetHashCode() + ").OnLevelUnload()");

        Projectile.ClearIgnoredColliders();
        controller.ClearIgnoredColliders();
    }

    internal virtual bool OnHitFinish(FinishLine trigger, RaycastHit hit)
    {
        // The first hit on a collider adds it to both ignore lists, so a later hit on the same
        // collider returns false and the state change happens once per collider until the lists
        // are cleared.
        if(controller.IsIgnoredCollider(hit.collider))
        {
            return false;
        }
        controller.IgnoreCollider(hit.collider);
        projectile.IgnoreCollider(hit.collider);

        CurrentState = CharacterState.Finished;
        return true;
    }

    internal virtual bool OnHitLaser(Laser trigger, RaycastHit hit)
    {
        if (controller.IsIgnoredCollider(hit.collider))
            return false;

        controller.IgnoreCollider(hit.collider);
        projectile.IgnoreCollider(hit.collider);

        // A laser only stuns when it is active and no shield is up; if the projectile is in flight
        // the character first teleports to it and is then stunned.
        if (trigger.IsActive && !powerups.ShieldEnabled)
        {
            if (projectile.Active)
            {
                TeleportTo(projectile.Position, projectile.Velocity, 0f);
            }
            CurrentState = CharacterState.Stunned;
        }
        return true;
    }

    internal virtual void OnHitCheckpoint(Checkpoint trigger, RaycastHit hit)
    {
    }

    internal virtual void OnHitLandingZone(LandingZone trigger, RaycastHit hit)
    {

    }

    internal virtual void OnHitPickup(Pickup trigger, RaycastHit hit)
    {

    }

    internal virtual void OnHitScriptingTrigger(ScriptingTrigger trigger, RaycastHit hit)
    {
    }

    internal virtual void OnHitChaser(LevelChaser trigger)
    {
        Projectile.OnHitChaser(trigger);
    }

    #endregion

    /// <summary>
    /// Turns the rig toward the catch direction, normalized, and fires the catch animation; it does
    /// not change state or velocity.
    /// </summary>
    public virtual void OnProjectileCought(Vector3 direction)
    {
        rig.SetDirection(direction.normalized);
        rig.SetTrigger("Catch");
    }
}
