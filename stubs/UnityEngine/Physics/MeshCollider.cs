// Engine stand-in: UnityEngine.MeshCollider, written from its callers in src.
namespace UnityEngine
{
    /// <summary>A collider shaped by a mesh.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds()
        {
            return Object.IsNull(sharedMesh) ? default(Bounds) : sharedMesh.bounds;
        }
    }
}
