/*
 * Adds the player's presentation and scoring reactions on top of the shared projectile base. State
 * enter and exit overrides switch effect objects and the trail on or off. Each hit handler calls
 * the base handler first, then plays audio, camera punches or shakes, HUD vignettes, tracking and
 * score calls. Wall hits go through OnHitObject, which reads the surface side's property to choose
 * Bounce, Crash or Return; an active shield turns a crash into a bounce. Every late fixed update
 * also holds or restores the trail around pauses, eases its width back after bounces, and mirrors
 * the shield powerup onto its effect objects.
 */
using System;
using UnityEngine;

public class MIMPlayerProjectile : MIMProjectileBase
{
	[Header("Effects")]
	public BallBounce wallHitEffect;
	public TrailRenderer ballTrail;

	public GameObject glow;

	public EffectBase ballBreakFX;
	public EffectBase boostLaneEffect;

	public GameObject stunnedEffect;
	public GameObject shieldEffect;
	public GameObject shieldEndEffect;

	public GameObject magnetEffect;
	public GameObject magnetEndEffect;

	public GameObject overchargeEffect;
	public GameObject overchargeEndEffect;

	public GameObject zKickEffect;
	public GameObject zKickEndEffect;

	public Color bounceVignetteColor;
	public Color crashVignetteColor;

	[Header("Audio")]
	public AudioClip[] projectileLaunch;
	public AudioClip[] projectileBounce;
	public AudioClip[] projectileCrash;

    /// <summary>
    /// Runs the base update first, then adjusts visuals. While paused, an enabled trail's time is
    /// set to 100000 so its points do not age out. Once unpaused, that exact value is detected and
    /// replaced with 0.6 seconds.
    /// </summary>
    protected override void LateGlobalFixedUpdate()
    {
        base.LateGlobalFixedUpdate();

        if(ballTrail)
        {
            if(GameManager.IsPaused)
            {
                if (ballTrail.enabled)
                    ballTrail.time = 100000;
            }           
            else
            {
                if(!GameManager.IsPaused && ballTrail.enabled && ballTrail.time == 100000)
                    ballTrail.time = 0.6f;
            }

            // After Bounce widens the trail to the bounce width, this eases it back toward the
            // customization start width at 6 per second of fixedDeltaTime. For example, with a
            // step of 0.02 it narrows by 0.12 per update. It never widens the trail, so widths at
            // or below the target are left as they are.
            if(ballTrail.enabled && ballTrail.startWidth > parent.rig.customization.Trail.trailStartWidth)
            {
                ballTrail.startWidth = Mathf.MoveTowards(ballTrail.startWidth, parent.rig.customization.Trail.trailStartWidth, 6.0f * fixedDeltaTime);
            }
        }

        // Sits outside the trail check so shield effects follow the powerup state even when no
        // trail is assigned.
        UpdatePowerupStates();
    }

    /// <summary>
    /// Returning to idle clears the trail points, destroys any boost lane effect, and hides the
    /// shield and overcharge end effects that were left showing by earlier exits.
    /// </summary>
    protected override void Idle_EnterState()
    {
        base.Idle_EnterState();

        if (ballTrail.enabled)
            ballTrail.Clear();

        if (boostLaneEffect)
            boostLaneEffect.Destroy();

        shieldEndEffect.SetActive(false);
        overchargeEndEffect.SetActive(false);
    }

    protected override void Travelling_EnterState()
    {
        base.Travelling_EnterState();

        if(ballTrail)
        {
            ballTrail.enabled = true;
            // Each time travelling starts, the trail is reset from the owner's customization,
            // which replaces both a leftover bounce width and a pause time of 100000.
            ballTrail.startWidth = parent.rig.customization.Trail.trailStartWidth;
            ballTrail.endWidth = parent.rig.customization.Trail.trailEndWidth;
            ballTrail.time = parent.rig.customization.Trail.trailLength;
        }
    }

