// Engine stand-in: UnityEngine.BoxCollider, written from its callers in src.
namespace UnityEngine
{
    /// <summary>A box-shaped collider: centre and size in the object's own space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
    }
}
