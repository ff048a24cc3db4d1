// Library stand-in: JSONObject (the "JSON Object" asset, global namespace), written from its callers in src.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A JSON value: object, array, string, number, bool or null. Objects keep their fields in
/// <see cref="keys"/> and <see cref="list"/> side by side, in the order they were read; arrays keep
/// their items in <see cref="list"/>. Like the library, strings are kept as they appear between the
/// quotes (escape sequences are not decoded), so callers unescape where they need to.
/// </summary>
public class JSONObject
{
    private enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    private Type type = Type.NULL;

    /// <summary>Values of an object (in field order) or items of an array; null for other values.</summary>
    public List<JSONObject> list;

    /// <summary>Field names of an object, in the order read; null for other values.</summary>
    public List<string> keys;

    /// <summary>The text of a string value, escape sequences left as written.</summary>
    public string str;

    /// <summary>The value of a bool.</summary>
    public bool b;

    /// <summary>The value of a number as a long (an integer literal exactly, otherwise truncated).</summary>
    public long i;

    private double n;
    private bool isInteger;

    /// <summary>The value of a number as a float.</summary>
    public float f
    {
        get { return (float)n; }
    }

    /// <summary>Number of fields or items; -1 when this is neither an object nor an array.</summary>
    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    /// <summary>The item (or field value) at <paramref name="index"/>.</summary>
    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    private JSONObject()
    {
    }

