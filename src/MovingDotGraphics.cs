/*
 * Shows a dot's fade and size from a path percentage. SetPercentage maps it through the curve,
 * recolors every mesh vertex between fadeColor and solidColor, and scales by the curve value, so
 * SetCurve must be called first.
 */
using UnityEngine;

public class MovingDotGraphics : MonoBehaviour
{
    private Mesh mesh;

    private AnimationCurve animationCurve;

    public Color solidColor = Color.white;
    public Color fadeColor = new Color(1, 1, 1, 0);

    public void SetCurve(AnimationCurve curve)
    {
        animationCurve = curve;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetColor(Color col)
    {
        if (mesh == null)
        {
            mesh = GetComponent<MeshFilter>().mesh;
        }

        Color[] colors = new Color[mesh.vertexCount];

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = col;
        }

        mesh.colors = colors;
    }

    public void SetPercentage(float percentage)
    {
        float t = animationCurve.Evaluate(percentage);

        // The color clamps t to 1 but the scale uses it as is, so curve values above 1 enlarge the
        // dot without changing its color.
        SetColor(Color.Lerp(fadeColor, solidColor, Mathf.Min(t, 1)));

        transform.localScale = Vector3.one * t;
    }
}
