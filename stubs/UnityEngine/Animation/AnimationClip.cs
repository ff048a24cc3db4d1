// Engine stand-in: UnityEngine.AnimationClip, written from its callers in src.
namespace UnityEngine
{
    /// <summary>An animation; the stand-in holds no curves, only its length (0 for a blank placeholder).</summary>
    public class AnimationClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public float length { get; internal set; }
    }
}
