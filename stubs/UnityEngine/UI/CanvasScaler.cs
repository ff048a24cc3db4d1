// Engine stand-in: UnityEngine.UI.CanvasScaler, written from its callers in src.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The canvas's scaling settings. Kept only: the stand-in's root canvases are always the screen's size at scale 1.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        /// <summary>The resolution the UI was designed for.</summary>
        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
