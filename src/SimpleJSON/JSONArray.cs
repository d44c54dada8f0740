// ReSharper disable ConvertPropertyToExpressionBody
// ReSharper disable InconsistentNaming

using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        /// <summary>
        /// Items stay in the order Add received them, and nothing is deduplicated, so the same node
        /// can appear twice.
        /// </summary>
        private readonly List<JSONNode> items = new List<JSONNode>();

        public void Add(JSONNode aItem)
        {
            items.Add(aItem);
        }

        internal override IEnumerable<JSONNode> Children
        {
            get { return items; }
        }

        /// <summary>
        /// Writes the items comma-separated inside brackets with no spaces, and each item writes
        /// itself, so nested values recurse: items 1 and "a" give [1,"a"], and an empty array gives
        /// [].
        /// </summary>
        internal override void Write(StringBuilder aBuilder)
        {
            aBuilder.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    aBuilder.Append(',');
                }
                items[i].Write(aBuilder);
            }
            aBuilder.Append(']');
        }
    }
}
