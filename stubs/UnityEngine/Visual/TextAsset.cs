// Stand-in for UnityEngine.TextAsset: a text file the scene refers to (its contents given when made).
namespace UnityEngine
{
  public class TextAsset : Object
  {
    public TextAsset(string text)
    {
      this.text = text;
    }

    public string text { get; private set; }
  }
}
