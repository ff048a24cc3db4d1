/*
 * Moves one dot of a chain along a polyline, pushing it forward one spacing over a fixed frame
 * count and then snapping it back, so evenly spaced dots read as a continuous flow. UpdatePoints
 * gives it the path, and UpdateAngleOffset finds the segment its slot falls on. Each frame, Update
 * moves it and passes the graphics its share of the path for fading and scaling.
 */
using UnityEngine;

public class MovingDot : MonoBehaviour
{
    [Tooltip("The Graphics Component")]
    public MovingDotGraphics graphics;

    private Vector3[] currPoints;
    private Vector3 angleOffset;
    private Vector3 currAngleOffset;
    private Vector3 nextAngleOffset;

    private float totalLineLength;
    private int frameCnt;
    private int frameCntLimit;

    private int currentTargetIndex;
    private int indexOffset;
    private float cntLimitOffset;

    private float startPercentage;
    private float endPercentageOffset;

    private bool havePoints;

    private bool hideAfterReachedLimit;
    private bool dotGraphicsHidden;

    public Vector3 scale = Vector3.one;

    private int m_index = -1;
    private float m_speed = 10;
    private float m_distanceBetweenDots = 0.1f;

    /// <summary>
    /// If a dot is no longer needed, pause it until it is reassigned another path
    /// </summary>
    private bool isActive = true;
    /// <summary>
    /// Temp radius (cached)
    /// </summary>
    private Vector3 t_radiusOffset = Vector3.zero;

    public void Init(int index, Transform parent, float distanceBetweenDots, float speed, AnimationCurve curve)
    {
        m_index = index;
        m_speed = speed;
        m_distanceBetweenDots = distanceBetweenDots;

        // speed is the fraction of one spacing covered per frame, so speed 0.1 gives a 10 frame
        // cycle.
        frameCntLimit = Mathf.RoundToInt(1 / m_speed);

        transform.SetParent(parent);
        transform.localEulerAngles = Vector3.zero;
        transform.localPosition = Vector3.zero;

        transform.localScale = scale;

        graphics.SetCurve(curve);

        name = "Dot_" + index;

        // Hide also clears isActive, so the dot stays idle until UpdatePoints receives a non-empty
        // path.
        Hide();

        dotGraphicsHidden = true;
        graphics.Hide();
    }

    /// <summary>
    /// Returns how far this dot overshoots its segment end when a later segment exists, else 0; the
    /// tool hands that value on as radiusOffset for later dots.
    /// </summary>
    public float UpdatePoints(Vector3[] points, float radiusOffset, float totalLength, int newFrameCnt = -1)
    {
        if (newFrameCnt > -1)
        {
            frameCnt = newFrameCnt;
        }

        totalLineLength = totalLength;

        float returnVal = 0;

        currPoints = points;

        if (currPoints != null && currPoints.Length > 0)
        {
            havePoints = true;

            dotGraphicsHidden = true;
            graphics.Hide();

            returnVal = UpdateAngleOffset(radiusOffset);

            Show();
        }
        else
        {
            havePoints = false;

            Hide();
        }

        return returnVal;
    }

    public void Show()
    {
        gameObject.SetActive(true);

    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isActive = false;
    }

    private void Update()
    {
        if (isActive && havePoints)
        {
            UpdatePosition();
        }

        frameCnt++;

        // Share of the whole path at the dot's current point in the cycle, capped at 1; e.g. slot
        // start 0.4 plus 0.1 times 5 of 10 frames gives 0.45.
        graphics.SetPercentage(Mathf.Min(startPercentage + endPercentageOffset * ((frameCnt * 1f) / (frameCntLimit * 1f)), 1));

        if (frameCnt >= frameCntLimit)
        {
            frameCnt = 0;
        }
    }

    private void UpdatePosition()
    {
        int targetIndexOffset = 0;

        int _cntLimOffset = 0;

        int _indexOffset = indexOffset;

        Vector3 _radiusOffset = t_radiusOffset;

        // cntLimitOffset is non-zero only when the cycle runs past the segment end. The switch
        // frame is frameCntLimit * (1 - cntLimitOffset), e.g. 10 frames and 0.6 give frame 4.
        if (cntLimitOffset != 0)
        {
            if (frameCnt >= Mathf.RoundToInt(frameCntLimit * (1f - cntLimitOffset)))
            {
                // Past the last segment there is nothing to turn onto, so the graphic is hidden
                // until the cycle restarts.
                if (hideAfterReachedLimit)
                {
                    if (!dotGraphicsHidden)
                    {
                        dotGraphicsHidden = true;
                        graphics.Hide();
                    }
                }
                else
                {
                    // Continue from the next point along the next segment, measuring progress from
                    // the switch frame.
                    _cntLimOffset = Mathf.RoundToInt(frameCntLimit * (1f - cntLimitOffset));
                    targetIndexOffset = 1;
                    _indexOffset = 0;

                    angleOffset = nextAngleOffset;
                    _radiusOffset = Vector3.zero;
                }
            }
            else if ((angleOffset != currAngleOffset || dotGraphicsHidden))
            {
                dotGraphicsHidden = false;

                graphics.Show();

                _cntLimOffset = 0;
                targetIndexOffset = 0;
                _indexOffset = indexOffset;

                angleOffset = currAngleOffset;
                _radiusOffset = t_radiusOffset;
            }
        }

        // Segment start, plus any radius offset, plus whole spacings to the slot, plus the
        // fraction frameCnt * speed of one spacing.
        transform.position = currPoints[currentTargetIndex + targetIndexOffset] + _radiusOffset + ((angleOffset * _indexOffset) + (angleOffset * (((frameCnt - _cntLimOffset) * m_speed))));
    }

