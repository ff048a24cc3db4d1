// Engine stand-in: UnityEngine.Cubemap, written from its callers in src (a reference kept by environment data and RenderSettings).
namespace UnityEngine
{
    /// <summary>A cube texture; the stand-in has no faces, only identity.</summary>
    public class Cubemap : Texture
    {
    }
}
