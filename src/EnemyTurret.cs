/*
 * Runs a fixed turret with a single Idle state that charges a laser while a ray from its muzzle
 * hits the player and fires when the charge reaches aimingSpeed.
 */
using UnityEngine;

public class EnemyTurret : EnemyBase {
    public enum TurretState { Idle }

    public Transform muzzle;
    public LaserOld laser;
    public ParticleSystem muzzleFlash;
    public ParticleSystem chargingEffect;

    public float firingRange = 5f;
    public float aimingSpeed = 3f;

    private bool playerInSight;
    private float aimTimer;
    private float distanceToPlayer;

    private void Start() {
        currentState = TurretState.Idle;
    }

    private void Fire() {
        Debug.Log("Firing!");
        aimTimer = 0f;
        muzzleFlash.Emit(10);

        if (chargingEffect.isPlaying) {
            chargingEffect.Stop();
        }
    }

    private void Idle_Update() {
        playerInSight = false;
        RaycastHit rayHit;

        // The ray tests all layers, so any collider in front of the player blocks sight.
        if (Physics.Raycast(new Ray(muzzle.position, muzzle.forward), out rayHit, firingRange)) {
            if (rayHit.collider.tag == "Player") {
                distanceToPlayer = Vector3.Distance(laser.GetPosition(false), rayHit.point);
                playerInSight = true;
            }
        }

        if (playerInSight) {
            aimTimer += 1 * Time.deltaTime;

            if (!chargingEffect.isPlaying) {
                chargingEffect.Play();
            }

            // Distance 5, aimingSpeed 3 and aimTimer 1.5 give length 2.5.
            laser.SetLength(distanceToPlayer * (aimTimer / aimingSpeed));

            if (aimTimer >= aimingSpeed) {
                Fire();
            }
        } else {
            // The charge drains at twice its fill rate, so 2 seconds of charge are gone after 1
            // second out of sight, and the laser shrinks with it.
            if (aimTimer > 0) { aimTimer -= 2 * Time.deltaTime; }

            laser.SetLength(distanceToPlayer * (aimTimer / aimingSpeed));

            if (chargingEffect.isPlaying) {
                chargingEffect.Stop();
            }
        }
    }

    void OnDrawGizmosSelected() {
        if (muzzle) {
            Gizmos.color = Color.white;

            // Red when the last update saw the player.
            if (playerInSight) {
                Gizmos.color = Color.red;
            }

            Gizmos.DrawLine(muzzle.position, muzzle.position + muzzle.forward * firingRange);
        }
    }
}
