// Stands in for the SimpleJSON plug-in: JSON.Parse and JSONNode (indexers, Count, Value, ToJSON, conversion to string),
// handed on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>
    /// One node of a parsed JSON text: an array, an object or a value. A key or index that is not there
    /// gives a node that reads as null.
    /// </summary>
    public class JSONNode
    {
        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly JsonNode mNode;

        internal JSONNode(JsonNode node)
        {
            mNode = node;
        }

        /// <summary> The member of an object by key. </summary>
        public JSONNode this[string key]
        {
            get
            {
                JsonNode item = null;
                if (mNode is JsonObject obj)
                {
                    obj.TryGetPropertyValue(key, out item);
                }
                return new JSONNode(item);
            }
        }

        /// <summary> The element of an array, or the member of an object, by position. </summary>
        public JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    return new JSONNode(null);
                }
                return new JSONNode(mNode is JsonArray arr ? arr[index] : mNode.AsObject().GetAt(index).Value);
            }
        }

        /// <summary> Number of elements of an array or members of an object; 0 for a value. </summary>
        public int Count
        {
            get { return mNode is JsonArray arr ? arr.Count : mNode is JsonObject obj ? obj.Count : 0; }
        }

        /// <summary> The text of a value ("" for a node that is no value). </summary>
        public string Value
        {
            get
            {
                if (mNode is JsonValue value)
                {
                    return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
                }
                return "";
            }
        }

        /// <summary> The node written as JSON text (compact: prefix is the indentation level and adds no layout). </summary>
        public string ToJSON(int prefix)
        {
            return mNode == null ? "null" : mNode.ToJsonString(writeOptions);
        }

        public override string ToString()
        {
            return ToJSON(0);
        }

        /// <summary> A value reads as its text; a missing member and a JSON null read as null. </summary>
        public static implicit operator string(JSONNode d)
        {
            return d != null && d.mNode is JsonValue ? d.Value : null;
        }
    }

    public static class JSON
    {
        /// <summary> Parses a JSON text into its nodes; malformed text throws. </summary>
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }
    }
}
