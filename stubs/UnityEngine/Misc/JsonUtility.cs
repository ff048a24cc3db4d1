// Engine stand-in: UnityEngine.JsonUtility, written from its callers in src (a small reflection-based serializer of its own).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Reads JSON into the engine's serializable data, by the engine's rules: public fields and [SerializeField]
    /// private fields (not static, const, readonly or [NonSerialized]); numbers, bools, strings, enums
    /// (as integers), [Serializable] classes and structs (nested), arrays and List&lt;T&gt; of these.
    /// Properties, dictionaries and other types are skipped. ISerializationCallbackReceiver.OnAfterDeserialize
    /// is called. Reading fills only the fields the JSON has. The text is parsed by the stand-ins' JSON reader
    /// (GSJson).
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            object parsed;
            try
            {
                parsed = GSJson.From(json);
            }
            catch (FormatException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (!(parsed is Dictionary<string, object> obj))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return (T)ReadObject(obj, typeof(T), 0);
        }

        // ----- which fields -----

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            return SerializedFields.Of(type).Where(f => IsSupported(f.FieldType));
        }

        private static Type ElementType(Type t)
        {
            return SerializedFields.ListElement(t);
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

        // ----- reading -----

        private static object ReadObject(Dictionary<string, object> obj, Type type, int depth)
        {
            object target = SerializedFields.NewInstance(type);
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
                    value = SerializedFields.MakeSequence(type, element, converted);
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
    }
}
