// GameSparks stand-in (client replacement): GameSparks.Core.GSJson, a small JSON reader and writer,
// written from its callers in src (MessageService) and for GSData.JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GameSparks.Core
{
    /// <summary>
    /// Reads JSON into Dictionary&lt;string,object&gt; (key order kept), List&lt;object&gt;, double, bool,
    /// string or null, and writes the same kinds (plus GSData, other numbers and lists) back as JSON.
    /// </summary>
    public static class GSJson
    {
        /// <summary>Parses a JSON text. Returns null for null or empty text; throws FormatException on bad JSON.</summary>
        public static object From(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            var reader = new Reader(json);
            reader.SkipSpace();
            object value = reader.ReadValue();
            reader.SkipSpace();
            if (!reader.AtEnd)
            {
                throw new FormatException("GSJson: unexpected text after the value at " + reader.Position);
            }
            return value;
        }

        /// <summary>Writes a value as JSON text.</summary>
        public static string To(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null:
                    sb.Append("null");
                    break;
                case string s:
                    WriteString(sb, s);
                    break;
                case bool b:
                    sb.Append(b ? "true" : "false");
                    break;
                case GSData data:
                    WriteObject(sb, data.BaseData);
                    break;
                case IDictionary<string, object> dict:
                    WriteObject(sb, dict);
                    break;
                case IDictionary legacy:
                    sb.Append('{');
                    bool firstEntry = true;
                    foreach (DictionaryEntry entry in legacy)
                    {
                        if (!firstEntry)
                        {
                            sb.Append(',');
                        }
                        firstEntry = false;
                        WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        sb.Append(':');
                        Write(sb, entry.Value);
                    }
                    sb.Append('}');
                    break;
                case IEnumerable list:
                    sb.Append('[');
                    bool firstItem = true;
                    foreach (object item in list)
                    {
                        if (!firstItem)
                        {
                            sb.Append(',');
                        }
                        firstItem = false;
                        Write(sb, item);
                    }
                    sb.Append(']');
                    break;
                case double d:
                    WriteDouble(sb, d);
                    break;
                case float f:
                    WriteDouble(sb, f);
                    break;
                case decimal m:
                    sb.Append(m.ToString(CultureInfo.InvariantCulture));
                    break;
                case int _:
                case long _:
                case short _:
                case byte _:
                case sbyte _:
                case ushort _:
                case uint _:
                case ulong _:
                    sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case Enum e:
                    WriteString(sb, e.ToString());
                    break;
                default:
                    WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }

        private static void WriteObject(StringBuilder sb, IDictionary<string, object> dict)
        {
            sb.Append('{');
            bool first = true;
            foreach (var pair in dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                Write(sb, pair.Value);
            }
            sb.Append('}');
        }

        private static void WriteDouble(StringBuilder sb, double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                sb.Append("null");
            }
            else if (d == Math.Floor(d) && Math.Abs(d) < 1e15)
            {
                sb.Append(((long)d).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>A forward-only reader over the JSON text.</summary>
        private sealed class Reader
        {
            private readonly string text;
            private int pos;

            public Reader(string text)
            {
                this.text = text;
            }

            public bool AtEnd => pos >= text.Length;
            public int Position => pos;

            public void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
            }

            public object ReadValue()
            {
                if (AtEnd)
                {
                    throw new FormatException("GSJson: unexpected end of text");
                }

                char c = text[pos];
                switch (c)
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ReadNumber();
                        }
                        throw new FormatException("GSJson: unexpected character '" + c + "' at " + pos);
                }
            }

            private void Expect(string word)
            {
                if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                {
                    throw new FormatException("GSJson: expected " + word + " at " + pos);
                }
                pos += word.Length;
            }

            private Dictionary<string, object> ReadObject()
            {
                var result = new Dictionary<string, object>();
                pos++;
                SkipSpace();
                if (pos < text.Length && text[pos] == '}')
                {
                    pos++;
                    return result;
                }

                while (true)
                {
                    SkipSpace();
                    if (AtEnd || text[pos] != '"')
                    {
                        throw new FormatException("GSJson: expected a key at " + pos);
                    }
                    string key = ReadString();
                    SkipSpace();
                    if (AtEnd || text[pos] != ':')
                    {
                        throw new FormatException("GSJson: expected ':' at " + pos);
                    }
                    pos++;
                    SkipSpace();
                    result[key] = ReadValue();
                    SkipSpace();
                    if (AtEnd)
                    {
                        throw new FormatException("GSJson: unterminated object");
                    }
                    if (text[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    if (text[pos] == '}')
                    {
                        pos++;
                        return result;
                    }
                    throw new FormatException("GSJson: expected ',' or '}' at " + pos);
                }
            }

            private List<object> ReadArray()
            {
                var result = new List<object>();
                pos++;
                SkipSpace();
                if (pos < text.Length && text[pos] == ']')
                {
                    pos++;
                    return result;
                }

                while (true)
                {
                    SkipSpace();
                    result.Add(ReadValue());
                    SkipSpace();
                    if (AtEnd)
                    {
                        throw new FormatException("GSJson: unterminated array");
                    }
                    if (text[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    if (text[pos] == ']')
                    {
                        pos++;
                        return result;
                    }
                    throw new FormatException("GSJson: expected ',' or ']' at " + pos);
                }
            }

            private string ReadString()
            {
                var sb = new StringBuilder();
                pos++;
                while (true)
                {
                    if (AtEnd)
                    {
                        throw new FormatException("GSJson: unterminated string");
                    }
                    char c = text[pos++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (AtEnd)
                    {
                        throw new FormatException("GSJson: unterminated escape");
                    }
                    char e = text[pos++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            if (pos + 4 > text.Length)
                            {
                                throw new FormatException("GSJson: short \\u escape");
                            }
                            sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            pos += 4;
                            break;
                        default:
                            throw new FormatException("GSJson: bad escape \\" + e);
                    }
                }
            }

            private double ReadNumber()
            {
                int start = pos;
                if (text[pos] == '-')
                {
                    pos++;
                }
                while (pos < text.Length)
                {
                    char c = text[pos];
                    if ((c >= '0' && c <= '9') || c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
                    {
                        pos++;
                    }
                    else
                    {
                        break;
                    }
                }
                return double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
