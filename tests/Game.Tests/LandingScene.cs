using System;
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The "Landing" scene (the menus) as the editor would hold it: its scene objects, the menu list of
// the menu manager and the menu prefabs, all blank placeholders for their art. A test logs a new
// player in (Load), then presses the game's own handlers. Other menus join the menu list as extra
// entries (name → prefab made with Prefab<T>); Prefab<T> and Scene<T> fill what is not set.
public static class LandingScene
{
  public const string Name = "Landing";

  public static MenuManager MenuManager { get { return MenuManager.Instance; } }

  // A later load of the scene (the game's way back from a puzzle) builds it again.
  public static void Register(params MenuEntry[] extraMenus)
  {
    SceneManager.SetSceneContent(Name, () => Build(extraMenus));
  }

  // Logs a new player in; seed (given the player's id) may then change the server, whose data the
  // game loads again as at the start; then builds the scene, whose menu manager opens the main
  // menu. (The Loading scene's game controller names no first menu, so it is named here.)
  public static MainMenuScreen Load(Action<string> seed = null, params MenuEntry[] extraMenus)
  {
    TestEngine.StartLoggedIn();
    if (seed != null)
    {
      seed(PlayFabServer.CurrentPlayerId);
      Reload();
    }
    Register(extraMenus);
    GameController.Instance.MenuNameToOpen = "MainMenu";
    Build(extraMenus);
    EngineLoop.RunFrames(3);
    return MenuManager.GetCurrentMenu().GetComponent<MainMenuScreen>();
  }

  // Loads the player's data, the catalog and the news again through the game's own loaders.
  public static void Reload()
  {
    bool done = false;
    AccountManager.Instance.GetCombinedAccountInfo(new List<AccountManager.eAccountDataPayload>
    {
      AccountManager.eAccountDataPayload.TitleData, AccountManager.eAccountDataPayload.UserData,
      AccountManager.eAccountDataPayload.UserReadOnlyData, AccountManager.eAccountDataPayload.UserInventory,
      AccountManager.eAccountDataPayload.UserVirtualCurrency
    }, result => done = true);
    PlayFabAccountManager.Instance.GetLatestCatalog();
    AccountManager.Instance.GetTitleNewsData();
    RunUntil(() => done);
    EngineLoop.RunFrames(2);
  }

  // A cloud script's answer for currency it granted (the server's VirtualCurrencyRewardResult).
  public static object Granted(string currency, int change, int balance)
  {
    return new { VirtualCurrency = currency, BalanceChange = change, Balance = balance, BoostMultiplier = 1 };
  }

  // The game's own arguments of a cloud-script call (sent as JSON inside the call's AppArgs).
  public static T AppArgs<T>(PlayFab.CloudScriptModels.CloudScriptCall call)
  {
    return JsonWrapper.DeserializeObject<T>((string)((JsonObject)call.FunctionArgument)["AppArgs"]);
  }

  public static void RunUntil(Func<bool> condition, int maxFrames = 600)
  {
    TestEngine.RunUntil(condition, maxFrames);
  }

  // Runs frames until the open popup holds a T and has started, and returns it (null if none comes).
  public static T Popup<T>(int maxFrames = 600) where T : Component
  {
    Func<T> open = () => MenuManager.GetCurrentPopup() == null ? null : MenuManager.GetCurrentPopup().GetComponent<T>();
    RunUntil(() => open() != null, maxFrames);
    EngineLoop.RunFrame();
    return open();
  }

  // Waits for the rewards menu, then taps its back button through every card; returns the taps.
  public static int TapRewards()
  {
    RunUntil(() => MenuManager.IsShowingRewards);
    int taps = 0;
    for (; RewardsController.Instance.HasRewards && taps < 20; taps++)
    {
      EngineLoop.RunFrames(2);
      RewardsController.RewardsMenu().BackPressed();
    }
    return taps;
  }

