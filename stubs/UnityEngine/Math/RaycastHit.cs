// Engine stand-in: UnityEngine.RaycastHit, written from its callers in src.
namespace UnityEngine
{
    /// <summary>What a physics query hit. The physics stand-in fills it in.</summary>
    public struct RaycastHit
    {
        /// <summary>The point in world space where the ray hit the collider.</summary>
        public Vector3 point { get; set; }

        /// <summary>The surface normal at the hit point.</summary>
        public Vector3 normal { get; set; }

        /// <summary>Distance from the ray's origin to the hit point.</summary>
        public float distance { get; set; }

        /// <summary>The collider that was hit.</summary>
        public Collider collider { get; set; }

        /// <summary>The transform of the collider that was hit, or null.</summary>
        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }
}
