/*
 * Describes how a surface reacts on contact (bounce, kill, goal, friction, jump velocity) and
 * answers geometric questions about a hit. For box colliders it finds which face a normal points
 * to, how far the hit lies from each end of that face, and whether the normal is tilted near a
 * corner. For mesh colliders, Awake builds a KD-tree of vertices and a vertex-to-triangle table,
 * so ClosestPointOnSurface tests only triangles around the nearest vertices. IsActive runs
 * Activate or Deactivate only when the state changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurfaceProperties : MonoBehaviour
{
    public enum Properties { NonBounceable, Bounceable, Kill }
    public enum Type { Normal, Goal }
    public enum SurfaceSides { None, Left, Top, Right, Bottom, Front, Back, All}

    [Header("Surface properties")]
    public Properties properties = Properties.Bounceable;
    public Type type;
    public float slopeLimit = 70f;
    public float jumpVelocity;
    public float friction = 1f;
    [HideInInspector]
    public Properties leftSideProperty = Properties.Bounceable;
    [HideInInspector]
    public Properties rightSideProperty = Properties.Bounceable;
    [HideInInspector]
    public Properties topSideProperty = Properties.Bounceable;
    [HideInInspector]
    public Properties bottomSideProperty = Properties.Bounceable;

    [HideInInspector]
    public bool displayDebugHelpers;

    [Header("Collision helper")]
    [Tooltip("Check this box if a Mesh Collider is used, only necessary if a CharacterController should be able to stand on it")]
    public bool buildKDTree = true;
    public Collider surfaceCollider;

    /// <summary>
    /// Result buffer handed to the KD-tree search on every NearestPointOnMesh call.
    /// </summary>
    private List<int> nearests = new List<int>();
    private KDTree kdTree;
    /// <summary>
    /// Cached because each read of Mesh.triangles or Mesh.vertices allocates a new array in Unity.
    /// </summary>
    private int[] triangles;
    private Vector3[] vertices;

    private VertTriList vertTriList;
    private Mesh mesh;

    private bool isActive;

    void Awake()
    {        
        // Only a MeshCollider with buildKDTree set gets search structures. Otherwise kdTree stays
        // null, and ClosestPointOnSurface logs and returns zero.
        if (buildKDTree && SurfaceCollider is MeshCollider)
        {
            mesh = ((MeshCollider)SurfaceCollider).sharedMesh;
            vertTriList = new VertTriList(mesh);
            triangles = mesh.triangles;
            vertices = mesh.vertices;
            kdTree = KDTree.MakeFromPoints(vertices);          
        }
    }

    public Collider SurfaceCollider
    {
        get
        {
            // Unity's bool conversion treats a destroyed collider as missing, so it is fetched
            // again from this GameObject.
            if (!surfaceCollider)
                surfaceCollider = GetComponent<Collider>();

            return surfaceCollider;
        }
    }

    public virtual void Activate()
    {

    }

    public virtual void Deactivate()
    {
    }

    public virtual bool IsActive
    {
        get { return isActive; }
        // Setting the current value again does nothing. Because isActive is written after the
        // callback, Activate and Deactivate still read the old state.
        set
        {
            if (value && !isActive)
            {
                Activate();
            }
            else if (!value && isActive)
            {
                Deactivate();
            }

            isActive = value;
        }
    }
    
    /// <summary>
    /// For a box, InverseTransformPoint removes position, rotation and scale and the center is
    /// subtracted, so a point on the box has components within ±size/2 in unscaled collider units.
    /// For a mesh, the nearest surface point is returned in world space. Any other collider gives
    /// zero.
    /// </summary>
    public Vector3 GetLocalPoint(Vector3 point)
    {
        if (SurfaceCollider is BoxCollider)
        {
            BoxCollider boxCollider = SurfaceCollider as BoxCollider;
            return boxCollider.transform.InverseTransformPoint(point) - boxCollider.center;
        }

        else if (SurfaceCollider is MeshCollider)
        {
            return ClosestPointOnSurface(point);
        }

        return Vector3.zero;
    }

    public SurfaceSides GetSide(Vector3 normal)
    {
        // This reads the property, so an unassigned field falls back to the attached collider.
        if (SurfaceCollider is BoxCollider)
        {
            float right = Vector3.Dot(normal, SurfaceCollider.transform.right);
            float top = Vector3.Dot(normal, SurfaceCollider.transform.up);
            float front = Vector3.Dot(normal, SurfaceCollider.transform.forward);

            // Tests run in the order right, top, front, so a normal passing two of them, such as
            // (0.7, 0.7, 0) in collider axes, is classed Right. None comes back for non-box
            // colliders or when no dot product reaches 0.45.
            float threshHold = 0.45f;

            if (right >= threshHold)
                return SurfaceSides.Right;
            else if (right <= -threshHold)
                return SurfaceSides.Left;
            else if (top >= threshHold)
                return SurfaceSides.Top;
            else if (top <= -threshHold)
                return SurfaceSides.Bottom;
            else if (front >= threshHold)
                return SurfaceSides.Front;
            else if (front <= -threshHold)
                return SurfaceSides.Back;
        }

        return SurfaceSides.None;
    }

    /// <summary>
    /// Distances in world units from the local point to both ends of the face: half size plus or
    /// minus the coordinate, times lossy scale. Example: Top, size.x 4, localPoint.x 0.5, scale 2
    /// gives width[0] = (2+0.5)×2 = 5 and width[1] = (2−0.5)×2 = 3. Bottom, Right and Back use the
    /// opposite signs to Top, Left and Front. None, All and non-box colliders give two zeros.
    /// </summary>
    public float[] GetSideWidth(SurfaceSides side, Vector3 localPoint)
    {
        float[] width = new float[2];

        if (SurfaceCollider is BoxCollider)
        {
            Vector3 boxSize = ((BoxCollider)SurfaceCollider).size * 0.5f;
            Vector3 boxScale = SurfaceCollider.transform.lossyScale;

            switch (side)
            {
                case SurfaceSides.Top:
                    width[0] = (boxSize.x + localPoint.x) * boxScale.x;
                    width[1] = (boxSize.x - localPoint.x) * boxScale.x;
                    break;
                case SurfaceSides.Bottom:
                    width[0] = (boxSize.x - localPoint.x) * boxScale.x;
                    width[1] = (boxSize.x + localPoint.x) * boxScale.x;
                    break;
                case SurfaceSides.Left:
                    width[0] = (boxSize.y + localPoint.y) * boxScale.y;
                    width[1] = (boxSize.y - localPoint.y) * boxScale.y;
                    break;
                case SurfaceSides.Right:
                    width[0] = (boxSize.y - localPoint.y) * boxScale.y;
                    width[1] = (boxSize.y + localPoint.y) * boxScale.y;
                    break;
                case SurfaceSides.Front:
                    width[0] = (boxSize.z + localPoint.z) * boxScale.z;
                    width[1] = (boxSize.z - localPoint.z) * boxScale.z;
                    break;
                case SurfaceSides.Back:
                    width[0] = (boxSize.z - localPoint.z) * boxScale.z;
                    width[1] = (boxSize.z + localPoint.z) * boxScale.z;
                    break;
            }

            // A point past the face end gives a negative width. Half size 2, x 3 and scale 1 give
            // (5, −1), which becomes (1, 5).
            if(width[0] < 0f || width[1] < 0f)
            {
                var temp = width[0];
                width[0] = Mathf.Abs(width[1]);
                width[1] = Mathf.Abs(temp);
                Debug.Log("FLIP");
            }
        }

        return width;
    }

    /// <summary>
    /// True when the normal's dot product with up or right lies between 0.45 and 0.99 in either
    /// sign, meaning it is tilted rather than square to a face. Example: (0.6, 0.8, 0) gives top
    /// 0.8, so true; straight up gives top 1, so false. The forward component is not tested.
    /// </summary>
    public bool IsCorner(Vector3 normal)
    {
        if (SurfaceCollider is BoxCollider)
        {
            float top = Vector3.Dot(normal, SurfaceCollider.transform.up);
            float right = Vector3.Dot(normal, SurfaceCollider.transform.right);

            float threshHold = 0.45f;

            if (top >= threshHold && top < 0.99f)
                return true;
            else if (top <= -threshHold && top > -0.99f)
                return true;
            else if (right >= threshHold && right < 0.99f)
                return true;
            else if (right <= -threshHold && right > -0.99f)
                return true;
        }

        return false;
    }

    public Vector3 ClosestPointOnSurface(Vector3 position)
    {
        // Mesh vertices are in this object's local space, so the query point is converted in and
        // the result converted back to world space.
        if (kdTree != null)
        {
            position = transform.InverseTransformPoint(position);
            return transform.TransformPoint(NearestPointOnMesh(position, vertices, kdTree, triangles, vertTriList));
        }
        else
        {
            Debug.Log("Failed to find a closest point on surface, no KDTree enabled for " + name + "?");
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Tests every triangle touching each vertex the KD-tree returns and keeps the closest point on
    /// them. The squared start distance of 1e8 means only points within 10000 units can win. If
    /// nothing is found, zero is returned.
    /// </summary>
    Vector3 NearestPointOnMesh(Vector3 pt, Vector3[] verts, KDTree vertProx, int[] tri, VertTriList vt)
    {
        vertProx.FindNearestEpsilon(pt, nearests);

        Vector3 np = Vector3.zero;
        float nearestDistSqr = 100000000f;

        for (int i = 0; i < nearests.Count; i++)
        {
            foreach (int tn in vt[nearests[i]])
            {
                // VertTriList holds triangle numbers, so multiplying by 3 gives that triangle's
                // first entry in the index array.
                int i3 = tn * 3;

                Vector3 a = verts[tri[i3]];
                Vector3 b = verts[tri[i3 + 1]];
                Vector3 c = verts[tri[i3 + 2]];

                Vector3 curPt;
                ClosestPointOnTriangleToPoint(ref pt, ref a, ref b, ref c, out curPt);

                float dSqr = (pt - curPt).sqrMagnitude;

                if (dSqr < nearestDistSqr)
                {
                    np = curPt;
                    nearestDistSqr = dSqr;
                }
            }
        }

        return np;
    }

    /// <summary>
    /// Classifies the point against the triangle's vertex, edge and face regions with dot products
    /// and returns at the first region that holds it. The ref parameters avoid copying the Vector3
    /// structs.
    /// </summary>
    public static void ClosestPointOnTriangleToPoint(ref Vector3 point, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out Vector3 result)
    {
        //Check if P in vertex region outside A
        Vector3 ab = vertex2 - vertex1;
        Vector3 ac = vertex3 - vertex1;
        Vector3 ap = point - vertex1;

        float d1 = Vector3.Dot(ab, ap);
        float d2 = Vector3.Dot(ac, ap);
        if (d1 <= 0.0f && d2 <= 0.0f)
        {
            result = vertex1; //Barycentric coordinates (1,0,0)
            return;
        }

        //Check if P in vertex region outside B
        Vector3 bp = point - vertex2;
        float d3 = Vector3.Dot(ab, bp);
        float d4 = Vector3.Dot(ac, bp);
        if (d3 >= 0.0f && d4 <= d3)
        {
            result = vertex2; // barycentric coordinates (0,1,0)
            return;
        }

        //Check if P in edge region of AB, if so return projection of P onto AB
        float vc = d1 * d4 - d3 * d2;
        if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
        {
            float v = d1 / (d1 - d3);
            result = vertex1 + v * ab; //barycentric coordinates (1-v,v,0)
            return;
        }

        //Check if P in vertex region outside C
        Vector3 cp = point - vertex3;
        float d5 = Vector3.Dot(ab, cp);
        float d6 = Vector3.Dot(ac, cp);
        if (d6 >= 0.0f && d5 <= d6)
        {
            result = vertex3; //barycentric coordinates (0,0,1)
            return;
        }

        //Check if P in edge region of AC, if so return projection of P onto AC
        float vb = d5 * d2 - d1 * d6;
        if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
        {
            float w = d2 / (d2 - d6);
            result = vertex1 + w * ac; //barycentric coordinates (1-w,0,w)
            return;
        }

        //Check if P in edge region of BC, if so return projection of P onto BC
        float va = d3 * d6 - d5 * d4;
        if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
        {
            float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
            result = vertex2 + w * (vertex3 - vertex2); //barycentric coordinates (0,1-w,w)
            return;
        }

        //P inside face region. Compute Q through its barycentric coordinates (u,v,w)
        float denom = 1.0f / (va + vb + vc);
        float v2 = vb * denom;
        float w2 = vc * denom;
        result = vertex1 + ab * v2 + ac * w2; //= u*a + v*b + w*c, u = va * denom = 1.0f - v - w
    }

    /// <summary>
    /// Front, Back and All have no field of their own and fall through to the main property, as
    /// does None.
    /// </summary>
    public Properties GetProperties(SurfaceSides side)
    {
        switch (side)
        {
            case SurfaceSides.None:
                return properties;
            case SurfaceSides.Left:
                return leftSideProperty;
            case SurfaceSides.Top:
                return topSideProperty;
            case SurfaceSides.Right:
                return rightSideProperty;
            case SurfaceSides.Bottom:
                return bottomSideProperty;
        }

        return properties;
    }

    public Color GetColor(SurfaceSides side)
    {
        // Kill has no case here and is drawn magenta.
        switch(GetProperties(side))
        {
            case Properties.NonBounceable:
                return new Color32(216,17,73,255);
            
            case Properties.Bounceable:
                return new Color32(255, 215, 51, 255);
        }

        return Color.magenta;
    }

    void OnDrawGizmos()
    {
        // Drawn only while Defines.drawLevelColliders is set. The gizmo matrix is the collider's
        // transform, so center, size and radius are drawn in collider local space as stored.
        if (Defines.drawLevelColliders)
        {
            if (SurfaceCollider != null)
            {
                Gizmos.matrix = SurfaceCollider.transform.localToWorldMatrix;
                Gizmos.color = Color.red;
            

                if (SurfaceCollider is BoxCollider)
                {
                    BoxCollider boxCollider = SurfaceCollider as BoxCollider;                
                    Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);                
                }
                else if (SurfaceCollider is SphereCollider)
                {
                    SphereCollider sphereCollider = SurfaceCollider as SphereCollider;
                    Gizmos.DrawWireSphere(sphereCollider.center, sphereCollider.radius);
                }
                else if (SurfaceCollider is MeshCollider)
                {
                    MeshCollider meshCollider = SurfaceCollider as MeshCollider;
                    Gizmos.DrawWireMesh(meshCollider.sharedMesh);
                }
            }            
        }
    }

    // Provide quick access to triangles connected to a vertex via a half edge structure.
    public class VertTriList
    {
        /// <summary>
        /// list[v] holds the number of every triangle that uses vertex v.
        /// </summary>
        public int[][] list;

        public VertTriList(int[] tri, int numVerts)
        {
            Init(tri, numVerts);
        }

        public VertTriList(Mesh mesh)
        {
            Init(mesh.triangles, mesh.vertexCount);
        }

        public int[] this[int index]
        {
            get
            {
                return list[index];
            }
        }

        /// <summary>
        /// A counting pass sizes each vertex's array. The fill pass then writes triangle numbers (i
        /// / 3) from the back, decrementing each count to zero. Example: tri {0,1,2, 2,1,3} gives
        /// list[1] = {1,0} and list[2] = {1,0}.
        /// </summary>
        public void Init(int[] tri, int numVerts)
        {
            int[] buckets = new int[numVerts];
            for (int i = 0; i < tri.Length; i++)
            {
                buckets[tri[i]]++;
            }
               
            list = new int[numVerts][];

            for (int i = 0; i < buckets.Length; i++)
            {
                list[i] = new int[buckets[i]];
            }

            for (int i = 0; i < tri.Length; i++)
            {
                int v = tri[i];
                list[v][--buckets[v]] = i / 3;
            }
        }
    }
}