    protected override void Overcharged_EnterState()
    {
        base.Overcharged_EnterState();

        overchargeEffect.SetActive(true);
        overchargeEndEffect.SetActive(false);
    }

    /// <summary>
    /// Swaps the looping overcharge effect for its end effect; the end effect stays active until
    /// Idle_EnterState hides it.
    /// </summary>
    protected override void Overcharged_ExitState()
    {
        base.Overcharged_ExitState();

        overchargeEffect.SetActive(false);
        overchargeEndEffect.SetActive(true);
    }

    protected override void Stunned_EnterState()
    {
        base.Stunned_EnterState();

        stunnedEffect.SetActive(true);
    }

    protected override void Stunned_ExitState()
    {
        base.Stunned_ExitState();

        stunnedEffect.SetActive(false);
    }

    protected override void Grabbed_EnterState()
    {
        base.Grabbed_EnterState();
    }

    /// <summary>
    /// Leaving landing punches the camera forward with strength 4, hides the kick effect and stops
    /// the owner's looping audio. The cast throws if the parent is not a MIMPlayer.
    /// </summary>
    protected override void Landing_ExitState()
    {
        base.Landing_ExitState();

        Lorviro.IBCamera.Punch(Vector3.forward, 4.0f);

        zKickEffect.SetActive(false);
        ((MIMPlayer)parent).StopLoopingAudio();
    }

    public override void Launch(Vector3 origin, Vector3 direction, float speed, float chargePower, bool overcharge = false)
	{
		// Play launch audio
		AudioManager.PlaySFXClip(projectileLaunch);

		base.Launch(origin, direction, speed, chargePower, overcharge);
    }

	/// <summary>
	/// Tracking and score are recorded before the base bounce runs. The camera is then punched away
	/// from the wall along the negative normal, and the trail is widened; LateGlobalFixedUpdate
	/// later narrows it back.
	/// </summary>
	protected override void Bounce(Vector3 normal)
	{
        TrackingManager.Track(TrackingManager.Type.Bounces);

        var result = ScoreManager.AddScore(ScoreManager.ScoreType.Bounces, 0);

        // Run base functionality
        base.Bounce(normal);

		// Play bounce sound effect
		AudioManager.PlaySFXClip(projectileBounce);

		Lorviro.IBCamera.Punch(-normal, Defines.bounceCameraImpact);
		UIManager.instance.hudScreen.SetVignette(this.bounceVignetteColor, true);

        if (ballTrail.enabled)
            ballTrail.startWidth = parent.rig.customization.Trail.trailBounceWidth;
    }

	/// <summary>
	/// Crash feedback uses a camera shake and the crash vignette instead of a punch. The break
	/// effect is taken from the pool by the prefab's name and placed one unit along negative z from
	/// the projectile.
	/// </summary>
	protected override void Crash(Vector3 normal)
	{
		base.Crash(normal);

		// Play crash sound effect
		AudioManager.PlaySFXClip(projectileCrash);

		Lorviro.IBCamera.Shake(Defines.explodeCameraShake);
		UIManager.instance.hudScreen.SetVignette(this.crashVignetteColor, true);

        TrackingManager.Track(TrackingManager.Type.Crashes);

        var result = ScoreManager.AddScore(ScoreManager.ScoreType.None, 0);

        ObjectPool.Get<EffectBase>(ballBreakFX.name, Position - Vector3.forward);
	}

    /// <summary>
    /// While the shield is on, the loop effect shows. On the first update after it turns off, the
    /// loop is swapped for the end effect. The activeSelf checks make that swap happen once,
    /// because the end effect then stays active until Idle_EnterState hides it.
    /// </summary>
    private void UpdatePowerupStates()
    {
        if(parent.powerups.ShieldEnabled)
        {
            shieldEffect.SetActive(true);
            shieldEndEffect.SetActive(false);

        }
        else if(shieldEffect.activeSelf && !shieldEndEffect.activeSelf)
        {
            shieldEffect.SetActive(false);
            shieldEndEffect.SetActive(true);
        }
    }


