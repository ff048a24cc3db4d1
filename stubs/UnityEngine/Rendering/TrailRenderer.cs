// Engine stand-in: UnityEngine.TrailRenderer, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Draws a trail behind a moving object (nothing is drawn in the stand-in); keeps its settings.</summary>
    public class TrailRenderer : Renderer
    {
        /// <summary>How long, in seconds, a trail point lives.</summary>
        public float time { get; set; } = 5f;

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        /// <summary>Removes every point of the trail: there are none to remove in the stand-in.</summary>
        public void Clear()
        {
        }
    }
}
