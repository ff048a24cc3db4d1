/*
 * Lets a UI element accept a canvas raycast only where the pointer falls inside its own 2D
 * collider, so hits on the rest of its rectangle are rejected.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    public bool debugLog = false;
    private Collider2D myCollider;
    private RectTransform rectTransform;

    void Awake()
    {
        myCollider = GetComponent<Collider2D>();
        rectTransform = GetComponent<RectTransform>();
    }

    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        Vector3 worldPoint = Vector3.zero;
        // Projects the screen point onto the rectangle's plane. If that fails, the result stays
        // false and the collider is never queried.
        bool valid = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPoint);
        if (debugLog)
        {
            Debug.Log("worldPoint : " + worldPoint);
        }
        if (valid)
        {
            valid = myCollider.OverlapPoint(worldPoint);

        }
        if (debugLog)
        {
            Debug.Log("IsInside : " + valid + " Collider : " + myCollider.GetType());
        }
        return valid;
    }
}
