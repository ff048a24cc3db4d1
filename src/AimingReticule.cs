/*
 * Draws a two-point aiming line with a LineRenderer and keeps the points so the editor can show
 * them as gizmos. SetDirection rebuilds and shows the line, and Destroy hides it until the next
 * SetDirection call.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimingReticule : MonoBehaviour
{
    [SerializeField] LineRenderer lineRenderer;
    private List<Vector3> linePositions = new List<Vector3>();

    void Awake()
    {
        // Falls back to a LineRenderer on this GameObject when none was assigned in the Inspector.
        if (!lineRenderer)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }
    }

    public void SetDirection(Vector3 direction, float distance, float radius = 0.2f)
    {
        float circleRadius = 0f;
        float offset = 1.0f;
        // The start is pushed out along the unnormalized direction, while the end lies exactly
        // distance beyond it: from the origin, direction (2,0,0) and distance 5 give (2,0,0) to
        // (7,0,0).
        Vector3 startPosition = transform.position + (direction) * offset;
        Vector3 directionNormalized = direction.normalized;

        linePositions.Clear();
        linePositions.Add(startPosition);
        linePositions.Add(startPosition + (directionNormalized * (distance - circleRadius)));

        lineRenderer.gameObject.SetActive(true);
        lineRenderer.SetVertexCount(linePositions.Count);
        lineRenderer.SetPositions(linePositions.ToArray());
    }

    public void Destroy()
    {
        lineRenderer.gameObject.SetActive(false);
    }

    void OnDrawGizmos()
    {
        foreach (Vector3 pos in linePositions)
        {
            Gizmos.DrawWireSphere(pos, 0.2f);
        }
    }
}
