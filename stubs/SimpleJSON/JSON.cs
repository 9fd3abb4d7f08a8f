// Stands in for the small JSON reader the scripts use (SimpleJSON): JSON.Parse and JSONNode, with
// System.Text.Json doing the parsing. A missing key or index gives a node that equals null.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }

    /// <summary>
    /// Nodes here are read-only and cannot be enumerated: there are no setters, no Add, no Children
    /// and no JSONObject or JSONArray subclasses, all of which SimpleJSON has.
    /// </summary>
    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool missing;

        JSONNode(JsonElement element, bool missing) { this.element = element; this.missing = missing; }

        static JSONNode Missing { get { return new JSONNode(default(JsonElement), true); } }

        internal static JSONNode Parse(string text)
        {
            try
            {
                JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                using (JsonDocument doc = JsonDocument.Parse(text, options))
                    return new JSONNode(doc.RootElement.Clone(), false);
            }
            catch (JsonException)
            {
                // Bare text with no brackets reads as a string value; broken structure is an error.
                if (text.IndexOfAny(new[] { '{', '[', ']', '}' }) >= 0) throw;
                return new JSONNode(JsonSerializer.SerializeToElement(text.Trim()), false);
            }
        }

        // A missing key and a JSON null both equal null.
        bool IsNull { get { return missing || element.ValueKind == JsonValueKind.Null; } }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                if (!missing && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out value))
                    return new JSONNode(value, false);
                return Missing;
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (missing || element.ValueKind != JsonValueKind.Array || aIndex < 0 || aIndex >= element.GetArrayLength()) return Missing;
                return new JSONNode(element[aIndex], false);
            }
        }

        public int Count
        {
            get
            {
                if (missing) return 0;
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                if (element.ValueKind != JsonValueKind.Object) return 0;
                int n = 0;
                foreach (JsonProperty p in element.EnumerateObject()) n++;
                return n;
            }
        }

        // Text of a string, number or boolean; "" for objects, arrays, null and missing nodes.
        public string Value
        {
            get
            {
                if (IsNull) return "";
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False: return element.GetRawText();
                    default: return "";
                }
            }
        }

        public int AsInt { get { return (int)AsDouble(); } }
        public float AsFloat { get { return (float)AsDouble(); } }

        double AsDouble()
        {
            double d;
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a.IsNull;
            bool bNull = b is null || (b is JSONNode n && n.IsNull);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
