/*
 * Builds the Landing-scene objects that the shop and service code reach, and drives PlayFabServer
 * so those flows can be checked end to end. Ui is the builder the other helpers rely on, and other
 * test files import it statically. Sell and Script set up the server's catalog and cloud-script
 * answers. Currency and Errors read back server balances and the popups shown, and Log captures
 * console output, where the analytics events appear. Each test calls StartLoggedIn first, then
 * Build, then drives frames with EngineLoop and compares the server and UI state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GoogleMobileAds.Api;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using AdResult = AdvertisingController.AdResult;

// The Landing scene's parts that the service and shop jobs reach, wired as their prefabs would be:
// every picture, text, button and curved name a blank placeholder.
static class ServiceScene
{
  // A component on a new object (or prefab) whose unset UI fields get blank placeholder children.
  public static T Ui<T>(string name, Transform parent = null, Action<T> wire = null, bool prefab = false) where T : Component
  {
    // A non-prefab object is deactivated while its component is added and wired, so Awake and
    // OnEnable run only at the SetActive(true) below, after wire and the blank children are in
    // place. Prefab objects are never activated here.
    GameObject go = prefab ? EngineLoop.NewPrefab(name) : new GameObject(name);
    if (!prefab)
      go.SetActive(false);
    if (parent != null)
      go.transform.SetParent(parent, false);
    T component = go.AddComponent<T>();
    if (wire != null)
      wire(component);
    // Walks from T up through its base classes to MonoBehaviour and reads only the fields each
    // class declares, so no field is handled twice. T is expected to derive from MonoBehaviour,
    // because the loop stops only there.
    for (Type type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
      foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
      {
        Type kind = field.FieldType;
        // Fills public fields of type GameObject or CellMenuName, and fields of any Component type
        // defined in the same assembly as GameObject. Other component types are left as they are.
        bool placeholder = kind == typeof(GameObject) || kind == typeof(CellMenuName)
          || (typeof(Component).IsAssignableFrom(kind) && kind.Assembly == typeof(GameObject).Assembly);
        // Fields already set by wire or by the component itself are kept. The comparison uses
        // UnityEngine.Object's equality, so a destroyed object counts as unset.
        if (!placeholder || field.GetValue(component) as UnityEngine.Object != null)
          continue;
        GameObject child = new GameObject(field.Name);
        child.transform.SetParent(go.transform, false);
        // Each filled field gets its own child named after the field. A GameObject field receives
        // the child itself, and a component field receives a new component of that type added to
        // the child.
        field.SetValue(component, kind == typeof(GameObject) ? child : (object)child.AddComponent(kind));
      }
    if (!prefab)
      go.SetActive(true);
    return component;
  }

  // Menu manager, curved-name pool, sound, touch, images, the main menu's controller, and the
  // "SceneConnector" with the error menus and the reward cards.
  public static GameObjectSceneConnector Build()
  {
    Ui<EventSystem>("EventSystem");
    Ui<MenuNameManager>("MenuNameManager");
    Ui<SoundManager>("SoundManager");
    Ui<SimpleTouchHandler>("SimpleTouchHandler");
    Ui<ImageContainerManager>("ImageContainerManager");
    Ui<MainMenuController>("MainMenuController");
    // The please-wait prefab is set in wire, so the menu manager has it when it activates.
    Ui<MenuManager>("MenuManager", null, m => m.PleaseWaitPrefab = EngineLoop.NewPrefab("PleaseWait"));
    // One error prefab serves all five error kinds. The popups found later under
    // ErrorMenuController are copies of it, which is where Errors reads them.
    GameObject error = Ui<ErrorMenu>("ErrorMenu", null, null, true).gameObject;
    return Ui<GameObjectSceneConnector>("SceneConnector", null, c =>
    {
      c.ErrorMenuController = Ui<ErrorMenuController>("Errors", c.transform,
        e => e.PromptPrefab = e.SimpleErrorPrefab = e.SupportErrorPrefab = e.CriticalErrorPrefab = e.NoConnectionPrefab = error);
      c.RewardsMenu = Ui<RewardsMenu>("Rewards", c.transform, r =>
      {
        r.GemsRewardPrefab = Ui<GemsRewardScript>("Gems", null, null, true).gameObject;
        r.KeysRewardPrefab = Ui<KeysRewardScript>("Keys", null, null, true).gameObject;
        r.SubsRewardPrefab = Ui<SubscriptionRewardScript>("Subs", null, null, true).gameObject;
        r.BoostsRewardPrefab = Ui<BoostRewardScript>("Boosts", null, null, true).gameObject;
        r.StarburstPrefab = Ui<StarburstRewardScript>("Starburst", null, s => s.gameObject.AddComponent<Animator>(), true).gameObject;
      });
    });
  }

  // A catalog entry as the title's catalog holds it: prices (real money as "RM"), bundled
  // currency, one use, custom data.
  public static void Sell(string id, string itemClass, string currency, uint price, string bundled = null, uint amount = 0, string customData = "{}")
  {
    // Each call appends one item with a single use. For example, Sell("currency_pack_001",
    // "currency_pack", "RM", 99, "GM", 100) prices the pack at 99 RM and bundles 100 GM. With no
    // bundled currency the item has no bundle.
    PlayFabServer.Catalog.Add(new CatalogItem
    {
      ItemId = id, ItemClass = itemClass, DisplayName = id, CustomData = customData,
      VirtualCurrencyPrices = new Dictionary<string, uint> { { currency, price } },
      Bundle = bundled == null ? null : new CatalogItemBundleInfo { BundledVirtualCurrencies = new Dictionary<string, uint> { { bundled, amount } } },
      Consumable = new CatalogItemConsumableInfo { UsageCount = 1 }
    });
  }

  // The arguments a cloud-script function gets, answered with the given object.
  public static List<object> Script(string name, Func<object> answer = null)
  {
    // Every call's FunctionArgument is appended to the returned list, so tests can count the calls
    // and read their arguments. With no answer given, the script returns an empty JsonObject.
    List<object> calls = new List<object>();
    PlayFabServer.SetCloudScript(name, call =>
    {
      calls.Add(call.FunctionArgument);
      return answer == null ? new JsonObject() : answer();
    });
    return calls;
  }

  public static int Currency(string code)
  {
    // Gives 0 for a currency the player has never held.
    return PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId).Currency.GetValueOrDefault(code);
  }

  // The error popups the game has raised, newest last.
  public static List<string> Errors(GameObjectSceneConnector connector)
  {
    List<string> texts = new List<string>();
    // Reads the body text of every ErrorMenu under the controller. An empty list means no popup is
    // open.
    foreach (ErrorMenu menu in connector.ErrorMenuController.GetComponentsInChildren<ErrorMenu>())
      texts.Add(menu.BodyText.text);
    return texts;
  }

  // What the game wrote to the console (the analytics stand-in logs each event there) while run ran.
  public static string Log(Action run)
  {
    // The old writer is put back in finally even if run throws, so later output does not keep
    // going into the capture.
    TextWriter console = Console.Out;
    StringWriter log = new StringWriter();
    Console.SetOut(log);
    try
    {
      run();
    }
    finally
    {
      Console.SetOut(console);
    }
    return log.ToString();
  }
}

public class ServiceJobTests
{
  [Fact]
  public void GemsForRealMoneyAreUnpaidAndAPaidReceiptIsRefused()
  {
    // A gem pack priced 99 in real money that bundles 100 GM. Shop entry 0 is expected to be this
    // pack.
    TestEngine.StartLoggedIn(() => ServiceScene.Sell("currency_pack_001", "currency_pack", "RM", 99, "GM", 100, "{\"Bonus\":\"0\",\"SaleItem\":\"false\"}"));
    GameObjectSceneConnector scene = ServiceScene.Build();
    List<object> saved = ServiceScene.Script("SavePurchaseData");
    GemDetailsMenuManager details = ServiceScene.Ui<GemDetailsMenuManager>("GemDetails");
    details.UpdateFields(GemData.Instance.GetGemShopDataAtIndex(0), null);
    EngineLoop.RunFrames(2);

    // First purchase: the store does not pay. Please-wait shows, then clears within ten frames,
    // with no SavePurchaseData call and no popup.
    details.PurchaseGems();
    Assert.True(MenuManager.Instance.IsShowingPleaseWait);
    EngineLoop.RunFrames(10);
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
    Assert.Empty(saved);
    Assert.Empty(ServiceScene.Errors(scene));

    // Once the store pays, the receipt is validated and refused. The saved purchase record holds
    // result false and InvalidReceipt, one store-receipt popup appears and closes on its button,
    // and neither the server nor the client gains gems.
    UnityPurchasing.TestPays = true;
    details.PurchaseGems();
    EngineLoop.RunFrames(20);
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
    string record = (string)((JsonObject)Assert.Single(saved))["AppArgs"];
    Assert.Contains("\"result\":false", record);
    Assert.Contains("InvalidReceipt", record);
    Assert.Equal(new[] { "*[STORE_RECEIPT_ERROR]" }, ServiceScene.Errors(scene));
    scene.GetComponentInChildren<ErrorMenu>().ButtonPressed();
    EngineLoop.RunFrames(2);
    Assert.Empty(ServiceScene.Errors(scene));
    Assert.Equal(0, ServiceScene.Currency("GM"));
    Assert.Equal(0, GemData.Instance.Gems);
  }

  [Fact]
  public void AnAdForGemsTakesTheNoAdPathThenAFinishedAdClaimsTheReward()
  {
    TestEngine.StartLoggedIn();
    GameObjectSceneConnector scene = ServiceScene.Build();
    List<object> claims = ServiceScene.Script("ClaimAdvertisingReward", () =>
    {
      PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayerId, "GM", 10);
      return new { VCGReward = new { VirtualCurrency = "GM", BalanceChange = 10, Balance = 10, BoostMultiplier = 1 } };
    });
    PostGameMenuManager menu = ServiceScene.Ui<PostGameMenuManager>("PostGameMenu");
    EngineLoop.RunFrames(2);
    // With no ad ready, the view-ad button starts hidden.
    Assert.False(menu.ViewAdButton.gameObject.activeSelf);

    // Pressing earn-gems with no ad logs the NotReady action and makes no claim call.
    string log = ServiceScene.Log(() =>
    {
      menu.EarnGemsPressed();
      EngineLoop.RunFrames(5);
    });
    Assert.Contains("\"actionParam\":\"NotReady\"", log);
    Assert.Empty(claims);

    // A set ad result makes an ad ready, and one frame later the button shows.
    Advertisement.TestResult = ShowResult.Finished;
    EngineLoop.RunFrame();
    Assert.True(menu.ViewAdButton.gameObject.activeSelf);
    log = ServiceScene.Log(() =>
    {
      menu.EarnGemsPressed();
      EngineLoop.RunFrames(20);
    });
    // The claim sends "Gems" as its argument. The server grants 10 GM, which the client balance
    // and the reward card's "x10" both reflect.
    Assert.Equal("\"Gems\"", ((JsonObject)Assert.Single(claims))["AppArgs"]);
    Assert.Contains("\"actionParam\":\"Complete\"", log);
    Assert.Equal(10, ServiceScene.Currency("GM"));
    Assert.Equal(10, GemData.Instance.Gems);
    Assert.Equal("x10", scene.RewardsMenu.GetComponentInChildren<GemsRewardScript>().CountText.text);
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
  }

  [Fact]
  public void AGoogleSignInIsLinkedToTheAccountAfterTheDeviceLogin()
  {
    // The sign-in is given at setup. The device login comes first, then the Google id token is
    // linked to the same server player, whose device id stays set.
    TestEngine.StartLoggedIn(() => Social.TestSignIn("google-player", "google-id-token"));

    PlayFabServer.PlayerRecord player = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId);
    Assert.Equal(SocialController.eLoginState.LoggedIn, SocialManager.Instance.LoginState);
    Assert.Equal(SystemInfo.deviceUniqueIdentifier, player.AndroidDeviceId);
    Assert.Equal("google-id-token", player.GoogleId);
    Assert.Equal("Google", LocalUserData.Instance.GetSocial());
  }

  [Fact]
  public void StartingAHeroGameRecordsItsAnalyticsEvent()
  {
    TestEngine.StartLoggedIn();
    // SceneToLoad is set to Landing first, so the final check shows that OnClickGame changed it to
    // BuilderGame.
    GameSceneManager.SceneToLoad = SceneList.Scenes.Landing.ToString();
    LandingScreen landing = ServiceScene.Ui<LandingScreen>("LandingScreen");
    Assert.NotEmpty(HeroData.Instance.CurrentHeroName);

    // Log captures the click's console output, where the missionStarted event and its hero are
    // written.
    string log = ServiceScene.Log(landing.OnClickGame);

    Assert.Contains("DDNA event missionStarted", log);
    Assert.Contains("\"playerHero\":\"" + HeroData.Instance.CurrentHeroName + "\"", log);
    Assert.Equal("BuilderGame", GameSceneManager.SceneToLoad);
  }

  // Both networks have an ad: a Unity ad is watched to the end (Complete), an AdMob ad is closed
  // early (Skipped), so the result tells which network showed it.
  [Fact]
  public void TheAdStrategyPicksTheNetworkAndExclusiveDropsTheFallback()
  {
    TestEngine.StartLoggedIn();
    // A Unity ad always finishes and an AdMob ad never rewards, so each result identifies the
    // network that showed the ad.
    Advertisement.TestResult = ShowResult.Finished;
    RewardBasedVideoAd.TestRewarded = false;
    AdvertisingController ads = AdvertisingController.Instance;
    // show writes the strategy into title data, or removes it when null, and refetches title data
    // so the controller sees it. After three frames it shows one ad and returns the callback's
    // result after five more frames. If no callback arrives, the result stays Waiting.
    Func<string, int, int, AdResult> show = (strategy, adMob, unity) =>
    {
      if (strategy == null)
        PlayFabServer.TitleData.Remove(AdvertisingController.kAdStrategyKey);
      else
        PlayFabServer.TitleData[AdvertisingController.kAdStrategyKey] = "{\"Strategy\":\"" + strategy + "\",\"AdMobAds\":" + adMob + ",\"UnityAds\":" + unity + "}";
      AccountManager.Instance.GetCombinedAccountInfo(new List<AccountManager.eAccountDataPayload> { AccountManager.eAccountDataPayload.TitleData });
      EngineLoop.RunFrames(3);
      AdResult result = AdResult.Waiting;
      ads.ShowRewardedVideo(r => result = r);
      EngineLoop.RunFrames(5);
      return result;
    };

    // Expected picks: preferred 2/1 goes to AdMob, and a preferred tie of 1/1 goes to Unity.
    // Weighted 1/0 can only be AdMob and 0/1 only Unity. With no strategy, AdMob is used.
    Assert.Equal(AdResult.Skipped, show("preferred", 2, 1));
    Assert.Equal(AdResult.Complete, show("preferred", 1, 1));
    Assert.Equal(AdResult.Skipped, show("weighted", 1, 0));
    Assert.Equal(AdResult.Complete, show("weighted", 0, 1));
    Assert.Equal(AdResult.Skipped, show(null, 0, 0));

    // With no Unity ad, preferred 1/2 falls back to AdMob and an ad still counts as ready.
    // Exclusive 1/2 drops the fallback, giving NotReady and no ready ad.
    Advertisement.TestResult = null;
    Assert.Equal(AdResult.Skipped, show("preferred", 1, 2));
    Assert.True(ads.RewardedVideoIsReady);
    Assert.Equal(AdResult.NotReady, show("exclusive", 1, 2));
    Assert.False(ads.RewardedVideoIsReady);
  }

  // A paid receipt refused with a code the purchase manager maps: the store-receipt popup, or the
  // critical server popup; "already used" counts as validated. A durable hero the player owns is
  // not bought again: no validation, no result.
  [Fact]
  public void ReceiptRefusalsShowTheirPopupsAndAnOwnedDurableIsNotBoughtAgain()
  {
    TestEngine.StartLoggedIn(() =>
    {
      ServiceScene.Sell("currency_pack_001", "currency_pack", "RM", 99, "GM", 100, "{}");
      // A hero sold for real money with no bundled currency.
      ServiceScene.Sell("hero_109", "hero_class", "RM", 299);
    });
    GameObjectSceneConnector scene = ServiceScene.Build();
    List<object> saved = ServiceScene.Script("SavePurchaseData");
    List<bool> results = new List<bool>();
    // Collects the success flag of each purchase result.
    PurchaseManager.Instance.purchaseItemResultEvent += (result, info) => results.Add(result);
    UnityPurchasing.TestPays = true;
    // buy sets the refusal the server will give and buys the gem pack. It reads any popup, closes
    // the one shown, and returns the popup texts joined by "|", or "" when none appeared.
    Func<PlayFabErrorCode, string> buy = refusal =>
    {
      PlayFabServer.ReceiptRefusal = refusal;
      PurchaseManager.Instance.PurchaseItem("currency_pack_001");
      EngineLoop.RunFrames(15);
      string shown = string.Join("|", ServiceScene.Errors(scene));
      if (shown != "")
        scene.GetComponentInChildren<ErrorMenu>().ButtonPressed();
      EngineLoop.RunFrames(2);
      return shown;
    };

    Assert.Equal("*[STORE_RECEIPT_ERROR]", buy(PlayFabErrorCode.InvalidReceipt));
    // The critical popup's text ends with the server error message, a newline, and the numeric
    // error code.
    Assert.EndsWith("*[SERVER_ERROR]\n" + (int)PlayFabErrorCode.DownstreamServiceUnavailable, buy(PlayFabErrorCode.DownstreamServiceUnavailable));
    Assert.Equal("", buy(PlayFabErrorCode.ReceiptAlreadyUsed));
    // ReceiptAlreadyUsed counts as a success, so the results are false, false, true. Every attempt
    // still saves its purchase data, giving 3 calls.
    Assert.Equal(new[] { false, false, true }, results);
    Assert.Equal(3, saved.Count);

    // The hero is granted and the inventory refetched so the client knows it is owned. Buying it
    // again then adds no result, no save and no popup.
    PlayFabServer.GrantItem(PlayFabServer.CurrentPlayerId, "hero_109");
    AccountManager.Instance.GetCurrentInventory();
    EngineLoop.RunFrames(2);
    PurchaseManager.Instance.PurchaseItem("hero_109");
    EngineLoop.RunFrames(15);
    Assert.Equal(3, results.Count);
    Assert.Equal(3, saved.Count);
    Assert.Empty(ServiceScene.Errors(scene));
  }
}
