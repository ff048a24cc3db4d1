// Engine stand-in: UnityEngine.MeshFilter, written from its callers in src.
namespace UnityEngine
{
    /// <summary>Holds the mesh a MeshRenderer draws.</summary>
    public class MeshFilter : Component
    {
        private Mesh shared;
        private bool ownsMesh;

        /// <summary>The mesh as assigned (may be null).</summary>
        public Mesh sharedMesh
        {
            get { return shared; }
            set
            {
                shared = value;
                ownsMesh = false;
            }
        }

        /// <summary>
        /// This filter's own mesh: the shared mesh is copied on first use, and a new mesh is made when
        /// none is assigned, as the engine does.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh || Object.IsNull(shared))
                {
                    var own = new Mesh();
                    if (!Object.IsNull(shared))
                    {
                        Host.SerializedFields.CopyFields(shared, own, null, 0);
                        own.name = shared.name + " Instance";
                    }
                    shared = own;
                    ownsMesh = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                ownsMesh = true;
            }
        }
    }
}
