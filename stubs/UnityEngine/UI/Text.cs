// Engine stand-in: UnityEngine.UI.Text, written from its callers in src.
namespace UnityEngine.UI
{
    /// <summary>
    /// A label. Nothing is drawn; its preferred size comes from TextGenerator's simple font model (half the font size
    /// per character, 1.2 x font size per line), the height wrapped at the rectangle's width.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        /// <summary>Width of the longest line, unwrapped.</summary>
        public virtual float preferredWidth
        {
            get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        /// <summary>Height of the text wrapped at the rectangle's width.</summary>
        public virtual float preferredHeight
        {
            get
            {
                Vector2 extents = new Vector2(rectTransform.rect.width, 0f);
                return new TextGenerator().GetPreferredHeight(m_Text, GetGenerationSettings(extents));
            }
        }

        /// <summary>The settings this label's text is measured with, for an area of the given size.</summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            var settings = new TextGenerationSettings();
            settings.fontSize = m_FontSize;
            settings.lineSpacing = 1f;
            settings.richText = true;
            settings.scaleFactor = 1f;
            settings.generationExtents = extents;
            return settings;
        }
    }
}
