// Engine stand-in: UnityEngine.AudioListener, written from its callers in src.
namespace UnityEngine
{
    /// <summary>The ears of the scene; nothing is heard in the stand-in.</summary>
    public class AudioListener : Behaviour
    {
    }
}
