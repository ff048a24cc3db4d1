/*
 * Builds a flat triangle mesh from an editable array of points, where each point stores its own
 * array slot in m_index and links to other points through m_connections indices. Every point
 * flagged as main contributes one triangle made of itself and its first two connections, which
 * DrawTriangles writes into the mesh along with position-based UVs. Init seeds a quad of four
 * points, AddPoint appends a point placed off the midpoint of two existing ones, and RemovePoint
 * deletes a point and renumbers the rest. InitMesh binds the mesh that drawing writes into, and
 * Start also adds or removes a MeshCollider on that mesh according to useCollider.
 */
using UnityEngine;

public class FieldRenderer : MonoBehaviour
{

    private MeshFilter meshFilter;
    private Mesh mesh;

    /// <summary>
    /// Each entry's m_index must equal its slot here, because connections and triangle indices are
    /// both read as positions in this array.
    /// </summary>
    public Point[] points;

    [SerializeField]
    public bool useCollider;
    /// <summary>
    /// Added to the position-based UVs in DrawTriangles, shifting the texture without moving
    /// vertices; UV2Offset does the same for the second UV channel.
    /// </summary>
    [SerializeField]
    public Vector2 UVOffset = Vector2.zero;    
    [SerializeField]
    public Vector2 UV2Offset = Vector2.zero;

