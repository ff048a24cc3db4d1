using UnityEngine;

/// <summary>
/// This class can be used to help testing visual meshes. 
/// It can display tangent space, uv position, vertex colors, positions and indices.
/// Press Run and check the Scene View for debugging.
/// </summary>
public class VectorDebugger : MonoBehaviour
{
    /// <summary>
    /// Choices for what to show on the mesh in the Scene View.
    /// </summary>
    public enum DisplayType
    {
        verticeIndex = 00,
        verticePosition,
        verticeColor,
        UVposition,
        TangentSpace,
    }

    public enum DisplayNormals
    {
        none = 00,
        all,
        front,
        back,
        top,
        bottom,
        left,
        right
    }

    public DisplayType displayType;
    public DisplayNormals displayVerts;
    public float distanceOffset = 0.05f;

    private MeshFilter meshFilter;
}
