// Stand-in for UnityEngine.ParticleSystem: no particles; its main module keeps the duration and
// start colour the code reads and sets.
namespace UnityEngine
{
  public class ParticleSystem : Component
  {
    float duration = 5f;
    MinMaxGradient startColor = new MinMaxGradient(Color.white);

    public MainModule main
    {
      get { return new MainModule(this); }
    }

    public struct MinMaxGradient
    {
      public Color color;

      public MinMaxGradient(Color color)
      {
        this.color = color;
      }
    }

    public struct MainModule
    {
      ParticleSystem system;

      internal MainModule(ParticleSystem system)
      {
        this.system = system;
      }

      public float duration
      {
        get { return system.duration; }
      }

      public MinMaxGradient startColor
      {
        get { return system.startColor; }
        set { system.startColor = value; }
      }
    }
  }
}
