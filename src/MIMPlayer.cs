/*
 * Drives the player-controlled character by overriding the base class's per-state hooks and its
 * level and collision callbacks, adding UI, camera, audio, scoring and tracking. Each fixed step
 * reads input in EarlyGlobalFixedUpdate, then LateGlobalFixedUpdate recomputes aim, records a
 * frame and turns climbed height into score. Checkpoint and SuperKick are small timed sequences
 * driven by integer step counters and enteredStateTime; both set the Cutscene game state and
 * disable actions until they return the character to Idle. Powerup state lives in the shared
 * powerups model, which the user service event replaces and pickups and landing zones change.
 */
using Lorviro;
using Lorviro.Recording;
using UnityEngine;
using Backend.Model;
using Backend.Service;


/// <summary>
/// A MIMCharacter controled by the player.
/// Handles aiming, kicking, gaining score, unlockables, checkpoint etc.
/// </summary>
public class MIMPlayer : MIMCharacterBase
{
    [Header("Player components")]
    public CharacterEffects effects;
    public MIMInput input;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip chargeStart;
    public AudioClip chargeLoop;
    public AudioClip chargeComplete;
    public AudioClip[] teleport;
    public AudioClip checkpoint;
    public AudioClip superKick;
    public AudioClip superKickLoop;

    /// <summary>
    /// Set on the first fixed step with a nonzero charge so that chargeStart plays once per aim;
    /// cleared on entering and leaving Aiming and on kicking.
    /// </summary>
    private bool isCharging;
    /// <summary>
    /// Guards chargeComplete and the full-charge UI trigger so they fire once per aim, even though
    /// Charge can stay at 1 for many steps.
    /// </summary>
    private bool isCharged;

    /// <summary>
    /// Step counter for the checkpoint sequence: 0 is the opening cutscene, 1 means the projectile
    /// has been launched, 2 means the character has been sent back to Idle.
    /// </summary>
    private int checkpointState;
    /// <summary>
    /// Step counter for the super kick sequence: 0 waits, 1 is a single pass-through step, 2 waits
    /// for the animation, 3 follows the projectile, 4 is done.
    /// </summary>
    private int superKickState;


    /// <summary>
    /// Height (level offset plus highest vertical position) at which score was last awarded;
    /// LateGlobalFixedUpdate measures new progress from here.
    /// </summary>
    double previousPosition;

    /// <summary>
    /// Returns early on repeat calls so the service listeners are subscribed only once.
    /// </summary>
    protected override void Initialize ()
    {
        if(isInitialized)
        {
            return;
        }

        base.Initialize ();

        // Register service listeners
        Backend.Services.UserService.userSkillsUpdatedEvent += OnUserSkillsUpdated;
        Backend.Services.UserService.userCustomizationUpdatedEvent += OnUserCustomizationUpdated;
        Backend.Services.UserService.userPowerUpsUpdatedEvent += OnUserPowerUpsUpdated;

        // Read initial values
        if(Backend.Services.ServicesReady)
        {
            // Initial skills and customization are pulled only when the services are already
            // ready; otherwise the event handlers above supply them later.
            OnUserSkillsUpdated(Backend.Services.UserService.Skills);
            OnUserCustomizationUpdated(Backend.Services.UserService.Customization);
        }

        // A missing key defaults to 0, which sets invertAim to true; any nonzero stored value sets
        // it to false.
        settings.invertAim = PlayerPrefs.GetInt("invertedControls", 0) == 0;
    }

    /// <summary>
    /// Per-powerup accumulators of active time, in the same units as fixedDeltaTime, used to report
    /// mission progress once per whole unit.
    /// </summary>
    float shieldDuration;
    float superMagnetDuration;
    float superKickDuration;
    float coinMultiplierDuration;
    float scoreMultiplierDuration;