    /// <summary>
    /// Trail points are cleared before moving, so the trail does not draw a segment across the
    /// jump.
    /// </summary>
    public override void OffsetPosition(Vector3 offset)
    {
        ballTrail.Clear();

        base.OffsetPosition(offset);
    }

    /// <summary>
    /// Only colliders with SurfaceProperties react here. The side found from the hit normal drives
    /// both the wall-hit visual and the choice of behaviour below.
    /// </summary>
    protected override void OnHitObject(RaycastHit hit)
	{
		SurfaceProperties surface = hit.collider.GetComponent<SurfaceProperties>();
		if(surface)
		{
			// Emit collide event
			surface.Activate();

			SurfaceProperties.SurfaceSides side = surface.GetSide(hit.normal);

            // Corner hits skip the wall effect but still run the property switch. The pooled
            // effect is rotated so that its up axis is the hit normal and its forward axis stays
            // on world z. The two widths returned for that side at the local hit point become its
            // left and right widths.
            if (!surface.IsCorner(hit.normal))
			{
                var wall = ObjectPool.Get<BallBounce>(wallHitEffect.name, hit.point, Quaternion.LookRotation(Vector3.forward, hit.normal));
				if(wall)
				{
                    float[] widths = surface.GetSideWidth(side, surface.GetLocalPoint(hit.point));
					wall.leftWidth = widths[0];
					wall.rightWidth = widths[1];

                    wall.mainColor = surface.GetColor(side);
					
                    wall.Play();
				}
			}

			switch(surface.GetProperties(side))
			{
				// Non-bounceable surfaces crash the projectile unless the shield powerup is
				// active; with the shield on they bounce like a normal wall.
				case SurfaceProperties.Properties.NonBounceable:{

                        if (parent.powerups.ShieldEnabled)
                        {
                            Bounce(hit.normal);
                        }
                        else
                        {
                            Crash(hit.normal);
                        }

						break;
					}

				case SurfaceProperties.Properties.Bounceable:{
						Bounce(hit.normal);
						break;
					}

				// Kill surfaces call Return rather than Crash. Property values with no case here
				// do nothing.
				case SurfaceProperties.Properties.Kill:{
						Return();
						break;
					}

				default:{
						break;
					}
			}
		}
	}

	/// <summary>
	/// After the base handling, this plays the lane's own audio and records tracking and score. It
	/// then calls Destroy on the boost lane effect and reactivates its object before the lane is
	/// visually disabled.
	/// </summary>
	internal override void OnHitBoost(BoostLane trigger, RaycastHit hit)
	{
        base.OnHitBoost(trigger, hit);

		// Play boost sound effect
		AudioManager.PlaySFXClip(trigger.triggerAudio);

        TrackingManager.Track(TrackingManager.Type.BoostLanes);

        var result = ScoreManager.AddScore(ScoreManager.ScoreType.BoostLanes, 0);

                if (boostLaneEffect)
                {
                    boostLaneEffect.Destroy();
                    boostLaneEffect.gameObject.SetActive(true);
                }

        // Disable boost visually so it doesn't trigger again until we completely
        // respawn it
        trigger.VisuallyDisable();
    }