    /// <summary>
    /// Parses <paramref name="str"/> whole. Every caller passes the library's defaults for
    /// <paramref name="maxDepth"/> (-2: no depth limit), <paramref name="storeExcessLevels"/> and
    /// <paramref name="strict"/> (false), so the stand-in reads every level and any value at the top.
    /// Text that is not valid JSON gives a null value and a warning.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        var reader = new Reader(str);
        try
        {
            JSONObject value = reader.ReadValue();
            reader.SkipSpace();
            if (!reader.AtEnd)
            {
                throw new JsonFormatException("unexpected text after the value", reader.Position);
            }
            CopyFrom(value);
        }
        catch (JsonFormatException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: invalid JSON (" + e.Message + ")");
        }
    }

    /// <summary>True if this is an object with a field named <paramref name="name"/>.</summary>
    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys.Contains(name);
    }

    /// <summary>The value of the first field named <paramref name="name"/>, or null.</summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT)
        {
            return null;
        }
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    /// <summary>
    /// The string, number and bool fields of an object as text; fields holding objects, arrays or
    /// null are left out with a warning. Null when this is not an object.
    /// </summary>
    public Dictionary<string, string> ToDictionary()
    {
        if (type != Type.OBJECT)
        {
            UnityEngine.Debug.LogWarning("JSONObject: ToDictionary needs an object");
            return null;
        }

        var result = new Dictionary<string, string>();
        for (int index = 0; index < list.Count; index++)
        {
            JSONObject value = list[index];
            switch (value.type)
            {
                case Type.STRING:
                    result[keys[index]] = value.str;
                    break;
                case Type.NUMBER:
                    result[keys[index]] = value.NumberText();
                    break;
                case Type.BOOL:
                    result[keys[index]] = value.b ? "true" : "false";
                    break;
                default:
                    UnityEngine.Debug.LogWarning("JSONObject: ToDictionary leaves out field " + keys[index]);
                    break;
            }
        }
        return result;
    }

    /// <summary>The value written as compact JSON.</summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        Write(builder);
        return builder.ToString();
    }

    private void Write(StringBuilder builder)
    {
        switch (type)
        {
            case Type.STRING:
                builder.Append('"').Append(str).Append('"');
                break;
            case Type.NUMBER:
                builder.Append(NumberText());
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                builder.Append('{');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }
                    builder.Append('"').Append(keys[index]).Append("\":");
                    list[index].Write(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }
                    list[index].Write(builder);
                }
                builder.Append(']');
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    private string NumberText()
    {
        return isInteger ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture);
    }

    private void CopyFrom(JSONObject other)
    {
        type = other.type;
        list = other.list;
        keys = other.keys;
        str = other.str;
        b = other.b;
        i = other.i;
        n = other.n;
        isInteger = other.isInteger;
    }

    private sealed class JsonFormatException : System.Exception
    {
        public JsonFormatException(string message, int position)
            : base(message + " at character " + position)
        {
        }
    }

    /// <summary>A recursive-descent reader over the JSON text.</summary>
    private sealed class Reader
    {
        private readonly string text;
        private int pos;

        public Reader(string text)
        {
            this.text = text;
        }

        public int Position
        {
            get { return pos; }
        }

        public bool AtEnd
        {
            get { return pos >= text.Length; }
        }

        public char Peek()
        {
            return pos < text.Length ? text[pos] : '\0';
        }

        public void SkipSpace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private void Expect(char c)
        {
            SkipSpace();
            if (Peek() != c)
            {
                throw new JsonFormatException("expected '" + c + "'", pos);
            }
            pos++;
        }

        public JSONObject ReadValue()
        {
            SkipSpace();
            char c = Peek();
            switch (c)
            {
                case '{':
                    return ReadObject();
                case '[':
                    return ReadArray();
                case '"':
                    return new JSONObject { type = Type.STRING, str = ReadString() };
                case 't':
                    ReadWord("true");
                    return new JSONObject { type = Type.BOOL, b = true };
                case 'f':
                    ReadWord("false");
                    return new JSONObject { type = Type.BOOL, b = false };
                case 'n':
                    ReadWord("null");
                    return new JSONObject();
                default:
                    if (c == '-' || (c >= '0' && c <= '9'))
                    {
                        return ReadNumber();
                    }
                    throw new JsonFormatException(AtEnd ? "unexpected end" : "unexpected '" + c + "'", pos);
            }
        }

        private JSONObject ReadObject()
        {
            var result = new JSONObject { type = Type.OBJECT, keys = new List<string>(), list = new List<JSONObject>() };
            pos++;
            SkipSpace();
            if (Peek() == '}')
            {
                pos++;
                return result;
            }
            while (true)
            {
                SkipSpace();
                if (Peek() != '"')
                {
                    throw new JsonFormatException("expected a field name", pos);
                }
                string key = ReadString();
                Expect(':');
                result.keys.Add(key);
                result.list.Add(ReadValue());
                SkipSpace();
                if (Peek() == ',')
                {
                    pos++;
                    continue;
                }
                Expect('}');
                return result;
            }
        }

        private JSONObject ReadArray()
        {
            var result = new JSONObject { type = Type.ARRAY, list = new List<JSONObject>() };
            pos++;
            SkipSpace();
            if (Peek() == ']')
            {
                pos++;
                return result;
            }
            while (true)
            {
                result.list.Add(ReadValue());
                SkipSpace();
                if (Peek() == ',')
                {
                    pos++;
                    continue;
                }
                Expect(']');
                return result;
            }
        }

        /// <summary>Reads a quoted string and returns the text between the quotes as written.</summary>
        private string ReadString()
        {
            pos++;
            int start = pos;
            while (pos < text.Length)
            {
                char c = text[pos];
                if (c == '\\')
                {
                    pos += 2;
                    continue;
                }
                if (c == '"')
                {
                    string value = text.Substring(start, pos - start);
                    pos++;
                    return value;
                }
                pos++;
            }
            throw new JsonFormatException("unterminated string", start - 1);
        }

        private void ReadWord(string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
            {
                throw new JsonFormatException("expected " + word, pos);
            }
            pos += word.Length;
        }

        private JSONObject ReadNumber()
        {
            int start = pos;
            bool integer = true;
            if (Peek() == '-')
            {
                pos++;
            }
            while (pos < text.Length)
            {
                char c = text[pos];
                if (c >= '0' && c <= '9')
                {
                    pos++;
                }
                else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
                {
                    integer = false;
                    pos++;
                }
                else
                {
                    break;
                }
            }

            string literal = text.Substring(start, pos - start);
            var result = new JSONObject { type = Type.NUMBER };
            long whole;
            double real;
            if (integer && long.TryParse(literal, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
            {
                result.i = whole;
                result.n = whole;
                result.isInteger = true;
            }
            else if (double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                result.n = real;
                result.i = (long)real;
            }
            else
            {
                throw new JsonFormatException("bad number '" + literal + "'", start);
            }
            return result;
        }
    }
}
