// Stand-in for UnityEngine.Matrix4x4 as the text-bending code uses it: a translate-rotate-scale
// transform applied to points.
namespace UnityEngine
{
  public struct Matrix4x4
  {
    Vector3 position, scale;
    Quaternion rotation;

    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
    {
      return new Matrix4x4 { position = pos, rotation = q, scale = s };
    }

    public Vector3 MultiplyPoint3x4(Vector3 point)
    {
      return position + rotation * Vector3.Scale(point, scale);
    }
  }
}
