/*
 * Drives the main menu through LandingScene. Its Load callback seeds a simulated PlayFab server
 * before the scene starts, with cloud scripts, title data, catalog, news and read-only data. The
 * tests then check what the startup overlay and hero selection do with that data. The first test
 * walks the popups in turn and claims each reward. Pass instead closes each focused popup by
 * message until the overlay reports IsComplete, and returns their type names, so the second test
 * can compare popup lists across repeated passes after moving stored timestamps. HeroMenu and Tap
 * build a three-hero catalog and select an entry by EntryId.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class MainMenuJobTests
{
  // A day later: the daily update grants 10 gems (3rd day in a row) and 5 keys of a subscription;
  // a newer version is out; a news item carries 5 gems.
  [Fact]
  public void DailyLoginAndStartupPopupsRunToComplete()
  {
    // Filled by the NewsRead cloud script so the arguments the game sent can be checked after the
    // overlay completes; it stays null if the script is never called.
    Dictionary<string, object> newsRead = null;
    MainMenuScreen main = LandingScene.Load(player =>
    {
      // Moves the stored last update time back so the daily update check is due when the scene
      // loads.
      DailyLoginData.Instance.LastUpdateTime -= 120f;
      PlayFabServer.SetCloudScript("CheckDailyUpdate", call =>
      {
        // The script adds the currency on the server and also reports it. These 10 gems plus the 5
        // from the news give the 15 checked at the end.
        PlayFabServer.AddCurrency(player, "GM", 10);
        PlayFabServer.AddCurrency(player, "TK", 5);
        // LoginStreak 3 is what dailyLoginStreak must hold at the end, and the subscription entry
        // is what the subscription popup shows as 5 keys.
        return new Dictionary<string, object>
        {
          ["VCGDailyReward"] = LandingScene.Granted("GM", 10, 10), ["LoginStreak"] = 3, ["VCKSubs"] = LandingScene.Granted("TK", 5, 5),
          ["Subscriptions"] = new[] { new { Type = "TK", Count = 5, RemainingDays = 6 } }
        };
      });
      PlayFabServer.SetCloudScript("NewsRead", call =>
      {
        newsRead = LandingScene.AppArgs<Dictionary<string, object>>(call);
        PlayFabServer.AddCurrency(player, "GM", 5);
        return new Dictionary<string, object> { ["VCGReward"] = LandingScene.Granted("GM", 5, 15) };
      });
      // latestId is newer than lastCriticalId; the test expects a dismissable popup (back button
      // active) that stamps VersionPopupRequest.
      PlayFabServer.TitleData["VersionData"] = "{\"android\": {\"latestId\": \"1.1.0\", \"lastCriticalId\": \"1.0.0\", \"storeURL\": \"store\"}}";
      // The body's newsRewardId r1 must reach NewsRead as rewardId, and its rewardCount 5 matches
      // the gems the script grants.
      PlayFabServer.News.Add(new TitleNewsItem { NewsId = "n1", Timestamp = DateTime.UtcNow,
        Body = "{\"type\": \"simple\", \"bodyEN\": \"Hello\", \"newsRewardId\": \"r1\", \"rewardCount\": 5}" });
    });
    MainMenuOverlayController overlay = main.MainOverlay;

    // Popup order is fixed: version, then daily login, subscription and news; each Popup call
    // expects the next one to be in front.
    NewVersionPopup version = LandingScene.Popup<NewVersionPopup>();
    Assert.Equal("1.1.0", version.Version.text);
    Assert.True(version.BackButton.activeSelf);
    Assert.True(PlayerDataGameTimestamps.Instance.ContainsKey("VersionPopupRequest"));
    Assert.Equal(0, GemData.Instance.Gems); // the daily gems show once claimed
    version.BackPressed();

    DailyLoginPopup daily = LandingScene.Popup<DailyLoginPopup>();
    Assert.Equal("x10", daily.RewardCount.text);
    // RewardList is zero-based, so on a 3-day streak index 2 (the third day) is ticked and index 3
    // is not yet.
    Assert.True(daily.RewardList[2].Tick.activeSelf);
    Assert.False(daily.RewardList[3].Tick.activeSelf);
    daily.ClaimPressed();
    // Each claim is expected to leave exactly one reward to tap through before the next popup
    // appears.
    Assert.Equal(1, LandingScene.TapRewards());

    SubscriptionPopup subscription = LandingScene.Popup<SubscriptionPopup>();
    // Only after the daily claim does the local gem balance show the 10 gems.
    Assert.Equal(10, GemData.Instance.Gems);
    Assert.True(subscription.KeyRewardObject.activeSelf);
    Assert.Equal("5", subscription.RewardCount.text);
    subscription.ClaimPressed();
    Assert.Equal(1, LandingScene.TapRewards());

    NewsPopupManager news = LandingScene.Popup<NewsPopupManager>();
    Assert.Equal("Hello", news.RewardBody.text);
    news.ClaimPressed();
    Assert.Equal(1, LandingScene.TapRewards());
    // The news popup is the last one, but the overlay still needs frames to reach its Complete
    // state.
    LandingScene.RunUntil(() => overlay.IsComplete);

    Assert.Equal("Complete", overlay.CurrentStateName);
    Assert.Equal("r1", newsRead["rewardId"]);
    // Gives pending server writes time to land before the player record is read.
    EngineLoop.RunFrames(250);
    PlayFabServer.PlayerRecord record = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId);
    Assert.Contains("n1", record.UserData["NewsItemsViewed"].Value);
    Assert.Equal(15, GemData.Instance.Gems);
    Assert.Equal(3, AccountUserData.Instance.dailyLoginStreak);
    // The news ends the pass: the gem shop hint (under 51 gems) waits for the next one.
    Assert.False(UserNotificationData.Instance.GetEntry("GemShopNotify"));
  }

  /// <summary>
  /// Serialized hero progress in which only the level varies; the rating popup is expected from
  /// level 5.
  /// </summary>
  static string Level(int level)
  {
    return "{\"CurrentXP\": 0, \"Level\": " + level + ", \"Bonus\": 0, \"PreviousXP\": 0, \"NextXP\": 100}";
  }

  // Runs the startup checks (again, if restart) to Complete, closing each popup with its back or
  // close button; returns the popups shown.
  static List<string> Pass(MainMenuOverlayController overlay, bool restart = true)
  {
    List<string> shown = new List<string>();
    // Passing false keeps the check that the scene load already started, as the first pass of a
    // test needs.
    if (restart)
      overlay.BeginCheck();
    LandingScene.RunUntil(() =>
    {
      GameObject popup = LandingScene.MenuManager.GetCurrentPopup();
      // Only a popup that has focus is recorded and closed, so one that is still opening is left
      // until it can take input.
      if (popup != null && popup.GetComponent<MenuScreen>().HasFocus)
      {
        shown.Add(popup.GetComponent<MenuScreen>().GetType().Name);
        // Popups close through either BackPressed or ClosePressed; DontRequireReceiver makes the
        // absent handler a no-op rather than an error.
        popup.SendMessage("BackPressed", SendMessageOptions.DontRequireReceiver);
        popup.SendMessage("ClosePressed", SendMessageOptions.DontRequireReceiver);
      }
      return overlay.IsComplete;
    });
    // Fails the test if the wait ended without the overlay completing.
    Assert.True(overlay.IsComplete);
    return shown;
  }

  static string Stamp(double hours)
  {
    // Local time offset by the given hours in the sortable "s" format, quoted to drop into JSON;
    // Stamp(-48) is two days ago.
    return "\"" + DateTime.Now.AddHours(hours).ToString("s") + "\"";
  }

  // The starter offer is shown once and ends its pass; a newer version is asked for at most once a
  // day, the rating at most every 96 hours after a "later", and only from level 5 on.
  [Fact]
  public void StartupPopupsKeepTheirOrderHoursAndLevel()
  {
    PlayerDataGameTimestamps stamps = null;
    MainMenuScreen main = LandingScene.Load(player =>
    {
      stamps = PlayerDataGameTimestamps.Instance;
      PlayFabServer.SetReadOnlyData(player, "PlayerHeroData", Level(5));
      // Marks the hint notifications done so that no hint popup joins the passes.
      PlayFabServer.FindPlayer(player).UserData["GameNotifications"] = new UserDataRecord { Value = "{\"Data\": [" +
        "{\"Name\": \"GemShopNotify\", \"Done\": true}, {\"Name\": \"RegistrationNotify\", \"Done\": true}, " +
        "{\"Name\": \"LootNotify\", \"Done\": true}, {\"Name\": \"ScrollsNotify\", \"Done\": true}]}" };
      PlayFabServer.TitleData["VersionData"] = "{\"android\": {\"latestId\": \"1.0.1\", \"lastCriticalId\": \"1.0.0\"}}";
      PlayFabServer.Catalog.Add(new CatalogItem { ItemId = "offer_pack_001", ItemClass = "offer_pack", DisplayName = "Offer",
        CustomData = "{\"Bonus\": \"0\", \"SaleItem\": \"false\"}", VirtualCurrencyPrices = new Dictionary<string, uint> { ["RM"] = 199 },
        Bundle = new CatalogItemBundleInfo { BundledVirtualCurrencies = new Dictionary<string, uint> { ["GM"] = 500 } } });
      // An active starter offer whose next showing was an hour ago and whose expiry is a day
      // ahead, so it is due in the first pass.
      PlayFabServer.SetReadOnlyData(player, "StarterOfferData", "{\"InitTimestamp\": " + Stamp(-48) + ", \"LoginTimestamp\": "
        + Stamp(0) + ", \"NextTimestamp\": " + Stamp(-1) + ", \"ExpiryTimestamp\": " + Stamp(24) + ", \"IsActive\": true}");
      // At 23 hours the version popup is within its one-day gap. At 97 hours the 96-hour rating
      // gap has passed, yet the starter offer ends the first pass before the rating can show.
      stamps.SetTimestamp("VersionPopupRequest", DateTime.Now.AddHours(-23));
      stamps.SetTimestamp("RateTheAppRequest", DateTime.Now.AddHours(-97));
    });
    MainMenuOverlayController overlay = main.MainOverlay;
    Assert.Equal(new[] { "SpecialOfferMenu" }, Pass(overlay, false));

    // At 95 hours the rating is inside its 96-hour gap, and the version stamp is still recent, so
    // the second pass shows nothing.
    stamps.SetTimestamp("RateTheAppRequest", DateTime.Now.AddHours(-95));
    Assert.Empty(Pass(overlay));

    stamps.SetTimestamp("VersionPopupRequest", DateTime.Now.AddHours(-25));
    stamps.SetTimestamp("RateTheAppRequest", DateTime.Now.AddHours(-97));
    // Both are due now and appear in this order; showing them resets each stamp to the present.
    Assert.Equal(new[] { "NewVersionPopup", "RateThisAppRequest" }, Pass(overlay));
    Assert.True(stamps.GetTimestamp("VersionPopupRequest") > DateTime.Now.AddMinutes(-1));
    Assert.True(stamps.GetTimestamp("RateTheAppRequest") > DateTime.Now.AddMinutes(-1));

    // At level 4 the rating is not offered even though its 97-hour gap has passed.
    PlayFabServer.SetReadOnlyData(PlayFabServer.CurrentPlayerId, "PlayerHeroData", Level(4));
    bool loaded = false;
    // Waits for the read-only data fetch to report back before the next pass.
    AccountManager.Instance.GetUserReadOnlyData(result => loaded = result);
    LandingScene.RunUntil(() => loaded);
    stamps.SetTimestamp("RateTheAppRequest", DateTime.Now.AddHours(-97));
    Assert.Empty(Pass(overlay));
  }

  static CatalogItem Hero(string id, string name, int order, string currency, uint price)
  {
    // HERO_BONUS is five times the order, so Blayde at order 2 gets 10, which the details popup
    // shows as +10%.
    return new CatalogItem
    {
      ItemId = id, ItemClass = "hero_class", DisplayName = name,
      VirtualCurrencyPrices = new Dictionary<string, uint> { [currency] = price },
      CustomData = "{\"HERO_BONUS\": \"" + order * 5 + "\", \"LEVEL_UNLOCK\": \"0\", \"ORDER\": \"" + order + "\", \"LOCAL_NAME\": \"[" + name + "]\"}"
    };
  }

  // Ivee (free), Blayde (owned), Sparklez (real money); 100 gems so that no hint covers the menu.
  static MainMenuScreen HeroMenu()
  {
    return LandingScene.Load(player =>
    {
      PlayFabServer.Catalog.Add(Hero("hero_01", "Ivee", 1, "GM", 0));
      PlayFabServer.Catalog.Add(Hero("hero_02", "Blayde", 2, "GM", 200));
      PlayFabServer.Catalog.Add(Hero("hero_109", "Sparklez", 3, "RM", 299));
      PlayFabServer.GrantItem(player, "hero_02");
      PlayFabServer.AddCurrency(player, "GM", 100);
    });
  }

  static void Tap(MainMenuScreen main, int entryId)
  {
    // The tests tap entry 1 to get Blayde and entry -1 to get Sparklez.
    MainHeroSelectionItem item = main.HeroSelectionController.HeroEntries.Find(e => e.EntryId == entryId);
    item.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
    // Runs frames after the pointer release so the selection shows before buttons are read.
    EngineLoop.RunFrames(40);
  }

  [Fact]
  public void SelectedHeroShowsItsDetailsAndPlaysIt()
  {
    MainMenuScreen main = HeroMenu();
    Assert.True(main.HasFocus);
    Tap(main, 1);

    main.HeroInfoPressed();
    HeroDetailsMenuManager details = LandingScene.Popup<HeroDetailsMenuManager>();
    Assert.Equal("*[Blayde]", details.HeroName.text);
    Assert.StartsWith("+10% ", details.HeroScoreBonus.text);
    details.CloseHeroDetails();
    Assert.True(main.HeroSelectionController.PlayButton.activeSelf);

    main.HeroSelectionController.PlayPressed();
    Assert.Equal("Blayde", HeroData.Instance.CurrentHeroName);
    Assert.Equal(GameController.GamePlayType.Normal, GameController.Instance.GameType);
    Assert.Equal("BuilderGame", GameSceneManager.SceneToLoad);
    LandingScene.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BuilderGame");
    // Frames for the saved currentHeroName to reach the server record.
    EngineLoop.RunFrames(250);
    Assert.Equal("Blayde", PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId).UserData["currentHeroName"].Value);
  }

  [Fact]
  public void RealMoneyHeroUnpaidGrantsNothing()
  {
    MainMenuScreen main = HeroMenu();
    Tap(main, -1);
    MainHeroSelectionController heroes = main.HeroSelectionController;
    Assert.True(heroes.PurchaseRMButton.activeSelf);
    Assert.False(heroes.PlayButton.activeSelf);

    // Opens the real-money details menu, which is current two frames later.
    heroes.PurchasePressed();
    EngineLoop.RunFrames(2);
    HeroRMDetailsMenu menu = LandingScene.MenuManager.GetCurrentMenu().GetComponent<HeroRMDetailsMenu>();
    List<string> store = new List<string>();
    // Subscribed before the purchase so that the single result (unpaid, hero_109) is caught.
    PurchaseManager.Instance.purchaseItemResultEvent += (paid, id) => store.Add(paid + " " + id);
    menu.PurchasePressed();
    EngineLoop.RunFrames(30);

    Assert.Equal(new[] { "False hero_109" }, store);
    // After an unpaid result the details menu stays current, no wait overlay remains, no reward is
    // queued, and the hero stays locked and out of the inventory.
    Assert.Same(menu.gameObject, LandingScene.MenuManager.GetCurrentMenu());
    Assert.False(LandingScene.MenuManager.IsShowingPleaseWait);
    Assert.False(RewardsController.Instance.HasRewards);
    Assert.True(HeroData.Instance.HeroDataWithName("Sparklez").locked);
    Assert.DoesNotContain(PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId).Inventory, i => i.ItemId == "hero_109");
  }

  // Heroes numbered above 8 always wait for their unlock level; the others only while the server
  // keeps LevelLockHeroes in the player's read-only data (a new player has none).
  [Fact]
  public void HeroesAboveEightWaitForTheirUnlockLevel()
  {
    LandingScene.Load(player =>
    {
      PlayFabServer.Catalog.Add(Hero("hero_01", "Ivee", 1, "GM", 0));
      // Ids 8 and 9 also become their order numbers through int.Parse.
      foreach (string id in new[] { "8", "9" })
      {
        CatalogItem hero = Hero(id, "Hero" + id, int.Parse(id), "GM", 100);
        // Hero writes LEVEL_UNLOCK 0; the replace raises it to 5 for these two.
        hero.CustomData = hero.CustomData.Replace("\"LEVEL_UNLOCK\": \"0\"", "\"LEVEL_UNLOCK\": \"5\"");
        PlayFabServer.Catalog.Add(hero);
      }
      PlayFabServer.SetReadOnlyData(player, "PlayerHeroData", Level(2));
    });
    // At level 2 with no LevelLockHeroes, hero 8 is available and hero 9, numbered above eight, is
    // not.
    Assert.True(HeroData.Instance.HeroDataWithName("Hero8").available);
    Assert.False(HeroData.Instance.HeroDataWithName("Hero9").available);

    PlayFabServer.SetReadOnlyData(PlayFabServer.CurrentPlayerId, "PlayerHeroData", Level(5));
    // The reload rereads PlayerHeroData, and at level 5 hero 9 becomes available.
    LandingScene.Reload();
    Assert.True(HeroData.Instance.HeroDataWithName("Hero9").available);
  }
}
