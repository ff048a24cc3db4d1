/*
 * Owns a pool of MovingDot objects and lays them along a polyline. UpdatePoints measures the path,
 * grows the pool to one dot per spacing, and hands the path and the tool's frame counter to the
 * dots it needs. It hides the rest, so surplus dots are kept rather than destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MovingDotsTool : MonoBehaviour
{
    public GameObject dotPrefab;

    [Tooltip("This will be sent to the dots. The dots can then use it to animate itself")]
    public AnimationCurve animationCurve;

    private int frameCnt;
    private int frameCntLimit;

    [Tooltip("How many dots will be created at startup")]
    public int startDotCount = 10;
    [Tooltip("The distance between the dots")]
    public float distanceBetweenDots = .5f;
    [Tooltip("How fast will the dots animate")]
    public float speed = 1;

    private List<MovingDot> dots = new List<MovingDot>();

    [Header("Debug")]
    [Tooltip("Should gizmos be drawn in editor?")]
    public bool drawGizmos = true;
    public class DebugDotInfo
    {
        public Vector3 m_position;
        public int index;
        public string debugText;
        public Color color = Color.red;
    }
    private List<DebugDotInfo> debugDotInfo = new List<DebugDotInfo>();

    private void Start()
    {
        // This is the same cycle length each dot computes, so the counter passed in UpdatePoints
        // stays in phase with the dots.
        frameCntLimit = Mathf.RoundToInt(1 / speed);

        AddDotsToPool(startDotCount);
    }

    private void Update()
    {
        frameCnt++;

        if (frameCnt >= frameCntLimit)
        {
            frameCnt = 0;
        }
    }

    public void UpdatePoints(Vector3[] points, Func<float, Color> colorCallback = null)
    {
        int i;
        int cnt = points.Length;
        Vector3 pnt;
        DebugDotInfo info;

        debugDotInfo.Clear();

        float totalLength = GetTotalLength(points);

        // One dot per spacing, rounded up; a 2.2 long path with spacing 0.5 needs 5.
        int dotCnt =  Mathf.CeilToInt(totalLength / distanceBetweenDots);

        if (dotCnt > dots.Count)
        {
            // The argument is the target total, not the number to add.
            AddDotsToPool(dotCnt);
        }

        // Records each input point with its index as a label for debug drawing.
        if (drawGizmos)
        {
            for (i = 0; i < cnt; i++)
            {
                pnt = points[i];

                info = new DebugDotInfo();
                info.m_position = pnt;
                info.index = i;
                info.debugText = info.index.ToString();

                debugDotInfo.Add(info);
            }
        }

        float radiusOffset = 0;

        for (int i2 = dots.Count, j = 0; j < i2; j++)
        {
            MovingDot dot = dots[j];

            if(j < dotCnt)
            {
                // A dot that overshoots onto a next segment returns the overshoot. That value
                // becomes the radius offset for the dots after it until another non-zero value
                // replaces it.
                float valReturned = dot.UpdatePoints(points, radiusOffset, totalLength, frameCnt);
                if(valReturned != 0)
                {
                    radiusOffset = valReturned;
                }
            }
            else
            {
                dot.Hide();
            }
        }
    }

    private void AddDotsToPool(int cnt)
    {
        // Starting at the current count keeps indexes unique and contiguous, which the dots use to
        // find their slot on the path.
        for (int i = dots.Count; i < cnt; i++)
        {
            GameObject obj = Instantiate(dotPrefab);

            MovingDot newDot = obj.GetComponent<MovingDot>();
            newDot.Init(i, transform, distanceBetweenDots, speed, animationCurve);
            dots.Add(newDot);
        }
    }

    private float GetTotalLength(Vector3[] points)
    {
        float total = 0;

        for (int a = points.Length -1, i = 0; i < a; i++)
        {
            Vector3 p0 = points[i];
            Vector3 p1 = points[i + 1];

            total += Vector3.Distance(p0, p1);
        }

        return total;
    }

    private void OnDrawGizmos()
    {
    }
}