    /// <summary>
    /// For each active powerup, adds fixedDeltaTime and, once the total reaches 1, tracks a generic
    /// "powerups" duration and a type-specific duration, then resets to 0. The leftover fraction is
    /// discarded, so with a 0.03 step the total reaches 1.02 after 34 steps and restarts from 0. An
    /// inactive powerup resets its accumulator, so partial seconds are not carried over between
    /// activations.
    /// </summary>
    protected override void UpdatePowerUpTimers()
    {
        base.UpdatePowerUpTimers();

        // Shield
        if(powerups.ShieldEnabled)
        {
            shieldDuration += fixedDeltaTime;
            if(shieldDuration >= 1f)
            {
                Backend.Services.MissionService.MissionModel.Track("powerups", "duration");
                Backend.Services.MissionService.MissionModel.Track("shieldPowerups", "duration");
                shieldDuration = 0f;
            }
        }
        else
        {
            shieldDuration = 0;
        }

        // SuperMagnet
        if(powerups.SuperMagnetEnabled)
        {
            superMagnetDuration += fixedDeltaTime;
            if(superMagnetDuration >= 1f)
            {
                Backend.Services.MissionService.MissionModel.Track("powerups", "duration");
                Backend.Services.MissionService.MissionModel.Track("superMagnetPowerups", "duration");
                superMagnetDuration = 0f;
            }
        }
        else
        {
            superMagnetDuration = 0;
        }

        // SuperKick
        if(powerups.SuperKickEnabled)
        {
            superKickDuration += fixedDeltaTime;
            if(superKickDuration >= 1f)
            {
                Backend.Services.MissionService.MissionModel.Track("powerups", "duration");
                Backend.Services.MissionService.MissionModel.Track("zKickPowerups", "duration");
                superKickDuration = 0f;
            }
        }
        else
        {
            superKickDuration = 0;
        }

        // CoinMultiplier
        if(powerups.CoinMultiplierEnabled)
        {
            coinMultiplierDuration += fixedDeltaTime;
            if(coinMultiplierDuration >= 1f)
            {
                Backend.Services.MissionService.MissionModel.Track("powerups", "duration");
                Backend.Services.MissionService.MissionModel.Track("coinMultiplierPowerups", "duration");
                coinMultiplierDuration = 0f;
            }
        }
        else
        {
            coinMultiplierDuration = 0;
        }

        // ScoreMultiplier
        if(powerups.ScoreMultiplierEnabled)
        {
            scoreMultiplierDuration += fixedDeltaTime;
            if(scoreMultiplierDuration >= 1f)
            {
                Backend.Services.MissionService.MissionModel.Track("powerups", "duration");
                Backend.Services.MissionService.MissionModel.Track("scoreMultiplierPowerups", "duration");
                scoreMultiplierDuration = 0f;
            }
        }
        else
        {
            scoreMultiplierDuration = 0;
        }
    }

    /// <summary>
    /// Only logs when verbose logging is on; skill values are not applied here.
    /// </summary>
    void OnUserSkillsUpdated (SkillModel skillModel)
    {
        if(Defines.VerboseLogging && verboseLogging)
        {
            Debug.Log(name + " (" + GetHashCode() + ").OnUserSkillsUpdated()");
        }
    }

    void OnUserCustomizationUpdated (CustomizationModel customizationModel)
    {
        if(Defines.VerboseLogging && verboseLogging)
        {
            Debug.Log(name + " (" + GetHashCode() + ").OnUserCustomizationUpdated()");
        }

        // Applies the user's customization to this character whenever the service reports a
        // change.
        ApplyCustomization(customizationModel);
    }

    void OnUserPowerUpsUpdated (PowerUpModel powerUpModel)
    {
        if(Defines.VerboseLogging && verboseLogging)
        {
            Debug.Log(name + " (" + GetHashCode() + ").OnUserPowerUpsUpdated()");
        }

        // Replaces the shared powerups model wholesale; the timers, pickups and super kick logic
        // all read this reference.
        powerups = powerUpModel;
    }

    protected override void EarlyGlobalFixedUpdate ()
    {
        base.EarlyGlobalFixedUpdate();
        // Input is snapshotted before the base fixed update so the whole step uses one consistent
        // input state.
        inputData = input.Current;
    }

