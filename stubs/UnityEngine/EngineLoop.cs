// Stand-in for the Unity engine's player loop: the one public entry through which the start and
// the tests run frames. A frame: time advances, the NextFrame work runs (outside-service answers,
// scene loads), then Start for new components, Update, coroutines and Invoke, LateUpdate,
// end-of-frame coroutines, and the destroys asked for during the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public static class EngineLoop
  {
    static List<Action> pending = new List<Action>();

    public static int FrameCount
    {
      get { return Time.frameCount; }
    }

    // Runs an action at the start of the next frame (used by the stand-ins of outside services).
    public static void NextFrame(Action action)
    {
      pending.Add(action);
    }

    public static void RunFrame()
    {
      Time.Advance();
      Input.NextFrame();
      List<Action> due = pending;
      pending = new List<Action>();
      foreach (Action action in due)
      {
        try
        {
          action();
        }
        catch (Exception e)
        {
          Debug.LogException(e);
        }
      }
      Engine.Frame();
    }

    // Start and test hook: a prefab, i.e. an object outside every scene that never wakes or updates
    // (nor do the components and children put under it) and that Instantiate copies as a live object.
    public static GameObject NewPrefab(string name)
    {
      GameObject prefab = new GameObject(name);
      prefab.isPrefab = true;
      prefab.sceneData = null;
      return prefab;
    }

    public static void RunFrames(int count)
    {
      for (int i = 0; i < count; i++)
        RunFrame();
    }

    // Ends every object and clears all engine state (scenes, time, pending work, coroutines, invokes,
    // input); PlayerPrefs are read again from the current PERSISTENT_DATA_PATH.
    public static void Reset()
    {
      Engine.Reset();
      pending.Clear();
      SceneManagement.SceneManager.Reset();
      Time.Reset();
      Input.Reset();
      PlayerPrefs.Reset();
    }
  }
}
