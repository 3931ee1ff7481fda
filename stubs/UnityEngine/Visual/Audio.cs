// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard; a source keeps its settings
// and counts its clip's length in engine time (Play after Pause resumes), so isPlaying ends when a clip (a blank placeholder
// clip lasts 0 s) has run out, unless it loops.
namespace UnityEngine
{
  public class AudioClip : Object
  {
    public float length
    {
      get { return 0f; }
    }
  }

  public class AudioSource : Behaviour
  {
    public AudioClip clip;
    public float volume = 1f;
    public bool loop;
    public bool playOnAwake = true;
    bool playing;
    float position, startedAt, oneShotEnd = float.MinValue;

    static float Now
    {
      get { return Time.unscaledTime; }
    }

    public bool isPlaying
    {
      get
      {
        bool clipRuns = playing && clip != null && (loop || position + Now - startedAt < clip.length);
        return clipRuns || Now < oneShotEnd;
      }
    }

    public void Play()
    {
      if (playing)
        position = 0f;
      startedAt = Now;
      playing = true;
    }

    public void Pause()
    {
      if (playing)
        position += Now - startedAt;
      playing = false;
    }

    public void Stop()
    {
      playing = false;
      position = 0f;
      oneShotEnd = float.MinValue;
    }

    public void PlayOneShot(AudioClip oneShot)
    {
      if (oneShot != null)
        oneShotEnd = Mathf.Max(oneShotEnd, Now + oneShot.length);
    }
  }
}