  // Builds the scene's objects into the active scene.
  public static void Build(params MenuEntry[] extraMenus)
  {
    Scene<EventSystem>("EventSystem");
    Scene<SoundManager>("SoundManager");
    Scene<SimpleTouchHandler>("SimpleTouchHandler");
    Scene<BackActionStackManager>("BackActionStackManager");
    Scene<MenuNameManager>("MenuNameManager", m => m.menuNames = new List<OneMenuName>());
    Scene<ImageContainerManager>("ImageContainerManager");
    Scene<LandingScreen>("LandingScreen");
    MenuManager manager = Scene<MenuManager>("MenuManager", m =>
    {
      m.MainCanvas = Child(m, "MainCanvas").AddComponent<Canvas>();
      m.MainCameraObject = Child(m, "MainCamera", typeof(Camera));
      m.MainCameraObject.tag = "MainCamera";
      m.menuList = StandardMenus();
      m.menuList.AddRange(extraMenus);
    });
    Scene<MainMenuController>("MainMenuController", m => m.MenuManager = manager);
    Scene<GameObjectSceneConnector>("SceneConnector", c =>
    {
      RewardsMenu rewards = c.RewardsMenu = Child(manager.MainCanvas, "RewardsMenu").AddComponent<RewardsMenu>();
      rewards.gameObject.SetActive(false);
      rewards.StarburstPrefab = Prefab<StarburstRewardScript>("Starburst");
      rewards.GemsRewardPrefab = Card<GemsRewardScript>("GemsReward");
      rewards.KeysRewardPrefab = Card<KeysRewardScript>("KeysReward");
      rewards.HeroRewardPrefab = Card<HeroRewardScript>("HeroReward");
      rewards.SpellRewardPrefab = Card<SpellRewardScript>("SpellReward");
      rewards.SubsRewardPrefab = Card<SubscriptionRewardScript>("SubsReward");
      rewards.BoostsRewardPrefab = Card<BoostRewardScript>("BoostsReward");
      rewards.SuccessPrefab = Card<RewardScript>("SuccessReward");
      rewards.LootRewardPrefab = Card<LootRewardScript>("LootReward");
      c.ErrorMenuController = Child(manager.MainCanvas, "ErrorMenu").AddComponent<ErrorMenuController>();
      foreach (FieldInfo field in typeof(ErrorMenuController).GetFields())
        if (field.FieldType == typeof(GameObject))
          field.SetValue(c.ErrorMenuController, Prefab<ErrorMenu>(field.Name));
      Fill(rewards);
    });
  }

  // The menus of the menu list and the popups the main menu opens.
  static List<MenuEntry> StandardMenus()
  {
    GameObject main = Prefab<MainMenuScreen>("MainMenuScreen", screen =>
    {
      screen.HeroSelectionController = HeroSelection(screen);
      screen.MainOverlay = screen.gameObject.AddComponent<MainMenuOverlayController>();
      screen.MainOverlay.mainMenu = screen;
      screen.gameObject.AddComponent<FriendsNotificationController>();
      screen.HeroDetailsPrefab = Prefab<HeroDetailsMenuManager>("HeroDetails");
      Overlay(screen.MainOverlay);
    });
    return new List<MenuEntry>
    {
      new MenuEntry { Name = "SplashMenu", Prefab = Prefab<SplashMenu>("SplashMenu", s => s.NextMenuPrefab = main) },
      new MenuEntry { Name = "MainMenu", Prefab = main },
    };
  }

  static MainHeroSelectionController HeroSelection(MainMenuScreen screen)
  {
    MainHeroSelectionController heroes = screen.gameObject.AddComponent<MainHeroSelectionController>();
    heroes.HeroEntries = new List<MainHeroSelectionItem>();
    for (int i = 0; i < 5; i++)
    {
      MainHeroSelectionItem item = Child(screen, "Hero" + i).AddComponent<MainHeroSelectionItem>();
      item.transform.localPosition = new Vector3(100f * i, 0f, 0f);
      item.SelectionController = heroes;
      heroes.HeroEntries.Add(item);
    }
    heroes.HeroPurchasePrefab = Prefab<HeroRMDetailsMenu>("HeroRMDetails");
    return heroes;
  }

