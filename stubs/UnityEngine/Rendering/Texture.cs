// Engine stand-in: UnityEngine.Texture, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Base of the textures: a size and how it wraps.</summary>
    public class Texture : Object
    {
        internal int pixelWidth;
        internal int pixelHeight;

        /// <summary>Width in pixels.</summary>
        public int width
        {
            get { return pixelWidth; }
        }

        /// <summary>Height in pixels.</summary>
        public int height
        {
            get { return pixelHeight; }
        }

        public TextureWrapMode wrapMode { get; set; }
    }
}
