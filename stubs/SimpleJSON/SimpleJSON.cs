// Stand-in for the SimpleJSON library: JSON.Parse (over System.Text.Json) and the node, array,
// object and data classes. A missing key gives a node that equals null, with an empty Value, 0,
// false, Count 0 and no keys.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(); } set { } }
        public virtual string Value { get { return string.Empty; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual string[] GetKeys() { return new string[0]; }
        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) { Add(string.Empty, item); }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        public virtual int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public virtual float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
        }

        /// <summary>
        /// A value that is neither "true" nor "false" falls back on its number here, so "0" gives
        /// false, while SimpleJSON's own AsBool gives true for any other non-empty value.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool b;
                return bool.TryParse(Value, out b) ? b : AsInt != 0;
            }
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return ReferenceEquals(a, null) || a is JSONLazyCreator;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static implicit operator JSONNode(string s) { return new JSONData(s); }
    }

    public class JSONData : JSONNode
    {
        string value;
        public JSONData(string value) { this.value = value; }
        public override string Value { get { return value; } set { this.value = value; } }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(); }
            set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
        }
        public override int Count { get { return list.Count; } }
        public override void Add(string key, JSONNode item) { list.Add(item); }
    }

    public class JSONClass : JSONNode
    {
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { JSONNode n; return dict.TryGetValue(key, out n) ? n : new JSONLazyCreator(); }
            set { Add(key, value); }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < keys.Count ? dict[keys[index]] : new JSONLazyCreator(); }
            // Assigning by index is ignored in this stub, while SimpleJSON replaces the value
            // stored under that index's key.
            set { }
        }
        public override int Count { get { return keys.Count; } }
        public override string[] GetKeys() { return keys.ToArray(); }

        public override void Add(string key, JSONNode item)
        {
            if (!dict.ContainsKey(key)) keys.Add(key);
            dict[key] = item;
        }
    }

    /// <summary>What a missing key or index gives.</summary>
    public class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// The array made here is not attached to any parent, so items added to it are lost, while
        /// SimpleJSON's lazy creator puts the new array into the parent node.
        /// </summary>
        public override JSONArray AsArray { get { return new JSONArray(); } }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (var doc = JsonDocument.Parse(aJSON)) return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JSONClass();
                    foreach (var p in e.EnumerateObject()) o.Add(p.Name, From(p.Value));
                    return o;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (var item in e.EnumerateArray()) a.Add(From(item));
                    return a;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                default:
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
