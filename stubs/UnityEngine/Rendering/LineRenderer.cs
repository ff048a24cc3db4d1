// Engine stand-in: UnityEngine.LineRenderer, written from its callers in src.
using System;

namespace UnityEngine
{
    /// <summary>Draws a line through points (nothing is drawn in the stand-in); keeps the points.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }

        /// <summary>The older name for setting positionCount.</summary>
        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < points.Length ? points[index] : Vector3.zero;
        }

        /// <summary>Sets the first positions from the array (as many as positionCount allows).</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        }

        /// <summary>The box around the points, which are in world space.</summary>
        internal override Bounds WorldBounds()
        {
            if (points.Length == 0)
            {
                return default(Bounds);
            }
            var b = new Bounds(points[0], Vector3.zero);
            foreach (Vector3 p in points)
            {
                b.Encapsulate(p);
            }
            return b;
        }
    }
}
