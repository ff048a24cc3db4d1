// Engine stand-in: UnityEngine.RenderSettings, written from its callers in src.
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>The scene's render settings; kept, not used.</summary>
    public static class RenderSettings
    {
        static RenderSettings()
        {
            Engine.Resetting += () => customReflection = null;
        }

        /// <summary>The cubemap used for reflections.</summary>
        public static Cubemap customReflection { get; set; }
    }
}
