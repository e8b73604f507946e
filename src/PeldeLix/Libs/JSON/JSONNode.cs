using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PeldeLix.Libs.JSON
{
    /// <summary>
    /// A parsed or built JSON value. A missing key or a JSON null is a null node: the As*
    /// properties still read it (0, false, null), and its string conversion gives null.
    /// </summary>
    public abstract class JSONNode
    {
        #region PROPERTIES
        public virtual JSONNode this [string key] { get { return null; } }
        public virtual JSONNode this [int index] { get { return null; } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        /// <summary>
        /// The plain text of a string, number or bool; objects and arrays give their JSON text.
        /// </summary>
        public virtual string Value { get { return ToString (); } }
        #endregion

        #region STATIC METHODS
        public static JSONNode Parse (string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse (aJSON))
            {
                return FromElement (document.RootElement);
            }
        }

        private static JSONNode FromElement (JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject ();
                    foreach (JsonProperty property in element.EnumerateObject ())
                    {
                        obj.Add (property.Name, FromElement (property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray ();
                    foreach (JsonElement child in element.EnumerateArray ())
                    {
                        array.Add (FromElement (child));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString ();
                case JsonValueKind.Number:
                    return new JSONData (element.GetRawText (), false);
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        internal static string Stringify (JSONNode node)
        {
            return node == null ? "null" : node.ToString ();
        }

        internal static string Quote (string text)
        {
            return "\"" + JsonEncodedText.Encode (text, JavaScriptEncoder.UnsafeRelaxedJsonEscaping) + "\"";
        }
        #endregion

        #region OPERATORS
        public static implicit operator JSONNode (string s)
        {
            return s == null ? null : new JSONData (s, true);
        }

        public static implicit operator JSONNode (int n)
        {
            return new JSONData (n.ToString (CultureInfo.InvariantCulture), false);
        }

        public static implicit operator JSONNode (long n)
        {
            return new JSONData (n.ToString (CultureInfo.InvariantCulture), false);
        }

        public static implicit operator JSONNode (float n)
        {
            // NaN and the infinities have no JSON number form, so they are kept as strings.
            return new JSONData (n.ToString (CultureInfo.InvariantCulture), !float.IsFinite (n));
        }

        public static implicit operator JSONNode (double n)
        {
            return new JSONData (n.ToString (CultureInfo.InvariantCulture), !double.IsFinite (n));
        }

        public static implicit operator JSONNode (bool b)
        {
            return new JSONData (b ? "true" : "false", false);
        }

        public static implicit operator string (JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static implicit operator int (JSONNode node)
        {
            return node.AsInt;
        }

        public static implicit operator bool (JSONNode node)
        {
            return node.AsBool;
        }
        #endregion
    }

    /// <summary>
    /// The As* readers and Stringified, written as extension members so that they also read the
    /// null node of a missing key.
    /// </summary>
    public static class JSONNodeReaders
    {
        extension (JSONNode node)
        {
            public string AsString { get { return node == null ? null : node.Value; } }

            public int AsInt
            {
                get
                {
                    int i;
                    if (node is JSONData && int.TryParse (node.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                        return i;
                    return (int)node.AsDouble;
                }
            }

            public long AsLong
            {
                get
                {
                    long l;
                    if (node is JSONData && long.TryParse (node.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                        return l;
                    return (long)node.AsDouble;
                }
            }

            public float AsFloat
            {
                get
                {
                    float f;
                    if (node is JSONData && float.TryParse (node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                        return f;
                    return 0;
                }
            }

            public bool AsBool
            {
                get
                {
                    bool b;
                    return node is JSONData && bool.TryParse (node.Value, out b) && b;
                }
            }

            public JSONObject AsObject { get { return node as JSONObject; } }

            /// <summary>
            /// A missing key reads as an empty array, so loops over it need no null check.
            /// </summary>
            public JSONArray AsArray { get { return node == null ? new JSONArray () : node as JSONArray; } }

            /// <summary>
            /// The JSON text of the node, as sent in a form field.
            /// </summary>
            public string Stringified { get { return JSONNode.Stringify (node); } }

            private double AsDouble
            {
                get
                {
                    double d;
                    if (node is JSONData && double.TryParse (node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        return d;
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// A string, number or bool, kept as its text.
    /// </summary>
    internal class JSONData : JSONNode
    {
        private readonly string data;
        private readonly bool quoted;

        public JSONData (string data, bool quoted)
        {
            this.data = data;
            this.quoted = quoted;
        }

        public override string Value { get { return data; } }

        public override string ToString ()
        {
            return quoted ? Quote (data) : data;
        }
    }
}
