// Stand-in for UnityEngine.Time: engine time, advanced by a fixed step (1/60 s) each frame by EngineLoop.
namespace UnityEngine
{
  public static class Time
  {
    internal const float Step = 1f / 60f;

    public static float timeScale = 1f;
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    /// <summary>
    /// This moves only by whole frame steps, as Advance adds them. In Unity it reads the real
    /// clock, even within a frame.
    /// </summary>
    public static float realtimeSinceStartup { get { return unscaledTime; } }
    public static int frameCount { get; private set; }

    internal static void Advance()
    {
      frameCount++;
      unscaledDeltaTime = Step;
      unscaledTime += Step;
      deltaTime = Step * timeScale;
      time += deltaTime;
    }

    internal static void Reset()
    {
      timeScale = 1f;
      time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
      frameCount = 0;
    }
  }
}