  static void Overlay(MainMenuOverlayController overlay)
  {
    overlay.DailyLoginPrefab = Prefab<DailyLoginPopup>("DailyLoginPopup", popup =>
    {
      popup.RewardList = new List<DailyLoginRewardEntry>();
      for (int day = 1; day <= 7; day++)
        popup.RewardList.Add(Child(popup, "Day" + day, typeof(Animator)).AddComponent<DailyLoginRewardEntry>());
    });
    overlay.NewVersionPrefab = Prefab<NewVersionPopup>("NewVersionPopup");
    overlay.SubscriptionPrefab = Prefab<SubscriptionPopup>("SubscriptionPopup");
    overlay.NewsPrefab = Prefab<NewsPopupManager>("NewsPopup");
    overlay.SpecialOfferPrefab = Prefab<SpecialOfferMenu>("SpecialOfferMenu");
    overlay.RateAppPrefab = Prefab<RateThisAppRequest>("RateAppPopup");
    overlay.MenuHelpPrefab = Prefab<PlayerHelpMenu>("PlayerHelpMenu", help =>
    {
      help.HelpEntries = new List<PlayerHelpEntry>();
      foreach (string hint in new[] { "GemShop", "Registration", "Quests", "Loot", "ScrollsHelp" })
        help.HelpEntries.Add(new PlayerHelpEntry { Name = hint, Heading = "[" + hint + "]", Body = "[" + hint + "]", ImageObject = Child(help, hint) });
    });
  }

  // A scene object, made inactive so that its Awake sees the values setup gives it.
  public static T Scene<T>(string name, Action<T> setup = null) where T : Component
  {
    GameObject go = new GameObject(name);
    go.SetActive(false);
    T component = go.AddComponent<T>();
    if (setup != null)
      setup(component);
    FillAll(go);
    go.SetActive(true);
    return component;
  }

  // A prefab whose root holds an Animator (menus are driven through it) and the component; setup
  // sets the references a test needs, and the rest get blank placeholders (Fill).
  public static GameObject Prefab<T>(string name, Action<T> setup = null) where T : Component
  {
    GameObject prefab = EngineLoop.NewPrefab(name);
    prefab.AddComponent<Animator>();
    T component = prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
    if (setup != null)
      setup(component);
    FillAll(prefab);
    return prefab;
  }

  // A reward card: its script and the back-button hook it registers with.
  static GameObject Card<T>(string name) where T : Component
  {
    return Prefab<T>(name, card => card.gameObject.AddComponent<BackButtonAction>());
  }

  public static GameObject Child(Component parent, string name, params Type[] components)
  {
    GameObject child = new GameObject(name);
    child.transform.SetParent(parent.transform, false);
    foreach (Type type in components)
      child.AddComponent(type);
    return child;
  }

  static void FillAll(GameObject go)
  {
    foreach (Component c in go.GetComponentsInChildren<Component>(true))
      Fill(c);
  }

  // Fills the empty inspector references of a game component as its prefab would hold them: a
  // blank prefab (with an Animator, as menus have) for each "...Prefab" object, a child object for
  // any other object, and a child
  // holding the component for component references (game components filled in turn). Scene-wide
  // managers (types with a static Instance) are not part of a prefab and are left alone.
  static void Fill(Component component, int depth = 0)
  {
    if (depth > 3 || component.GetType().Assembly != typeof(GameController).Assembly)
      return;
    foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
    {
      Type type = field.FieldType;
      if (field.GetValue(component) as UnityEngine.Object != null || field.IsDefined(typeof(HideInInspector)))
        continue;
      if (type == typeof(GameObject))
        field.SetValue(component, field.Name.EndsWith("Prefab") ? Prefab<Animator>(field.Name) : Child(component, field.Name));
      else if (typeof(Component).IsAssignableFrom(type) && type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static) == null)
      {
        Component child = type == typeof(Transform) || type == typeof(RectTransform)
          ? Child(component, field.Name).transform : Child(component, field.Name).AddComponent(type);
        field.SetValue(component, child);
        Fill(child, depth + 1);
      }
    }
  }
}
