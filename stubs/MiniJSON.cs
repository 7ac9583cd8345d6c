// Stand-in for MiniJSON (ANMiniJSON), handing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ANMiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            // Newtonsoft.Json throws here on malformed text, whereas MiniJSON's own parser answers
            // most bad input with null rather than an exception.
            return Plain(JToken.ReadFrom(reader));
        }

        static object Plain(JToken t)
        {
            switch (t.Type)
            {
            case JTokenType.Object:
                return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
            case JTokenType.Array:
                return t.Select(Plain).ToList();
            case JTokenType.Integer:
                object v = ((JValue)t).Value;
                return v is long ? v : (object)(double)t;
            case JTokenType.Float:
                return (double)t;
            default:
                return ((JValue)t).Value;
            }
        }
    }
}
