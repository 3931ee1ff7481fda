// Stand-in for Unity's renderers and their assets: Renderer, SpriteRenderer, Sprite, Material,
// Texture, Texture2D, Camera and Canvas. Nothing is drawn; each keeps the values the code sets.
namespace UnityEngine
{
  public class Material : Object
  {
  }

  public class Renderer : Component
  {
    public bool enabled = true;
  }

  public class SpriteRenderer : Renderer
  {
    public Sprite sprite;
    public Color color = Color.white;
  }

  public class Sprite : Object
  {
    public Texture2D texture { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
    {
      return new Sprite { texture = texture };
    }
  }

  public class Texture : Object
  {
    public int width { get; protected set; }
    public int height { get; protected set; }
  }

  public enum TextureFormat { RGB24 = 3 }

  // Its pixels stay blank: the screen it reads from draws nothing.
  public class Texture2D : Texture
  {
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
      this.width = width;
      this.height = height;
    }

    public void ReadPixels(Rect source, int destX, int destY)
    {
    }

    public void Apply()
    {
    }

    public byte[] EncodeToPNG()
    {
      return BlankPng.Encode(width, height);
    }
  }

  // The scene's camera, orthographic (size 5, as Unity's default): it maps screen pixels to the world.
  public class Camera : Behaviour
  {
    public float orthographicSize = 5f;

    public static Camera main
    {
      get
      {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
        {
          Camera camera = go.GetComponent<Camera>();
          if (camera != null && camera.enabled)
            return camera;
        }
        return null;
      }
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
      float unitsPerPixel = 2f * orthographicSize / Screen.height;
      Vector3 offset = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
      return transform.position + offset;
    }
  }

  public class Canvas : Behaviour
  {
  }
}
