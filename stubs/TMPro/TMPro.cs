// Stand-in for TextMeshPro (TMPro): text components keep their text and settings and draw nothing.
// Their text info is laid out plainly, one quad per character on a line (width half the font size,
// height the font size; spaces are not visible), so code that reads or bends the characters' vertices
// has real figures to work on.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
  public enum TextAlignmentOptions { Center = 514 }

  public enum TextRenderFlags { DontRender = 0, Render = 255 }

  public class TMP_FontAsset : Object
  {
  }

  public struct TMP_CharacterInfo
  {
    public char character;
    public bool isVisible;
    public int vertexIndex, materialReferenceIndex;
    public float baseLine;
  }

  public struct TMP_MeshInfo
  {
    public Vector3[] vertices;
  }

  public class TMP_TextInfo
  {
    public int characterCount;
    public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0] } };
  }

  public class TMP_Text : MaskableGraphic
  {
    string content = "";
    TMP_TextInfo info;
    string laidText;
    float laidSize;

    public float fontSize = 36f;
    public TMP_FontAsset font;
    public Material fontMaterial;
    public int maxVisibleCharacters = 99999;
    public TextAlignmentOptions alignment;
    public TextRenderFlags renderMode = TextRenderFlags.Render;
    public bool havePropertiesChanged;

    public string text
    {
      get { return content; }
      set
      {
        content = value ?? "";
        havePropertiesChanged = true;
      }
    }

    public TMP_TextInfo textInfo
    {
      get
      {
        if (info == null || laidText != content || laidSize != fontSize)
          LayOut();
        return info;
      }
    }

    public Bounds bounds
    {
      get
      {
        float width = textInfo.characterCount * fontSize * 0.5f, height = width > 0f ? fontSize : 0f;
        return new Bounds(new Vector3(width * 0.5f, height * 0.5f, 0f), new Vector3(width, height, 0f));
      }
    }

    /// <summary>
    /// Every character is placed left to right on one line from x = 0, ignoring alignment, font and
    /// the rect's width. TMPro aligns and wraps text. For "ab" at size 36, the quads span x 0–18
    /// and 18–36.
    /// </summary>
    void LayOut()
    {
      float w = fontSize * 0.5f;
      info = new TMP_TextInfo { characterCount = content.Length, characterInfo = new TMP_CharacterInfo[content.Length] };
      Vector3[] vertices = new Vector3[content.Length * 4];
      for (int i = 0; i < content.Length; i++)
      {
        info.characterInfo[i] = new TMP_CharacterInfo { character = content[i], isVisible = !char.IsWhiteSpace(content[i]), vertexIndex = i * 4 };
        vertices[i * 4] = new Vector3(i * w, 0f, 0f);
        vertices[i * 4 + 1] = new Vector3(i * w, fontSize, 0f);
        vertices[i * 4 + 2] = new Vector3((i + 1) * w, fontSize, 0f);
        vertices[i * 4 + 3] = new Vector3((i + 1) * w, 0f, 0f);
      }
      info.meshInfo[0].vertices = vertices;
      laidText = content;
      laidSize = fontSize;
    }

    public void ForceMeshUpdate()
    {
      LayOut();
      havePropertiesChanged = false;
    }

    /// <summary>
    /// Empty in this stub. TMPro pushes edited meshInfo vertices to the mesh, but here those
    /// changes go nowhere.
    /// </summary>
    public void UpdateVertexData()
    {
    }
  }

  public class TextMeshProUGUI : TMP_Text
  {
  }

  public class TextMeshPro : TMP_Text
  {
  }
}
