// Engine stand-in: UnityEngine.Rigidbody, written from its callers in src (only required by JumpPad, never read).
namespace UnityEngine
{
    /// <summary>A rigid body; nothing in the game reads or moves it, so it holds no state.</summary>
    public class Rigidbody : Component
    {
    }
}
