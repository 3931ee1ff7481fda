using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using Xunit;
using static ServiceScene;

public class ShopJobTests
{
  /// <summary>
  /// Custom data for the two real-money packs, with Bonus and SaleItem stored as strings.
  /// </summary>
  const string Offer = "{\"Bonus\":\"0\",\"SaleItem\":\"false\"}";

  // A player with gems, and the catalog: a real-money gem pack and starter offer, keys for gems, a
  // 7-day boost and a 30-day gem subscription.
  static GameObjectSceneConnector LogInToShop(int gems)
  {
    TestEngine.StartLoggedIn(() =>
    {
      // The seed runs after Fresh has reset the server and before Launch, so the player created at
      // login starts with this balance and finds the catalog already in place.
      PlayFabServer.StartingCurrency["GM"] = gems;
      Sell("currency_pack_001", "currency_pack", "RM", 99, "GM", 100, Offer);
      Sell("offer_pack_001", "offer_pack", "RM", 199, "GM", 500, Offer);
      Sell("token_pack_001", "token_pack", "GM", 20, "TK", 5);
      Sell("boost_pack_001", "boost_class", "GM", 50, null, 0, "{\"BOOST_TYPE\":\"Gold\",\"BOOST_DAYS\":\"7\"}");
      Sell("boostsub_pack_001", "boostsub_class", "GM", 80, null, 0, "{\"REWARD_TYPE\":\"GM\",\"BOOST_DAYS\":\"30\",\"REWARD_COUNT\":\"10\"}");
    });
    return Build();
  }

  /// <summary>
  /// Each prefab gets an Animator because menus are opened through their Animator; wire fills the
  /// component's fields before the prefab is returned.
  /// </summary>
  static GameObject Prefab<T>(Action<T> wire = null) where T : Component
  {
    return Ui<T>(typeof(T).Name, null, m =>
    {
      m.gameObject.AddComponent<Animator>();
      if (wire != null)
        wire(m);
    }, true).gameObject;
  }

  /// <summary>
  /// A tab view parented under the shop, holding its cell prefab and, where given, the prefab its
  /// cells open for details.
  /// </summary>
  static T View<T>(Transform shop, GameObject cell, GameObject details = null) where T : ShopMenuViewBase
  {
    return Ui<T>(typeof(T).Name, shop, v =>
    {
      v.ShopCellPrefab = cell;
      v.DetailsMenuPrefab = details;
    });
  }

  // The main menu's shop button with the shop prefab behind it: a view per tab, each with its cell
  // and details prefabs. The main menu's own Start and Update (startup popups, hero panel) are other
  // jobs, so that component is disabled; its button handler needs none of them.
  static ShopMenuManager OpenShop()
  {
    GameObject shop = Prefab<ShopMenuManager>(s =>
    {
      s.GemsView = View<ShopMenuGemsView>(s.transform, Prefab<GemShopCell>(), Prefab<GemDetailsMenuManager>());
      s.KeysView = View<ShopMenuKeysView>(s.transform, Prefab<TokenShopCell>(), Prefab<TokenDetailsMenuManager>());
      s.SubsView = View<ShopMenuSubscriptionsView>(s.transform, Prefab<SubscriptionShopCell>(), Prefab<SubscriptionDetailsMenuManager>());
      s.BoostsView = View<ShopMenuBoostsView>(s.transform, Prefab<BoostShopCell>(), Prefab<BoostDetailsMenuManager>());
    });
    MainMenuScreen main = Ui<MainMenuScreen>("MainMenuScreen", null, m =>
    {
      m.enabled = false;
      m.GemShopPrefab = shop;
    });
    // ShopButtonPressed is called directly, as the button would call it, once the screen has
    // focus.
    main.HasFocus = true;
    main.ShopButtonPressed();
    // Two frames give the menu manager time to make the shop the current menu before it is read
    // back.
    EngineLoop.RunFrames(2);
    return MenuManager.Instance.GetCurrentMenu().GetComponent<ShopMenuManager>();
  }

  // The details page a cell of the view opens.
  static T Details<T>(ShopMenuViewBase view, Action<GameObject> press) where T : Component
  {
    // Presses the first cell in the view's container, which is the first catalog item of that tab;
    // two frames later the details menu is current.
    press(view.ItemContainer.transform.GetChild(0).gameObject);
    EngineLoop.RunFrames(2);
    return MenuManager.Instance.GetCurrentMenu().GetComponent<T>();
  }