    private float UpdateAngleOffset(float radiusOffset)
    {
        Vector3 point0 = Vector3.zero;
        Vector3 point1 = Vector3.zero;

        float totalLength = 0;

        // The slot's distance from the path start; e.g. index 2 with spacing 0.5 gives 1.0.
        float checkLength = (float)m_index * m_distanceBetweenDots;

        int lastIndex = currPoints.Length;

        cntLimitOffset = 0;

        float segLength = 0;

        t_radiusOffset = Vector3.zero;
        nextAngleOffset = Vector3.zero;

        hideAfterReachedLimit = false;

        isActive = true;

        float returnVal = 0;

        for (int i = 0; i < lastIndex - 1; i++)
        {
            currentTargetIndex = i;

            point0 = currPoints[currentTargetIndex];
            point1 = currPoints[currentTargetIndex + 1];

            segLength = Vector3.Distance(point0, point1);

            totalLength += segLength;

            // The slot starts on this segment. If the slot plus one spacing also fits, the dot
            // never leaves it.
            if (checkLength < totalLength)
            {
                if (checkLength + m_distanceBetweenDots < totalLength)
                {
                    //We reached a point where the dot reached target, without looping around
                    break;
                }

                // This is the share of the spacing lying past the segment end. With segments 1.2
                // then 1, slot 1.0 and spacing 0.5, it is (1.5 - 1.2) / 0.5 = 0.6, and the
                // overshoot is 0.3.
                cntLimitOffset = ((checkLength + m_distanceBetweenDots) - totalLength) / m_distanceBetweenDots;

                if (currentTargetIndex + 2 <= lastIndex - 1)
                {
                    nextAngleOffset = GetOffsetBetweenPointsFromRadius(currPoints[currentTargetIndex + 1], currPoints[currentTargetIndex + 2], m_distanceBetweenDots);
                    returnVal = checkLength + m_distanceBetweenDots - totalLength;
                }
                else
                {
                    hideAfterReachedLimit = true;
                }
                break;
            }
            else
            {
                // The slot lies beyond the whole path, so this dot is deactivated.
                if (currentTargetIndex == lastIndex - 2)
                {
                    isActive = false;
                    break;
                }
            }
        }

        // Whole spacings from the current segment's start to the slot; in the example above (1.0 -
        // 0) / 0.5 = 2.
        indexOffset = Mathf.FloorToInt((m_index * m_distanceBetweenDots - (totalLength - segLength)) / m_distanceBetweenDots);

        // When indexOffset differs from the index, the dot is shifted along this segment by the
        // carried radius offset.
        if(m_index != indexOffset)
        {
            t_radiusOffset = GetOffsetBetweenPointsFromRadius(point0, point1, radiusOffset);
        }

        currAngleOffset = GetOffsetBetweenPointsFromRadius(point0, point1, m_distanceBetweenDots);
        angleOffset = currAngleOffset;

        startPercentage = (m_index * m_distanceBetweenDots) / totalLineLength;
        endPercentageOffset = m_distanceBetweenDots / totalLineLength;

        if (isActive)
        {
            dotGraphicsHidden = false;
            graphics.Show();
            UpdatePosition();
        }
        else
        {
            dotGraphicsHidden = true;
            graphics.Hide();
        }

        return returnVal;
    }

    /// <summary>
    /// Returns a vector of length radius pointing from point0 toward point1, using only x and y.
    /// </summary>
    private Vector3 GetOffsetBetweenPointsFromRadius(Vector3 point0, Vector3 point1, float radius)
    {
        float angle = Mathf.Atan2(point1.y - point0.y, point1.x - point0.x) * 180 / Mathf.PI;

        float newX = (float)(radius * Mathf.Cos(angle * Mathf.PI / 180));
        float newZ = (float)(radius * Mathf.Sin(angle * Mathf.PI / 180));

        return new Vector3(newX, newZ, 0);
    }
}
