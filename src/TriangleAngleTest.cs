/*
 * Runs in the editor as well as in play mode, placing lineCenter at the midpoint of two points and
 * rotated to their direction. Target goes onto the perpendicular through that midpoint, half the
 * points' distance away.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TriangleAngleTest : MonoBehaviour
{
    public Transform linePoint1;
    public Transform linePoint2;
    public Transform lineCenter;
    public Transform target;
    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 center = (linePoint1.position + linePoint2.position) / 2f;
        float distance = Vector3.Distance(linePoint1.position, linePoint2.position);
        lineCenter.position = center;
        float angle = AngleBetweenVector3(linePoint1.position, linePoint2.position);
        lineCenter.eulerAngles = new Vector3(0, 0, angle);
        // Example: points (0,0) and (2,2) give center (1,1), angle 45 and radius 1.414. Angle 135
        // adds (-1,1), which puts target at (0,2).
        target.position = center + GetPosFromAngleAndRadius(angle + 90, distance * 0.5f);

    }

    float AngleBetweenVector3(Vector3 vec1, Vector3 vec2)
    {
        Vector3 vec = vec2 - vec1;
        // Vector3.Angle is unsigned (0 to 180), so the sign comes from whether the second point
        // lies below the first.
        float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
        return Vector3.Angle(Vector3.right, vec) * sign;
    }

    Vector3 GetPosFromAngleAndRadius(float angle, float radius)
    {
        float radians = angle * Mathf.Deg2Rad;
        float x = Mathf.Cos(radians);
        float y = Mathf.Sin(radians);
        Vector3 posOnCircle = new Vector3(x, y, 0) * radius;
        return posOnCircle;
    }
}
