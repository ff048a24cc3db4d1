/*
 * Casts a ray forward when the shoot flag is set, then logs which side of a hit box collider was
 * struck and that side's surface property. The object can face a target, and a gizmo draws the
 * ray's reach.
 */
using UnityEngine;

public class HitTester : MonoBehaviour
{
    public Transform target;
    public float lineLength = 5f;
    public bool shoot;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        //Set a rotation
        if (target != null)
        {
            // Re-aimed every frame, so the ray always points at the current target position.
            transform.LookAt(target, Vector3.up);
        }


        if (shoot)
        {
            RaycastHit hit;

            if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, lineLength))
            {
                Collider hitCollider = hit.collider;

                // Only box colliders are tested, since the side lookup assumes faces aligned with
                // the hit object's axes.
                if (hitCollider is UnityEngine.BoxCollider)
                {
                    TestSurfaceSide(hit, hitCollider);
                }
                
            }
            else
            {
                Debug.Log("Hit Nothing");
            }

            // Cleared after one cast, so setting shoot gives exactly one raycast and one log line.
            shoot = false;
        }
    }

    private void TestSurfaceSide(RaycastHit hit, Collider collider)
    {
        SurfaceProperties.SurfaceSides hitSide = SurfaceProperties.SurfaceSides.None;

        Vector3 hitNormal = hit.normal;
        Transform hitTransform = hit.transform;

        // Unity's Vector3 == is an approximate comparison, so a normal matches an axis only on a
        // flat face aligned with it. Hits on the forward and back faces leave the side as None.
        if (hitNormal == hitTransform.up)
        {
            hitSide = SurfaceProperties.SurfaceSides.Top;
        }
        if (hitNormal == -hitTransform.up)
        {
            hitSide = SurfaceProperties.SurfaceSides.Bottom;
        }
        if (hitNormal == hitTransform.right)
        {
            hitSide = SurfaceProperties.SurfaceSides.Right;
        }
        if (hitNormal == -hitTransform.right)
        {
            hitSide = SurfaceProperties.SurfaceSides.Left;
        }

        SurfaceProperties surfaceProperties = hit.collider.gameObject.GetComponent<SurfaceProperties>();

        string propertyName = string.Empty;
        if (surfaceProperties != null)
        {
            // The property is asked for the computed side even when that side is None.
            propertyName = surfaceProperties.GetProperties(hitSide).ToString();
        }
        
        Debug.Log("Hit side : " + hitSide.ToString() + " with property : " + propertyName);
    }



    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * lineLength);
    }
}
