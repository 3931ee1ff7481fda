// Stand-in for UnityEngine.Resources and TextAsset: no asset store, so unloading unused assets has
// nothing to do; a TextAsset holds the text it is made with.
namespace UnityEngine
{
  public static class Resources
  {
    public static AsyncOperation UnloadUnusedAssets()
    {
      AsyncOperation op = new AsyncOperation();
      op.Complete();
      return op;
    }
  }

  public class TextAsset : Object
  {
    [SerializeField] string content;

    public TextAsset() : this("")
    {
    }

    public TextAsset(string text)
    {
      content = text;
    }

    public string text
    {
      get { return content; }
    }
  }
}
