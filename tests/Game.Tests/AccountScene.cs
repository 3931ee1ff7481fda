using System;
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using PlayFab.CloudScriptModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The Landing scene objects the account, friends and shop menus work with (menu manager, the
// "SceneConnector" with the rewards and error menus, sound, touch and name managers), the menus
// themselves as prefabs opened through the menu manager, and a second start in the same folder.
public static class AccountScene
{
  // The exceptions the engine caught and logged since the Landing objects were built.
  public static List<string> Exceptions
  {
    get { return TestEngine.Exceptions; }
  }

  // Unity fills a scene object's inspector references; here every unset public reference of the
  // component (and, a few levels down, of what it gets) becomes a blank object: a child holding the
  // field's component, or a prefab for a field named ...Prefab. Menus and singletons are left out.
  public static T Wire<T>(T component, int depth = 3) where T : Component
  {
    foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
    {
      Type type = field.FieldType;
      bool wanted = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
        && !typeof(MenuScreen).IsAssignableFrom(type) && type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static) == null;
      if (depth == 0 || !wanted || field.GetValue(component) as UnityEngine.Object != null || field.IsDefined(typeof(HideInInspector), false))
        continue;
      bool prefab = field.Name.Contains("Prefab");
      GameObject go = prefab ? EngineLoop.NewPrefab(field.Name) : new GameObject(field.Name);
      go.SetActive(prefab);
      if (!prefab)
        go.transform.SetParent(component.transform, false);
      object value = go;
      if (typeof(Transform).IsAssignableFrom(type))
        value = go.transform;
      else if (type != typeof(GameObject))
        value = Wire(go.AddComponent(type), depth - 1);
      field.SetValue(component, value);
      go.SetActive(true);
    }
    return component;
  }

  // A prefab of a menu or card: an Animator (menus open and close through it) and the component, wired.
  public static GameObject Prefab<T>(string name = null) where T : Component
  {
    GameObject prefab = EngineLoop.NewPrefab(name ?? typeof(T).Name);
    prefab.AddComponent<Animator>();
    Wire(prefab.AddComponent<T>());
    return prefab;
  }

  // A scene object whose Awake sees its wired references (those setup gives, then blanks), as in Unity.
  public static T Add<T>(Action<T> setup = null) where T : Component
  {
    GameObject go = new GameObject(typeof(T).Name);
    go.SetActive(false);
    T component = go.AddComponent<T>();
    if (setup != null)
      setup(component);
    Wire(component);
    go.SetActive(true);
    return component;
  }

  public static void BuildLanding()
  {
    Exceptions.Clear();
    Add<EventSystem>();
    Add<SoundManager>();
    Add<MenuNameManager>();
    Add<ImageContainerManager>();
    Add<SimpleTouchHandler>();
    Add<BackActionStackManager>();
    Add<MenuManager>();
    GameObject connector = new GameObject("SceneConnector");
    connector.SetActive(false);
    GameObjectSceneConnector scene = connector.AddComponent<GameObjectSceneConnector>();
    scene.RewardsMenu = new GameObject("RewardsMenu").AddComponent<RewardsMenu>();
    scene.RewardsMenu.transform.SetParent(connector.transform);
    scene.RewardsMenu.SuccessPrefab = Prefab<RewardScript>();
    scene.RewardsMenu.StarburstPrefab = Prefab<StarburstRewardScript>();
    scene.RewardsMenu.HeroRewardPrefab = Prefab<HeroRewardScript>();
    scene.RewardsMenu.SpellRewardPrefab = Prefab<SpellRewardScript>();
    scene.RewardsMenu.GemsRewardPrefab = Prefab<GemsRewardScript>();
    scene.ErrorMenuController = new GameObject("ErrorMenu").AddComponent<ErrorMenuController>();
    scene.ErrorMenuController.transform.SetParent(connector.transform);
    foreach (FieldInfo field in typeof(ErrorMenuController).GetFields())
      field.SetValue(scene.ErrorMenuController, Prefab<ErrorMenu>(field.Name));
    connector.SetActive(true);
  }

  // Opens a menu the way the game does: an instance of its prefab attached to the main canvas,
  // pushed (or opened as a popup) through the menu manager.
  public static T Open<T>(bool popup = false, Action<T> setup = null) where T : MenuScreen
  {
    GameObject prefab = Prefab<T>();
    if (setup != null)
      setup(prefab.GetComponent<T>());
    GameObject menu = UnityEngine.Object.Instantiate(prefab);
    MenuManager.Instance.AttachNewMenu(menu);
    if (popup)
      MenuManager.Instance.OpenPopup(menu.GetComponent<Animator>());
    else
      MenuManager.Instance.PushMenu(menu.GetComponent<Animator>());
    EngineLoop.RunFrames(2);
    return menu.GetComponent<T>();
  }

  // Runs frames until the condition holds (at most max frames).
  public static void RunUntil(Func<bool> done, int max = 300)
  {
    TestEngine.RunUntil(done, max);
  }

  // The game's own arguments of a cloud-script call (CloudscriptObject.AppArgs).
  public static Dictionary<string, string> Args(CloudScriptCall call)
  {
    return JsonWrapper.DeserializeObject<Dictionary<string, string>>(((JsonObject)call.FunctionArgument)["AppArgs"].ToString());
  }

  // Answers the cloud-script function with an empty object and keeps the arguments of each call.
  public static List<Dictionary<string, string>> Record(string script)
  {
    List<Dictionary<string, string>> calls = new List<Dictionary<string, string>>();
    PlayFabServer.SetCloudScript(script, call => { calls.Add(Args(call)); return "{}"; });
    return calls;
  }

  // The game started again on the same device: a fresh engine and game, the same persistent-data
  // folder (the saved preferences, device id and server state), the Loading scene run until the
  // game moves on (at most the frames given). extra runs once the Loading scene has loaded.
  public static void Restart(Action extra = null, int frames = 300)
  {
    string folder = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
    TestEngine.Fresh();
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
    EngineLoop.Reset();
    PlayFabServer.Reset();
    LoadingScene.Register();
    SceneManager.LoadScene(SceneList.Scenes.Loading.ToString());
    EngineLoop.RunFrame();
    if (extra != null)
      extra();
    RunUntil(() => SceneManager.GetActiveScene().name == GameSceneManager.SceneToLoad, frames);
    EngineLoop.RunFrames(60);
  }
}
