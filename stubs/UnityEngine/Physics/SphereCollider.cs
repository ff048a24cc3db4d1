// Engine stand-in: UnityEngine.SphereCollider, written from its callers in src.
namespace UnityEngine
{
    /// <summary>A sphere-shaped collider: centre and radius in the object's own space.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, Vector3.one * (radius * 2f));
        }
    }
}
