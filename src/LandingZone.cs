/*
 * Level trigger whose Trigger only logs a message; in the editor it draws a grey cube over its
 * first collider when that collider is a BoxCollider.
 */
using UnityEngine;

public class LandingZone : LevelTriggerBase {

    public GameObject triggerEffect;
    public Transform landingPoint;

    public override void Trigger(Vector3 point, Vector3 direction)
    {
        Debug.Log("Hit checkpoint!");
    }

    private void OnDrawGizmos()
    {
        if (colliders[0] != null && colliders[0] is BoxCollider)
        {
            Gizmos.color = Color.grey;

            // draw cube
            BoxCollider collider = colliders[0] as BoxCollider;
            // The cube is placed at the object's position plus the collider centre, using the
            // collider's own size.
            Gizmos.DrawCube(transform.position + collider.center, collider.size);
        }
    }
}
