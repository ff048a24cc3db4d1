// Engine stand-in: UnityEngine.RuntimeAnimatorController, written from its callers in src.
namespace UnityEngine
{
    /// <summary>An animator controller asset (its state machine is not run by the stand-in).</summary>
    public class RuntimeAnimatorController : Object
    {
    }
}
