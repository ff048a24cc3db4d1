// Engine stand-in: UnityEngine.UI.Image, written from its callers in src.
namespace UnityEngine.UI
{
    /// <summary>Shows a sprite (nothing is drawn); its layout size is the sprite's size.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>How much of a filled image shows, from 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>The sprite's width in UI units (one unit a sprite pixel); 0 without a sprite.</summary>
        public virtual float preferredWidth
        {
            get { return m_Sprite == null ? 0f : m_Sprite.rect.width; }
        }

        /// <summary>The sprite's height in UI units (one unit a sprite pixel); 0 without a sprite.</summary>
        public virtual float preferredHeight
        {
            get { return m_Sprite == null ? 0f : m_Sprite.rect.height; }
        }

        /// <summary>Sizes the rectangle to the sprite, with its anchors brought together as Unity does.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }
}
