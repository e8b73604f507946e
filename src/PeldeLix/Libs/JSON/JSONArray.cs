/*
 * Holds an ordered list of child nodes. Reading by index, counting and iterating all go straight
 * to the list. ToString joins each child's Stringify form with commas inside square brackets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PeldeLix.Libs.JSON
{
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        #region FIELDS
        private readonly List<JSONNode> nodes = new List<JSONNode> ();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// An index outside 0 to Count-1 throws from the list.
        /// </summary>
        public override JSONNode this [int index] { get { return nodes [index]; } }
        public override int Count { get { return nodes.Count; } }
        public override IEnumerable<JSONNode> Children { get { return nodes; } }
        #endregion

        #region ACTIONS
        public void Add (JSONNode node)
        {
            nodes.Add (node);
        }

        public void Remove (int index)
        {
            // Later nodes shift down by one index.
            nodes.RemoveAt (index);
        }
        #endregion

        #region FUNCTIONS
        public IEnumerator<JSONNode> GetEnumerator ()
        {
            return nodes.GetEnumerator ();
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return nodes.GetEnumerator ();
        }
        #endregion

        #region OVERRIDES
        public override string ToString ()
        {
            StringBuilder builder = new StringBuilder ("[");
            foreach (JSONNode node in nodes)
            {
                // The builder holds only "[" before the first node, so a comma goes before every
                // node except the first. Nodes a and b give "[a,b]", and an empty array gives
                // "[]".
                if (builder.Length > 1)
                {
                    builder.Append (',');
                }
                builder.Append (Stringify (node));
            }
            return builder.Append (']').ToString ();
        }
        #endregion
    }
}
