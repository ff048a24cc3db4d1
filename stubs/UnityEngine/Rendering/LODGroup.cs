// Engine stand-in: UnityEngine.LOD and LODGroup, written from their callers in src.
namespace UnityEngine
{
    /// <summary>One level of detail: the renderers drawn while the object covers at least the given screen height.</summary>
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    /// <summary>
    /// Levels of detail of an object. A new group has the three empty levels (60%, 30%, 10%) that a LOD
    /// Group added in the editor starts with; SetLODs replaces them.
    /// </summary>
    public class LODGroup : Component
    {
        private LOD[] lods =
        {
            new LOD(0.6f, new Renderer[0]),
            new LOD(0.3f, new Renderer[0]),
            new LOD(0.1f, new Renderer[0])
        };

        /// <summary>A copy of the levels.</summary>
        public LOD[] GetLODs()
        {
            var copy = new LOD[lods.Length];
            for (int i = 0; i < lods.Length; i++)
            {
                copy[i] = new LOD(lods[i].screenRelativeTransitionHeight, (Renderer[])(lods[i].renderers ?? new Renderer[0]).Clone());
            }
            return copy;
        }

        public void SetLODs(LOD[] scriptingLODs)
        {
            lods = new LOD[scriptingLODs.Length];
            for (int i = 0; i < scriptingLODs.Length; i++)
            {
                lods[i] = new LOD(scriptingLODs[i].screenRelativeTransitionHeight, (Renderer[])(scriptingLODs[i].renderers ?? new Renderer[0]).Clone());
            }
        }
    }
}
