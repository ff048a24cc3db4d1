// Engine stand-in: UnityEngine.SpriteRenderer, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Draws a sprite (nothing is drawn in the stand-in); keeps its settings.</summary>
    public class SpriteRenderer : Renderer
    {
        public bool flipX { get; set; }
    }
}
