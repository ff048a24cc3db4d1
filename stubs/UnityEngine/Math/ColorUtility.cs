// Engine stand-in: UnityEngine.ColorUtility, written from its callers in src.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Parsing of HTML colour strings.</summary>
    public static class ColorUtility
    {
        /// <summary>The colour names Unity documents for TryParseHtmlString.</summary>
        private static readonly Dictionary<string, string> Named = new Dictionary<string, string>
        {
            { "red", "#FF0000" }, { "cyan", "#00FFFF" }, { "blue", "#0000FF" },
            { "darkblue", "#0000A0" }, { "lightblue", "#ADD8E6" }, { "purple", "#800080" },
            { "yellow", "#FFFF00" }, { "lime", "#00FF00" }, { "fuchsia", "#FF00FF" },
            { "white", "#FFFFFF" }, { "silver", "#C0C0C0" }, { "grey", "#808080" },
            { "black", "#000000" }, { "orange", "#FFA500" }, { "brown", "#A52A2A" },
            { "maroon", "#800000" }, { "green", "#008000" }, { "olive", "#808000" },
            { "navy", "#000080" }, { "teal", "#008080" }, { "aqua", "#00FFFF" },
            { "magenta", "#FF00FF" },
        };

        /// <summary>
        /// Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name. Missing alpha means
        /// opaque. On failure color is clear and the result false.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            string text = htmlString.Trim();
            if (text[0] != '#')
            {
                if (!Named.TryGetValue(text.ToLowerInvariant(), out text))
                {
                    return false;
                }
            }
            string hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                // Short form: each digit stands for a doubled digit ("f" = "ff").
                var wide = new System.Text.StringBuilder();
                foreach (char c in hex)
                {
                    wide.Append(c).Append(c);
                }
                hex = wide.ToString();
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            uint value;
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            Color32 c32 = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            color = c32;
            return true;
        }
    }
}
