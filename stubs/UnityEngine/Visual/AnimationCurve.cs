// Stand-in for UnityEngine.AnimationCurve and Keyframe: a curve through its keys, evaluated for real
// (cubic Hermite between keys with the keys' tangents); outside the keys it holds the end values
// (WrapMode.Once).
namespace UnityEngine
{
  public enum WrapMode { Once = 1 }

  public struct Keyframe
  {
    public float time, value, inTangent, outTangent;

    public Keyframe(float time, float value)
    {
      this.time = time;
      this.value = value;
      inTangent = outTangent = 0f;
    }
  }

  public class AnimationCurve
  {
    Keyframe[] points = new Keyframe[0];
    public WrapMode preWrapMode = WrapMode.Once, postWrapMode = WrapMode.Once;

    public AnimationCurve(params Keyframe[] keys)
    {
      this.keys = keys;
    }

    public Keyframe[] keys
    {
      get { return (Keyframe[])points.Clone(); }
      set { points = (Keyframe[])value.Clone(); }
    }

    public float Evaluate(float time)
    {
      int n = points.Length;
      if (n == 0)
        return 0f;
      if (time <= points[0].time)
        return points[0].value;
      if (time >= points[n - 1].time)
        return points[n - 1].value;
      int i = 1;
      while (points[i].time < time)
        i++;
      Keyframe a = points[i - 1], b = points[i];
      float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
      return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
        + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
    }
  }
}
