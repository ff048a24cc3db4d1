// Engine stand-in: UnityEngine.BoundingSphere, written from its callers in src.
using System;

namespace UnityEngine
{
    /// <summary>A sphere for culling: a position and a radius.</summary>
    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }
    }
}
