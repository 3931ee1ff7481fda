// Stand-in for the PlayFab server's cloud-script side: what a cloud-script function set by a test
// (PlayFabServer.SetCloudScript) is handed when the game calls it.
namespace PlayFab.CloudScriptModels
{
    public class CloudScriptCall
    {
        public string FunctionName;
        public string PlayFabId;
        // The argument as it arrives over the wire: JsonObject, JsonArray, a primitive or null.
        public object FunctionArgument;
    }
}
