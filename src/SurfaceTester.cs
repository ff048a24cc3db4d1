/*
 * Editor probe. On each gizmo pass it casts a ray forward from this object, and when the hit
 * collider has SurfaceProperties it stores the local point, side, corner flag and both side widths
 * in public fields. It draws the widths as blue and green lines along the face.
 */
using UnityEngine;

public class SurfaceTester : MonoBehaviour {

    public bool drawRay;
    public bool drawNormal;
    public float rayDistance = 5f;

    [Header("Returned values")]
    public float leftWidth;
    public float rightWidth;
    public bool hitCorner;
    public SurfaceProperties.SurfaceSides side;
    public Vector3 localPoint;

    void OnDrawGizmos()
    {
        if(drawRay)
        {
            Gizmos.DrawLine(transform.position, transform.position + transform.forward * rayDistance);
        }

        RaycastHit h;
        // The raycast and field updates happen whether or not drawRay is set.
        if (Physics.Raycast(transform.position, transform.forward, out h, rayDistance))
        {
            SurfaceProperties s = h.collider.GetComponent<SurfaceProperties>();

            if (s)
            {
                localPoint = s.GetLocalPoint(h.point);
                side = s.GetSide(h.normal);

                // dir lies across the face, perpendicular to the normal. It uses the collider's
                // forward axis for the four edge sides and its right axis for Front and Back. For
                // None it stays zero, so the width lines have no length.
                Vector3 dir = Vector3.zero;
                switch (side)
                {                   
                    case SurfaceProperties.SurfaceSides.Left:
                    case SurfaceProperties.SurfaceSides.Right:
                        dir = Vector3.Cross(h.normal, s.surfaceCollider.transform.forward);
                        break;

                    case SurfaceProperties.SurfaceSides.Top:
                    case SurfaceProperties.SurfaceSides.Bottom:
                        dir = Vector3.Cross(h.normal, s.surfaceCollider.transform.forward);
                        break;

                    case SurfaceProperties.SurfaceSides.Front:
                    case SurfaceProperties.SurfaceSides.Back:
                        dir = Vector3.Cross(h.normal, s.surfaceCollider.transform.right);
                        break;
                }

                // For non-box colliders GetSideWidth returns zeros, so both lines collapse onto
                // the hit point.
                float[] widths = s.GetSideWidth(side, s.GetLocalPoint(h.point));

                Gizmos.color = Color.blue;
                // Blue runs against dir for width[0], and green runs along dir for width[1].
                Gizmos.DrawLine(h.point, h.point - dir * widths[0]);
                Gizmos.color = Color.green;
                Gizmos.DrawLine(h.point, h.point + dir * widths[1]);

                if(drawNormal)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawLine(h.point, h.point + h.normal);
                }

                hitCorner = s.IsCorner(h.normal);
                leftWidth = widths[0];
                rightWidth = widths[1];
            }
        }
    }

    
}
