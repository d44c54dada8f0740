// ReSharper disable ConvertPropertyToExpressionBody
// ReSharper disable InconsistentNaming

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every JSON value. A key that is not there reads as a JSONNull, which equals null,
    /// has Value "" and AsInt 0.
    /// </summary>
    public abstract class JSONNode : IEnumerable
    {
        /// <summary>
        /// The base getter answers every key with a fresh JSONNull, so a chain such as
        /// node["a"]["b"] on a string or array reads as JSONNull instead of throwing. The base
        /// setter throws with the runtime type, e.g. "JSONArray has no keys".
        /// </summary>
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONNull(); }
            set { throw new InvalidOperationException(GetType().Name + " has no keys"); }
        }

        /// <summary>
        /// JSONNull, JSONArray and JSONObject keep this empty string, so AsInt on them gives 0.
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        public int AsInt
        {
            get
            {
                double number;
                // The text is parsed as a double and then truncated toward zero: "3.9" gives 3,
                // "-2.5" gives -2, "1e3" gives 1000, and "true" or "" gives 0.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
            }
        }

        public JSONArray AsArray
        {
            // Gives null for every node that is not a JSONArray, including the JSONNull of a
            // missing key.
            get { return this as JSONArray; }
        }

        /// <summary>
        /// An object's values in file order, or an array's items; nothing for other nodes.
        /// </summary>
        internal virtual IEnumerable<JSONNode> Children
        {
            get { return new JSONNode[0]; }
        }

        public IEnumerator GetEnumerator()
        {
            // A foreach over any node walks Children, so it yields nothing for strings, numbers,
            // bools and null.
            return Children.GetEnumerator();
        }

        /// <summary>
        /// Writes compact JSON.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal abstract void Write(StringBuilder aBuilder);

        /// <summary>
        /// Lets a plain string or int be assigned to an object key, e.g. obj["name"] = "x".
        /// </summary>
        public static implicit operator JSONNode(string aValue)
        {
            return new JSONString(aValue);
        }

        public static implicit operator JSONNode(int aValue)
        {
            // The invariant culture keeps the text as plain digits with a leading minus, e.g. -5
            // becomes "-5".
            return new JSONNumber(aValue.ToString(CultureInfo.InvariantCulture));
        }

        public static bool operator ==(JSONNode aNode, object aOther)
        {
            // Any two null-like sides are equal, so a missing key equals null and two separate
            // JSONNull instances are equal. Everything else compares by reference: two JSONString
            // nodes holding "a" differ, and node == "a" is false because the string arrives as an
            // object.
            bool nodeIsNull = aNode is null || aNode is JSONNull;
            bool otherIsNull = aOther is null || aOther is JSONNull;
            return nodeIsNull && otherIsNull || ReferenceEquals(aNode, aOther);
        }

        public static bool operator !=(JSONNode aNode, object aOther)
        {
            return !(aNode == aOther);
        }

        /// <summary>
        /// Follows the same rule as ==, including treating a JSONNull as equal to null.
        /// </summary>
        public override bool Equals(object aOther)
        {
            return this == aOther;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The whole text must be one value, with only whitespace after it. "[1] x" stops at
        /// position 3, skips to 4 and throws there, and an empty string throws "value expected at
        /// 0".
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int position = 0;
            JSONNode result = ParseValue(aJSON, ref position);
            SkipWhitespace(aJSON, ref position);
            if (position < aJSON.Length)
            {
                throw Error(position, "unexpected text after the value");
            }
            return result;
        }

        /// <summary>
        /// Recursive descent chosen by the first non-whitespace character. On return aPos is just
        /// past the value, and the caller checks what follows.
        /// </summary>
        private static JSONNode ParseValue(string aText, ref int aPos)
        {
            SkipWhitespace(aText, ref aPos);
            if (aPos >= aText.Length)
            {
                throw Error(aPos, "value expected");
            }
            char c = aText[aPos];
            if (c == '{')
            {
                JSONObject obj = new JSONObject();
                aPos++;
                SkipWhitespace(aText, ref aPos);
                // The empty case is handled before the loop, because the loop always expects a
                // key; "{"a":1,}" therefore fails in ParseString at the '}'.
                if (aPos < aText.Length && aText[aPos] == '}')
                {
                    aPos++;
                    return obj;
                }
                while (true)
                {
                    SkipWhitespace(aText, ref aPos);
                    string key = ParseString(aText, ref aPos);
                    SkipWhitespace(aText, ref aPos);
                    Expect(aText, ref aPos, ':');
                    // A repeated key goes through the object's setter, so the last value wins.
                    obj[key] = ParseValue(aText, ref aPos);
                    SkipWhitespace(aText, ref aPos);
                    if (aPos < aText.Length && aText[aPos] == ',')
                    {
                        aPos++;
                        continue;
                    }
                    Expect(aText, ref aPos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                JSONArray array = new JSONArray();
                aPos++;
                SkipWhitespace(aText, ref aPos);
                // The empty case comes first because the loop always parses a value. "[1,]"
                // reaches the number scan with nothing to read and throws "value expected".
                if (aPos < aText.Length && aText[aPos] == ']')
                {
                    aPos++;
                    return array;
                }
                while (true)
                {
                    array.Add(ParseValue(aText, ref aPos));
                    SkipWhitespace(aText, ref aPos);
                    if (aPos < aText.Length && aText[aPos] == ',')
                    {
                        aPos++;
                        continue;
                    }
                    Expect(aText, ref aPos, ']');
                    return array;
                }
            }
            if (c == '"')
            {
                return new JSONString(ParseString(aText, ref aPos));
            }
            // The literals are matched as case-sensitive prefixes; whatever follows is left for
            // the caller, so "[truex]" fails when ']' is expected at the x.
            if (ParseWord(aText, ref aPos, "true"))
            {
                return new JSONBool(true);
            }
            if (ParseWord(aText, ref aPos, "false"))
            {
                return new JSONBool(false);
            }
            if (ParseWord(aText, ref aPos, "null"))
            {
                return new JSONNull();
            }
            int start = aPos;
            // Any run of these characters is collected and then validated by double.TryParse.
            // "1.2.3" fails, while "+1", ".5" and "01" are accepted. NaN and Infinity never enter
            // the scan. The text is kept as written, so "1e3" is written back as "1e3".
            while (aPos < aText.Length && "+-0123456789.eE".IndexOf(aText[aPos]) >= 0)
            {
                aPos++;
            }
            string number = aText.Substring(start, aPos - start);
            double unused;
            if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out unused))
            {
                throw Error(start, "value expected");
            }
            return new JSONNumber(number);
        }

        private static string ParseString(string aText, ref int aPos)
        {
            // Raw control characters are accepted inside the string. An unknown escape keeps its
            // character, so \/ gives '/'.
            Expect(aText, ref aPos, '"');
            StringBuilder builder = new StringBuilder();
            while (aPos < aText.Length)
            {
                char c = aText[aPos++];
                if (c == '"')
                {
                    return builder.ToString();
                }
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                // A backslash as the last character leaves the loop and ends in the
                // unterminated-string error.
                if (aPos >= aText.Length)
                {
                    break;
                }
                char escape = aText[aPos++];
                switch (escape)
                {
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        int code;
                        if (aPos + 4 > aText.Length || !int.TryParse(aText.Substring(aPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error(aPos, "four hex digits expected");
                        }
                        builder.Append((char)code);
                        aPos += 4;
                        break;
                    default: builder.Append(escape); break;
                }
            }
            throw Error(aPos, "unterminated string");
        }

        private static bool ParseWord(string aText, ref int aPos, string aWord)
        {
            if (string.CompareOrdinal(aText, aPos, aWord, 0, aWord.Length) != 0)
            {
                return false;
            }
            aPos += aWord.Length;
            return true;
        }

        private static void Expect(string aText, ref int aPos, char aChar)
        {
            if (aPos >= aText.Length || aText[aPos] != aChar)
            {
                throw Error(aPos, "'" + aChar + "' expected");
            }
            aPos++;
        }

        private static void SkipWhitespace(string aText, ref int aPos)
        {
            // char.IsWhiteSpace also skips Unicode spaces such as the no-break space, not only the
            // four JSON whitespace characters.
            while (aPos < aText.Length && char.IsWhiteSpace(aText[aPos]))
            {
                aPos++;
            }
        }

        private static FormatException Error(int aPos, string aMessage)
        {
            // Positions are character indexes into the parsed text, e.g. "JSON: ':' expected at
            // 5".
            return new FormatException("JSON: " + aMessage + " at " + aPos);
        }

        internal static void WriteString(StringBuilder aBuilder, string aValue)
        {
            aBuilder.Append('"');
            foreach (char c in aValue)
            {
                switch (c)
                {
                    case '"': aBuilder.Append("\\\""); break;
                    case '\\': aBuilder.Append("\\\\"); break;
                    case '\n': aBuilder.Append("\\n"); break;
                    case '\r': aBuilder.Append("\\r"); break;
                    case '\t': aBuilder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            aBuilder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            aBuilder.Append(c);
                        }
                        break;
                }
            }
            aBuilder.Append('"');
        }
    }
}
