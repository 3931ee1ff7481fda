// Stand-in for UnityEngine.Random: Range (int max exclusive, float max inclusive) and value, seeded by InitState.
namespace UnityEngine
{
  public static class Random
  {
    static System.Random generator = new System.Random();

    public static void InitState(int seed)
    {
      generator = new System.Random(seed);
    }

    public static float value
    {
      get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
    }

    public static int Range(int minInclusive, int maxExclusive)
    {
      return minInclusive >= maxExclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
    }

    public static float Range(float minInclusive, float maxInclusive)
    {
      return minInclusive + (maxInclusive - minInclusive) * value;
    }
  }
}
