/*
 * Moves a ball owned by a MIMCharacterBase through a state machine with the states Idle,
 * Travelling, Overcharged, Stunned, Grabbed and Landing. The per-state handlers set Velocity from
 * speed plus a decaying boost, clamped to the defined range. LateGlobalFixedUpdate then calls
 * UpdatePosition, which sphere-casts along the direction, hands the nearest solid hit and any
 * triggers to the hit handlers, and moves the ball. Those handlers bounce, crash, return to Idle
 * or pass events to the parent. Colliders the ball should pass through are kept in a list and
 * moved to the TempCast layer only for the length of the casts. Launch starts a flight,
 * SetTargetPosition runs a landing, and level offset events shift every stored position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lorviro.Core;

public class MIMProjectileBase : StateMachine
{
    public enum ProjectileState
    {
        Idle,
        Travelling,
        Overcharged,
        Stunned,
        Grabbed,
        Landing
    }

    /// <summary>
    /// Remembers a collider's layer so that it can be restored after being swapped to TempCast.
    /// </summary>
    private struct IgnoredCollider
    {
        public Collider collider;
        public int originalLayer;

        public IgnoredCollider(Collider collider, int layer)
        {
            this.collider = collider;
            originalLayer = layer;
        }

        public void Reset()
        {
            if (collider != null && collider.gameObject != null)
            {
                collider.gameObject.layer = originalLayer;
            }
        }

        /// <summary>
        /// Matches by hash code, and GetHashCode returns the collider's hash, so two entries for
        /// the same collider compare equal; List Contains and Remove rely on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            int id = obj.GetHashCode();
            if (id == collider.GetHashCode())
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return collider.GetHashCode();
        }
    }

    [Header("Components")]
    public MIMCharacterBase parent;

    public GameObject projectileMesh;
    private Vector3 position;
    private Vector3 velocity;
    private Vector3 direction;
    private float distance;
    [NonSerialized]
    protected Vector3 rotation;
    private InterpolatedTransform interpolatedTransform;

    [NonSerialized]
    protected Vector3 originPosition;
    [NonSerialized]
    protected Vector3 landingPosition;

    [NonSerialized]
    protected float speed;
    [NonSerialized]
    protected float boost;
    [NonSerialized]
    protected int bounces;
    private float breakTime;
    private float currentSpeed;

    [Header("Settings")]
    public float radius = 0.2f;
    public float catchTimer = 0.3f;

    private List<IgnoredCollider> ignoredColliders = new List<IgnoredCollider>();

    /// <summary>
    /// Each cast reports at most 20 hits; hits beyond that are dropped.
    /// </summary>
    private RaycastHit[] solidHitBuffer = new RaycastHit[20];
    private RaycastHit[] triggerHitBuffer  = new RaycastHit[20];
    [SerializeField]
    private LayerMask solidMask;
    [SerializeField]
    private LayerMask triggerMask;
    private int tempCastLayerIndex;
    private float landingTime;
    private float overchargeTime;

    [Header("Debug")]
    public bool verboseLogging = false;
    public bool debugDraw = false;

    private void Start()
    {
        tempCastLayerIndex = LayerMask.NameToLayer("TempCast");
        interpolatedTransform = GetComponent<InterpolatedTransform>();
    }

    private void OnEnable()
    {
        LevelEvents.offsetEvent += new LevelEvents.OffsetEventHandler(OnOffsetEvent);
    }

    private void OnDisable()
    {
        LevelEvents.offsetEvent -= new LevelEvents.OffsetEventHandler(OnOffsetEvent);
    }

    private void OnOffsetEvent(Vector3 offset)
    {
        OffsetPosition(offset);
    }

    protected override void EarlyGlobalFixedUpdate()
    {
    }

    protected override void LateGlobalFixedUpdate()
    {
        if (GameManager.GameState == GameManager.State.Playing || GameManager.GameState == GameManager.State.Cutscene)
        {
            // While Grabbed, the mesh rides the parent's hand, so the ball is not moved or cast.
            if ((ProjectileState)CurrentState != ProjectileState.Grabbed)
            {
                UpdatePosition();
            }
        }

        if (verboseLogging)
        {
            DebugDraw.Log("Projectile log", "ProjectileLog0");
            DebugDraw.Log("- Speed: " + speed, "ProjectileLog1");
            DebugDraw.Log("- Boost: " + boost, "ProjectileLog2");
            DebugDraw.Log("- Position: " + Position, "ProjectileLog3");
            DebugDraw.Log("- Direction: " + Direction, "ProjectileLog4");
            DebugDraw.Log("- Velocity: " + Velocity, "ProjectileLog5");
            DebugDraw.Log("- Distance travelled: " + TrackingManager.CurrentTrackingData.DistanceTravelled + "m", "ProjectileLog6");
        }

        if (debugDraw)
        {
            Debug.DrawRay(Position, Velocity * fixedDeltaTime, Color.red);
            DebugDraw.Sphere(Position, radius, Color.red);
        }
    }

    protected override void LateGlobalUpdate()
    {
        if (GameManager.GameState == GameManager.State.Playing || GameManager.GameState == GameManager.State.Cutscene)
        {
            if ((ProjectileState)CurrentState != ProjectileState.Grabbed && (ProjectileState)CurrentState != ProjectileState.Landing)
            {
                // Spins the mesh by the random per-axis rate set on launch, in degrees per second.
                projectileMesh.transform.Rotate(rotation * Time.deltaTime);
            }
        }
    }

    #region Idle State

    protected virtual void Idle_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
        { Debug.Log(parent.name + "(" + parent.GetHashCode() + ").Projectile.Idle_EnterState()"); }

        parent.ballCatcher.enabled = false;
        // Deactivates the ball and reattaches it to the parent at the parent's position, so it is
        // ready for the next Launch.
        gameObject.SetActive(false);

        projectileMesh.transform.SetParent(transform);
        projectileMesh.transform.localPosition = Vector3.zero;

        Velocity = Vector3.zero;
        Direction = Vector3.zero;
        transform.SetParent(parent.transform);
        SetPosition(parent.Position);
    }

    protected virtual void Idle_FixedUpdate()
    {
    }

    protected virtual void Idle_ExitState()
    {
    }

    #endregion Idle State

    #region Travelling State

    protected virtual void Travelling_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
        { Debug.Log(parent.name + "(" + parent.GetHashCode() + ").Projectile.Travelling_EnterState()"); }

        gameObject.SetActive(true);

        projectileMesh.transform.SetParent(transform, true);
        projectileMesh.transform.localPosition = Vector3.zero;
        rotation = new Vector3(UnityEngine.Random.Range(0f, 180f), UnityEngine.Random.Range(0f, 180f), UnityEngine.Random.Range(0f, 180f));
    }

    protected virtual void Travelling_FixedUpdate()
    {
        // The boost decays toward zero by a fraction of drag times the step. For example, a boost
        // of 10 with drag 2 and a step of 0.02 gives a factor of 0.04, so the boost falls to 9.6.
        boost = Mathf.Lerp(boost, 0f, parent.Upgrades.chargeSpeedDrag.Value * fixedDeltaTime);

        currentSpeed = Mathf.Clamp(speed + boost,
                                   Defines.projectileMinSpeed,
                                   Defines.projectileMaxSpeed);
        Velocity = Direction * currentSpeed;
    }

    protected virtual void Travelling_ExitState()
    {
    }

    #endregion Travelling State

    #region Overcharged State

    protected virtual void Overcharged_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
        { Debug.Log(parent.name + "(" + parent.GetHashCode() + ").Projectile.Overcharged_EnterState()"); }

        gameObject.SetActive(true);

        projectileMesh.transform.SetParent(transform, true);
        projectileMesh.transform.localPosition = Vector3.zero;
        rotation = new Vector3(UnityEngine.Random.Range(0f, 180f), UnityEngine.Random.Range(0f, 180f), UnityEngine.Random.Range(0f, 180f));
        overchargeTime = 0f;
    }

    protected virtual void Overcharged_FixedUpdate()
    {
        // Checked before adding the step, so the overcharge lasts until the accumulated time
        // passes overchargeDuration; the ball then drops back to Travelling.
        if (overchargeTime > parent.Upgrades.overchargeDuration.Value)
        {
            CurrentState = ProjectileState.Travelling;
            return;
        }
        overchargeTime += fixedDeltaTime;
        boost = Mathf.Lerp(boost, 0f, parent.Upgrades.chargeSpeedDrag.Value * fixedDeltaTime);

        currentSpeed = Mathf.Clamp(speed + boost,
                                   Defines.projectileMinSpeed,
                                   Defines.projectileMaxSpeed);
        Velocity = Direction * currentSpeed;
    }

    protected virtual void Overcharged_ExitState()
    {
        overchargeTime = 0f;
    }

    #endregion Overcharged State

    #region Stunned State

    protected virtual void Stunned_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
        { Debug.Log(parent.name + "(" + parent.GetHashCode() + ").Projectile.Stunned_EnterState()"); }

        breakTime = 0f;
        // Starts braking from the current clamped speed. The speed field itself is left unchanged,
        // so Travelling recomputes the full speed once the stun ends.
        currentSpeed = Mathf.Clamp(speed + boost,
                                  Defines.projectileMinSpeed,
                                  Defines.projectileMaxSpeed);
    }

    protected virtual void Stunned_FixedUpdate()
    {
        if (Time.time - enteredStateTime >= Defines.laserStunDuration)
        {
            CurrentState = ProjectileState.Travelling;
            return;
        }

        // breakTime grows by the step divided by 0.5 and reaches 1 after half a second. Because
        // the factor compounds each step, currentSpeed reaches projectileMinSpeed by then at the
        // latest.
        breakTime += fixedDeltaTime / 0.5f;
        boost = Mathf.Lerp(boost, 0f, parent.Upgrades.chargeSpeedDrag.Value * fixedDeltaTime);

        currentSpeed = Mathf.Lerp(currentSpeed, Defines.projectileMinSpeed, breakTime);

        Velocity = Direction * currentSpeed;
    }

    protected virtual void Stunned_ExitState()
    {
        breakTime = 0f;
    }

    #endregion Stunned State

    #region Grabbed State

    protected virtual void Grabbed_EnterState()
    {
        if (Defines.VerboseLogging && verboseLogging)
        { Debug.Log(parent.name + "(" + parent.GetHashCode() + ").Projectile.Grabbed_EnterState()"); }

        // Parents the mesh to the right hand bone at a fixed offset.
        projectileMesh.transform.SetParent(parent.rig.GetBone(CharacterRig.Bones.RightHand), true);
        projectileMesh.transform.localPosition = new Vector3(0.003f, 0.104f, 0.193f);
        // Called before Direction is zeroed, because it needs the reversed travel direction.
        parent.OnProjectileCought(-Direction);

        Velocity = Vector3.zero;
        Direction = Vector3.zero;
    }

    protected virtual void Grabbed_FixedUpdate()
    {
        // After catchTimer seconds in this state, the ball goes back to Idle and is hidden.
        if (Time.time - enteredStateTime >= catchTimer)
        {
            CurrentState = ProjectileState.Idle;
            return;
        }
    }

    protected virtual void Grabbed_ExitState()
    {
    }

    #endregion Grabbed State

    #region Landing State

    protected virtual void Landing_EnterState()
    {
        landingTime = 0f;
        // Disables all parent actions until Landing_ExitState restores them.
        parent.EnabledActions = MIMCharacterBase.Actions.None;
    }

    protected virtual void Landing_FixedUpdate()
    {
        landingTime += fixedDeltaTime;
        // Dividing by 1 means the landing lasts one second of fixed steps.
        float t = landingTime / 1f;
        speed = Mathf.Lerp(speed, parent.Upgrades.baseSpeed.Value, t);
        boost = Mathf.Lerp(boost, 0f, parent.Upgrades.chargeSpeedDrag.Value * fixedDeltaTime);

        currentSpeed = Mathf.Clamp(speed + boost,
                                   Defines.projectileMinSpeed,
                                   Defines.projectileMaxSpeed);

        // Vector3.Slerp treats both positions as vectors from the world origin, so the path arcs
        // around that origin instead of running in a straight line.
        Position = Vector3.Slerp(originPosition, landingPosition, t);

        if (t >= 1f)
        {
            CurrentState = ProjectileState.Travelling;
        }
    }

    protected virtual void Landing_ExitState()
    {
        // Snaps to the exact landing point, points the ball up and re-enables aiming, shooting and
        // teleporting.
        SetPosition(landingPosition);
        Direction = Vector3.up;
        GameManager.GameState = GameManager.State.Playing;
        parent.EnabledActions = MIMCharacterBase.Actions.Aim | MIMCharacterBase.Actions.Shoot | MIMCharacterBase.Actions.Teleport;
    }

    #endregion Landing State

    protected virtual void UpdatePosition()
    {
        // Swaps the ignored colliders to TempCast before casting; RevertIgnoredColliders at the
        // end puts them back.
        SetIgnoredColliders();

        distance = Velocity.magnitude * fixedDeltaTime;
        Vector3 movementDirection = Direction.normalized;
        // The cast starts 0.001 ahead along the path instead of exactly at the current position.
        Vector3 hitOrigin = Position + movementDirection * 0.001f;

        // Hit all surfaces
        int hitCount = Physics.SphereCastNonAlloc(hitOrigin, radius, movementDirection, solidHitBuffer, distance, solidMask);
        RaycastHit solidHit;
        if (hitCount > 0)
        {
            solidHit = solidHitBuffer[0];
            // The hits are searched by distance to find the nearest one.
            for (int i = 0; i < hitCount; i++)
            {
                if (solidHitBuffer[i].distance < solidHit.distance)
                {
                    solidHit = solidHitBuffer[i];
                }
            }
            // A trigger collider on a solid layer is routed to the trigger handlers instead of
            // OnHitObject.
            if (solidHit.collider.isTrigger)
            {
                OnHitTrigger(solidHit);
            }
            else
            {
                OnHitObject(solidHit);
            }
            // Stops this step's move at the contact. The move still follows movementDirection from
            // before any bounce; the new Direction applies from the next step.
            distance = solidHit.distance;
        }

        // Hit all triggers
        hitCount = Physics.SphereCastNonAlloc(hitOrigin, radius, movementDirection, triggerHitBuffer, distance, triggerMask);
        if (hitCount > 0)
        {
            for (int i = 0; i < hitCount; i++)
            {
                OnHitTrigger(triggerHitBuffer[i]);
            }
        }

        Position += movementDirection * distance;
        TrackingManager.CurrentTrackingData.DistanceTravelled += distance;
        RevertIgnoredColliders();
    }

    public void IgnoreCollider(Collider collider)
    {
        // Stores the layer the collider has now, so calls made between casts record its real
        // layer. Duplicate colliders are skipped through the Equals match.
        IgnoredCollider newIgnoredCollider = new IgnoredCollider(collider, collider.gameObject.layer);
        if (!ignoredColliders.Contains(newIgnoredCollider))
        {
            ignoredColliders.Add(newIgnoredCollider);
        }
    }

    public void RemoveIgnoredCollider(Collider[] colliders)
    {
        if (colliders != null && colliders.Length > 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                RemoveIgnoredCollider(colliders[i]);
            }
        }
    }

    public void RemoveIgnoredCollider(Collider collider)
    {
        if (ignoredColliders != null && ignoredColliders.Count > 0)
        {
            for (int i = 0; i < ignoredColliders.Count; i++)
            {
                IgnoredCollider ignoredCollider = ignoredColliders[i];
                if (ignoredCollider.collider != null && ignoredCollider.collider == collider)
                {
                    ignoredCollider.Reset();
                    // Removes only the first entry for that collider and restores its layer.
                    ignoredColliders.RemoveAt(i);
                    return;
                }
            }
        }
    }

    public void ClearIgnoredColliders()
    {
        for (int i = 0; i < ignoredColliders.Count; i++)
        {
            ignoredColliders[i].Reset();
        }
        ignoredColliders.Clear();
    }

    private void SetIgnoredColliders()
    {
        if (ignoredColliders == null || ignoredColliders.Count == 0)
        {
            return;
        }

        List<IgnoredCollider> destroyedList = new List<IgnoredCollider>();
        for (int i = 0; i < ignoredColliders.Count; i++)
        {
            var ignoredCollider = ignoredColliders[i];
            // Destroyed colliders test as false in Unity. They are collected and removed after the
            // loop, so the indices stay valid while iterating.
            if (!ignoredCollider.collider)
            {
                destroyedList.Add(ignoredCollider);
                continue;
            }
            // Casts against solidMask and triggerMask skip these colliders unless those masks
            // include the TempCast layer.
            ignoredCollider.collider.gameObject.layer = tempCastLayerIndex;
        }

        if (destroyedList != null && destroyedList.Count > 0)
        {
            for (int i = 0; i < destroyedList.Count; i++)
            {
                ignoredColliders.Remove(destroyedList[i]);
            }
        }
    }

    private void RevertIgnoredColliders()
    {
        if (ignoredColliders != null && ignoredColliders.Count > 0)
        {
            for (int i = 0; i < ignoredColliders.Count; i++)
            {
                ignoredColliders[i].Reset();
            }
        }
    }

    public virtual void Launch(Vector3 origin, Vector3 direction, float speed, float boost, bool overcharge = false)
    {
        transform.SetParent(null);
        SetPosition(origin);
        Velocity = Vector3.zero;
        Direction = direction;
        // Points the object's up axis along the travel direction; Bounce does the same after each
        // reflection.
        transform.up = Direction;
        this.speed = speed;
        this.boost = boost;

        bounces = 0;

        // The catcher stays off until the first Bounce turns it on, so the ball can't be caught
        // straight out of the throw.
        parent.ballCatcher.enabled = false;

        gameObject.SetActive(true);
        projectileMesh.transform.SetParent(transform, true);
        projectileMesh.transform.localPosition = Vector3.zero;
        rotation = new Vector3(UnityEngine.Random.Range(0f, 180f), UnityEngine.Random.Range(0f, 180f), UnityEngine.Random.Range(0f, 180f));
        if (overcharge)
        {
            CurrentState = ProjectileState.Overcharged;
        }
        else
        {
            CurrentState = ProjectileState.Travelling;
        }
    }

    protected virtual void Bounce(Vector3 normal)
    {
        parent.ballCatcher.enabled = true;

        // The count is checked before it is raised. With maxBounces 1, bounces go 0 to 1 and 1 to
        // 2, and the third hit crashes because 2 > 1.
        if (parent.settings.limitBounces && bounces > parent.settings.maxBounces)
        {
            Crash(normal);
            return;
        }

        // Each bounce adds to boost, which then decays through the drag in the state updates.
        boost += parent.Upgrades.bounceSpeed.Value;
        Direction = Vector3.Reflect(Direction, normal);
        transform.up = Direction;
        bounces++;
    }

    protected virtual void Crash(Vector3 normal)
    {
        parent.ballCatcher.enabled = false;
        if (parent.settings.teleportOnDestruction)
        {
            // Moves the parent to where the ball crashed, over crashRecoveryDuration, before the
            // ball returns to Idle.
            parent.TeleportTo(Position, Vector3.zero, parent.Upgrades.crashRecoveryDuration.Value);
        }
        Return();
    }

    public virtual void SetTargetPosition(Vector3 target)
    {
        originPosition = Position;
        landingPosition = target;
        CurrentState = ProjectileState.Landing;
    }

    public virtual void Return()
    {
        CurrentState = ProjectileState.Idle;
    }

    public virtual void Reset()
    {
        Return();
        ClearIgnoredColliders();
    }

    public virtual void SetPosition(Vector3 position)
    {
        Position = position;
        if (interpolatedTransform)
        {
            interpolatedTransform.ResetTransforms();
        }
    }

    public virtual void OffsetPosition(Vector3 offset)
    {
        SetPosition(Position + offset);
        // A zero landingPosition means no landing target has been set, so the landing endpoints
        // are not moved.
        if (landingPosition != Vector3.zero)
        {
            originPosition += offset;
            landingPosition += offset;
        }
    }

    public virtual Vector3 Position
    {
        get
        {
            return transform.position;
        }
        set { transform.position = value; }
    }

    public virtual Vector3 Velocity
    {
        get
        {
            return velocity;
        }
        set
        {
            velocity = value;
        }
    }

    public virtual Vector3 Direction
    {
        get
        {
            return direction;
        }
        protected set
        {
            direction = value;
        }
    }

    public virtual bool Active
    {
        get
        {
            // False before any state has been set.
            return CurrentState != null && (ProjectileState)CurrentState != ProjectileState.Idle;
        }
    }

    protected virtual void OnHitObject(RaycastHit hit)
    {
        // A surface without SurfaceProperties gets no reaction here; UpdatePosition still stops
        // the move at the contact.
        SurfaceProperties surface = hit.collider.GetComponent<SurfaceProperties>();
        if (surface)
        {
            surface.Activate();
            switch (surface.GetProperties(surface.GetSide(hit.normal)))
            {
                case SurfaceProperties.Properties.NonBounceable:
                    // With the shield active, non-bounceable surfaces act as bounceable.
                    if (parent.powerups.ShieldEnabled)
                    {
                        Bounce(hit.normal);
                    }
                    else
                    {
                        Crash(hit.normal);
                    }
                    break;

                case SurfaceProperties.Properties.Bounceable:
                    Bounce(hit.normal);
                    break;

                case SurfaceProperties.Properties.Kill:
                    // Kill returns the ball to Idle without the teleport that Crash can do.
                    Return();
                    break;
            }
        }
    }

    protected virtual void OnHitTrigger(RaycastHit hit)
    {
        if (!hit.collider)
        { return; }
        // The parent's catcher is checked first and sends the ball to Grabbed.
        if (hit.collider == parent.ballCatcher)
        {
            OnHitPlayer();
            return;
        }
        LevelTriggerBase trigger = hit.collider.GetComponent<LevelTriggerBase>();
        if (trigger)
        {
            // The first matching trigger type wins.
            if (trigger is Pickup)
            {
                OnHitPickup(trigger as Pickup, hit);
            }
            else if (trigger is Barrier)
            {
                OnHitBarrier(trigger as Barrier, hit);
            }
            else if (trigger is Mine)
            {
                OnHitMine(trigger as Mine, hit);
            }
            else if (trigger is Laser)
            {
                OnHitLaser(trigger as Laser, hit);
            }
            else if (trigger is BoostLane)
            {
                OnHitBoost(trigger as BoostLane, hit);
            }
            else if (trigger is FinishLine)
            {
                OnHitFinish(trigger as FinishLine, hit);
            }
            else if (trigger is ScriptingTrigger)
            {
                OnHitScriptingTrigger(trigger as ScriptingTrigger, hit);
            }
            else if (trigger is Checkpoint)
            {
                OnHitCheckpoint(trigger as Checkpoint, hit);
            }
            else if (trigger is LandingZone)
            {
                OnHitLandingZone(trigger as LandingZone, hit);
            }
        }
    }

    protected virtual void OnHitPlayer()
    {
        CurrentState = ProjectileState.Grabbed;
    }

    internal virtual void OnHitFinish(FinishLine trigger, RaycastHit hit)
    {
        parent.TeleportTo(Position, Velocity, 0f);
        parent.OnHitFinish(trigger, hit);
    }

    internal virtual void OnHitBoost(BoostLane trigger, RaycastHit hit)
    {
        boost += parent.Upgrades.boostSpeed.Value;
        if (trigger.isOneTime)
        {
            // Ignoring a one-time lane stops it from boosting again on later steps.
            IgnoreCollider(hit.collider);
        }
        trigger.Trigger();
        // Resets overchargeTime so the overcharge timer restarts from this boost.
        overchargeTime = 0f;
        CurrentState = ProjectileState.Overcharged;
    }

    internal virtual void OnHitPickup(Pickup trigger, RaycastHit hit)
    {

    }

    internal virtual void OnHitBarrier(Barrier trigger, RaycastHit hit)
    {
        // While overcharged or shielded, both the ball and the parent's controller pass through
        // the barrier.
        if ((ProjectileState)CurrentState == ProjectileState.Overcharged || parent.powerups.ShieldEnabled)
        {
            IgnoreCollider(hit.collider);
            parent.Controller.IgnoreCollider(hit.collider);
        }
        else
        {
            // Shortens this step's move to the barrier contact before bouncing.
            distance = hit.distance;
            Bounce(hit.normal);
        }
    }

    internal virtual void OnHitMine(Mine trigger, RaycastHit hit)
    {
        // Passes the contact point and the inward direction, which is the reversed normal.
        trigger.Trigger(this, hit.point, -hit.normal);
        if (!parent.powerups.ShieldEnabled)
        {
            Crash(hit.normal);
        }
    }

    internal virtual void OnHitLaser(Laser trigger, RaycastHit hit)
    {
        parent.OnHitLaser(trigger, hit);
    }

    internal virtual void OnHitCheckpoint(Checkpoint trigger, RaycastHit hit)
    {
        parent.OnHitCheckpoint(trigger, hit);
    }

    internal virtual void OnHitLandingZone(LandingZone trigger, RaycastHit hit)
    {
        parent.OnHitLandingZone(trigger, hit);
    }

    internal virtual void OnHitScriptingTrigger(LevelTriggerBase trigger, RaycastHit hit)
    {
        if (!trigger.Enabled)
        {
            return;
        }
    }

    internal virtual void OnHitChaser(LevelChaser trigger)
    {
        // Follows the same path as Crash without needing a normal: catcher off, optional teleport,
        // then return to Idle.
        parent.ballCatcher.enabled = false;
        if (parent.settings.teleportOnDestruction)
        {
            parent.TeleportTo(Position, Vector3.zero, parent.Upgrades.crashRecoveryDuration.Value);
        }
        Return();
    }
}
