// ReSharper disable ConvertPropertyToExpressionBody
// ReSharper disable InconsistentNaming

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Thin entry point that forwards to JSONNode.Parse.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