    protected override void LateGlobalFixedUpdate ()
    {
        base.LateGlobalFixedUpdate();

        aimDirection = GetAimDirection();

        // A frame is written only while recording and only for frames past the recording's current
        // frame, so frames already stored are not written again.
        bool isRecording = Recording.State == RecordingData.RecordingState.Recording;
        bool isOwnSimulationTime = SimulationManager.SimulationFrame > Recording.CurrentFrame;
        if(isRecording && isOwnSimulationTime)
        {
            RecordingData.FrameData frameData = new RecordingData.FrameData
            {
                PlayerState = CurrentState,
                PlayerPosition = Position,
                AimDirection = AimDirection,
                Charge = Charge,
                ProjectilePosition = Projectile.Position,
                ProjectileDirection = Projectile.Direction,
                ProjectileState = Projectile.CurrentState
            };

            // A null result from SetData turns off scoring for the run.
            if(Recording.SetData(SimulationManager.SimulationFrame, frameData) == null)
            {
                ScoreManager.disableScoring = true;
            }
        }

        if(GameManager.GameState == GameManager.State.Playing || GameManager.GameState == GameManager.State.Cutscene)
        {
            // Score is awarded once per half unit of height, divided by the user's score
            // multiplier; with a multiplier of 2 the interval is 0.25.
            float updateInterval = 0.5f * (1f / Backend.Services.UserService.User.GetScoreMultiplier());

            // Progress is measured from the last awarded height, not the last frame, so small
            // climbs accumulate until they cross the interval.
            double delta = (TrackingManager.LevelOffset + HighestVerticalPosition) - previousPosition;
            if(delta >= updateInterval)
            {
                // The baseline jumps to the current height, so any remainder below one interval is
                // dropped: with an interval of 0.25 and a delta of 1.1, the score is 4 and the
                // leftover 0.1 is lost.
                previousPosition = TrackingManager.LevelOffset + HighestVerticalPosition;

                int score = (int)(delta / updateInterval);

                if(score > 0)
                {
                    TrackingManager.Track(TrackingManager.Type.Score, score);
                }
            }
        }
    }

    #region Aiming

    protected override void Aiming_EnterState ()
    {
        base.Aiming_EnterState();

        // Shows the aiming marker and focus timer, starting the timer at zero progress.
        UIManager.instance.aimingMarker.Visible = true;
        UIManager.instance.focusTimer.Visible = true;
        UIManager.instance.focusTimer.SetProgress(0);

        if(Defines.showAimingLine)
        {
            UIManager.instance.inputMarker.Visible = true;
        }

        // With instant charge the full-charge effect is shown immediately on entering Aiming
        // rather than when Charge reaches 1.
        if(settings.instantCharge)
        {
            UIManager.instance.focusTimer.TriggerFullCharge();
        }

        isCharging = false;
        isCharged = false;
    }

    protected override void Aiming_FixedUpdate ()
    {
        if(Defines.showAimingLine)
        {
            UIManager.instance.inputMarker.SetLine(inputData.mouseDownPosition, inputData.mousePosition);
        }

        // Charge effects run only once the base has started charging; a zero charge leaves sounds
        // and camera untouched.
        if(Charge > 0f)
        {
            float charge = Charge;

            // Exact comparison with 1, so this relies on Charge being capped at exactly 1 when
            // full.
            if(charge == 1f && !isCharged)
            {
                AudioManager.PlaySFXClip(chargeComplete, 1f);
                isCharged = true;

                if(!settings.instantCharge)
                {
                    UIManager.instance.focusTimer.TriggerFullCharge();
                }
            }

            if(!isCharging)
            {
                AudioManager.PlaySFXClip(chargeStart, 1f);
            }

            // Moves the camera dolly toward a target proportional to the charge, limited to
            // cameraDollySpeed per second, so the camera eases out as the charge builds instead of
            // jumping.
            float dollyValue = Mathf.MoveTowards(IBCamera.current.dollyValue, charge * Defines.maxCameraDollyCharge, Defines.cameraDollySpeed * fixedDeltaTime);
            IBCamera.Dolly(dollyValue);
            IBCamera.Shake(Defines.chargeCameraShake * charge);
            isCharging = true;
        }
        
        // The base update runs after the charge effects, so they react to the Charge value from
        // before this step's base update.
        base.Aiming_FixedUpdate();
    }

    protected override void Aiming_Update ()
    {
        base.Aiming_Update();

        // Instant charge forces the visual charge to full every frame, overriding whatever the
        // base computed.
        if(settings.instantCharge)
        {
            visualCharge = 1f;
        }

        // The vignette colour is fixed; only its alpha follows the visual charge, fading in from 0
        // to 1.
        UIManager.instance.hudScreen.SetVignette(new Color(2f / 255f, 150f / 255f, 253f / 255f, visualCharge), true);
        UIManager.instance.aimingMarker.SetPosition(Position);
        UIManager.instance.aimingMarker.SetDirection(AimDirection);
        UIManager.instance.focusTimer.SetPosition(Position);
        UIManager.instance.focusTimer.Progress = visualCharge;
    }

