// Stand-in for the Boomlagoon.JSON library (the game only imports its namespace): a parsed JSON object, parsing handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        readonly JObject obj;
        JSONObject(JObject obj) { this.obj = obj; }

        // null when the text is not a JSON object.
        public static JSONObject Parse(string jsonString)
        {
            try { return JToken.Parse(jsonString) is JObject o ? new JSONObject(o) : null; }
            catch (Newtonsoft.Json.JsonException) { return null; }
        }

        public string GetString(string key) => (string)obj[key];
    }
}
