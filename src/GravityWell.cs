/*
 * Each frame it finds Projectile-tagged colliders inside a masked sphere and sets their
 * ProjectileBase outsideInfluence toward the centre. The force falls off linearly with distance,
 * and a gizmo shows the radius.
 */
using UnityEngine;

public class GravityWell : MonoBehaviour {

    public bool isEnabled = true;

    public float radius = 3f;
    [SerializeField]
    private LayerMask influenceMask;

    public float force = 2f;

    private void Update()
    {
        if (isEnabled)
        {
            Collider[] foundColliders = Physics.OverlapSphere(transform.position, radius, influenceMask);

            foreach (Collider c in foundColliders)
            {
                if (c.tag == "Projectile")
                {
                    // The ProjectileBase may sit on the collider's object or on any parent.
                    ProjectileBase target = c.gameObject.GetComponentInParent<ProjectileBase>();

                    if (target != null)
                    {
                        Vector3 direction = (transform.position - c.transform.position).normalized;
                        float distance = Vector3.Distance(transform.position, c.transform.position);
                        // With force 2, radius 3 and distance 1.5, the scale is 1; distance is
                        // measured to the collider's transform, which can lie beyond the radius
                        // for large colliders, making the value negative.
                        float forceScale = force * (1f - distance / radius);

                        // The value is overwritten rather than added, so when several colliders or
                        // wells act on one projectile, the last write wins.
                        target.outsideInfluence = direction * forceScale;
                    }
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.grey;
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
