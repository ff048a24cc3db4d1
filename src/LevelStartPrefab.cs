/*
 * Holds inspector references for the start of a level: geometry and side holders, level data, four
 * segment data assets and a debug test object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelStartPrefab : MonoBehaviour
{
    public GameObject GeometryHolder;
    public LevelData levelData;

    public Transform leftSideHolder;
    public Transform rightSideHolder;

    [Header("Segment Data")]
    public SegmentData bendData;
    public SegmentData oneSideSolidData;
    public SegmentData fieldRendererData;
    public SegmentData finishLineData;

    [Header("Debug")]
    public GameObject TestLevelObject;
    private bool isTest = false;

    void Awake()
    {
    }

    void Start()
    {
    }
}
