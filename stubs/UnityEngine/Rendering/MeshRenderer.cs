// Engine stand-in: UnityEngine.MeshRenderer, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Draws the mesh of the MeshFilter beside it (nothing is drawn in the stand-in).</summary>
    public class MeshRenderer : Renderer
    {
    }
}
