// Engine stand-in: UnityEngine.SkinnedMeshRenderer, written from its callers in src.
namespace UnityEngine
{
    /// <summary>A renderer of a mesh deformed by bones; keeps its mesh, bones and local bounds.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] boneArray = new Transform[0];

        public Mesh sharedMesh { get; set; }

        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])boneArray.Clone(); }
            set { boneArray = value != null ? (Transform[])value.Clone() : new Transform[0]; }
        }

        /// <summary>The box around the mesh, relative to the root bone (or this transform).</summary>
        public Bounds localBounds { get; set; }

        internal override Bounds WorldBounds()
        {
            return ToWorld(localBounds, rootBone != null ? rootBone : transform);
        }
    }
}