  static List<string> Inventory()
  {
    // The item ids the server holds for the player. An empty list shows that bought packs were
    // consumed rather than kept.
    return PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId).Inventory.ConvertAll(i => i.ItemId);
  }

  [Fact]
  public void TheShopOpensOnGemsSwitchesToKeysAndBuysKeysWithGems()
  {
    GameObjectSceneConnector scene = LogInToShop(100);
    ShopMenuManager shop = OpenShop();

    Assert.True(shop.GemsView.ItemContainer.activeSelf);
    // "100" is the GM amount granted by currency_pack_001.
    Assert.Equal("100", shop.GemsView.ItemContainer.GetComponentInChildren<GemShopCell>().GemAmountText.text);
    shop.KeysButtonPressed();
    Assert.False(shop.GemsView.ItemContainer.activeSelf);
    Assert.True(shop.KeysView.ItemContainer.activeSelf);

    shop.KeysView.ItemContainer.GetComponentInChildren<TokenShopCell>().BuyPressed();
    EngineLoop.RunFrames(20);

    // The player starts with 100 gems and token_pack_001 costs 20, leaving 80; the pack grants 5
    // TK.
    Assert.Equal(80, Currency("GM"));
    Assert.Equal(5, Currency("TK"));
    Assert.Equal(5, TokenData.Instance.Tokens);
    Assert.Empty(Inventory());
    Assert.Equal("x5", scene.RewardsMenu.GetComponentInChildren<KeysRewardScript>().CountText.text);
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
  }

  [Fact]
  public void ABoostBoughtWithGemsRunsPurchaseBoostStartsItsTimerAndIsConsumed()
  {
    GameObjectSceneConnector scene = LogInToShop(60);
    string expiry = DateTime.Now.AddDays(7).ToString("o");
    // The PurchaseBoost reply carries a Gold boost with seven days left, and the boost expiry
    // asserted below comes from it.
    List<object> boosts = Script("PurchaseBoost", () => new { ShopBoosts = new { Data = new[] { new { Type = "Gold", RemainingDays = 7, expiryTime = expiry } } } });
    ShopMenuManager shop = OpenShop();
    shop.BoostsButtonPressed();
    BoostDetailsMenuManager details = Details<BoostDetailsMenuManager>(shop.BoostsView, cell => cell.GetComponent<BoostShopCell>().BuyPressed());

    details.BuyButtonPressed();
    EngineLoop.RunFrames(20);

    Assert.Contains("boost_pack_001", (string)((JsonObject)Assert.Single(boosts))["AppArgs"]);
    // 60 gems minus the boost's price of 50 leaves 10.
    Assert.Equal(10, Currency("GM"));
    Assert.Empty(Inventory());
    Assert.True(BoostsData.Instance.GetActiveBoostExpiry() > 0);
    Assert.NotNull(scene.RewardsMenu.GetComponentInChildren<BoostRewardScript>());
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
  }

  [Fact]
  public void ASubscriptionNeedsEnoughGemsThenRunsPurchaseSubscriptionAndIsConsumed()
  {
    GameObjectSceneConnector scene = LogInToShop(50);
    List<object> subscriptions = Script("PurchaseSubscription");
    ShopMenuManager shop = OpenShop();
    shop.SubscriptionsButtonPressed();
    SubscriptionDetailsMenuManager details = Details<SubscriptionDetailsMenuManager>(shop.SubsView, cell => cell.GetComponent<SubscriptionShopCell>().BuyPressed());

    details.BuyButtonPressed();
    // 50 gems is below the subscription's price of 80, so the purchase stops with NOT_ENOUGH_GEMS.
    EngineLoop.RunFrames(2);
    Assert.Equal(new[] { "*[NOT_ENOUGH_GEMS]" }, Errors(scene));
    scene.GetComponentInChildren<ErrorMenu>().ButtonPressed();
    PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayerId, "GM", 50);
    // Reloads the inventory so the client sees the 50 gems just added on the server, for a balance
    // of 100.
    AccountManager.Instance.GetCurrentInventory();
    EngineLoop.RunFrames(2);

    details.BuyButtonPressed();
    EngineLoop.RunFrames(20);

    Assert.Contains("boostsub_pack_001", (string)((JsonObject)Assert.Single(subscriptions))["AppArgs"]);
    // 100 minus 80 leaves 20 gems.
    Assert.Equal(20, Currency("GM"));
    Assert.Empty(Inventory());
    // "10" is the REWARD_COUNT in the subscription's custom data.
    Assert.Equal("10", scene.RewardsMenu.GetComponentInChildren<SubscriptionRewardScript>().RewardCountText.text);
    Assert.Empty(Errors(scene));
  }

  [Fact]
  public void TheStarterOfferForRealMoneyIsUnpaidAndStaysOpen()
  {
    LogInToShop(0);
    List<object> bought = Script("StarterOfferPurchased");
    GameObject popup = UnityEngine.Object.Instantiate(Prefab<SpecialOfferMenu>());
    MenuManager.Instance.AttachNewMenu(popup);
    SpecialOfferMenu offer = popup.GetComponent<SpecialOfferMenu>();
    offer.UpdateFields(GemData.Instance.GetGemShopOfferData());
    MenuManager.Instance.OpenPopup(popup.GetComponent<Animator>());

    // Fresh set UnityPurchasing.TestPays to false, so this real-money purchase is never paid.
    offer.ConfirmPressed();
    Assert.True(MenuManager.Instance.IsShowingPleaseWait);
    EngineLoop.RunFrames(10);

    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
    // Because payment never arrives, the popup stays current, StarterOfferPurchased is never run
    // and the balance stays at zero.
    Assert.Same(popup, MenuManager.Instance.GetCurrentPopup());
    Assert.Empty(bought);
    Assert.Equal(0, Currency("GM"));
  }
}