    /// <summary>
    /// Only enabled pickups are handled. Magnet pickups are given this transform and a range: 10
    /// under the super magnet, otherwise the upgraded magnet radius. Other pickups trigger at once.
    /// Power pickups apply their type either way, and types with no case do nothing.
    /// </summary>
    internal override void OnHitPickup(Pickup trigger, RaycastHit hit)
    {
        base.OnHitPickup(trigger, hit);

        if (trigger.Enabled)
        {
            if (trigger.magnetEnabled)
            {
                if (parent.powerups.SuperMagnetEnabled)
                    // Slurp up all coins
                    trigger.CollectorEnteredRange(transform, 10f);
                else
                    trigger.CollectorEnteredRange(transform, parent.Upgrades.pickupMagnetRadius.Value);
            }
            else
                trigger.Trigger();


			// Handle coin & power ups collection
			if(trigger is PowerPickup)
			{
				switch(((PowerPickup)(trigger)).pickupType)
				{
					case PowerPickup.Type.Shield:
                        // Shield is the only case that both raises a stored count and registers
                        // the powerup through AddPowerup.
                        parent.powerups.shieldAmount++;
						parent.powerups.AddPowerup(global::Backend.Model.PowerUpModel.Powerups.Shield);
						break;
					case PowerPickup.Type.SuperKick:
                        parent.powerups.TriggerSuperKick(0f);
						break;
					case PowerPickup.Type.SuperMagnet:
                        parent.powerups.TriggerSuperMagnet();
						break;
					case PowerPickup.Type.CoinMultiplier:
                        parent.powerups.TriggerCoinMultiplier();
						break;
					case PowerPickup.Type.ScoreMultiplier:
						parent.powerups.TriggerScoreMultiplier();
						break;
				}
			}
        }
    }

	internal override void OnHitLaser(Laser trigger, RaycastHit hit)
	{
		base.OnHitLaser(trigger, hit);

		// Disable laser visually so it doesn't trigger again until we completely
		// respawn it
		trigger.VisuallyDisable();

        // Tracked only after the laser has been visually disabled.
        TrackingManager.Track(TrackingManager.Type.LasersHitProjectile);
    }

    internal override void OnHitMine(Mine trigger, RaycastHit hit)
	{
        base.OnHitMine(trigger, hit);
	}

	/// <summary>
	/// Barriers break when the projectile is overcharged or shielded: the break is tracked and the
	/// barrier is triggered at the hit point along the current direction. Otherwise only the bounce
	/// is tracked and the barrier's impact audio played.
	/// </summary>
	internal override void OnHitBarrier(Barrier trigger, RaycastHit hit)
	{
		base.OnHitBarrier(trigger, hit);

		if ((ProjectileState)this.CurrentState == ProjectileState.Overcharged || parent.powerups.ShieldEnabled)
        {
            TrackingManager.Track(TrackingManager.Type.BarrierBreaks);

            // Projectile breaks barrier
            trigger.Trigger(hit.point, Direction);
        }
		else
        {
            TrackingManager.Track(TrackingManager.Type.BarrierBounces);

            // Play bounce sound effect
            AudioManager.PlaySFXClip(trigger.impactBounceAudio);
		}
	}

	internal override void OnHitCheckpoint(Checkpoint trigger, RaycastHit hit)
	{
		base.OnHitCheckpoint(trigger, hit);
	}

	internal override void OnHitScriptingTrigger(LevelTriggerBase trigger, RaycastHit hit)
	{
		base.OnHitScriptingTrigger(trigger, hit);

		// Make sure we don't hit the trigger next frame
		if(trigger.isOneTime)
		{
			// Both the owner's controller and this projectile ignore the collider, and they do so
			// before the trigger fires.
			this.parent.Controller.IgnoreCollider(hit.collider);
			IgnoreCollider(hit.collider);
		}

		// Actually handle event
		trigger.Trigger();
	}

	internal override void OnHitChaser(LevelChaser trigger)
	{
		base.OnHitChaser(trigger);
	}

    /// <summary>
    /// Forwards both accessors to the base property unchanged.
    /// </summary>
    public override Vector3 Position
    {
        get
        {
            return base.Position;
        }
        set
        {
            base.Position = value;
        }
    }

    #region Debug
    /// <summary>
    /// Editor gizmo drawing the collision radius as a solid red sphere at the transform.
    /// </summary>
    private void OnDrawGizmos()
	{
		// Draw projectile's radius
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, radius);
	}
	#endregion
}
