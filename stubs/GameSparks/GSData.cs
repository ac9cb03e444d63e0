// Stand-in for the GameSparks SDK's data classes (GSData, GSRequestData, GSObject, GSEnumerable),
// written from the game's calls. A GSData wraps the parsed JSON of a message: objects are
// dictionaries, lists are List<object>, and every number is a double, so each numeric getter answers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public class GSData
    {
        protected readonly IDictionary<string, object> _data;

        public GSData() : this(new Dictionary<string, object>()) { }

        public GSData(IDictionary<string, object> data)
        {
            _data = data ?? new Dictionary<string, object>();
        }

        public IDictionary<string, object> BaseData { get { return _data; } }

        public string JSON { get { return JsonConvert.SerializeObject(_data); } }

        public override string ToString() { return JSON; }

        public bool ContainsKey(string key) { return _data.ContainsKey(key); }

        object Get(string key)
        {
            object value;
            return key != null && _data.TryGetValue(key, out value) ? value : null;
        }

        static bool IsNumber(object value)
        {
            return value is double || value is float || value is long || value is int || value is decimal || value is short || value is byte;
        }

        static double? Number(object value)
        {
            return IsNumber(value) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : (double?)null;
        }

        public string GetString(string key) { return Get(key) as string; }

        public int? GetInt(string key) { double? n = Number(Get(key)); return n.HasValue ? (int)n.Value : (int?)null; }

        public long? GetNumber(string key) { double? n = Number(Get(key)); return n.HasValue ? (long)n.Value : (long?)null; }

        public float? GetFloat(string key) { double? n = Number(Get(key)); return n.HasValue ? (float)n.Value : (float?)null; }

        public double? GetDouble(string key) { return Number(Get(key)); }

        public bool? GetBoolean(string key) { object v = Get(key); return v is bool ? (bool)v : (bool?)null; }

        public GSData GetGSData(string key)
        {
            IDictionary<string, object> d = Get(key) as IDictionary<string, object>;
            return d == null ? null : new GSData(d);
        }

        public List<object> GetObjectList(string key) { return Get(key) as List<object>; }

        public List<int> GetIntList(string key)
        {
            List<object> list = GetObjectList(key);
            if (list == null) return null;
            List<int> result = new List<int>();
            foreach (object o in list)
            {
                double? n = Number(o);
                if (n.HasValue) result.Add((int)n.Value);
            }
            return result;
        }

        // Parses a JSON object into dictionaries, lists, strings, bools and doubles.
        public static GSObject FromJson(string json)
        {
            return new GSObject((IDictionary<string, object>)Plain(JToken.Parse(json)));
        }

        static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) d[p.Name] = Plain(p.Value);
                    return d;
                case JTokenType.Array:
                    List<object> l = new List<object>();
                    foreach (JToken t in (JArray)token) l.Add(Plain(t));
                    return l;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }

    // A request's fields, filled by the fluent Add* calls of the request classes.
    public class GSRequestData : GSData
    {
        public GSRequestData() { }
        public GSRequestData(IDictionary<string, object> data) : base(data) { }

        public GSRequestData AddString(string key, string value) { _data[key] = value; return this; }
        public GSRequestData AddNumber(string key, long value) { _data[key] = (double)value; return this; }
        public GSRequestData AddNumber(string key, double value) { _data[key] = value; return this; }
        public GSRequestData AddBoolean(string key, bool value) { _data[key] = value; return this; }
        public GSRequestData AddStringList(string key, List<string> value) { _data[key] = value == null ? null : new List<object>(value); return this; }
        public GSRequestData AddObject(string key, GSData value) { _data[key] = value == null ? null : value.BaseData; return this; }
    }

    // A whole message as it came over the wire; its "@class" names its type.
    public class GSObject : GSRequestData
    {
        public GSObject() { }
        public GSObject(IDictionary<string, object> data) : base(data) { }

        public string Type { get { return GetString("@class"); } }
    }

    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly List<object> _data;
        readonly Func<GSData, T> _creator;

        public GSEnumerable(List<object> data, Func<GSData, T> creator)
        {
            _data = data ?? new List<object>();
            _creator = creator;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (object o in _data)
            {
                IDictionary<string, object> d = o as IDictionary<string, object>;
                if (d != null) yield return _creator(new GSData(d));
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
