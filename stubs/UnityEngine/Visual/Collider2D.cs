// Stand-in for UnityEngine.Collider2D and BoxCollider2D (no physics is simulated): a box keeps its
// size and answers its world bounds and point tests from its transform; and for UnityEngine.Bounds,
// the box value type those answers use.
namespace UnityEngine
{
  public struct Bounds
  {
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size)
    {
      this.center = center;
      extents = size * 0.5f;
    }

    public Vector3 size
    {
      get { return extents * 2f; }
    }

    public Vector3 min
    {
      get { return center - extents; }
    }

    public Vector3 max
    {
      get { return center + extents; }
    }
  }

  public class Collider2D : Behaviour
  {
  }

  public class BoxCollider2D : Collider2D
  {
    public Vector2 size = Vector2.one;

    public Bounds bounds
    {
      get
      {
        Vector3 scale = transform.lossyScale;
        return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
      }
    }

    public bool OverlapPoint(Vector2 point)
    {
      Bounds b = bounds;
      return enabled && point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
    }
  }
}
