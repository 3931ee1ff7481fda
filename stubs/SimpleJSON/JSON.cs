// Stand-in for the SimpleJSON parser: src only imports the namespace; parsing hands on to
// Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JToken Parse(string json)
        {
            return JToken.Parse(json);
        }
    }
}
