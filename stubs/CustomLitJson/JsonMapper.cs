// Stand-in for CustomLitJson, a renamed copy of LitJson: src only imports the namespace; the
// mapper hands on to the LitJson package.
namespace CustomLitJson
{
    public class JsonMapper : LitJson.JsonMapper { }
}
