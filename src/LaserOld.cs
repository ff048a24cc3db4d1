/*
 * Builds a flat two-quad mesh for a laser beam along local x: a body followed by an end cap whose
 * width is half the line thickness. The body and cap split the texture's horizontal range at
 * endSegment.x. Start creates the mesh filter, renderer and mesh, and SetLength depends on them,
 * so it must run after Start. It hides the renderer for lengths of zero or less and otherwise
 * rebuilds the mesh.
 */
using UnityEngine;

public class LaserOld : MonoBehaviour
{
    public float lineThickness = 1;
    public float lineLength;
    public bool invertX;
    public Rect endSegment = new Rect(0, 0, 0.5f, 0.5f);

    private MeshRenderer meshRenderer;
    private MeshFilter meshFilter;
    private Mesh mesh;

    // Start is called before the first frame update
    void Start()
    {
        meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        mesh = new Mesh();
        mesh.name = "LaserMesh";
        meshFilter.mesh = mesh;

        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        SetLength(lineLength);
    }

    public void SetLength(float length)
    {
        lineLength = length;

        if (lineLength > 0)
        {
            meshRenderer.enabled = true;
            DrawLaser();
        }
        else
        {
            meshRenderer.enabled = false;
        }
    }

    public Vector3 GetPosition(bool local = false)
    {
        return (!local) ? transform.position : transform.localPosition;
    }

    public void SetPosition(Vector3 pos, bool local = false)
    {
        if (local)
        {
            transform.localPosition = pos;
        }
        else
        {
            transform.position = pos;
        }
    }

    void DrawLaser()
    {
        int size = 2;
        Vector3[] vertices = new Vector3[size * 4];
        int[] indices = new int[size * 6];
        Vector3[] normals = new Vector3[size * 4];
        Vector2[] uv = new Vector2[size * 4];
        Color[] colors = new Color[size * 4];
        // Negating both x and y rotates the mesh by 180 degrees rather than mirroring it, so
        // triangle winding and the facing stay unchanged.
        float m_invertX = (!invertX) ? 1 : -1;

        for (int i = 0; i < size; i++)
        {
            // set vertexes
            if (i == 0)
            {
                // Quad 0 is the body. With thickness 1 and length 5 it spans x 0 to 4.5 and y -0.5
                // to 0.5.
                vertices[i * 4 + 0] = new Vector3(0f, lineThickness * -0.5f * m_invertX, 0);
                vertices[i * 4 + 1] = new Vector3((lineLength - lineThickness * 0.5f) * m_invertX, lineThickness * -0.5f * m_invertX, 0);
                vertices[i * 4 + 2] = new Vector3(0, lineThickness * 0.5f * m_invertX, 0);
                vertices[i * 4 + 3] = new Vector3((lineLength - lineThickness * 0.5f) * m_invertX, lineThickness * 0.5f * m_invertX, 0);

                uv[i * 4 + 0] = new Vector2(0, 0);
                uv[i * 4 + 1] = new Vector2(endSegment.x, 0);
                uv[i * 4 + 2] = new Vector2(0, 1);
                uv[i * 4 + 3] = new Vector2(endSegment.x, 1);
            }
            else
            {
                // Quad 1 is the end cap, from length minus half the thickness to the full length;
                // x 4.5 to 5 in the same example.
                vertices[i * 4 + 0] = new Vector3((lineLength - lineThickness * 0.5f) * m_invertX, lineThickness * -0.5f * m_invertX, 0);
                vertices[i * 4 + 1] = new Vector3(lineLength * m_invertX, lineThickness * -0.5f * m_invertX, 0);
                vertices[i * 4 + 2] = new Vector3((lineLength - lineThickness * 0.5f) * m_invertX, lineThickness * 0.5f * m_invertX, 0);
                vertices[i * 4 + 3] = new Vector3(lineLength * m_invertX, lineThickness * 0.5f * m_invertX, 0);

                // The cap maps to texture u from endSegment.x to 1, and the body maps from 0 to
                // endSegment.x.
                uv[i * 4 + 0] = new Vector2(endSegment.x, 0);
                uv[i * 4 + 1] = new Vector2(1, 0);
                uv[i * 4 + 2] = new Vector2(endSegment.x, 1);
                uv[i * 4 + 3] = new Vector2(1, 1);
            }

            // set triangles
            indices[i * 6 + 0] = i * 4 + 0;
            indices[i * 6 + 1] = i * 4 + 2;
            indices[i * 6 + 2] = i * 4 + 1;
            indices[i * 6 + 3] = i * 4 + 2;
            indices[i * 6 + 4] = i * 4 + 3;
            indices[i * 6 + 5] = i * 4 + 1;

            // set normals
            normals[i * 4 + 0] = -Vector3.forward;
            normals[i * 4 + 1] = -Vector3.forward;
            normals[i * 4 + 2] = -Vector3.forward;
            normals[i * 4 + 3] = -Vector3.forward;

            colors[i * 4 + 0] = Color.white;
            colors[i * 4 + 1] = Color.white;
            colors[i * 4 + 2] = Color.white;
            colors[i * 4 + 3] = Color.white;
        }

        // create mesh
        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.normals = normals;
        mesh.uv = uv;
        mesh.colors = colors;
    }
}
