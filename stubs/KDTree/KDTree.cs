// Stand-in for the KDTree of Unity's "Procedural Examples" (NearestPointOnMesh sample), written from its
// caller in src (SurfaceProperties.cs): a 3-d tree over a mesh's vertices with a nearest-vertex query.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A balanced 3-d tree over a fixed set of points. Each node holds one point and splits space on one axis.
/// </summary>
public class KDTree
{
    /// <summary>Distance tolerance: points this much farther than the nearest one still count as nearest.</summary>
    private const float Epsilon = 0.001f;

    private Vector3[] points;
    private Node rootNode;

    private class Node
    {
        public int pointIndex;
        public int axis;
        public Node left;
        public Node right;
    }

    /// <summary>Builds a tree over the points; indices returned by queries are indices into this array.</summary>
    public static KDTree MakeFromPoints(params Vector3[] points)
    {
        var tree = new KDTree();
        tree.points = points ?? new Vector3[0];
        int[] indices = new int[tree.points.Length];
        for (int i = 0; i < indices.Length; i++)
        {
            indices[i] = i;
        }
        tree.rootNode = tree.Build(indices, 0, indices.Length, 0);
        return tree;
    }

    /// <summary>
    /// Finds the point nearest to <paramref name="point"/> and fills <paramref name="nearest"/> (cleared first)
    /// with the indices of every point within a small epsilon of that nearest distance (coincident vertices of a
    /// mesh). Returns the nearest point's index, or -1 when the tree is empty.
    /// </summary>
    public int FindNearestEpsilon(Vector3 point, List<int> nearest)
    {
        nearest.Clear();
        if (rootNode == null)
        {
            return -1;
        }

        int bestIndex = -1;
        float bestSqr = float.MaxValue;
        SearchNearest(rootNode, point, ref bestIndex, ref bestSqr);

        float radius = (float)Math.Sqrt(bestSqr) + Epsilon;
        CollectWithin(rootNode, point, radius, radius * radius, nearest);
        return bestIndex;
    }

    private Node Build(int[] indices, int start, int end, int depth)
    {
        if (start >= end)
        {
            return null;
        }
        int axis = depth % 3;
        Array.Sort(indices, start, end - start, new AxisComparer(points, axis));
        int middle = start + (end - start) / 2;
        var node = new Node { pointIndex = indices[middle], axis = axis };
        node.left = Build(indices, start, middle, depth + 1);
        node.right = Build(indices, middle + 1, end, depth + 1);
        return node;
    }

    private void SearchNearest(Node node, Vector3 point, ref int bestIndex, ref float bestSqr)
    {
        if (node == null)
        {
            return;
        }
        Vector3 p = points[node.pointIndex];
        float sqr = (p - point).sqrMagnitude;
        if (sqr < bestSqr)
        {
            bestSqr = sqr;
            bestIndex = node.pointIndex;
        }

        float delta = Coordinate(point, node.axis) - Coordinate(p, node.axis);
        Node near = delta < 0f ? node.left : node.right;
        Node far = delta < 0f ? node.right : node.left;
        SearchNearest(near, point, ref bestIndex, ref bestSqr);
        // The far side can only hold a closer point if the splitting plane is nearer than the best so far.
        if (delta * delta < bestSqr)
        {
            SearchNearest(far, point, ref bestIndex, ref bestSqr);
        }
    }

    private void CollectWithin(Node node, Vector3 point, float radius, float radiusSqr, List<int> result)
    {
        if (node == null)
        {
            return;
        }
        Vector3 p = points[node.pointIndex];
        if ((p - point).sqrMagnitude <= radiusSqr)
        {
            result.Add(node.pointIndex);
        }

        float delta = Coordinate(point, node.axis) - Coordinate(p, node.axis);
        if (delta - radius <= 0f)
        {
            CollectWithin(node.left, point, radius, radiusSqr, result);
        }
        if (delta + radius >= 0f)
        {
            CollectWithin(node.right, point, radius, radiusSqr, result);
        }
    }

    private static float Coordinate(Vector3 v, int axis)
    {
        return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }

    private sealed class AxisComparer : IComparer<int>
    {
        private readonly Vector3[] points;
        private readonly int axis;

        public AxisComparer(Vector3[] points, int axis)
        {
            this.points = points;
            this.axis = axis;
        }

        public int Compare(int a, int b)
        {
            int byAxis = Coordinate(points[a], axis).CompareTo(Coordinate(points[b], axis));
            return byAxis != 0 ? byAxis : a.CompareTo(b);
        }
    }
}
