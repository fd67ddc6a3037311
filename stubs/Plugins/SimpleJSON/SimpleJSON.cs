// Stand-in for the SimpleJSON library's old API: JSON.Parse into JSONClass/JSONArray/JSONData nodes
// whose values are kept as text; a missing key gives an empty node that compares equal to null.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        /// <summary>
        /// Assigning through a missing key is dropped here; SimpleJSON's lazy node would build the
        /// object and attach it to its parent.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONNode(); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONNode(); } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual void Add(string key, JSONNode item) { }

        /// <summary>
        /// A missing key converts to an empty string here, since this checks the reference only;
        /// SimpleJSON's conversion uses its overloaded equality and so gives null for it.
        /// </summary>
        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }
        public static implicit operator JSONNode(string s) { return new JSONData(s); }

        static bool IsMissing(object o) { return o == null || o.GetType() == typeof(JSONNode); }
        public static bool operator ==(JSONNode a, object b) { return IsMissing(a) && IsMissing(b) || ReferenceEquals(a, b); }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return "\"\""; }

        internal static string Quote(string s)
        {
            return JsonSerializer.Serialize(s, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { return m_Dict.TryGetValue(key, out var n) ? n : new JSONNode(); }
            set { m_Dict[key] = value; }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < m_Dict.Count ? m_Dict.Values.ElementAt(index) : new JSONNode(); }
            set { if (index >= 0 && index < m_Dict.Count) m_Dict[m_Dict.Keys.ElementAt(index)] = value; }
        }
        public override int Count { get { return m_Dict.Count; } }
        /// <summary>
        /// A null key throws here, whereas SimpleJSON's JSONClass stores such an item under a
        /// generated key.
        /// </summary>
        public override void Add(string key, JSONNode item) { m_Dict[key] = item; }
        public override string ToString() { return "{" + string.Join(",", m_Dict.Select(p => Quote(p.Key) + ":" + p.Value.ToString())) + "}"; }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < m_List.Count ? m_List[index] : new JSONNode(); }
            set { if (index >= 0 && index < m_List.Count) m_List[index] = value; else m_List.Add(value); }
        }
        public override int Count { get { return m_List.Count; } }
        public override void Add(string key, JSONNode item) { m_List.Add(item); }
        public override string ToString() { return "[" + string.Join(",", m_List) + "]"; }
    }

    public class JSONData : JSONNode
    {
        string m_Data;

        public JSONData(string value) { m_Data = value ?? ""; }
        public override string Value { get { return m_Data; } set { m_Data = value ?? ""; } }
        public override string ToString() { return Quote(m_Data); }
    }

    public static class JSON
    {
        /// <summary>Null when the text is empty or is not JSON, so callers' null checks catch it.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            try
            {
                using (var doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                    return Node(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static JSONNode Node(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (var p in e.EnumerateObject()) obj.Add(p.Name, Node(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (var item in e.EnumerateArray()) arr.Add(null, Node(item));
                    return arr;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Null: return new JSONNode();
                default: return new JSONData(e.GetRawText());
            }
        }
    }
}
