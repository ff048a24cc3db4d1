// Engine stand-in: UnityEngine.Mesh, written from its callers in src.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Mesh data kept in memory: vertices, normals, tangents, colours, two UV channels and the
    /// triangle indices of each sub-mesh. Bounds and normals are computed for real.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];
        private Vector4[] tangentArray = new Vector4[0];
        private Color[] colorArray = new Color[0];
        private Vector2[] uvArray = new Vector2[0];
        private Vector2[] uv2Array = new Vector2[0];
        private List<SubMesh> subMeshes = new List<SubMesh> { new SubMesh() };
        private Bounds meshBounds;

        /// <summary>The indices of one sub-mesh (a class so that copies of the mesh copy them too).</summary>
        [Serializable]
        private sealed class SubMesh
        {
            public int[] indices = new int[0];
        }

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set
            {
                vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                // This stub recomputes bounds on every vertex assignment. The engine recalculates
                // them when triangles are assigned instead, so bounds here follow the vertices
                // even before any triangles exist.
                RecalculateBounds();
            }
        }

        public int vertexCount
        {
            get { return vertexArray.Length; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalArray.Clone(); }
            set { normalArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])tangentArray.Clone(); }
            set { tangentArray = value != null ? (Vector4[])value.Clone() : new Vector4[0]; }
        }

        public Color[] colors
        {
            get { return (Color[])colorArray.Clone(); }
            set { colorArray = value != null ? (Color[])value.Clone() : new Color[0]; }
        }

        public Color32[] colors32
        {
            get { return colorArray.Select(c => (Color32)c).ToArray(); }
            set { colorArray = value != null ? value.Select(c => (Color)c).ToArray() : new Color[0]; }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvArray.Clone(); }
            set { uvArray = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])uv2Array.Clone(); }
            set { uv2Array = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        /// <summary>The indices of every sub-mesh, one after the other; setting them makes a single sub-mesh.</summary>
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s.indices).ToArray(); }
            set
            {
                // This setter does not check that the count is a multiple of three or that each
                // index names an existing vertex, and it leaves bounds unchanged. The engine
                // rejects such triangles with an error and recalculates bounds on assignment.
                subMeshes = new List<SubMesh> { new SubMesh { indices = value != null ? (int[])value.Clone() : new int[0] } };
            }
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                value = Math.Max(0, value);
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new SubMesh());
                }
                if (subMeshes.Count > value)
                {
                    subMeshes.RemoveRange(value, subMeshes.Count - value);
                }
            }
        }

        public Bounds bounds
        {
            get { return meshBounds; }
            set { meshBounds = value; }
        }

        /// <summary>Empties the mesh (the sub-mesh count drops to one).</summary>
        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            tangentArray = new Vector4[0];
            colorArray = new Color[0];
            uvArray = new Vector2[0];
            uv2Array = new Vector2[0];
            subMeshes = new List<SubMesh> { new SubMesh() };
            meshBounds = default(Bounds);
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices?.ToArray();
        }

        public void SetNormals(List<Vector3> inNormals)
        {
            normals = inNormals?.ToArray();
        }

        public void SetTangents(List<Vector4> inTangents)
        {
            tangents = inTangents?.ToArray();
        }

        public void SetColors(List<Color> inColors)
        {
            colors = inColors?.ToArray();
        }

        /// <summary>Sets UV channel 0 (uv) or 1 (uv2).</summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                uv = uvs?.ToArray();
            }
            else if (channel == 1)
            {
                uv2 = uvs?.ToArray();
            }
            else
            {
                // The engine also accepts UV channels above 1 (uv3 onwards); this stub throws for
                // them.
                throw new ArgumentOutOfRangeException(nameof(channel), "The stand-in mesh keeps UV channels 0 and 1.");
            }
        }

        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            SetTriangles(inTriangles?.ToArray(), submesh);
        }

        public void SetTriangles(int[] inTriangles, int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            }
            // The engine's overload recalculates bounds by default and rejects indices outside the
            // vertex array; this stub only stores a copy of the indices.
            subMeshes[submesh] = new SubMesh { indices = inTriangles != null ? (int[])inTriangles.Clone() : new int[0] };
        }

        public int[] GetIndices(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                throw new IndexOutOfRangeException("Failed getting indices. Submesh index is out of bounds.");
            }
            return (int[])subMeshes[submesh].indices.Clone();
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                meshBounds = default(Bounds);
                return;
            }
            var b = new Bounds(vertexArray[0], Vector3.zero);
            foreach (Vector3 v in vertexArray)
            {
                b.Encapsulate(v);
            }
            meshBounds = b;
        }

        /// <summary>Each vertex normal is the normalised sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexArray.Length];
            foreach (SubMesh subMesh in subMeshes)
            {
                int[] indices = subMesh.indices;
                for (int i = 0; i + 2 < indices.Length; i += 3)
                {
                    int a = indices[i], b = indices[i + 1], c = indices[i + 2];
                    if (a >= sums.Length || b >= sums.Length || c >= sums.Length)
                    {
                        continue;
                    }
                    Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                    sums[a] += face;
                    sums[b] += face;
                    sums[c] += face;
                }
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            normalArray = sums;
        }

        /// <summary>
        /// Tangents from the normals and the first UV channel: per vertex, the summed direction of
        /// increasing u over its triangles, made perpendicular to the normal; w (+1 or -1) tells the
        /// direction of the bitangent. Vertices without normals or UVs get (1, 0, 0, 1).
        /// </summary>
        public void RecalculateTangents()
        {
            int n = vertexArray.Length;
            var tan = new Vector3[n];
            var bitan = new Vector3[n];
            bool usable = uvArray.Length == n && normalArray.Length == n;
            if (usable)
            {
                foreach (SubMesh subMesh in subMeshes)
                {
                    int[] indices = subMesh.indices;
                    for (int i = 0; i + 2 < indices.Length; i += 3)
                    {
                        int a = indices[i], b = indices[i + 1], c = indices[i + 2];
                        if (a >= n || b >= n || c >= n)
                        {
                            continue;
                        }
                        Vector3 e1 = vertexArray[b] - vertexArray[a];
                        Vector3 e2 = vertexArray[c] - vertexArray[a];
                        float du1 = uvArray[b].x - uvArray[a].x, dv1 = uvArray[b].y - uvArray[a].y;
                        float du2 = uvArray[c].x - uvArray[a].x, dv2 = uvArray[c].y - uvArray[a].y;
                        float det = du1 * dv2 - du2 * dv1;
                        if (Math.Abs(det) < 1e-12f)
                        {
                            continue;
                        }
                        float r = 1f / det;
                        Vector3 t = (e1 * dv2 - e2 * dv1) * r;
                        Vector3 bt = (e2 * du1 - e1 * du2) * r;
                        tan[a] += t;
                        tan[b] += t;
                        tan[c] += t;
                        bitan[a] += bt;
                        bitan[b] += bt;
                        bitan[c] += bt;
                    }
                }
            }
            var result = new Vector4[n];
            for (int i = 0; i < n; i++)
            {
                if (!usable)
                {
                    result[i] = new Vector4(1f, 0f, 0f, 1f);
                    continue;
                }
                Vector3 normal = normalArray[i];
                Vector3 t = (tan[i] - normal * Vector3.Dot(normal, tan[i])).normalized;
                if (t == Vector3.zero)
                {
                    result[i] = new Vector4(1f, 0f, 0f, 1f);
                    continue;
                }
                float w = Vector3.Dot(Vector3.Cross(normal, t), bitan[i]) < 0f ? -1f : 1f;
                result[i] = new Vector4(t.x, t.y, t.z, w);
            }
            tangentArray = result;
        }
    }
}
