// Stand-in for the PlayFab SDK's PlayFab.Internal.PlayFabUtil: the serializer settings the SDK
// writes API JSON with (enums by name, ISO dates, date-like strings kept as text), here as Newtonsoft.Json settings.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PlayFab.Internal
{
    public static class PlayFabUtil
    {
        public static readonly JsonSerializerSettings ApiSerializerStrategy = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            DateParseHandling = DateParseHandling.None
        };
    }
}
