using UnityEngine;

// Usage
// Create new GameObject
// Send in GO = and the difference from where the ruler is ON the object

[ExecuteInEditMode]
public class Ruler : MonoBehaviour
{
    /// <summary>
    /// In play mode this object is hidden at start, so it acts only as an edit-time size reference.
    /// </summary>
    public GameObject sizeGeometry = null;
    
    /// <summary>
    /// Offsets for guide lines; the default shows five vertical positions.
    /// </summary>
    public float[] verticalLines = new float[] { -0.5f, 0, 7.5f, 15, 15.5f };
    public Color verticalColor = Color.green;
    public float height = 25;

    public float[] horizontalLines = new float[1];
    public Color horizontalColor = Color.red;
    public float zOffset = -1;

    void Start()
    {
        // Make sure it's not visible.
        if (Application.isPlaying && gameObject.activeInHierarchy)
        {
            if (sizeGeometry != null)
            {
                sizeGeometry.SetActive(false);
            }
        }
    }
}
