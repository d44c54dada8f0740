// ReSharper disable ConvertPropertyToExpressionBody
// ReSharper disable InconsistentNaming

using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON object; keys keep the order they were first set in.
    /// </summary>
    public class JSONObject : JSONNode
    {
        /// <summary>
        /// keys holds each key once, in first-set order, and values holds that key's node. Children
        /// and Write walk keys, so output follows file order.
        /// </summary>
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode value;
                // A missing key gives a fresh JSONNull that is not stored, so reading never adds a
                // key.
                return values.TryGetValue(aKey, out value) ? value : new JSONNull();
            }
            set
            {
                // Setting an existing key replaces its node but keeps its first position: set a,
                // b, then a again, and the order stays a, b.
                if (!values.ContainsKey(aKey))
                {
                    keys.Add(aKey);
                }
                values[aKey] = value;
            }
        }

        internal override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (string key in keys)
                {
                    yield return values[key];
                }
            }
        }

        internal override void Write(StringBuilder aBuilder)
        {
            aBuilder.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    aBuilder.Append(',');
                }
                WriteString(aBuilder, keys[i]);
                aBuilder.Append(':');
                values[keys[i]].Write(aBuilder);
            }
            aBuilder.Append('}');
        }
    }
}
