using System;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: loads the first scene and runs the engine's loop until the game has moved on from the
// Loading scene to the scene it asks for, or until the frame limit (the first argument) is reached;
// then it runs two seconds more so the answers to the startup requests come in.
public static class Program
{
  public static int Main(string[] args)
  {
    int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 3000;
    if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAYFAB_TITLE_DATA")))
      Environment.SetEnvironmentVariable("PLAYFAB_TITLE_DATA", System.IO.Path.Combine(AppContext.BaseDirectory, "title-data.json"));
    EngineLoop.Reset();
    PlayFabServer.Reset();
    LoadingScene.Register();
    SceneManager.LoadScene(SceneList.Scenes.Loading.ToString());
    for (int frame = 0; frame < frameLimit; frame++)
    {
      EngineLoop.RunFrame();
      string scene = SceneManager.GetActiveScene().name;
      if (frame > 0 && scene != SceneList.Scenes.Loading.ToString())
      {
        Debug.Log("Start: scene " + scene + " loaded after " + (frame + 1) + " frames");
        EngineLoop.RunFrames(120);
        Debug.Log("Start: player " + PlayFabAccountManager.Instance.playFabId + ", catalog of " + CatalogData.Instance.CurrentCatalog.Count
          + " items, " + FriendsListData.Instance.FriendList.Count + " friends");
        return 0;
      }
    }
    Debug.LogError("Start: still in the Loading scene after " + frameLimit + " frames");
    return 1;
  }
}