    /// <summary>
    /// Undoes everything Aiming_EnterState enabled and resets the camera dolly, whether the aim
    /// ends in a kick or not.
    /// </summary>
    protected override void Aiming_ExitState ()
    {
        base.Aiming_ExitState();

        isCharging = false;
        isCharged = false;

        IBCamera.Dolly(0f);
        UIManager.instance.aimingMarker.Visible = false;
        UIManager.instance.focusTimer.Visible = false;

        if(Defines.showAimingLine)
        {
            UIManager.instance.inputMarker.Visible = false;
        }
    }
    
    #endregion

    #region Kicking

    protected override void Kicking_EnterState ()
    {
        isCharging = false;
        isCharged = false;
        base.Kicking_EnterState();

        // The camera follows the projectile until a teleport or reset points it back at the
        // character.
        IBCamera.SetCurrentTarget(Projectile.transform);

        // A charge time of 1 or more adds the charged effect on top of the normal kick effect
        // below.
        if(chargeTime >= 1f)
        {
            effects.ChargedKickEffect(AimDirection);
        }

        effects.KickEffect(AimDirection);

        TrackingManager.Track(TrackingManager.Type.Shots);

        // A kick made while the character is still moving faster than minimumDriftMagnitude is
        // also counted as a drift shot.
        if(Velocity.magnitude > Defines.minimumDriftMagnitude)
        {
            TrackingManager.Track(TrackingManager.Type.DriftShots);
        }

        // Kicks fall into three bands: perfect (charge time from 1 to 1 plus perfectChargeRange),
        // full charge (above that), and flick (below 1). With a range of 0.1, 1.05 is perfect, 1.2
        // is full charge and 0.7 is a flick.
        bool isPerfect = chargeTime >= 1f && chargeTime <= 1f + Defines.perfectChargeRange;
        if(isPerfect)
        {
            // A perfect kick within the opening window counts as a perfect start instead of a
            // perfect charge. perfectStartRange is scaled by 1000 to compare with SimulationTime,
            // and a time of exactly 0 is excluded.
            if(SimulationManager.SimulationTime > 0 && SimulationManager.SimulationTime <= Defines.perfectStartRange * 1000)
            {
                TrackingManager.Track(TrackingManager.Type.PerfectStart);
                ScoreManager.AddScore(ScoreManager.ScoreType.PerfectStartShot);
                AudioManager.PlayVoiceClip(AudioLibrary.Category.PerfectStartKick);
            }
            else
            {
                TrackingManager.Track(TrackingManager.Type.PerfectChargeShots);
                ScoreManager.AddScore(ScoreManager.ScoreType.PerfectChargeShots);
                AudioManager.PlayVoiceClip(AudioLibrary.Category.PerfectChargeKick);
            }
        }
        else if(chargeTime > 1f)
        {
            TrackingManager.Track(TrackingManager.Type.ChargeShots);
            AudioManager.PlayVoiceClip(AudioLibrary.Category.FullChargeKick);
            ScoreManager.AddScore(ScoreManager.ScoreType.FullChargeShot);
        }
        else
        {
            TrackingManager.Track(TrackingManager.Type.FlickShots);
            AudioManager.PlayVoiceClip(AudioLibrary.Category.Kick);

            // Flick score scales with the charge fraction as a whole percentage: a charge time of
            // 0.456 gives 46.
            int chargeAmount = Mathf.RoundToInt(Mathf.Clamp01(chargeTime) * 100);

            if(SimulationManager.SimulationTime > 0 && SimulationManager.SimulationTime <= Defines.perfectStartRange * 1000)
            {
                ScoreManager.AddScore(ScoreManager.ScoreType.StartShot, chargeAmount);
            }
            else
            {
                ScoreManager.AddScore(ScoreManager.ScoreType.ChargeShots, chargeAmount);
            }
        }
    }
    #endregion

    #region Teleport

    protected override void Teleport_EnterState ()
    {
        // Leaves a residue effect from the first renderer of the highest-detail LOD; the "as" cast
        // yields null if that renderer is not skinned.
        effects.TeleportResidue(rig.lodGroup.GetLODs()[0].renderers[0] as SkinnedMeshRenderer);

        base.Teleport_EnterState();

        // Only teleports with no delay are counted.
        if(teleportDelay == 0f)
        {
            TrackingManager.Track(TrackingManager.Type.Teleports);
        }
    }

