/*
 * Turns the event field into a scoring strip: GetScore returns the value of the segment under a
 * world position, and the visible mesh is built by copying sourceMesh once per segment and
 * stretching each copy to that segment's width. UpdateFields replaces the base quad building,
 * generating the mesh only when the MeshFilter has none, then recomputing totalWidth and the
 * trigger collider from the segment widths. GenereateMesh also forces every segment height to 3
 * and colors each copy by its value.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinishField : EventField
{
    /// <summary>
    /// GenereateMesh overwrites each segment's height with this and scales mesh y by it.
    /// </summary>
    private float segmentHeight = 3f;

    public static float minValue = 100f;
    public static float maxValue = 1000f;

    public Mesh sourceMesh;

    /// <summary>
    /// A position outside every segment maps to index 0 through GetSegmentAtPosition, so it scores
    /// the first segment's value.
    /// </summary>
    public float GetScore(Vector3 position) {
        return segments[GetSegmentAtPosition(position)].value;
    }



    protected override void UpdateFields() {
        if (segments != null && segments.Length > 0)
        {
            // An existing shared mesh is kept as is, so later segment edits reach the mesh only
            // through a direct GenereateMesh call.
            if (GetComponent<MeshFilter>().sharedMesh == null ) GenereateMesh();
        }

        // Calculate the total width
        totalWidth = 0f;
        
        int segmentsCount = segments.Length;
        for (int i = 0; i < segmentsCount; i++)
        {
            totalWidth += segments[i].width;
        }

        UpdateCollider();
    }

    /// <summary>
    /// Reads uv, normals and tangents of sourceMesh for each vertex, so sourceMesh must be set and
    /// provide all three.
    /// </summary>
    public void GenereateMesh() {
        if (segments == null || segments.Length == 0)
            return;

        totalWidth = 0f;
        int segmentsCount = segments.Length;
        for (int i = 0; i < segmentsCount; i++)
        {
            //We calculate the width of the whole booster
            totalWidth += segments[i].width;

            //We clamp the height of the booster to custom value
            if(segments[i].height != segmentHeight)
                segments[i].height = segmentHeight;
        }

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector4> tangents = new List<Vector4>();
        List<Color> colors = new List<Color>();
        List<List<int>> newSubMeshes = new List<List<int>>();

        int subMeshesCount = sourceMesh.subMeshCount;

        for (int j = 0; j < subMeshesCount; j++)
        {
            newSubMeshes.Add(new List<int>());
        }


        Vector3 offset = Vector3.zero;
        offset.z = 1; 

        //We make an offset to center the booster on its position
        Vector3 posOffset = Vector3.zero;
        // Source vertices are shifted by (0.5,-0.5) before scaling, so a vertex at x -0.5 lands at
        // 0 and one at 0.5 at 1 before the width scale.
        posOffset.x = 0.5f;
        posOffset.y = -0.5f;

        for (int i = 0; i < segmentsCount; i++)
        {
            //We add the width of the previous segment in order to scale it properly
            if(i > 0)
                offset.x += segments[i - 1].width;

            //We calculate the color of the segment based on its associated value
            Color color = GetColorFromValue(segments[i].value);

            int verticesCount = sourceMesh.vertexCount;

            //We scale the borders of the mesh depending on the width of the segment
            for (int j = 0; j < verticesCount; j++)
            {
                Vector3 scale = Vector3.one;
                scale.y = segmentHeight;

                Vector2 uvScale = Vector2.one;
                // Only vertices at source x 0.5 or more are stretched, so the left border keeps
                // its size and the right border moves. Example: widths 1 and 2, the second copy
                // has offset.x 1; a source vertex at x 0.5 lands at (0.5 + 0.5) * 2 + 1 = 3 and
                // one at -0.5 at 1, spanning 1 to 3. Their UVs scale by the same width, keeping
                // texture density along x.
                if(sourceMesh.vertices[j].x >= 0.5f)
                {
                    scale.x = segments[i].width;
                    uvScale.x = segments[i].width;
                }

                vertices.Add(MimosaEditorUtils.MultiplyVectors(sourceMesh.vertices[j] + posOffset, scale) + offset);
                uv.Add(MimosaEditorUtils.MultiplyVectors(sourceMesh.uv[j], uvScale));
                normals.Add(sourceMesh.normals[j]);
                tangents.Add(sourceMesh.tangents[j]);

                colors.Add(color);
            }

            for (int j = 0; j < subMeshesCount; j++)
            {
                int indicesCount = sourceMesh.GetIndices(j).Length;
                
                //We keep track of the vertices' index in the new mesh
                int vertOffset = sourceMesh.vertexCount * i;
                
                for (int k = 0; k < indicesCount; k++)
                {
                    newSubMeshes[j].Add(vertOffset + sourceMesh.GetIndices(j)[k]);
                }
            }
        }

        Mesh boosterMesh = new Mesh();
        boosterMesh.name = "BoosterMesh";
        boosterMesh.SetVertices(vertices);
        boosterMesh.SetUVs(0, uv);
        boosterMesh.SetNormals(normals);
        boosterMesh.SetTangents(tangents);
        boosterMesh.SetColors(colors);
        boosterMesh.subMeshCount = newSubMeshes.Count;

        for (int i = 0; i < boosterMesh.subMeshCount; i++)
        {
            boosterMesh.SetTriangles(newSubMeshes[i], i);
        }

        // Once assigned, UpdateFields finds a non-null sharedMesh and skips regeneration on later
        // calls.
        GetComponent<MeshFilter>().sharedMesh = boosterMesh;
    }

    /// <summary>
    /// Three bands: below 300, 300 up to but not including 1000, and 1000 or more, with alpha
    /// always 1. Example: 1000 falls in the last band.
    /// </summary>
    public Color GetColorFromValue(float value)
    {
        float alpha = 1f;
        if(value < 300f)
        {
            return new Color(49f / 255f, 131f / 255f, 1f, alpha);
        }
        else if(value < 1000f)
        {
            return new Color(1f, 52f / 255f, 76f / 255f, alpha);
        }
        else
        {
            return new Color(1f, 242f / 255f, 37f / 255f, alpha);
        }
    }
}
