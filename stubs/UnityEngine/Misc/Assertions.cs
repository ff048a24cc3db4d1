// Engine stand-in: UnityEngine.Assertions, written from its callers in src (LevelData has `using UnityEngine.Assertions;`).
namespace UnityEngine.Assertions
{
    /// <summary>The engine's assertions. Nothing in the game calls one; the namespace is only named.</summary>
    public static class Assert
    {
    }
}
