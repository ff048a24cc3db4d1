/*
 * Positions a UI marker for player input. It can place the marker from a world point, stretch a
 * line between two screen points, and turn a direction arrow. Visibility is stored in the
 * CanvasGroup alpha, and SetLine returns early while the marker is hidden, so Visible must be true
 * before line updates take effect. Awake caches both components, and every other member depends on
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InputMarker : MonoBehaviour
{
    CanvasGroup canvasGroup;
    
    [SerializeField]
    RectTransform directionMarker;
    public RectTransform line;
    RectTransform rectTransform;

    public float lineOffset = 13f;
    public float lineWidth = 6f;

	// Use this for initialization
	void Awake ()
    {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetPosition(Vector3 position)
    {
        rectTransform.anchoredPosition = UIManager.WorldToUI(position);
    }

    public void SetLine(Vector3 start, Vector3 end)
    {
        if (!Visible)
        {
            return;
        }
        Vector3 start_UI = UIManager.ScreenToUI(start);
        Vector3 end_UI = UIManager.ScreenToUI(end);

        Vector3 dir = end_UI - start_UI;

        rectTransform.anchoredPosition = start_UI;

        float magnitude = dir.magnitude;
        line.sizeDelta = new Vector2(magnitude, lineWidth);
        // The pivot x of -lineOffset/magnitude puts the pivot outside the line's left edge, at the
        // marker's centre. For example, offset 13 and length 130 give a pivot x of -0.1, so the
        // line spans 13 to 143 units from the start point along its direction.
        line.pivot = new Vector2(-lineOffset / magnitude, 0.5f);
        line.anchoredPosition = Vector2.zero;
        // Atan2 gives the angle in radians, and this converts it to degrees. The line rotates
        // about its pivot, so it points from start toward end.
        float angle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
        line.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void SetDirection(Vector3 direction)
    {
        // Adds 90 degrees to the Atan2 angle. For example, direction (1,0) gives 90 and direction
        // (0,1) gives 180.
        float angle = Mathf.Atan2(direction.y, direction.x) * 180 / Mathf.PI + 90f;
        directionMarker.localEulerAngles = new Vector3(0, 0, angle);
    }

    public void UpdateDirection(Vector3 fromPosition, Vector3 toPosition)
    {
        // Does the same calculation as SetDirection, using the difference toPosition minus
        // fromPosition.
        float angle = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x) * 180 / Mathf.PI + 90f;
        directionMarker.localEulerAngles = new Vector3(0, 0, angle);
    }

    public bool Visible
    {
        get
        {
            return canvasGroup.alpha > 0f;
        }
        set
        {
            if (value)
            {
                canvasGroup.alpha = 1f;
            }
            else
            {
                canvasGroup.alpha = 0f;
                // Hiding also shrinks the line to zero size.
                line.sizeDelta = Vector2.zero;
            }
        }
    }
}
