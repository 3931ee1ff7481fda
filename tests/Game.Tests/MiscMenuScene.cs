using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;

// What the settings, spells and other menu tests build: objects with blank placeholders for the
// inspector references they read, and the Landing scene's menu objects.
public static class MiscMenuScene
{
  // A live object holding T: setup gives the inspector values, the references left empty get
  // placeholders, then it wakes.
  public static T Live<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
  {
    GameObject go = new GameObject(name);
    go.SetActive(false);
    if (parent != null)
      go.transform.SetParent(parent, false);
    T component = go.AddComponent<T>();
    if (setup != null)
      setup(component);
    Fill(component);
    go.SetActive(true);
    return component;
  }

  // A menu prefab (Animator and T on its root) that Instantiate copies.
  public static T Menu<T>(string name, Action<T> setup = null) where T : Component
  {
    GameObject prefab = EngineLoop.NewPrefab(name);
    prefab.AddComponent<Animator>();
    T component = prefab.AddComponent<T>();
    if (setup != null)
      setup(component);
    return Fill(component);
  }

  // Each inspector reference still empty gets a child placeholder: an object, or one holding the
  // referenced engine component, or a game component that only holds references (filled in turn).
  public static T Fill<T>(T component) where T : Component
  {
    foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
    {
      Type type = field.FieldType;
      bool shown = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(HideInInspector));
      if (!shown || field.GetValue(component) != null || !(type == typeof(GameObject) || Placeable(type)))
        continue;
      GameObject child = new GameObject(field.Name);
      child.SetActive(false);
      child.transform.SetParent(component.transform, false);
      if (type == typeof(GameObject))
        field.SetValue(component, child);
      else if (type == typeof(Transform) || type == typeof(RectTransform))
        field.SetValue(component, child.transform);
      else
        field.SetValue(component, Fill(child.AddComponent(type)));
      child.SetActive(true);
    }
    return component;
  }

  static bool Placeable(Type type)
  {
    if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
      return false;
    if (type.Assembly == typeof(GameObject).Assembly)
      return true;
    foreach (string message in new[] { "Awake", "Start", "OnEnable", "Update" })
      if (type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
        return false;
    return true;
  }

  // The Landing scene's menu objects: event system, menu names, images, sound, the menu manager
  // on its canvas with its overlays, and the scene connector with the error menus.
  public static MenuManager Landing()
  {
    Live<EventSystem>("EventSystem");
    Live<MenuNameManager>("MenuNameManager");
    Live<ImageContainerManager>("ImageContainerManager");
    Live<SoundManager>("SoundManager");
    MenuManager menus = Live<MenuManager>("MenuManager", m =>
    {
      m.NoConnectionPrefab = EngineLoop.NewPrefab("NoConnection");
      m.PleaseWaitPrefab = EngineLoop.NewPrefab("PleaseWait");
      m.SyncPrefab = EngineLoop.NewPrefab("Sync");
    });
    Live<GameObjectSceneConnector>("SceneConnector", c => c.ErrorMenuController = ErrorMenus(c.transform));
    EngineLoop.RunFrames(2);
    return menus;
  }

  public static ErrorMenuController ErrorMenus(Transform parent)
  {
    return Live<ErrorMenuController>("ErrorMenus", e =>
    {
      foreach (FieldInfo field in typeof(ErrorMenuController).GetFields())
        if (field.FieldType == typeof(GameObject))
          field.SetValue(e, Menu<ErrorMenu>(field.Name.Replace("Prefab", "")).gameObject);
    }, parent);
  }

  // The error menus shown now, by prefab name.
  public static List<string> ErrorMenusShown()
  {
    List<string> shown = new List<string>();
    foreach (Transform menu in ErrorController.ErrorMenu().transform)
      shown.Add(menu.name.Replace("(Clone)", ""));
    return shown;
  }

  // What the game wrote to the console (analytics events, platform UI) while action ran.
  public static string Console(Action action)
  {
    TextWriter original = System.Console.Out;
    StringWriter written = new StringWriter();
    System.Console.SetOut(written);
    try
    {
      action();
    }
    finally
    {
      System.Console.SetOut(original);
    }
    return written.ToString();
  }

  public static PlayFabServer.PlayerRecord Player
  {
    get { return PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId); }
  }
}
