/*
 * Replays a projectile from its parent's recorded frame data instead of simulating it. While the
 * parent's recording is playing and has a current frame, Position and Direction read from that
 * frame; otherwise they fall back to the base values. During play, each late fixed update moves
 * the transform to that position. The per-state updates and hit handlers are empty, so recorded
 * data alone drives the projectile.
 */
using UnityEngine;

public class MIMGhostProjectile : MIMProjectileBase {
    #region FSM Global methods

    protected override void LateGlobalFixedUpdate() {
        if (GameManager.GameState == GameManager.State.Playing) {
            transform.position = Position;
            // Spin is scaled by the fixed time step, so rotation is a rate per second rather than
            // per tick.
            projectileMesh.transform.Rotate(rotation * fixedDeltaTime);
        }
    }

    #endregion

    #region FSM State methods

    protected override void Travelling_FixedUpdate() { /* Nothing to do here */ }

    protected override void Overcharged_FixedUpdate() { /* Nothing to do here */ }

    protected override void Stunned_FixedUpdate() { /* Nothing to do here */ }

    #endregion

    #region Public Interface

    public override Vector3 Position {
        get {
            if (parent.Recording.State == Lorviro.Recording.RecordingData.RecordingState.Playing && parent.currentFrameData != null) {
                Vector2 projPos = parent.currentFrameData.ProjectilePosition;
                // Only x and y come from the recording, and z is kept from the base Position; for
                // example, recorded (3, 4) with base z 2 gives (3, 4, 2).
                return new Vector3(projPos.x, parent.currentFrameData.ProjectilePosition.y, base.Position.z);
            } else
                return base.Position;
        }
        set {
            base.Position = value;
        }
    }

    public override Vector3 Direction {
        get {
            if (parent.Recording.State == Lorviro.Recording.RecordingData.RecordingState.Playing && parent.currentFrameData != null) {
                return parent.currentFrameData.ProjectileDirection;
            } else
                return base.Direction;
        }
        protected set {
            base.Direction = value;
        }
    }

    #endregion

    #region Event Handling: Collectible

    internal override void OnHitMine(Mine trigger, RaycastHit hit) { /* Nothing to do here */ }

    #endregion

    #region Event Handling: Obstacles

    internal override void OnHitLaser(Laser trigger, RaycastHit hit) { /* Nothing to do here */ }

    #endregion

    #region Event Handling: World

    internal override void OnHitBoost(BoostLane trigger, RaycastHit hit) { /* Nothing to do here */ }

    internal override void OnHitBarrier(Barrier trigger, RaycastHit hit) { /* Nothing to do here */ }

    #endregion
}
