// Engine stand-in: UnityEngine.Light, written from its callers in src.
namespace UnityEngine
{
    /// <summary>A light that lights nothing; keeps its colour and intensity.</summary>
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;
    }
}
