// Stand-in for the JSON node type of the UTNotifications plugin (UTNotifications.JSONNode), which
// src/UTNotifications/JSON.cs parses with: written from its use. Parse reads real JSON into a tree of nodes.
using System.Collections.Generic;
using System.Text.Json;

namespace UTNotifications
{
    public class JSONNode
    {
        readonly Dictionary<string, JSONNode> members;
        readonly List<JSONNode> items;

        JSONNode(string value) { Value = value; }
        JSONNode(Dictionary<string, JSONNode> members) { this.members = members; }
        JSONNode(List<JSONNode> items) { this.items = items; }

        // The text of a string, number or true/false; null for null, objects and arrays.
        public string Value { get; }
        public JSONNode this[string key] { get { return members != null && members.TryGetValue(key, out JSONNode n) ? n : null; } }
        public JSONNode this[int index] { get { return items != null && index >= 0 && index < items.Count ? items[index] : null; } }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON)) return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, JSONNode> m = new Dictionary<string, JSONNode>();
                    foreach (JsonProperty p in e.EnumerateObject()) m[p.Name] = From(p.Value);
                    return new JSONNode(m);
                case JsonValueKind.Array:
                    List<JSONNode> list = new List<JSONNode>();
                    foreach (JsonElement i in e.EnumerateArray()) list.Add(From(i));
                    return new JSONNode(list);
                case JsonValueKind.String: return new JSONNode(e.GetString());
                case JsonValueKind.Null: return new JSONNode((string)null);
                default: return new JSONNode(e.GetRawText());
            }
        }
    }
}
