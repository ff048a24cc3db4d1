// GameSparks stand-in (client replacement): GameSparks.Core.GSData, GSRequestData and GSObject,
// written from their callers in src (models, mappers, services and the generated requests).
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
    /// <summary>
    /// A JSON object. Nested objects are held as GSData, lists as List&lt;object&gt;, numbers as
    /// they came (double from JSON). Key order is kept. Number getters accept any boxed number.
    /// </summary>
    public class GSData
    {
        private readonly OrderedMap data = new OrderedMap();

        public GSData()
        {
        }

        /// <summary>Copies the entries, wrapping nested dictionaries as GSData.</summary>
        public GSData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }
            foreach (var pair in data)
            {
                this.data[pair.Key] = Wrap(pair.Value);
            }
        }

        /// <summary>The entries, in insertion order.</summary>
        public IDictionary<string, object> BaseData => data;

        /// <summary>The object as JSON text.</summary>
        public string JSON => GSJson.To(this);

        public bool ContainsKey(string key)
        {
            return key != null && data.ContainsKey(key);
        }

        /// <summary>The string at key, or null when absent or not a string.</summary>
        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public int? GetInt(string key)
        {
            double? n = GetDouble(key);
            return n.HasValue ? (int?)(int)n.Value : null;
        }

        public long? GetLong(string key)
        {
            double? n = GetDouble(key);
            return n.HasValue ? (long?)(long)n.Value : null;
        }

        public float? GetFloat(string key)
        {
            double? n = GetDouble(key);
            return n.HasValue ? (float?)(float)n.Value : null;
        }

        internal double? GetDouble(string key)
        {
            return ToNumber(Get(key));
        }

        /// <summary>Only a real bool counts.</summary>
        public bool? GetBoolean(string key)
        {
            object value = Get(key);
            return value is bool b ? (bool?)b : null;
        }

        public GSData GetGSData(string key)
        {
            object value = Get(key);
            if (value is GSData gs)
            {
                return gs;
            }
            if (value is IDictionary<string, object> dict)
            {
                return new GSData(dict);
            }
            return null;
        }

        public List<GSData> GetGSDataList(string key)
        {
            if (!(Get(key) is IList list))
            {
                return null;
            }
            var result = new List<GSData>();
            foreach (object item in list)
            {
                if (item is GSData gs)
                {
                    result.Add(gs);
                }
                else if (item is IDictionary<string, object> dict)
                {
                    result.Add(new GSData(dict));
                }
            }
            return result;
        }

        public List<string> GetStringList(string key)
        {
            if (!(Get(key) is IList list))
            {
                return null;
            }
            var result = new List<string>();
            foreach (object item in list)
            {
                result.Add(item as string);
            }
            return result;
        }

        public List<object> GetObjectList(string key)
        {
            if (!(Get(key) is IList list))
            {
                return null;
            }
            var result = new List<object>();
            foreach (object item in list)
            {
                result.Add(item);
            }
            return result;
        }

        internal List<int> GetIntList(string key)
        {
            if (!(Get(key) is IList list))
            {
                return null;
            }
            var result = new List<int>();
            foreach (object item in list)
            {
                double? n = ToNumber(item);
                result.Add(n.HasValue ? (int)n.Value : 0);
            }
            return result;
        }

        public override string ToString()
        {
            return JSON;
        }

        /// <summary>Sets a value (used by GSRequestData and the stand-in server).</summary>
        internal GSData Set(string key, object value)
        {
            data[key] = Wrap(value);
            return this;
        }

        internal bool Remove(string key)
        {
            return data.Remove(key);
        }

        internal object Get(string key)
        {
            if (key == null)
            {
                return null;
            }
            object value;
            return data.TryGetValue(key, out value) ? value : null;
        }

        internal static double? ToNumber(object value)
        {
            switch (value)
            {
                case double d: return d;
                case float f: return f;
                case int i: return i;
                case long l: return l;
                case decimal m: return (double)m;
                case short s: return s;
                case byte b: return b;
                case sbyte sb: return sb;
                case ushort us: return us;
                case uint ui: return ui;
                case ulong ul: return ul;
                default: return null;
            }
        }

        /// <summary>Turns dictionaries into GSData and lists into List&lt;object&gt; of wrapped items.</summary>
        internal static object Wrap(object value)
        {
            if (value == null || value is string || value is GSData)
            {
                return value;
            }
            if (value is IDictionary<string, object> dict)
            {
                return new GSData(dict);
            }
            if (value is IList list)
            {
                var result = new List<object>(list.Count);
                foreach (object item in list)
                {
                    result.Add(Wrap(item));
                }
                return result;
            }
            return value;
        }

        /// <summary>A string-keyed dictionary that remembers insertion order.</summary>
        private sealed class OrderedMap : IDictionary<string, object>
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            private readonly List<string> order = new List<string>();

            public object this[string key]
            {
                get { return values[key]; }
                set
                {
                    if (!values.ContainsKey(key))
                    {
                        order.Add(key);
                    }
                    values[key] = value;
                }
            }

            public ICollection<string> Keys => order.AsReadOnly();

            public ICollection<object> Values
            {
                get
                {
                    var result = new List<object>(order.Count);
                    foreach (string key in order)
                    {
                        result.Add(values[key]);
                    }
                    return result;
                }
            }

            public int Count => order.Count;
            public bool IsReadOnly => false;

            public void Add(string key, object value)
            {
                values.Add(key, value);
                order.Add(key);
            }

            public void Add(KeyValuePair<string, object> item)
            {
                Add(item.Key, item.Value);
            }

            public void Clear()
            {
                values.Clear();
                order.Clear();
            }

            public bool Contains(KeyValuePair<string, object> item)
            {
                object value;
                return values.TryGetValue(item.Key, out value) && Equals(value, item.Value);
            }

            public bool ContainsKey(string key)
            {
                return values.ContainsKey(key);
            }

            public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
            {
                foreach (string key in order)
                {
                    array[arrayIndex++] = new KeyValuePair<string, object>(key, values[key]);
                }
            }

            public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
            {
                foreach (string key in order.ToArray())
                {
                    yield return new KeyValuePair<string, object>(key, values[key]);
                }
            }

            public bool Remove(string key)
            {
                if (!values.Remove(key))
                {
                    return false;
                }
                order.Remove(key);
                return true;
            }

            public bool Remove(KeyValuePair<string, object> item)
            {
                return Contains(item) && Remove(item.Key);
            }

            public bool TryGetValue(string key, out object value)
            {
                return values.TryGetValue(key, out value);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }

    /// <summary>GSData with the typed Add methods requests are built with.</summary>
    public class GSRequestData : GSData
    {
        public GSRequestData()
        {
        }

        public GSRequestData(IDictionary<string, object> data) : base(data)
        {
        }

        public GSRequestData AddString(string key, string value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddNumber(string key, int value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddNumber(string key, long value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddNumber(string key, double value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddBoolean(string key, bool value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddObject(string key, GSData value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddStringList(string key, List<string> value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddNumberList(string key, List<int> value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddNumberList(string key, List<long> value)
        {
            Set(key, value);
            return this;
        }

        public GSRequestData AddObjectList(string key, List<GSData> value)
        {
            Set(key, value);
            return this;
        }
    }

    /// <summary>A typed object: its "@class" names the request, response or message kind.</summary>
    public class GSObject : GSRequestData
    {
        public GSObject(string type)
        {
            AddString("@class", type);
        }

        public GSObject(IDictionary<string, object> data) : base(data)
        {
        }
    }
}
