/*
 * Holds a JSON object as a dictionary from key to node. JSONNode.Parse fills it through Add, and
 * callers build it with Add or the chaining Accumulate methods. ToString writes it back as JSON
 * text. Reading a missing key gives null instead of throwing, and a key added twice keeps only its
 * last value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PeldeLix.Libs.JSON
{
    public class JSONObject : JSONNode, IEnumerable
    {
        #region FIELDS
        /// <summary>
        /// Values may be null: a parsed JSON null or a null passed to Add or Accumulate is stored
        /// as is, and ToString writes it as null.
        /// </summary>
        private readonly Dictionary<string, JSONNode> nodes = new Dictionary<string, JSONNode> ();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// A missing key gives null, which the As* readers and the conversions read as empty.
        /// </summary>
        public override JSONNode this [string key]
        {
            get
            {
                JSONNode node;
                nodes.TryGetValue (key, out node);
                return node;
            }
        }

        public override int Count { get { return nodes.Count; } }
        public override IEnumerable<JSONNode> Children { get { return nodes.Values; } }
        public IEnumerable<string> Keys { get { return nodes.Keys; } }
        #endregion

        #region ACTIONS
        /// <summary>
        /// Adding a key that is already there replaces its value.
        /// </summary>
        public void Add (string key, JSONNode value)
        {
            nodes [key] = value;
        }

        public JSONObject Accumulate (string key, JSONNode value)
        {
            Add (key, value);
            return this;
        }

        /// <summary>
        /// Like Accumulate, but a null value is left out.
        /// </summary>
        public JSONObject SafeAccumulate (string key, JSONNode value)
        {
            if (value != null)
            {
                Add (key, value);
            }
            return this;
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// True also for a key whose stored value is a JSON null, though the indexer gives null for
        /// both that key and a missing one.
        /// </summary>
        public bool Has (string key)
        {
            return nodes.ContainsKey (key);
        }

        public bool TryGetValue (string key, out JSONNode value)
        {
            return nodes.TryGetValue (key, out value);
        }

        public IEnumerator GetEnumerator ()
        {
            return nodes.GetEnumerator ();
        }
        #endregion

        #region OVERRIDES
        public override string ToString ()
        {
            StringBuilder builder = new StringBuilder ("{");
            foreach (KeyValuePair<string, JSONNode> pair in nodes)
            {
                // A length above 1 means a pair already follows the opening brace, so a comma goes
                // before every pair but the first; an empty object gives {}.
                if (builder.Length > 1)
                {
                    builder.Append (',');
                }
                builder.Append (Quote (pair.Key)).Append (':').Append (Stringify (pair.Value));
            }
            return builder.Append ('}').ToString ();
        }
        #endregion
    }
}
