// Stand-in for the MiniJSON parser (plug-in not available here); the parsing is done by Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        // Arrays give List<object>, objects Dictionary<string, object>, integers long, other numbers double,
        // then string, bool or null. Text that is not JSON gives null.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    JToken token = JToken.ReadFrom(reader);
                    // Any text left after the first value, even a second valid value, gives null
                    // in this stub, unlike MiniJSON, which returns the first value and ignores
                    // what follows.
                    if (reader.Read()) return null;
                    return Convert(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in token) list.Add(Convert(item));
                    return list;
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties()) dict[property.Name] = Convert(property.Value);
                    return dict;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.String:
                    return token.Value<string>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                default:
                    return null;
            }
        }
    }
}
