/*
 * Static vector helpers that project vectors and points onto planes and lines, snap a direction to
 * fixed angle steps measured from world up, and evaluate sine easing curves. The projection
 * methods assume unit-length normals and directions, and no method holds any state.
 */
using System;
using UnityEngine;

public class MathUtils
{
    public const float TWO_PI  = 6.28318548f;
    public const float HALF_PI = 1.57079637f;

    /// <summary>
    /// Removes the component along planeNormal; the result lies in the plane only if planeNormal
    /// has length 1.
    /// </summary>
    public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
    {
        return vector - (Vector3.Dot(vector, planeNormal) * planeNormal);
    }

    public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        // Negating the signed distance gives the offset that moves the point back onto the plane
        // along its normal.
        float distance = SignedDistancePlanePoint(planeNormal, planePoint, point);
        distance *= -1;
        Vector3 translationVector = SetVectorLength(planeNormal, distance);
        return point + translationVector;
    }

    public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
    {
        //get vector from point on line to point in space
        Vector3 linePointToPoint = point - linePoint;

        // t is the distance along the line only when lineVec has length 1.
        float t = Vector3.Dot(linePointToPoint, lineVec);

        return linePoint + lineVec * t;
    }

    public static float SignedDistancePlanePoint(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        return Vector3.Dot(planeNormal, point - planePoint);
    }

    public static Vector3 SetVectorLength(Vector3 vector, float size)
    {
        //normalize the vector
        Vector3 vectorNormalized = Vector3.Normalize(vector);

        //scale the vector
        Vector3 result = vectorNormalized * (size);

        return result;
    }

    public static Vector3 SnapToAngle(Vector3 vector, float snapAngle)
    {
        float angle = Vector3.Angle(vector, Vector3.up);

        if (angle < snapAngle / 2f) // Cull to the north pole
            return Vector3.up * vector.magnitude;

        if (angle > 180f - snapAngle / 2f) // Cull to the south pole
            return Vector3.down * vector.magnitude;

        // Rounds the polar angle to the nearest step. For example, snapAngle 30 and angle 40 give
        // t 1 and deltaAngle -10, and rotating by -10 about up × vector tilts the vector toward up
        // while keeping its length.
        float t = Mathf.Round(angle / snapAngle);
        float deltaAngle = (t * snapAngle) - angle;

        var axis = Vector3.Cross(Vector3.up, vector);
        var q = Quaternion.AngleAxis(deltaAngle, axis);
        return q * vector;
    }

    public static float EaseInOutSine(float time, float start, float change, float duration)
    {
        // Returns start at time 0 and start + change when time equals duration.
        return -change / 2 * (Mathf.Cos((float) Math.PI * time / duration) - 1) + start;
    }

    public static float EaseOutSine(float time, float start, float change, float duration)
    {
        return change * Mathf.Sin(time / duration * HALF_PI) + start;
    }
}
