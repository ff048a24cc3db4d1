/*
 * Gives one renderer's material a chosen render queue and an optional color, then assigns that
 * same material to every additional renderer so they all draw with it. The color setter also works
 * before Start: it stores the color and sets changeColor so that Start applies it once a material
 * exists.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour
{

    public int renderQueue = 3500;
    public Color color = Color.white;
    public Renderer[] additionalRenderers;
    public bool changeColor;
    
    Material material;
    int currRenderQueue;
    Color currColor;

    void Start ()
    {
        Renderer parentRenderer = GetComponent<Renderer>();
        if (parentRenderer != null)
        {
            material = parentRenderer.material;
        }
        else if(additionalRenderers.Length > 0)
        {
            material = additionalRenderers[0].material;
        }

        if(material)
        {
            material.renderQueue = renderQueue;
        }

        if (changeColor)
        {
            MaterialColor = color;
        }

        foreach (Renderer additionalRenderer in additionalRenderers)
        {
            // Because every additional renderer shares this one instance, later color changes
            // through MaterialColor reach all of them.
            additionalRenderer.material = material;
        }

        currRenderQueue = renderQueue;
    }

    public void SetColor(Color newColor)
    {
        MaterialColor = newColor;
    }

    public Color MaterialColor
    {
        get
        {
            return color;
        }
        set
        {
            color = currColor = value;
            if (material)
            {
                material.color = color;
            }
            else
            {
                changeColor = true;
            }
        }
    }
}
