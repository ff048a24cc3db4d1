// Engine stand-in: UnityEngine.RenderTexture, written from its callers in src.
namespace UnityEngine
{
    /// <summary>
    /// A texture cameras and Graphics.Blit render into. Nothing is rendered here, so its content is
    /// always clear (transparent black); it keeps only its size and format.
    /// </summary>
    public class RenderTexture : Texture
    {
        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            pixelWidth = width;
            pixelHeight = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The render texture that Texture2D.ReadPixels reads from (null: the screen).</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        /// <summary>Frees the texture's GPU memory; nothing is held on a GPU here.</summary>
        public void Release()
        {
        }
    }
}
