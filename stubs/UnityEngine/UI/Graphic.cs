// Engine stand-in: UnityEngine.UI.Graphic and MaskableGraphic, the base of the visible UI components; written from their callers in src.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A visible UI element. Nothing is drawn; colour and material are kept.</summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        [SerializeField]
        private Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [NonSerialized]
        private RectTransform m_RectTransform;

        [NonSerialized]
        private CanvasRenderer m_CanvasRenderer;

        /// <summary>The shared material graphics use when none is set.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null)
                {
                    s_DefaultGraphicMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
                    s_DefaultGraphicMaterial.name = "Default UI Material";
                }
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The material set on this graphic, or the default UI material.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null)
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        /// <summary>Sizes the rectangle to the graphic's own content; nothing to do for a plain graphic.</summary>
        public virtual void SetNativeSize()
        {
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }
    }

    /// <summary>A graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
