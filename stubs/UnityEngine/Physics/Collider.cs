// Engine stand-in: UnityEngine.Collider, written from its callers in src.
namespace UnityEngine
{
    /// <summary>
    /// Base of the 3D colliders. Physics queries hit nothing in the stand-in, so a collider only keeps
    /// its settings and reports its world box.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get { return Renderer.ToWorld(LocalBounds(), transform); }
        }

        /// <summary>The collider's shape as a box in its own space (empty at the origin for the base class).</summary>
        internal virtual Bounds LocalBounds()
        {
            return default(Bounds);
        }
    }
}
