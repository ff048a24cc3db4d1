// Engine stand-in: UnityEngine.JsonUtility, written from its callers in src (a small reflection-based serializer of its own).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// JSON for the engine's serializable data, by the engine's rules: public fields and [SerializeField]
    /// private fields (not static, const, readonly or [NonSerialized]); numbers, bools, strings, enums
    /// (as integers), [Serializable] classes and structs (nested), arrays and List&lt;T&gt; of these.
    /// Properties, dictionaries and other types are skipped. Null objects are written as empty objects
    /// and null strings as "". ISerializationCallbackReceiver hooks are called. Reading fills only the
    /// fields the JSON has.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            object parsed = new Parser(json).ParseDocument();
            if (!(parsed is Dictionary<string, object> obj))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return ReadObject(obj, type, 0);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var text = new StringBuilder();
            WriteObject(text, obj, 0, prettyPrint);
            return text.ToString();
        }

        // ----- which fields -----

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSupported(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static Type ElementType(Type t)
        {
            return Host.SerializedFields.ListElement(t);
        }

        private static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSupported(element);
            }
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
            {
                return false;
            }
            if (t.IsGenericType && !t.IsValueType)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        // ----- writing -----

        private static void WriteObject(StringBuilder text, object obj, int depth, bool pretty)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            text.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!first)
                {
                    text.Append(',');
                }
                first = false;
                NewLine(text, depth + 1, pretty);
                WriteString(text, f.Name);
                text.Append(pretty ? ": " : ":");
                WriteValue(text, f.GetValue(obj), f.FieldType, depth + 1, pretty);
            }
            if (!first)
            {
                NewLine(text, depth, pretty);
            }
            text.Append('}');
        }

        private static void NewLine(StringBuilder text, int depth, bool pretty)
        {
            if (pretty)
            {
                text.Append('\n').Append(' ', depth * 4);
            }
        }

        private static void WriteValue(StringBuilder text, object value, Type type, int depth, bool pretty)
        {
            if (type == typeof(string))
            {
                WriteString(text, (string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                text.Append((bool)value ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                text.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                text.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                text.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(char))
            {
                text.Append((int)(char)value);
            }
            else if (type.IsPrimitive)
            {
                text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                text.Append('[');
                bool first = true;
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first)
                        {
                            text.Append(',');
                        }
                        first = false;
                        NewLine(text, depth + 1, pretty);
                        WriteValue(text, item, element, depth + 1, pretty);
                    }
                }
                if (!first)
                {
                    NewLine(text, depth, pretty);
                }
                text.Append(']');
            }
            else if (depth > MaxDepth)
            {
                text.Append("{}");
            }
            else
            {
                WriteObject(text, value ?? NewInstance(type), depth, pretty);
            }
        }

        private static void WriteString(StringBuilder text, string s)
        {
            text.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': text.Append("\\\""); break;
                    case '\\': text.Append("\\\\"); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    case '\t': text.Append("\\t"); break;
                    case '\b': text.Append("\\b"); break;
                    case '\f': text.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            text.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            text.Append(c);
                        }
                        break;
                }
            }
            text.Append('"');
        }

        // ----- reading -----

        private static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(type);
            }
        }

        private static object ReadObject(Dictionary<string, object> obj, Type type, int depth)
        {
            object target = NewInstance(type);
            foreach (FieldInfo f in Fields(type))
            {
                if (obj.TryGetValue(f.Name, out object raw) && TryConvert(raw, f.FieldType, depth + 1, out object value))
                {
                    f.SetValue(target, value);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        private static bool TryConvert(object raw, Type type, int depth, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    value = raw is string s ? s : raw == null ? null : Convert.ToString(raw, CultureInfo.InvariantCulture);
                    return raw is string || raw == null;
                }
                if (type == typeof(bool))
                {
                    if (raw is bool b)
                    {
                        value = b;
                        return true;
                    }
                    if (raw is double d)
                    {
                        value = d != 0;
                        return true;
                    }
                    return false;
                }
                if (type.IsEnum)
                {
                    if (raw is double n)
                    {
                        value = Enum.ToObject(type, (long)n);
                        return true;
                    }
                    if (raw is string name)
                    {
                        value = Enum.Parse(type, name);
                        return true;
                    }
                    return false;
                }
                if (type == typeof(char))
                {
                    if (raw is double c)
                    {
                        value = (char)(int)c;
                        return true;
                    }
                    return false;
                }
                if (type.IsPrimitive)
                {
                    if (raw is double number)
                    {
                        value = Convert.ChangeType(type == typeof(float) || type == typeof(double) ? number : Math.Truncate(number), type, CultureInfo.InvariantCulture);
                        return true;
                    }
                    if (raw is bool flag)
                    {
                        value = Convert.ChangeType(flag ? 1 : 0, type, CultureInfo.InvariantCulture);
                        return true;
                    }
                    return false;
                }
                Type element = ElementType(type);
                if (element != null)
                {
                    if (!(raw is List<object> items))
                    {
                        return false;
                    }
                    var converted = new List<object>();
                    foreach (object item in items)
                    {
                        TryConvert(item, element, depth + 1, out object itemValue);
                        converted.Add(itemValue ?? (element.IsValueType ? Activator.CreateInstance(element) : null));
                    }
                    value = Host.SerializedFields.MakeSequence(type, element, converted);
                    return true;
                }
                if (raw is Dictionary<string, object> nested && depth <= MaxDepth)
                {
                    value = ReadObject(nested, type, depth);
                    return true;
                }
                return false;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>A JSON reader giving Dictionary (object), List (array), string, double, bool and null.</summary>
        private sealed class Parser
        {
            private readonly string json;
            private int pos;

            public Parser(string json)
            {
                this.json = json;
            }

            public object ParseDocument()
            {
                object value = ParseValue();
                SkipWhite();
                if (pos < json.Length)
                {
                    throw Error("Unexpected text after the JSON value");
                }
                return value;
            }

            private ArgumentException Error(string message)
            {
                return new ArgumentException("JSON parse error: " + message + " at position " + pos + ".");
            }

            private void SkipWhite()
            {
                while (pos < json.Length && char.IsWhiteSpace(json[pos]))
                {
                    pos++;
                }
            }

            private object ParseValue()
            {
                SkipWhite();
                if (pos >= json.Length)
                {
                    throw Error("Unexpected end");
                }
                char c = json[pos];
                switch (c)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"': return ParseString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default: return ParseNumber();
                }
            }

            private void Expect(string word)
            {
                if (string.CompareOrdinal(json, pos, word, 0, word.Length) != 0)
                {
                    throw Error("Invalid value");
                }
                pos += word.Length;
            }

            private Dictionary<string, object> ParseObject()
            {
                var obj = new Dictionary<string, object>();
                pos++;
                SkipWhite();
                if (pos < json.Length && json[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipWhite();
                    if (pos >= json.Length || json[pos] != '"')
                    {
                        throw Error("Missing a name for object member");
                    }
                    string key = ParseString();
                    SkipWhite();
                    if (pos >= json.Length || json[pos] != ':')
                    {
                        throw Error("Missing a colon after a name of object member");
                    }
                    pos++;
                    obj[key] = ParseValue();
                    SkipWhite();
                    if (pos < json.Length && json[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    if (pos < json.Length && json[pos] == '}')
                    {
                        pos++;
                        return obj;
                    }
                    throw Error("Missing a comma or '}' after an object member");
                }
            }

            private List<object> ParseArray()
            {
                var list = new List<object>();
                pos++;
                SkipWhite();
                if (pos < json.Length && json[pos] == ']')
                {
                    pos++;
                    return list;
                }
                while (true)
                {
                    list.Add(ParseValue());
                    SkipWhite();
                    if (pos < json.Length && json[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    if (pos < json.Length && json[pos] == ']')
                    {
                        pos++;
                        return list;
                    }
                    throw Error("Missing a comma or ']' after an array element");
                }
            }

            private string ParseString()
            {
                var text = new StringBuilder();
                pos++;
                while (pos < json.Length)
                {
                    char c = json[pos++];
                    if (c == '"')
                    {
                        return text.ToString();
                    }
                    if (c != '\\')
                    {
                        text.Append(c);
                        continue;
                    }
                    if (pos >= json.Length)
                    {
                        break;
                    }
                    char e = json[pos++];
                    switch (e)
                    {
                        case 'n': text.Append('\n'); break;
                        case 'r': text.Append('\r'); break;
                        case 't': text.Append('\t'); break;
                        case 'b': text.Append('\b'); break;
                        case 'f': text.Append('\f'); break;
                        case 'u':
                            if (pos + 4 > json.Length)
                            {
                                throw Error("Incorrect hex digit after \\u escape");
                            }
                            text.Append((char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            pos += 4;
                            break;
                        default: text.Append(e); break;
                    }
                }
                throw Error("Missing a closing quotation mark in string");
            }

            private double ParseNumber()
            {
                int start = pos;
                while (pos < json.Length && "+-0123456789.eE".IndexOf(json[pos]) >= 0)
                {
                    pos++;
                }
                if (start == pos || !double.TryParse(json.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    throw Error("Invalid value");
                }
                return number;
            }
        }
    }
}
