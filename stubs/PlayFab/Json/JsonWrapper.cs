// Stand-in for the PlayFab SDK's PlayFab.Json: JsonWrapper hands on to Newtonsoft.Json; JsonObject and
// JsonArray are the untyped shapes the SDK answers with (a cloud script's FunctionResult).
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        public static string SerializeObject(object obj)
        {
            return SerializeObject(obj, PlayFabUtil.ApiSerializerStrategy);
        }

        public static string SerializeObject(object obj, JsonSerializerSettings strategy)
        {
            return JsonConvert.SerializeObject(obj, strategy);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, PlayFabUtil.ApiSerializerStrategy);
        }

        // Untyped: objects come back as JsonObject, arrays as JsonArray, numbers as long or double.
        public static object DeserializeObject(string json)
        {
            return FromToken(JsonConvert.DeserializeObject<JToken>(json, PlayFabUtil.ApiSerializerStrategy));
        }

        public static object FromToken(JToken token)
        {
            if (token is JObject obj)
            {
                JsonObject result = new JsonObject();
                foreach (JProperty property in obj.Properties())
                    result[property.Name] = FromToken(property.Value);
                return result;
            }
            if (token is JArray array)
            {
                JsonArray result = new JsonArray();
                foreach (JToken item in array)
                    result.Add(FromToken(item));
                return result;
            }
            return (token as JValue)?.Value;
        }
    }

    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonWrapper.SerializeObject(this);
        }
    }

    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return JsonWrapper.SerializeObject(this);
        }
    }
}