    void Start()
    {
        Renderer render = GetComponent<Renderer>();
        // Assigns sharedMaterial, so the renderer gets that material object itself rather than a
        // per-renderer copy.
        render.sharedMaterial = EnvironmentManager.ForegroundFieldMaterial;

        // InitMesh adopts the filter's existing mesh when there is one, so a mesh drawn before
        // play is kept instead of replaced.
        InitMesh();

        // A MeshCollider is added only when none exists and useCollider is set; an existing one is
        // removed when useCollider is off, and disabling it first stops it acting for the rest of
        // the frame because Destroy takes effect later.
        MeshCollider meshCollider = GetComponent<MeshCollider>();
        if (meshCollider == null)
        {
            if(useCollider)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
                meshCollider.sharedMesh = mesh;
            }
        }
        else
        {
            if(!useCollider)
            {
                meshCollider.enabled = false;
                Destroy(meshCollider);
            }
        }
    }

    /// <summary>
    /// Default quad spans 1 by 1, from -0.5 to 0.5 on both axes, since extents are half-sizes.
    /// </summary>
    public void Init() {
        Init (new Vector2(0.5f, 0.5f));
    }

    public void Init(Vector2 extents, bool snap = false)
    {
        // First Step, Make our points, and create our 2x2 quad
        points = new Point[4];

        // Create our quad points using the given vertices.  Layout:
        // 1 3
        //  
        // 0 2
        //
        points[0] = new Point(0, new Vector3(-extents.x, -extents.y, 0), true);
        // Points 1 and 2 are not main, so they add vertices but no triangle of their own.
        points[1] = new Point(1, new Vector3(-extents.x, extents.y, 0), false);
        points[2] = new Point(2, new Vector3(extents.x, -extents.y, 0), false);

        // Only point 0 is main here, so it alone emits triangle (0,1,2). For point 3 with extents
        // 0.5, GetNewPointBetweenPoints first places it near (0.35,0.35), finds that winding
        // counter-clockwise and connects it as (2,1), also appending 3 to the connections of
        // points 1 and 2; its position is then overwritten to (0.5,0.5), giving the second
        // triangle (3,2,1).
        points[0].SetConnections(points[1], points[2]);
        points[1].SetConnections(points[2], points[0]);
        points[2].SetConnections(points[0], points[1]);

        // Use our algo to create the fourth point
        points[3] = GetNewPointBetweenPoints(3, points[1], points[2]);

        // Set it's position directly
        points[3].m_position = new Vector3(extents.x, extents.y, 0);


        // Snap them if snapping is enabled
		if (snap) {
			// Snapping works in world space: each point is moved to world, passed to the rounding
			// helper with step 0.0625, given back its original z so only x and y change, and
			// converted to local again.
			int pCount = points.Length;

			for (int i = 0; i < pCount; i++) {
				Vector3 worldPos = transform.TransformPoint(points[i].m_position);
				float z = worldPos.z;

				Vector3 newPos = MimosaEditorUtils.RoundToIncrement(worldPos, 0.0625f);
				newPos.z = z;

				points[i].m_position = transform.InverseTransformPoint(newPos);
			}
		}

        // Redraw the triangles
        InitMesh();
        DrawTriangles();
    }

    /// <summary>
    /// Adds a MeshFilter if absent. When the filter already has a mesh, that mesh is adopted as is;
    /// otherwise a new one named with the instance id is created and assigned.
    /// </summary>
    public void InitMesh()
    {
        // Create a new mesh
        meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
            meshFilter = gameObject.AddComponent<MeshFilter>();
        if (meshFilter.sharedMesh == null)
        {
            mesh = new Mesh();
            mesh.name = "TrianglesMesh_" + gameObject.GetInstanceID();
            meshFilter.mesh = mesh;
        }
        else
            mesh = meshFilter.sharedMesh;
    }

    /// <summary>
    /// Points must be refilled, for example by Init, before the next DrawTriangles, which sizes its
    /// triangle array from the point count.
    /// </summary>
    public void ClearMesh() {
        points = new Point[0];
		if (mesh == null) {
			InitMesh();
		}
        mesh.Clear();
    }

    /// <summary>
    /// Replaces the current mesh with a copy made by Instantiate and assigns it to the filter, so
    /// later edits no longer change a mesh shared with another object, such as a duplicate. Does
    /// nothing before a mesh is bound.
    /// </summary>
    public void ReinstationateMesh() {
        if (mesh == null) return;

        mesh = Instantiate(mesh);
        mesh.name = "TrianglesMesh_" + gameObject.GetInstanceID();
        meshFilter.mesh = mesh;
    }

    public Mesh GetMesh()
    {
        return mesh;
    }

    /// <summary>
    /// firstPoint and secondPoint are array slots. The new point takes index length, matching its
    /// slot, and is main, so it adds one triangle; both originals also gain it as a connection,
    /// though DrawTriangles only reads a point's first two connections.
    /// </summary>
    public void AddPoint(int firstPoint, int secondPoint)
    {
        // Create a new array, increasing the next by one
        int length = points.Length;
        Point[] newPoints = new Point[length + 1];

        // Copy the points to the new object
        for (int i = 0; i < length; i++)
        {
            newPoints[i] = points[i];
        }

        // Add the new point
        newPoints[length] = GetNewPointBetweenPoints(length, points[firstPoint], points[secondPoint]);

        points = newPoints;

        // Redraw the triangles
        DrawTriangles();
    }

    /// <summary>
    /// This removes the point from other points' connection lists and renumbers m_index and
    /// connections so they match the new array slots, but does not redraw.
    /// </summary>
    public void RemovePoint(int pointIndex)
    {
        // Keep track of our point to remove
        Point toRemovePoint = points[pointIndex];

        // Create a new array, decreasing the next by one
        int oldLength = points.Length;
        Point[] newPoints = new Point[oldLength - 1];

        // Copy the points into the new array
        int currentIndex = 0;
        for (int i = 0; i < oldLength; i++)
        {
            if (i != pointIndex)
            {
                // RemoveConnection runs before the shift because it matches by the removed point's
                // old index; connections above that index then move down by one. Example: removing
                // point 1, a connection list {3,2} becomes {2,1}.
                Point currentPoint = points[i];
                // Remove the removable point from the connections
                currentPoint.RemoveConnection(toRemovePoint);

                // Shift indices above the removed point down so they match array slots
                for (int c = 0; c < currentPoint.m_connections.Length; c++)
                {
                    if (currentPoint.m_connections[c] > toRemovePoint.m_index)
                        currentPoint.m_connections[c] -= 1;
                }
                // Restores the invariant that m_index equals the new array slot.
                currentPoint.m_index = currentIndex;

                // Finally Add the point to the new array
                newPoints[currentIndex] = currentPoint;
                currentIndex += 1;
            }
        }

        // Finally set the points in this object
        points = newPoints;
    }

    /// <summary>
    /// Places the new point at the midpoint, offset at angle + 90 degrees, which is to the left of
    /// the direction from firstPoint to secondPoint, by half their distance capped at 0.5. Example:
    /// points 2 apart give radius 0.5, points 0.6 apart give 0.3.
    /// </summary>
    private Point GetNewPointBetweenPoints(int index, Point firstPoint, Point secondPoint)
    {
        Vector3 center = (firstPoint.m_position + secondPoint.m_position) / 2f;
        float distance = Vector3.Distance(firstPoint.m_position, secondPoint.m_position);
        float angle = AngleBetweenVector3(firstPoint.m_position, secondPoint.m_position);

        Vector3 newPos = center + GetPosFromAngleAndRadius(angle + 90f, Mathf.Min(distance * 0.5f, 0.5f));

        // Now that we have the new point: Make it's connections
        // Arrange points so that they are CW instead of CCW
        bool clockwise = IsClockwise(new Vector3[] { firstPoint.m_position, secondPoint.m_position, newPos });

        Point newPoint = new Point(index, newPos, true);

        // Orders the connections so that the emitted triangle (new, c0, c1) is always clockwise,
        // whichever order the originals were passed in.
        if (clockwise)
        {
            newPoint.SetConnections(firstPoint, secondPoint);
        }
        else
        {
            newPoint.SetConnections(secondPoint, firstPoint);
        }

        //Add our new as a connection to our originals
        firstPoint.AddConnection(newPoint);
        secondPoint.AddConnection(newPoint);

        return newPoint;
    }

    private Vector3 GetCenterOfTriangle(Vector3 point1, Vector3 point2, Vector3 point3)
    {
        return (point1 + point2 + point3) / 3f;
    }

    private int GetSharedIdx(Point firstPoint, Point secondPoint)
    {
        int firstPointCount = firstPoint.m_connections.Length;
        int secondPointCount = secondPoint.m_connections.Length;
        for (int o = 0; o < firstPointCount; o++)
        {
            int firstConnectionIdx = points[firstPoint.m_connections[o]].m_index;

            for (int p = 0; p < secondPointCount; p++)
            {
                int secondConnectionIdx = points[secondPoint.m_connections[p]].m_index;
                if (firstConnectionIdx == secondConnectionIdx)
                    return o;
            }

        }

        return -1;
    }

    /// <summary>
    /// Returns the signed angle of vec2 - vec1 from the x axis in degrees, -180 to 180:
    /// Vector3.Angle gives 0 to 180 and the sign comes from whether vec2 lies below vec1. Example:
    /// (0,0) to (1,-1) gives -45.
    /// </summary>
    private float AngleBetweenVector3(Vector3 vec1, Vector3 vec2)
    {
        Vector3 diference = vec2 - vec1;
        float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
        return Vector3.Angle(Vector3.right, diference) * sign;
    }

    /// <summary>
    /// Gives the unit direction at the given degree angle in the XY plane, scaled by radius; 90
    /// degrees with radius 0.5 gives about (0,0.5,0).
    /// </summary>
    private Vector3 GetPosFromAngleAndRadius(float angle, float radius)
    {
        // Convert Degrees to Radians
        float angleRads = angle * Mathf.Deg2Rad;

        float xAngle = Mathf.Cos(angleRads);
        float yAngle = Mathf.Sin(angleRads);

        Vector3 newPos = new Vector3(xAngle, yAngle, 0) * radius;

        return newPos;
    }

    /// <summary>
    /// Sums (x2 - x1) * (y2 + y1) over each edge, ignoring z; a positive total means clockwise with
    /// y up. Example: (0,0),(0,1),(1,0) gives 0 + 1 + 0 = 1, so true. Collinear or empty input
    /// returns false.
    /// </summary>
    public bool IsClockwise(Vector3[] vertices)
    {
        double sum = 0.0;
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 v1 = vertices[i];
            Vector3 v2 = vertices[(i + 1) % vertices.Length];
            sum += (v2.x - v1.x) * (v2.y + v1.y);
        }
        return sum > 0.0;
    }

    /// <summary>
    /// Rebuilds every mesh array from points on each call. Vertices equal point positions in array
    /// order, all facing -z with white colors and a fixed tangent, and each main point adds the
    /// triangle of itself and its connections 0 and 1, resolved through points so the stored
    /// m_index is used.
    /// </summary>
    public void DrawTriangles()
    {
        if (mesh == null)
            InitMesh();

        int pointsCount = points.Length;

        //Triangles Declaration
        Vector3[] verts = new Vector3[pointsCount];
        // Sized for pointsCount - 2 triangles, so the number of main points must match that; the
        // Init quad has 4 points and 2 main points, giving 6 indices.
        int[] tris = new int[(pointsCount - 2) * 3];

        Vector3[] normals = new Vector3[pointsCount];
        Vector2[] uv = new Vector2[pointsCount];
        Vector2[] uv2 = new Vector2[pointsCount];
        Color[] vertexColors = new Color[pointsCount];
        Vector4[] tangents = new Vector4[pointsCount];

        Color color = Color.white;
        Vector3 position = Vector3.zero;


        int vertIndex = 0;
        int triCount = 0;

        for (int p = 0; p < pointsCount; p++)
        {
            Point point = points[p];

            //Fill Triangle Array
            verts[vertIndex] = point.m_position - position;
            normals[vertIndex] = -Vector3.forward;
            // UVs come from the object's world position plus the point's local x and y, ignoring
            // rotation and scale, so textures line up across unrotated, unscaled objects placed
            // side by side; moving the object needs a redraw to update them. Example: transform at
            // (2,0), point at (0.5,0.5), zero offset gives (2.5,0.5).
            uv[vertIndex] = UVOffset + new Vector2(transform.position.x + point.m_position.x, transform.position.y + point.m_position.y);
			uv2[vertIndex] = UV2Offset + new Vector2(transform.position.x + point.m_position.x, transform.position.y + point.m_position.y);
            vertexColors[vertIndex] = color;
            tangents[vertIndex] = new Vector4(1, 0, 0, -1);

            vertIndex += 1;


            if (point.m_isMainPoint)
            {
                tris[triCount] = point.m_index;
                triCount += 1;

                tris[triCount] = points[point.m_connections[0]].m_index;
                triCount += 1;

                tris[triCount] = points[point.m_connections[1]].m_index;
                triCount += 1;
            }
        }

        mesh.Clear();
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.normals = normals;
        mesh.uv = uv;
        mesh.uv2 = uv2;
        mesh.colors = vertexColors;
        mesh.tangents = tangents;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// m_position is local to the renderer, m_index is the point's slot in points, and
    /// m_connections holds slots of other points. expanded, infoExpanded and name are hidden from
    /// the default inspector.
    /// </summary>
    [System.Serializable]
    public class Point
    {
        public int m_index;
        public Vector3 m_position;
        [HideInInspector]
        public bool expanded = false;
        [HideInInspector]
        public bool infoExpanded = false;
        [HideInInspector]
        public string name = string.Empty;
        public bool m_isMainPoint = true;
        public int[] m_connections = new int[2];

        public Point(int index, Vector3 pos, bool isMainPoint = true)
        {
            m_index = index;
            name = "point_" + m_index;
            m_position = pos;
            m_isMainPoint = isMainPoint;
        }

        /// <summary>
        /// Writes into the existing array, so it needs at least two slots; the default array holds
        /// exactly two.
        /// </summary>
        public void SetConnections(Point point0, Point point1) {
            m_connections[0] = point0.m_index;
            m_connections[1] = point1.m_index;
        }

        public void SetConnections(Point[] connections) {
            int pCount = connections.Length;
            m_connections = new int[pCount];

            for (int i = 0; i < pCount; i++) {
                m_connections[i] = connections[i].m_index;
            }
        }

        /// <summary>
        /// Appends one index by copying into a longer array, skipping a point whose index is
        /// already listed.
        /// </summary>
        public void AddConnection(Point point)
        {
            if (IsAlreadyConnected(point)) return;

            int oldLength = m_connections.Length;
            int[] newConnections = new int[oldLength + 1];
            for (int i = 0; i < oldLength; i++)
            {
                newConnections[i] = m_connections[i];
            }
            newConnections[m_connections.Length] = point.m_index;
            m_connections = newConnections;
        }

        /// <summary>
        /// Drops entries equal to the point's current m_index and does nothing when it is not
        /// listed.
        /// </summary>
        public void RemoveConnection(Point point) {

            if (!IsAlreadyConnected(point)) return;

            int oldLength = m_connections.Length;
            int[] newConnections = new int[oldLength - 1];
            int currentIndex = 0;
            for (int i = 0; i < oldLength; i++)
            {
                if (m_connections[i] != point.m_index)
                {
                    newConnections[currentIndex] = m_connections[i];
                    currentIndex += 1;
                }
            }

            m_connections = newConnections;
        }

        private bool IsAlreadyConnected(Point point) {
            int pointIndex = point.m_index;

            int length = m_connections.Length;
            for (int i = 0; i < length; i++)
            {
                int connectionIdx = m_connections[i];
                if (connectionIdx == pointIndex) {
                    return true;
                }
            }

            return false;
        }
    }
}
