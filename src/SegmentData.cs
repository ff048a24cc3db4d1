/*
 * Describes one placeable level segment: its model and icon, collider choice, placement offsets,
 * and stretch settings with vertex UV index groups.
 */
using UnityEngine;

public class SegmentData : ScriptableObject
{
    /// <summary>
    /// Hidden from the Inspector, so it is set by code rather than by hand.
    /// </summary>
    [HideInInspector]
    public string dataName;
    public GameObject segmentModel;
    public Texture icon;

    public bool isStatic = true;

    public bool isPrefab;

    public bool haveMeshCollider;
    public Mesh colliderMesh;

    /// <summary>
    /// Both moveOffset and stretchMultiplier default to 1, while startRotation starts at zero.
    /// </summary>
    public float moveOffset=1f;
    public Vector3 startPositionOffset = Vector3.zero;
    public float startRotation;
    [HideInInspector]
    public bool TextureFixed;

    public bool stretchable;
    public float stretchMultiplier=1;
    /// <summary>
    /// Groups of UV indexes for unmovable, left, top, right and bottom, kept as plain arrays of
    /// indexes.
    /// </summary>
    public int[] unmovableUvIndexes;
    public int[] leftUvIndexes;
    public int[] topUvIndexes;
    public int[] rightUvIndexes;
    public int[] bottomUvIndexes;

}
