/*
 * Builds quad meshes by appending geometry to a MeshData buffer, then copying that buffer into a
 * new Unity Mesh. Callers pair each AddQuad with a MapUV, which keeps the vertices, colors and uv
 * lists the same length and aligned by index, then call RenderMesh to create the mesh and assign
 * it. When generateMeshCollider is set, MeshData also keeps its own vertex and triangle lists with
 * separate indexing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class MeshBuilder
{
    /// <summary>
    /// Renders a mesh from the given mesh filter and mesh data.
    /// </summary>
    public static void RenderMesh(MeshFilter filter, MeshData meshData)
    {
        // Missing inputs are ignored, and the filter keeps its current mesh.
        if (filter == null || meshData == null)
            return;

        Mesh mesh = new Mesh();
        mesh.Clear();

        // Vertices are assigned before triangles because Unity rejects triangle indices beyond the
        // current vertex count.
        mesh.vertices = meshData.vertices.ToArray();
        mesh.triangles = meshData.triangles.ToArray();
        mesh.colors32 = meshData.colors.ToArray();
        mesh.uv = meshData.uv.ToArray();

        // The secondary UV set is optional; an empty list leaves the mesh without one.
        if (meshData.uv2 != null && meshData.uv2.Count > 0)
        {
            mesh.uv2 = meshData.uv2.ToArray();
        }

        mesh.name = filter.gameObject.name + "Mesh";

        mesh.RecalculateNormals();

        filter.mesh = mesh;
    }

    /// <summary>
    /// Adds a quad to the mesh data with white colors.
    /// </summary>
    public static MeshData AddQuad(float x, float y, float z, float width, float height, MeshData meshData)
    {
        return AddQuad(x, y, z, width, height, Color.white, meshData);
    }

    /// <summary>
    /// Adds a quad to the mesh data with the specified colors.
    /// </summary>
    public static MeshData AddQuad(float x, float y, float z, float width, float height, Color color,
        MeshData meshData)
    {
        // Corners go bottom-left, top-left, top-right, bottom-right in the XY plane at depth z,
        // which is the order GetQuadUVs produces.
        meshData.AddVertex(new Vector3(x, y, z), color);
        meshData.AddVertex(new Vector3(x, y + height, z), color);
        meshData.AddVertex(new Vector3(x + width, y + height, z), color);
        meshData.AddVertex(new Vector3(x + width, y, z), color);
        // Must follow the four AddVertex calls, since it indexes the last four vertices.
        meshData.AddQuadTriangles();
        return meshData;
    }

    /// <summary>
    /// Maps the UVs with the given tiling and offset.
    /// </summary>
    public static MeshData MapUV(float tilingX, float tilingY, float offsetX, float offsetY, MeshData meshData,
        bool multiplyOffset = true)
    {
        return MapUV(new Vector2(tilingX, tilingY), new Vector2(offsetX, offsetY), meshData, multiplyOffset);
    }

    /// <summary>
    /// Maps the UVs with the given tiling and offset.
    /// </summary>
    public static MeshData MapUV(Vector2 tiling, Vector3 offset, MeshData meshData, bool multiplyOffset = true)
    {
        // The Vector3 offset converts to Vector2 here, so its z component is dropped.
        meshData.uv.AddRange(GetQuadUVs(tiling, offset, multiplyOffset));
        return meshData;
    }

    /// <summary>
    /// Gets an array of 4 UVs with the given tiling and offset.
    /// </summary>
    public static Vector2[] GetQuadUVs(Vector2 tiling, Vector2 offset, bool multiplyOffset = true)
    {
        Vector2[] uvs = new Vector2[4];

        // With multiplyOffset the offset counts in tiles. For example, tiling (0.25, 0.25) and
        // offset (2, 1) give UVs from (0.5, 0.25) to (0.75, 0.5). Without it, the offset is a raw
        // UV position.
        if (multiplyOffset)
        {
            uvs[0] = new Vector2(tiling.x * offset.x, tiling.y * offset.y);
            uvs[1] = new Vector2(tiling.x * offset.x, tiling.y * offset.y + tiling.y);
            uvs[2] = new Vector2(tiling.x * offset.x + tiling.x, tiling.y * offset.y + tiling.y);
            uvs[3] = new Vector2(tiling.x * offset.x + tiling.x, tiling.y * offset.y);
        }
        else
        {
            uvs[0] = new Vector2(offset.x, offset.y);
            uvs[1] = new Vector2(offset.x, offset.y + tiling.y);
            uvs[2] = new Vector2(tiling.x + offset.x, offset.y + tiling.y);
            uvs[3] = new Vector2(tiling.x + offset.x, offset.y);
        }
        
        return uvs;
    }

    /// <summary>
    /// Sets the color of all vertices in the specified range.
    /// </summary>
    public static MeshData SetVertexColor(int startIndex, int stopIndex, Color color, MeshData meshData)
    {
        // startIndex is inclusive and stopIndex exclusive; an index outside the colors list is
        // logged and the loop continues.
        for (int i = startIndex; i < stopIndex; i++)
        {
            meshData.SetVertexColor(i, color);
        }
        return meshData;
    }

    /// <summary>
    /// Simple class for storing mesh information.
    /// </summary>
    public class MeshData
    {
        /// <summary>
        /// When true, each vertex and triangle added through these methods is also mirrored into
        /// colVertices and colTriangles.
        /// </summary>
        public bool generateMeshCollider = false;

        public List<Vector3> vertices = new List<Vector3>();
        public List<int> triangles = new List<int>();
        public List<Vector2> uv = new List<Vector2>();
        public List<Vector2> uv2 = new List<Vector2>();
        public List<Color32> colors = new List<Color32>();

        public List<Vector3> colVertices = new List<Vector3>();
        public List<int> colTriangles = new List<int>();

        public void AddVertex(Vector3 vertex)
        {
            AddVertex(vertex, Color.white);
        }

        public void AddVertex(Vector3 vertex, Color32 color)
        {
            vertices.Add(vertex);
            colors.Add(color);

            if (generateMeshCollider)
            {
                colVertices.Add(vertex);
            }
        }

        public void AddTriangle(int tri)
        {
            triangles.Add(tri);

            if (generateMeshCollider)
            {
                // Shifts the index down by the number of vertices added while the flag was off.
                // For example, 8 vertices without it and 4 with it give counts 12 and 4, so index
                // 9 maps to 1.
                colTriangles.Add(tri - (vertices.Count - colVertices.Count));
            }
        }

        public void AddQuadTriangles()
        {
            // Two triangles (0,1,2) and (0,2,3) over the last four vertices, wound clockwise when
            // looking along +z.
            triangles.Add(vertices.Count - 4);
            triangles.Add(vertices.Count - 3);
            triangles.Add(vertices.Count - 2);
            triangles.Add(vertices.Count - 4);
            triangles.Add(vertices.Count - 2);
            triangles.Add(vertices.Count - 1);

            if (generateMeshCollider)
            {
                colTriangles.Add(colVertices.Count - 4);
                colTriangles.Add(colVertices.Count - 3);
                colTriangles.Add(colVertices.Count - 2);
                colTriangles.Add(colVertices.Count - 4);
                colTriangles.Add(colVertices.Count - 2);
                colTriangles.Add(colVertices.Count - 1);
            }
        }

        public void SetVertexColor(int vertex, Color32 color)
        {
            try
            {
                // A bad index throws from the list indexer; the exception is logged and the colors
                // stay unchanged.
                colors[vertex] = color;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
