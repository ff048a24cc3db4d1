/*
 * Defines a chunk prefab component and a serializable graph of library chunks. ChunkData turns a
 * 0–1 difficulty rating into how many of its obstacles are active, moves its own transform, and
 * reports fixed bounds that its gizmo draws. ChunkGraph holds nodes that each wrap a
 * ChunkLibrary.Chunk. Each node keeps two parallel lists, connection targets and their costs, and
 * every add and remove keeps them index-aligned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorviro.Procedural
{   
    public class ChunkData : MonoBehaviour
    {
        /// <summary>
        /// Width of a chunk along X, also used as the X size of the box from GetBounds.
        /// </summary>
        public const float CHUNK_WIDTH = 14f;

        public bool landingChunk;
        public Transform landingPosition;


        /// <summary>
        /// Ordered obstacle objects: SetDifficulty enables a leading run of this array and disables
        /// the rest, so the order sets which obstacles appear first.
        /// </summary>
        [SerializeField]
        private GameObject[] obstacles;

        /// <summary>
        /// Vertical extent used by GetBounds; with the default 25 the box spans Y 0 to 25.
        /// </summary>
        public float height = 25f;

        public void SetDifficulty(float rating)
        {
            // The rating is clamped to 0..1 before scaling, so out-of-range values act as 0 or 1.
            // Example: rating 0.6 with 5 obstacles gives 3, so indices 0-2 are activated and 3-4
            // deactivated.
            int activeCount = Mathf.RoundToInt(Mathf.Clamp01(rating) * obstacles.Length);
            for (int i = 0; i < obstacles.Length; ++i)
            {
                SetObstacle(i, i < activeCount);
            }
        }

        public void SetObstacle(int index, bool active)
        {
            // An empty or null array, an index at or past the length, and a null slot are all
            // ignored without error.
            if (obstacles != null && obstacles.Length > 0 && obstacles.Length > index)
            {
                if (obstacles[index] != null)
                {
                    if (active)
                    {
                        Debug.Log("Activated obstacle " + index + "/" + obstacles.Length);
                    }
                    obstacles[index].SetActive(active);
                }
            }
            
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }


        public void OffsetPosition(Vector3 offset)
        {
            // Moves relative to the current world position by going through SetPosition.
            SetPosition(transform.position + offset);
        }

        /// <summary>
        /// Returns the chunk bounds.
        /// </summary>
        public Bounds GetBounds()
        {
            // Built from constants and height only, ignoring the transform, so the box is the same
            // wherever the chunk sits: size (14, height, 2) centred at (7.5, height/2, 1).
            return new Bounds(new Vector3(7.5f, height / 2f, 1f), new Vector3(CHUNK_WIDTH, height, 2f));
        }

        void OnDrawGizmos()
        {
            Bounds bounds = GetBounds();
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }
    }

    /// <summary>
    /// Adjacency-list graph whose node list is serialized together with each node's edges.
    /// </summary>
    [System.Serializable]
    public class ChunkGraph
    {
        [System.Serializable]
        public class Node
        {
            /// <summary>
            /// Connections and costs are parallel lists: the cost at index i belongs to the edge at
            /// index i.
            /// </summary>
            [SerializeField]
            private ChunkLibrary.Chunk data;
            [SerializeField]
            private List<Node> connections;
            [SerializeField]
            private List<int> costs;


            /// <summary>
            /// Leaves both lists null; the Connections and Costs getters create them on first
            /// access.
            /// </summary>
            public Node() { }

            public Node(ChunkLibrary.Chunk data)
                : this(data, null) { }

            public Node(ChunkLibrary.Chunk data, List<Node> connections)
            {
                this.data = data;
                this.connections = connections;
            }

            public ChunkLibrary.Chunk Value
            {
                get { return data; }
                set { data = value; }
            }

            public List<Node> Connections
            {
                get
                {
                    if (connections == null) { connections = new List<Node>(); }
                    return connections;
                }
            }

            public List<int> Costs
            {
                get
                {
                    if(costs == null) { costs = new List<int>(); }
                    return costs;
                }
            }
        }

        [SerializeField]
        private List<Node> nodeSet;

        public ChunkGraph()
            : this(null) { }

        /// <summary>
        /// Keeps the passed list itself instead of copying it, so later changes through either
        /// reference are shared; null gives a fresh empty list.
        /// </summary>
        public ChunkGraph(List<Node> nodeSet)
        {
            if (nodeSet == null)
            {
                this.nodeSet = new List<Node>();
            }
            else
            {
                this.nodeSet = nodeSet;
            }
        }

        public void AddNode(Node node)
        {
            nodeSet.Add(node);
        }

        public void AddNode(ChunkLibrary.Chunk value)
        {
            nodeSet.Add(new Node(value));
        }

        public void AddDirectedConnection(Node from, Node to)
        {
            AddDirectedConnection(from, to, 0);
        }

        /// <summary>
        /// Appends target and cost together so both lists stay aligned; duplicate edges are not
        /// checked and simply appear twice.
        /// </summary>
        public void AddDirectedConnection(Node from, Node to, int cost)
        {
            from.Connections.Add(to);
            from.Costs.Add(cost);
        }

        public void AddUndirectedConnection(Node from, Node to)
        {
            AddUndirectedConnection(from, to, 0);
        }

        /// <summary>
        /// Stores one edge in each direction with the same cost; each direction can later be
        /// removed on its own.
        /// </summary>
        public void AddUndirectedConnection(Node from, Node to, int cost)
        {
            from.Connections.Add(to);
            from.Costs.Add(cost);
            to.Connections.Add(from);
            to.Costs.Add(cost);
        }

        public void Clear()
        {
            nodeSet.Clear();
        }

        public bool Contains(ChunkLibrary.Chunk value)
        {
            return FindByValue(value) != null;
        }

        public bool Remove(ChunkLibrary.Chunk value)
        {
            Node node = FindByValue(value);
            if(node == null) {
                return false;
            }
          
            // Remove from the node list
            nodeSet.Remove(node);
          
            // Remove connections to the node
            foreach(Node graphNode in nodeSet)
            {
                // IndexOf finds only the first edge to the removed node, and the cost at that same
                // index is dropped to keep alignment. The removed node's own outgoing lists are
                // left unchanged.
                int index = graphNode.Connections.IndexOf(node);
                if (index != -1) {
                    graphNode.Connections.RemoveAt(index);
                    graphNode.Costs.RemoveAt(index);
                }
            }
            return true;
        }

        public Node FindByValue(ChunkLibrary.Chunk value)
        {
            foreach (Node node in nodeSet) {
                // Chunk does not override Equals, so this matches by reference rather than by
                // field values; the first matching node wins.
                if (node.Value.Equals(value)) {
                    return node;
                }
            }
            return null;
        }

        public List<Node> Nodes
        {
            get {
                // Returns the live list, so callers can add or remove nodes directly.
                return nodeSet;
            }
        }

        public int Count
        {
            get {
                return nodeSet.Count;
            }
        }
    }
}
