// Stand-in for the SimpleJSON library (the game only imports its namespace): a parsed JSON node, parsing handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JToken token;
        JSONNode(JToken token) { this.token = token; }

        public static JSONNode Parse(string aJSON) => new JSONNode(JToken.Parse(aJSON));

        public JSONNode this[string aKey] => token is JObject o && o.TryGetValue(aKey, out var v) ? new JSONNode(v) : null;
        public string Value => token is JValue v ? v.ToString() : token.ToString();
    }
}
