/*
 * Scrolls the main texture of one of the renderer's materials over time and can refresh global
 * illumination each frame.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    public Vector2 colorTiling = new Vector2(1, 1);
    public Vector2 colorOffset = new Vector2(0, 0);
    public int materialIndex = 0;
    public bool updateGI;

    public Material material
    {
        get
        {
            return mat;
        }
    }

    Renderer rend;
    Material mat;

    // Use this for initialization
    void Start()
    {
        rend = GetComponent<Renderer>();

        // Only 1 will be used
        mat = rend.materials[materialIndex];
    }

    void Update()
    {
        if (colorOffset.x != 0 || colorOffset.y != 0)
        {
            // The offset is elapsed time times the speed: colorOffset.x 0.5 at 4 seconds gives an
            // offset of 2.0.
            Vector2 offset = new Vector2(Time.time * colorOffset.x, Time.time * colorOffset.y);
            mat.SetTextureOffset("_MainTex", offset);
            if (updateGI)
            {
                rend.UpdateGIMaterials();
            }
        }
    }
}
