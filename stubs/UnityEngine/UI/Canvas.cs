// Engine stand-in: UnityEngine.Canvas, CanvasGroup, CanvasRenderer and ICanvasRaycastFilter; written from their callers in src.
namespace UnityEngine
{
    /// <summary>
    /// The root of a UI hierarchy. Nothing is drawn. A root canvas (one with no canvas above it) keeps its
    /// RectTransform the size of the screen (Screen.width x Screen.height) and centred on it, so world units under
    /// it are screen pixels, as a Screen Space - Overlay canvas with scale factor 1.
    /// Unity's Canvas is a Behaviour; here it is a MonoBehaviour so the engine calls Awake/LateUpdate on it.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : MonoBehaviour
    {
        /// <summary>The camera a Screen Space - Camera canvas would render with. Kept only.</summary>
        public Camera worldCamera { get; set; }

        private bool IsRoot
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    if (t.GetComponent<Canvas>() != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private void Awake()
        {
            FitToScreen();
        }

        private void OnEnable()
        {
            FitToScreen();
        }

        private void LateUpdate()
        {
            FitToScreen();
        }

        /// <summary>Sizes and places a root canvas on the screen; nested canvases are left to their parents.</summary>
        internal void FitToScreen()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || !IsRoot)
            {
                return;
            }
            if (rt.anchorMin != rt.anchorMax)
            {
                rt.anchorMax = rt.anchorMin;
            }
            Vector2 size = new Vector2(Screen.width, Screen.height);
            if (rt.sizeDelta != size)
            {
                rt.sizeDelta = size;
            }
            Vector3 centre = new Vector3(size.x * 0.5f, size.y * 0.5f, rt.position.z);
            if (rt.position != centre)
            {
                rt.position = centre;
            }
        }
    }

    /// <summary>Fades and blocks a group of UI elements; kept values only.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        /// <summary>Opacity of the group, between 0 and 1.</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }

    /// <summary>The draw data of a UI graphic; only the alpha it is given is kept.</summary>
    public sealed class CanvasRenderer : Component
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }
    }

    /// <summary>Lets a UI component refine where a raycast counts as a hit.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
