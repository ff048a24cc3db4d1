// Engine stand-in: UnityEngine.Graphics, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Drawing calls; nothing is drawn in the stand-in.</summary>
    public static class Graphics
    {
        /// <summary>Copies a texture into a render texture through a shader: nothing is rendered, nothing is kept.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }
}
