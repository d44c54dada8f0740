// ReSharper disable ConvertPropertyToExpressionBody
// ReSharper disable InconsistentNaming

using System.Text;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        private readonly string value;

        public JSONString(string aValue)
        {
            value = aValue;
        }

        public override string Value
        {
            get { return value; }
        }

        internal override void Write(StringBuilder aBuilder)
        {
            WriteString(aBuilder, value);
        }
    }

    /// <summary>
    /// Keeps the number's text as written; AsInt reads it.
    /// </summary>
    public class JSONNumber : JSONNode
    {
        private readonly string text;

        public JSONNumber(string aText)
        {
            text = aText;
        }

        public override string Value
        {
            get { return text; }
        }

        internal override void Write(StringBuilder aBuilder)
        {
            aBuilder.Append(text);
        }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool value;

        public JSONBool(bool aValue)
        {
            value = aValue;
        }

        public override string Value
        {
            get { return value ? "true" : "false"; }
        }

        internal override void Write(StringBuilder aBuilder)
        {
            aBuilder.Append(Value);
        }
    }

    /// <summary>
    /// The null literal, and what a missing key reads as: it equals null.
    /// </summary>
    public class JSONNull : JSONNode
    {
        internal override void Write(StringBuilder aBuilder)
        {
            aBuilder.Append("null");
        }
    }
}
