using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Facebook.Unity;
using GoogleMobileAds.Api;
using PlayFab;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

// Gives each test a fresh engine, fresh stand-ins, the game's static state as at the process start,
// and its own persistent-data folder.
public static class TestEngine
{
  static Dictionary<FieldInfo, object> initialStatics;

  // The exceptions the engine caught and logged since a test last cleared this list.
  public static readonly List<string> Exceptions = new List<string>();

  static TestEngine()
  {
    Application.logMessageReceived += (text, stack, type) =>
    {
      if (type == LogType.Exception)
        Exceptions.Add(text);
    };
  }

  public static string Fresh()
  {
    // The last test's objects end first, while the singletons they reach on the way out still stand.
    EngineLoop.Reset();
    RestoreGameStatics();
    string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(folder);
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
    Environment.SetEnvironmentVariable("PLAYFAB_TITLE_DATA", Path.Combine(AppContext.BaseDirectory, "title-data.json"));
    EngineLoop.Reset();
    PlayFabServer.Reset();
    Social.TestReset();
    FB.TestReset();
    Advertisement.TestReset();
    RewardBasedVideoAd.TestReset();
    KeyChainBinding.TestReset();
    UnityPurchasing.TestPays = false;
    return folder;
  }

  // Builds the Loading scene as the start does and runs frames until the game has logged a new
  // player in, loaded its data and moved on to the next scene; seed fills the server first.
  public static void StartLoggedIn(Action seed = null)
  {
    Fresh();
    if (seed != null)
      seed();
    Launch();
  }

  // The Loading scene as the start builds it, run until the game has logged in and moved on.
  public static void Launch()
  {
    LoadingScene.Register();
    SceneManager.LoadScene(SceneList.Scenes.Loading.ToString());
    RunUntil(() => SceneManager.GetActiveScene().name == GameSceneManager.SceneToLoad, 600);
    EngineLoop.RunFrames(120);
  }

  public static void RunUntil(Func<bool> done, int maxFrames)
  {
    for (int frame = 0; frame < maxFrames && !done(); frame++)
      EngineLoop.RunFrame();
  }

  // The game keeps its singletons and events in statics, which outlive a test as they outlive a
  // scene: they are put back as they were before the first test.
  static void RestoreGameStatics()
  {
    if (initialStatics == null)
    {
      initialStatics = new Dictionary<FieldInfo, object>();
      foreach (Type type in typeof(GameController).Assembly.GetTypes())
      {
        if (type.ContainsGenericParameters)
          continue;
        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!field.IsLiteral && !field.IsInitOnly)
            initialStatics[field] = field.GetValue(null);
      }
      return;
    }
    foreach (KeyValuePair<FieldInfo, object> entry in initialStatics)
      entry.Key.SetValue(null, entry.Value);
  }
}
