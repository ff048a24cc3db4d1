// Engine stand-in: UnityEngine.Collider2D, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Base of the 2D colliders. The stand-in has no 2D physics shapes, so no point lies inside one.</summary>
    public class Collider2D : Behaviour
    {
        /// <summary>Whether a world point lies inside the collider: never, as physics queries hit nothing.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }
}
