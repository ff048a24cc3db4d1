/*
 * Scoring surface. Awake computes an offset to the top of its box collider, which the editor draws
 * as a red sphere of perfectRadius.
 */
using UnityEngine;

public class TargetSurface : InteractableSurface
{
    public int perfectScore = 10000;
    public int maxScore = 5000;
    public float perfectRadius = 0.5f;
    private Vector3 center;

    void Awake()
    {
        BoxCollider collider = GetComponent<BoxCollider>();
        // Local collider center plus half the world bounds height along the object's up axis.
        center = collider.center + transform.up * collider.bounds.extents.y;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + center, perfectRadius);
    }
}
