// Stand-in for UnityEngine.SceneManagement: scenes are not written, so a loaded scene holds what its
// registered builder (SetSceneContent, for the start and tests) creates, or nothing. Loads finish on a
// later frame; a single load ends every object not kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
  public enum LoadSceneMode { Single, Additive }

  internal sealed class SceneData
  {
    internal string name;
    internal bool isLoaded = true;
  }

  public struct Scene
  {
    internal SceneData data;

    internal Scene(SceneData data)
    {
      this.data = data;
    }

    public string name { get { return data == null ? null : data.name; } }
    public bool isLoaded { get { return data != null && data.isLoaded; } }

    public bool IsValid()
    {
      return data != null;
    }

    public GameObject[] GetRootGameObjects()
    {
      // Nothing checks that the scene is loaded or valid, so an invalid scene (null data) matches
      // root objects whose sceneData is null. Unity throws for a scene that is not loaded.
      List<GameObject> roots = new List<GameObject>();
      foreach (GameObject go in Engine.AllObjects())
        if (go.transform.parent == null && go.sceneData == data)
          roots.Add(go);
      return roots.ToArray();
    }

    public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
    public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
    public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
    public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
  }

  public static class SceneManager
  {
    static List<SceneData> loaded = new List<SceneData>();
    static SceneData active;
    static SceneData building;
    static SceneData kept;
    static Dictionary<string, Action> builders = new Dictionary<string, Action>();

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    static SceneManager()
    {
      Reset();
    }

    // Test and start hook: the builder runs when the scene of that name loads, and creates its objects
    // (they go into that scene). null removes it.
    public static void SetSceneContent(string name, Action builder)
    {
      if (builder == null)
        builders.Remove(name);
      else
        builders[name] = builder;
    }

    internal static SceneData TargetScene
    {
      get { return building ?? active; }
    }

    internal static SceneData KeptScene
    {
      get { return kept; }
    }

    public static Scene GetActiveScene()
    {
      return new Scene(active);
    }

    public static Scene GetSceneByName(string name)
    {
      foreach (SceneData scene in loaded)
        if (scene.name == name)
          return new Scene(scene);
      return new Scene(null);
    }

    public static void LoadScene(string sceneName)
    {
      LoadScene(sceneName, LoadSceneMode.Single);
    }

    public static void LoadScene(string sceneName, LoadSceneMode mode)
    {
      LoadSceneAsync(sceneName, mode);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
      return LoadSceneAsync(sceneName, LoadSceneMode.Single);
    }

    // Progress stays 0.9 while allowSceneActivation is false; the scene comes in on the first frame
    // after it is allowed.
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
      AsyncOperation op = new AsyncOperation();
      Action step = null;
      step = () =>
      {
        // Progress jumps from 0 straight to 0.9 on the first frame. Unity's progress rises
        // gradually while the scene loads.
        op.progress = 0.9f;
        if (op.allowSceneActivation)
          Load(sceneName, mode, op);
        else
          EngineLoop.NextFrame(step);
      };
      EngineLoop.NextFrame(step);
      return op;
    }

    static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
    {
      if (mode == LoadSceneMode.Single)
        foreach (SceneData old in loaded.ToArray())
          Unload(old);
      SceneData scene = new SceneData { name = sceneName };
      loaded.Add(scene);
      if (mode == LoadSceneMode.Single)
        active = scene;
      Action builder;
      if (builders.TryGetValue(sceneName, out builder))
      {
        building = scene;
        try
        {
          builder();
        }
        finally
        {
          building = null;
        }
      }
      if (sceneLoaded != null)
        sceneLoaded(new Scene(scene), mode);
      op.Complete();
    }

    public static AsyncOperation UnloadSceneAsync(string sceneName)
    {
      Scene scene = GetSceneByName(sceneName);
      if (!scene.isLoaded)
        return null;
      AsyncOperation op = new AsyncOperation();
      EngineLoop.NextFrame(() =>
      {
        Unload(scene.data);
        op.Complete();
      });
      return op;
    }

    static void Unload(SceneData scene)
    {
      if (!loaded.Remove(scene))
        return;
      foreach (GameObject root in new Scene(scene).GetRootGameObjects())
        Engine.DestroyNow(root);
      scene.isLoaded = false;
      // When no scene is left, active becomes null and GetActiveScene returns an invalid scene.
      // Unity does not allow unloading the last loaded scene.
      if (active == scene)
        active = loaded.Count > 0 ? loaded[0] : null;
    }

    // The first scene before any load is an empty, unnamed one.
    internal static void Reset()
    {
      active = new SceneData { name = "" };
      loaded.Clear();
      loaded.Add(active);
      kept = new SceneData { name = "DontDestroyOnLoad" };
      building = null;
      builders.Clear();
      sceneLoaded = null;
    }
  }
}