    protected override void Teleport_ExitState ()
    {
        base.Teleport_ExitState();

        RaycastHit hit;
        // Looks up to 3 units below the character, along the controller's down direction, for
        // solid ground; dust is spawned only on a non-trigger surface.
        if(Physics.Raycast(Position, -Controller.up, out hit, 3f, (int)Controller.solidLayers))
        {
            if(!hit.collider.isTrigger)
            {
                effects.TeleportDust(hit, Velocity);
            }
        }

        AudioManager.PlaySFXClip(teleport);
        effects.TeleportIn(Position);
        // Camera focus returns to the character after the teleport.
        IBCamera.SetCurrentTarget(transform);
    }
    #endregion

    protected override void Stunned_EnterState ()
    {
        base.Stunned_EnterState();
        effects.Stunned(true);
    }

    protected override void Stunned_ExitState ()
    {
        base.Stunned_ExitState();
        effects.Stunned(false);
    }

    #region Finish Race
    protected override void Finished_EnterState ()
    {
        base.Finished_EnterState();

        // The final frame is written without the frame-order check used in LateGlobalFixedUpdate,
        // so the finish state is always stored before recording stops.
        RecordingData.FrameData frameData = new RecordingData.FrameData
        {
            PlayerState = CurrentState,
            PlayerPosition = Position,
            AimDirection = AimDirection,
            Charge = Charge,
            ProjectilePosition = Projectile.Position,
            ProjectileDirection = Projectile.Direction,
            ProjectileState = Projectile.CurrentState
        };

        Recording.SetData(SimulationManager.SimulationFrame, frameData);
        Recording.Stop();

        rig.SetTrigger("RaceFinishCelebration");

        LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Finish);

