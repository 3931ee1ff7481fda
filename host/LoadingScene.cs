using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// Unity's part of the start: the first scene, "Loading", as the editor would hold it. It builds the
// objects of that scene with the inspector values their scripts need; their own Awake and Start do
// the rest. The start and the tests both use it.
public static class LoadingScene
{
  public const string TitleId = "HOST";

  public static void Register()
  {
    SceneManager.SetSceneContent(SceneList.Scenes.Loading.ToString(), Build);
  }

  // Creates the scene's object inactive so Awake sees the inspector values, as in Unity.
  static T Add<T>(Action<T> setup = null) where T : Component
  {
    GameObject go = new GameObject(typeof(T).Name);
    go.SetActive(false);
    T component = go.AddComponent<T>();
    if (setup != null)
      setup(component);
    return component;
  }

  // A blank error menu prefab: ErrorMenu with the heading and texts it fills.
  static GameObject ErrorMenuPrefab(string name)
  {
    GameObject prefab = EngineLoop.NewPrefab(name);
    ErrorMenu menu = prefab.AddComponent<ErrorMenu>();
    menu.HeadingCurvedText = new GameObject("Heading").AddComponent<CellMenuName>();
    menu.BodyText = new GameObject("BodyText").AddComponent<TextMeshProUGUI>();
    menu.ButtonText = new GameObject("ButtonText").AddComponent<TextMeshProUGUI>();
    foreach (Component part in new Component[] { menu.HeadingCurvedText, menu.BodyText, menu.ButtonText })
      part.transform.SetParent(prefab.transform);
    return prefab;
  }

  static void Build()
  {
    GameObject[] objects =
    {
      Add<PlayFabAccountManager>(m =>
      {
        m.GameCredentials = m.gameObject.AddComponent<PlayfabGameCredentials>();
        m.GameCredentials.TitleId = TitleId;
        m.GameCredentials.GemsId = "GM";
        m.GameCredentials.TokensId = "TK";
      }).gameObject,
      Add<GameSceneManager>(m => m.FirstSceneToLoad = SceneList.Scenes.Landing).gameObject,
      Add<VersionNumber>().gameObject,
      Add<DebugLogger>().gameObject,
      Add<GameController>().gameObject,
      Add<GameConfig>().gameObject,
      Add<GameAccountDataContainer>().gameObject,
      Add<TitleData>().gameObject,
      Add<UserTitleData>().gameObject,
      Add<UserReadOnlyTitleData>().gameObject,
      Add<CatalogData>().gameObject,
      Add<ClientUserData>().gameObject,
      Add<PlayerStatisticsData>().gameObject,
      Add<SharedGroupData>().gameObject,
      Add<FriendsListData>().gameObject,
      Add<ConnectionManager>().gameObject,
      Add<ErrorController>().gameObject,
      Add<RewardsController>().gameObject,
      Add<AccountManager>().gameObject,
      Add<AccountLoginController>().gameObject,
      Add<GameAccountController>().gameObject,
      Add<PurchaseItemContainer>().gameObject,
      Add<PurchaseManager>(m => m.UnityController = m.gameObject.AddComponent<UnityPurchaseController>()).gameObject,
      Add<AdvertisingController>(m => m.AdMob = m.gameObject.AddComponent<AdMobAdController>()).gameObject,
      Add<AnalyticsController>().gameObject,
      Add<DeltaDNAController>().gameObject,
      Add<SocialManager>(m =>
      {
        m.GoogleSocialController = m.gameObject.AddComponent<GooglePlusController>();
        m.AppleSocialController = m.gameObject.AddComponent<GameCenterController>();
      }).gameObject,
      Add<FacebookController>().gameObject,
      Add<LanguageTextController>(m =>
      {
        // The language texts are assets that are not here: each language gets an empty table.
        m.Languages = new List<LanguageEntrySource>();
        foreach (string language in new[] { "English", "French", "Italian", "German", "Spanish" })
          m.Languages.Add(new LanguageEntrySource { language = language, sourceList = new List<TextAsset> { new TextAsset("{}") } });
      }).gameObject,
      Add<TimedEventManager>().gameObject,
      Add<GameAssetList>().gameObject,
      Add<MenuNameManager>(m => m.menuNames = new List<OneMenuName>()).gameObject,
      Add<GameObjectSceneConnector>(c =>
      {
        // The error menus the loading shows when the server can't be reached.
        c.gameObject.name = "SceneConnector";
        GameObject menus = new GameObject("ErrorMenus");
        menus.transform.SetParent(c.transform);
        c.ErrorMenuController = menus.AddComponent<ErrorMenuController>();
        c.ErrorMenuController.NoConnectionPrefab = ErrorMenuPrefab("NoConnection");
        c.ErrorMenuController.SimpleErrorPrefab = ErrorMenuPrefab("SimpleError");
      }).gameObject,
      Add<LoadingScreen>(m =>
      {
        m.gameObject.AddComponent<SceneLoader>();
        GameObject bar = new GameObject("LoadPercentBar");
        bar.transform.SetParent(m.transform);
        m.LoadPercentBar = bar.AddComponent<StatBar>();
        m.LoadPercentBar.SliderTransform = (RectTransform)bar.transform;
        m.VersionText = new GameObject("VersionText").AddComponent<TextMeshProUGUI>();
        m.VersionText.transform.SetParent(m.transform);
      }).gameObject,
    };
    foreach (GameObject go in objects)
      go.SetActive(true);
  }
}
