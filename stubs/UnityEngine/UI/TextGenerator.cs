// Engine stand-in: UnityEngine.TextGenerator and TextGenerationSettings, text measuring; written from their callers in src.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>The settings text is measured with (the fields src and Text use).</summary>
    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        /// <summary>Pixels per UI unit; 0 counts as 1.</summary>
        public float scaleFactor;
        /// <summary>The area the text is laid out in; an x of 0 or less means no wrapping.</summary>
        public Vector2 generationExtents;
        public bool generateOutOfBounds;
    }

    /// <summary>
    /// Measures text with a simple font model instead of real glyphs: every character is half the font size wide
    /// (East Asian wide characters a full font size), a line is 1.2 x font size x line spacing high, rich text tags
    /// take no room, and "\n" starts a new line. Results are in pixels (units x scaleFactor).
    /// </summary>
    public class TextGenerator
    {
        internal const float CharacterWidth = 0.5f;
        internal const float WideCharacterWidth = 1f;
        internal const float LineHeight = 1.2f;

        private static readonly Regex RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?( [^>]*)?>", RegexOptions.IgnoreCase);

        public TextGenerator()
        {
        }

        /// <summary>Width of the longest line, without wrapping.</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float widest = 0f;
            foreach (string line in Lines(str, settings))
            {
                widest = Mathf.Max(widest, Width(line, settings.fontSize));
            }
            return widest * Scale(settings);
        }

        /// <summary>Height of all lines, wrapped at generationExtents.x when that is above 0.</summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0f;
            }
            int count = 0;
            foreach (string line in Lines(str, settings))
            {
                count += WrappedLineCount(line, settings.fontSize, settings.generationExtents.x);
            }
            float spacing = settings.lineSpacing == 0f ? 1f : settings.lineSpacing;
            return count * settings.fontSize * LineHeight * spacing * Scale(settings);
        }

        private static float Scale(TextGenerationSettings settings)
        {
            return settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
        }

        private static string[] Lines(string str, TextGenerationSettings settings)
        {
            if (string.IsNullOrEmpty(str))
            {
                return new string[0];
            }
            string plain = settings.richText ? RichTextTag.Replace(str, string.Empty) : str;
            return plain.Replace("\r\n", "\n").Split('\n');
        }

        internal static float Width(string line, int fontSize)
        {
            float width = 0f;
            foreach (char c in line)
            {
                width += CharWidth(c, fontSize);
            }
            return width;
        }

        private static float CharWidth(char c, int fontSize)
        {
            return (IsWide(c) ? WideCharacterWidth : CharacterWidth) * fontSize;
        }

        /// <summary>Hangul, CJK and full-width forms.</summary>
        private static bool IsWide(char c)
        {
            return (c >= '\u1100' && c <= '\u115F') || (c >= '\u2E80' && c <= '\uA4CF') || (c >= '\uAC00' && c <= '\uD7A3')
                || (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFE30' && c <= '\uFE4F') || (c >= '\uFF00' && c <= '\uFF60')
                || (c >= '\uFFE0' && c <= '\uFFE6');
        }

        /// <summary>Greedy word wrap: words move to the next line when they do not fit; a word longer than a line is cut.</summary>
        private static int WrappedLineCount(string line, int fontSize, float maxWidth)
        {
            if (maxWidth <= 0f || Width(line, fontSize) <= maxWidth)
            {
                return 1;
            }
            int lines = 1;
            float current = 0f;
            foreach (string word in SplitKeepingSpaces(line))
            {
                float w = Width(word, fontSize);
                bool isSpace = word.Trim().Length == 0;
                if (current + w <= maxWidth || isSpace)
                {
                    current += w;
                    continue;
                }
                if (current > 0f)
                {
                    lines++;
                    current = 0f;
                }
                foreach (char c in word)
                {
                    float cw = CharWidth(c, fontSize);
                    if (current + cw > maxWidth && current > 0f)
                    {
                        lines++;
                        current = 0f;
                    }
                    current += cw;
                }
            }
            return lines;
        }

        private static IEnumerable<string> SplitKeepingSpaces(string line)
        {
            var word = new StringBuilder();
            foreach (char c in line)
            {
                if (c == ' ')
                {
                    if (word.Length > 0)
                    {
                        yield return word.ToString();
                        word.Clear();
                    }
                    yield return " ";
                }
                else
                {
                    word.Append(c);
                }
            }
            if (word.Length > 0)
            {
                yield return word.ToString();
            }
        }
    }
}