        Debug.Log(name + "(" + GetHashCode() + ") hit the finish line at: " + TrackingManager.CurrentTrackingData.FinishTime + ", position: " + TrackingManager.CurrentTrackingData.FinishingPosition);
    }

    protected override void Finished_FixedUpdate ()
    {
        base.Finished_FixedUpdate();

        // Pull out camera
        float dollyValue = Mathf.Lerp(IBCamera.current.dollyValue, 15f, Defines.finishRaceDelay * fixedDeltaTime);
        // Eases the dolly toward 15 by a fraction of finishRaceDelay times the step each tick,
        // pulling the camera out around the character.
        IBCamera.Dolly(dollyValue, transform.position);
    }

    protected override void Finished_ExitState ()
    {
        base.Finished_ExitState();

        IBCamera.ResetCurrent();
        // The character comes to rest when leaving the finished state.
        Velocity = Vector3.zero;
    }
    #endregion

    #region Checkpoint

    protected override void Checkpoint_EnterState ()
    {
        base.Checkpoint_EnterState();
        // Puts the game into Cutscene with no actions allowed; Checkpoint_ExitState restores
        // Playing and the actions.
        GameManager.GameState = GameManager.State.Cutscene;
        EnabledActions = Actions.None;
        checkpointState = 0;
        
        // If the ball is in flight, the character takes its place: it moves to the projectile's
        // position, which is adjusted by SetSafePosition, takes over its velocity capped at drift
        // speed, and the projectile is returned.
        if(Projectile.Active)
        {
            effects.TeleportResidue(rig.lodGroup.GetLODs()[0].renderers[0] as SkinnedMeshRenderer);
            Position = Projectile.Position;
            Position = Controller.SetSafePosition();
            Velocity = Vector3.ClampMagnitude(Projectile.Velocity, Upgrades.driftSpeed.Value);
            SetPosition(Position, false);
            effects.TeleportIn(Position);

            // Clears any push-back the controller was carrying into the checkpoint.
            Controller.PushBackNormal = Vector3.zero;

            Projectile.Return();
        }

        rig.SetTrigger("Checkpoint");

        EffectBase effect = ObjectPool.Get<EffectBase>("CheckpointEffect", Position);
        // Parents the pooled effect to the character so it follows the drift movement below.
        effect.transform.SetParent(transform, true);

        AudioManager.PlaySFXClip(checkpoint);
    }

    protected override void Checkpoint_FixedUpdate ()
    {
        base.Checkpoint_FixedUpdate();

        // The character keeps drifting with the velocity from entering the state, slowed by
        // driftSpeedDrag each step until it stops.
        Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Upgrades.driftSpeedDrag.Value * fixedDeltaTime);
        Position += Velocity * fixedDeltaTime;

        // Defaults to 0, so once the opening step ends the dolly is set back to 0 rather than
        // holding its pulled-out value.
        float dollyValue = 0;

        // Initial cutscene
        if(checkpointState == 0)
        {
            dollyValue = Mathf.Lerp(IBCamera.current.dollyValue, 15, 1.2f * fixedDeltaTime);
        }

        // After 0.9s spawn projectiles and set camera target
        if(Time.time - enteredStateTime >= 0.9f && checkpointState == 0)
        {
            // Launches the ball straight up with the upgraded speeds plus perfectStartBoost, and
            // the camera switches to follow it.
            projectile.Launch(Position, Vector3.up, Upgrades.baseSpeed.Value, Upgrades.chargeSpeed.Value + Defines.perfectStartBoost);
            IBCamera.SetCurrentTarget(Projectile.transform);
            IBCamera.Shake(3f, 0.3f);
            checkpointState++;
        }

        // After 1.2s change state
        if(Time.time - enteredStateTime >= 1.2f && checkpointState == 1)
        {
            checkpointState++;
            // Switching to Idle runs Checkpoint_ExitState, which ends the cutscene and re-enables
            // aiming, shooting and teleporting.
            CurrentState = CharacterState.Idle;
        }
        
        IBCamera.Dolly(dollyValue, Position);
    }

    protected override void Checkpoint_ExitState ()
    {
        base.Checkpoint_ExitState();
        IBCamera.Dolly(0, Position);
        GameManager.GameState = GameManager.State.Playing;
        // Re-enables the three actions that the checkpoint sequence disabled on entry.
        EnabledActions = Actions.Aim | Actions.Shoot | Actions.Teleport;
    }
    #endregion

    #region SuperKick

    protected override void SuperKick_EnterState ()
    {
        base.SuperKick_EnterState();
        // Announces the super kick distance to level listeners before the sequence starts.
        LevelEvents.SuperKickEvent(powerups.SuperKickDistance);

        GameManager.GameState = GameManager.State.Cutscene;

        EnabledActions = Actions.None;
        superKickState = 0;

        effects.TeleportResidue(rig.lodGroup.GetLODs()[0].renderers[0] as SkinnedMeshRenderer);
        Vector3 cameraPos = IBCamera.current.transform.position;
        // Places the character at the camera's x and y, at a fixed depth of -32, and shows the
        // teleport-in effect 5.5 units further along z.
        Vector3 startPosition = new Vector3(cameraPos.x, cameraPos.y, -32f);

        SetPosition(startPosition, false);
        effects.TeleportIn(Position + new Vector3(0f, 0f, 5.5f));

        rig.SetTrigger("SuperKick");

        EffectBase effect = ObjectPool.Get<EffectBase>("ZKick", Position);
        effect.transform.SetParent(transform, true);

        // Like the checkpoint, an in-flight ball hands its velocity (capped at drift speed) to the
        // character and is returned.
        if(Projectile.Active)
        {
            Velocity = Vector3.ClampMagnitude(Projectile.Velocity, Upgrades.driftSpeed.Value);
            Projectile.Return();
        }

        // Keeps only upward vertical motion, so the character neither drifts sideways nor falls
        // during the cutscene.
        Velocity = new Vector3(0, Mathf.Max(0, Velocity.y), 0);

        IBCamera.Punch(Vector3.forward, 2f);

        AudioManager.PlaySFXClip(superKick);
        AudioManager.PlayVoiceClip(AudioLibrary.Category.SuperKick);
        // The loop is delayed by the one-shot clip's length so it starts as the superKick sound
        // ends.
        PlayLoopingAudio(superKickLoop, superKick.length);
    }

    protected override void SuperKick_FixedUpdate ()
    {
        base.SuperKick_FixedUpdate();

        // Applies the velocity kept from entering the state; nothing in this method slows it.
        Position += Velocity * fixedDeltaTime;

        // Checked before the step logic, so the camera shakes on every step spent in step 3.
        if(superKickState == 3)
        {
            IBCamera.Shake(0.4f);
        }

        // Wait 0.2s before animations starts to give post fx time to update
        if(superKickState == 0 && Time.time - enteredStateTime > 0.2f)
        {
            superKickState++;
        }
        else if(superKickState == 1)
        {
            superKickState++;
        }

        // Animation ready, launch projectile
        else if(superKickState == 2 && Time.time - enteredStateTime > 1.52f)
        {
            // Launches with fixed speeds of 30 rather than upgrade values. The cast requires the
            // projectile to be a MIMPlayerProjectile, and otherwise throws.
            Projectile.Launch(Position, Vector3.up, 30f, 30f, false);
            ((MIMPlayerProjectile)Projectile).zKickEffect.SetActive(true);
            IBCamera.SetCurrentTarget(Projectile.transform);
            // Raises the camera offset to 8 while following the kicked ball; SuperKick_ExitState
            // sets it back to 5.
            IBCamera.current.positionOffset = new Vector3(0, 8f, 0);
            superKickState++;
        }

        // Wait until super kick has ended
        else if(superKickState == 3 && !powerups.SuperKickEnabled)
        {
            Projectile.SetTargetPosition(landingPosition);
            CurrentState = CharacterState.Idle;
            superKickState++;
        }
    }

    protected override void SuperKick_ExitState ()
    {
        base.SuperKick_ExitState();

        IBCamera.current.positionOffset = new Vector3(0, 5f, 0);
    }
    #endregion

    public override void Reset ()
    {
        base.Reset();
        IBCamera.ResetCurrent();
        IBCamera.SetCurrentTarget(transform);
    }

    #region Audio
    /// <summary>
    /// A null clip is ignored and leaves any current audio playing; otherwise the source is stopped
    /// first so the new clip starts cleanly after the delay.
    /// </summary>
    public void PlayLoopingAudio (AudioClip clip, float delay = 0)
    {
        if(clip != null)
        {
            audioSource.Stop();
            audioSource.loop = true;
            audioSource.clip = clip;
            audioSource.PlayDelayed(delay);
        }
    }

    public void StopLoopingAudio ()
    {
        audioSource.Stop();
    }
    #endregion

    #region Level Events
    protected override void OnLevelActivated ()
    {
        base.OnLevelActivated();

        // Sets the score baseline one unit above the checkpoint height so climbing is measured
        // from the level's start point.
        previousPosition = LevelManager.GetCheckpoint().y + 1f;
        IBCamera.current.trackObjects = false;
    }

    protected override void OnLevelIntro ()
    {
        base.OnLevelIntro();

        IBCamera.ResetCurrent();
        IBCamera.SetCurrentTarget(transform);
        IBCamera.current.trackObjects = true;
    }

    protected override void OnLevelCountdown ()
    {
        base.OnLevelCountdown();

        if(Defines.VerboseLogging && GameManager.CurrentGameMode == GameManager.GameModes.Career)
        {
            Debug.Log("- Starting recording for " + Backend.Services.CareerService.CurrentArenaId + "/" + Backend.Services.CareerService.CurrentTierId + "/" + Backend.Services.CareerService.CurrentLevelId);
        }
        // Clears the previous recording and starts a new one at countdown, so
        // LateGlobalFixedUpdate's frames begin with this run.
        Recording.Clear();
        Recording.StartRecording();

        IBCamera.SetCurrentTarget(transform);
        IBCamera.current.trackObjects = true;
    }

    protected override void OnLevelStart ()
    {
        base.OnLevelStart();

        if(powerups.SuperKickEnabled)
        {
            // Counts mission progress for starting a race with these powerups already active.
            Backend.Services.MissionService.MissionModel.Track("zKickPowerups", "startRaceWith", 1);
        }

        if(powerups.ScoreMultiplierEnabled)
        {
            Backend.Services.MissionService.MissionModel.Track("scoreMultiplierPowerups", "startRaceWith", 1);
        }

        IBCamera.SetCurrentTarget(transform);
        IBCamera.current.trackObjects = true;
    }

    protected override void OnLevelComplete ()
    {
        base.OnLevelComplete();
        StopLoopingAudio();
    }

    protected override void OnLevelUnload ()
    {
        base.OnLevelUnload();

        CurrentState = CharacterState.Idle;
    }
    #endregion

    #region Character event
    internal override bool OnHitFinish (FinishLine trigger, RaycastHit hit)
    {
        // Score is added only when the base accepts the finish, with a type chosen by where on the
        // finish line the hit landed.
        if(base.OnHitFinish(trigger, hit))
        {
            ScoreManager.AddScore(trigger.GetScoreTypeAt(hit.point));
            return true;
        }
        return false;
    }

    internal override void OnHitPickup (Pickup trigger, RaycastHit hit)
    {
        base.OnHitPickup(trigger, hit);

        // Check for eligibility
        if(trigger.Enabled)
        {
            // Move target pickup towards collector if required
            if(trigger.magnetEnabled)
            {
                // Special case for Super Magnet powerup
                if(powerups.SuperMagnetEnabled)
                {
                    // Super Magnet uses a fixed pull radius of 10 instead of the upgraded magnet
                    // radius.
                    trigger.CollectorEnteredRange(transform, 10f);
                }
                else
                {
                    trigger.CollectorEnteredRange(transform, Upgrades.pickupMagnetRadius.Value);
                }
            }
            else
            {
                // A pickup without magnetism is collected on contact.
                trigger.Trigger();
            }

            // Trigger power up pickup
            if(trigger is PowerPickup)
            {
                switch(((PowerPickup)trigger).pickupType)
                {
                    case PowerPickup.Type.Shield:
                    // Shields stack: each pickup raises the count and registers another shield.
                    powerups.shieldAmount++;
                    powerups.AddPowerup(PowerUpModel.Powerups.Shield);
                    break;

                    case PowerPickup.Type.SuperKick:
                    powerups.TriggerSuperKick();
                    break;

                    case PowerPickup.Type.SuperMagnet:
                    powerups.TriggerSuperMagnet();
                    break;

                    case PowerPickup.Type.CoinMultiplier:
                    powerups.TriggerCoinMultiplier();
                    break;

                    case PowerPickup.Type.ScoreMultiplier:
                    powerups.TriggerScoreMultiplier();
                    break;
                }
            }
        }
    }

    internal override bool OnHitLaser (Laser trigger, RaycastHit hit)
    {
        if(base.OnHitLaser(trigger, hit))
        {
            // Only a hit the base accepts disables the laser's visuals and is tracked.
            trigger.VisuallyDisable();
            TrackingManager.Track(TrackingManager.Type.LasersHitPlayer);
            return true;
        }
        return false;
    }

    internal override void OnHitCheckpoint (Checkpoint trigger, RaycastHit hit)
    {
        base.OnHitCheckpoint(trigger, hit);

        if(trigger.Enabled)
        {
            // Switching state runs Checkpoint_EnterState, which starts the checkpoint cutscene.
            CurrentState = CharacterState.Checkpoint;
            trigger.Trigger(hit.point);
            TrackingManager.Track(TrackingManager.Type.Checkpoint);
        }
    }

    internal override void OnHitLandingZone (LandingZone trigger, RaycastHit hit)
    {
        base.OnHitLandingZone(trigger, hit);

        // Clearing SuperKickEnabled ends step 3 of SuperKick_FixedUpdate, which then sends the
        // projectile to the landing point stored here.
        if(powerups.SuperKickEnabled)
        {
            powerups.SuperKickEnabled = false;
            landingPosition = trigger.landingPoint.position;
        }
    }

    internal override void OnHitScriptingTrigger (ScriptingTrigger trigger, RaycastHit hit)
    {
        base.OnHitScriptingTrigger(trigger, hit);

        // One-time triggers make both the character and its projectile ignore the collider, so the
        // trigger cannot be hit again.
        if(trigger.isOneTime)
        {
            Controller.IgnoreCollider(hit.collider);
            projectile.IgnoreCollider(hit.collider);
        }

        trigger.Trigger();
    }

    public override void OnProjectileCought (Vector3 direction)
    {
        base.OnProjectileCought(direction);

        // Plays the ball's disappear effect on its mesh, timed by the projectile's catch timer.
        effects.BallDisappear(projectile.projectileMesh.transform, projectile.catchTimer);

        TrackingManager.Track(TrackingManager.Type.Catches);
    }

    internal override void OnHitChaser (LevelChaser trigger)
    {
        base.OnHitChaser(trigger);

        TrackingManager.Track(TrackingManager.Type.ChaserHit);
    }
    #endregion
}
