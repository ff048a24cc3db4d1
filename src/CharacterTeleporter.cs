/*
 * Shows an aiming reticule and, on launch, spawns one projectile from the prefab at this object's
 * position, keeping it for position queries and removal.
 */
using UnityEngine;

public class CharacterTeleporter : MonoBehaviour {
    [SerializeField]
    private GameObject projectilePrefab;

    [SerializeField]
    private AimingReticule aimingReticule;

    private ProjectileBase currentProjectile;

    public float lineLength = 5f;
    public float force = 15f;

    public void SetAim(Vector3 direction) {
        if (aimingReticule) {
            aimingReticule.SetDirection(direction, lineLength, 0.2f);
        }
    }

    public void LaunchProjectile(Vector3 direction) {
        // A zero direction launches nothing and keeps the reticule.
        if (direction != Vector3.zero) {
            GameObject newProjectileGO = Instantiate(projectilePrefab, transform.position, Quaternion.identity) as GameObject;
            currentProjectile = newProjectileGO.GetComponent<ProjectileBase>() as ProjectileBase;
            aimingReticule.Destroy();
        }
    }

    public void DestroyProjectile() {
        if (currentProjectile) {
            currentProjectile.Destroy(true);
        }
    }

    public Vector3 GetProjectilePosition() {
        // Vector3.zero is also what a projectile at the origin would return.
        if (currentProjectile != null) {
            return currentProjectile.transform.position;
        }

        return Vector3.zero;
    }

    public bool HasProjectile() {
        // Unity's overloaded null comparison also treats a destroyed projectile as absent.
        if (currentProjectile != null) {
            return true;
        } else {
            return false;
        }
    }
}
