/*
 * Drives the loot, quest and in-game power features through their own handlers against the test
 * PlayFabServer. Each test seeds catalog items, currency, read-only data, title data or cloud
 * scripts before the game loads them. Then it presses buttons, runs frames and checks both the
 * game's data singletons and the server's player record. Cloud script handlers read the game's
 * arguments with LandingScene.AppArgs, so tests can check what was sent. Loot and quest tests
 * start from the Landing scene, while power tests build only the puzzle objects they need.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LootQuestJobTests
{
  /// <summary>
  /// Makes a loot item of class loot_class that costs cost in TK and has an empty CustomData
  /// object.
  /// </summary>
  static CatalogItem Loot(string id, uint cost)
  {
    return new CatalogItem { ItemId = id, ItemClass = "loot_class", DisplayName = id, CustomData = "{}",
      VirtualCurrencyPrices = new Dictionary<string, uint> { ["TK"] = cost } };
  }

  // Opens the loot menu from the main menu's button, as a player who owns loot_01 and 100 gems.
  static LootMenuManager OpenLootMenu(Action<string> seed)
  {
    // Three loot items go into the catalog, but the player owns only loot_01. The test's own seed
    // runs last, so it can add currency or cloud scripts on top.
    MainMenuScreen main = LandingScene.Load(player =>
    {
      foreach (CatalogItem loot in new[] { Loot("loot_01", 5), Loot("loot_14", 3), Loot("loot_15", 10) })
        PlayFabServer.Catalog.Add(loot);
      PlayFabServer.GrantItem(player, "loot_01");
      PlayFabServer.AddCurrency(player, "GM", 100);
      seed(player);
    });
    // The loot menu prefab gets a real LootCell prefab and tutorial prefab; Fill gives every other
    // reference a blank placeholder.
    main.LootButtonPressed(LandingScene.Prefab<LootMenuManager>("LootMenu", menu =>
    {
      menu.cellPrefab = LandingScene.Prefab<LootCell>("LootCell").GetComponent<LootCell>();
      menu.LootTutorialPrefab = LandingScene.Prefab<LootMenuHelp>("LootTutorial");
    }));
    EngineLoop.RunFrames(2);
    return LandingScene.MenuManager.GetCurrentMenu().GetComponent<LootMenuManager>();
  }

  [Fact]
  public void OpeningKeysShowsTheLootCardsAndUnlocksTheLoot()
  {
    int keysSent = 0;
    LootMenuManager menu = OpenLootMenu(player =>
    {
      // Five keys on the server make TokenData read 5 once the data is loaded, as checked below.
      PlayFabServer.AddCurrency(player, "TK", 5);
      // The handler spends the five keys, grants loot_14 and rewrites PlayerLootData. It returns
      // three results, the last for loot_99, which is not in the catalog.
      PlayFabServer.SetCloudScript("OpenTokens", call =>
      {
        keysSent = LandingScene.AppArgs<OpenTokensObject>(call).tokenCount;
        PlayFabServer.AddCurrency(player, "TK", -5);
        PlayFabServer.GrantItem(player, "loot_14");
        PlayFabServer.SetReadOnlyData(player, "PlayerLootData",
          "{\"loot_14\": {\"LootId\": \"loot_14\", \"Count\": 3}, \"loot_15\": {\"LootId\": \"loot_15\", \"Count\": 2}}");
        return new Dictionary<string, object>
        {
          ["NewTokenCount"] = 0,
          ["lootResult"] = new Dictionary<string, object>
          {
            ["0"] = new { LootId = "loot_14", Count = 3, Unlocked = true },
            ["1"] = new { LootId = "loot_15", Count = 2, Unlocked = false },
            ["2"] = new { LootId = "loot_99", Count = 1, Unlocked = false },
          }
        };
      });
    });
    // There is one cell for each of the three catalog loot items, whether the player owns it or
    // not.
    Assert.Equal(3, menu.tableView.transform.childCount);
    Assert.Equal(5, TokenData.Instance.Tokens);

    menu.OpenTokens();
    List<string> cards = new List<string>();
    // Each frame records every new "Show" animation state of the chest card, until the rewards
    // menu closes. The limit is 1200 frames because the card animations take many frames.
    LandingScene.RunUntil(() =>
    {
      LootRewardScript chest = RewardsController.RewardsMenu().GetComponentInChildren<LootRewardScript>();
      if (chest != null && chest.CurrentStateName.StartsWith("Show") && !cards.Contains(chest.CurrentStateName))
        cards.Add(chest.CurrentStateName);
      return !LandingScene.MenuManager.IsShowingRewards;
    }, 1200);

    Assert.Equal(5, keysSent);
    // Only two cards appear, one that unlocks and one that does not; the loot_99 result yields no
    // card.
    Assert.Equal(new[] { "ShowWillUnlock", "ShowWillNotUnlock" }, cards);
    Assert.Contains("loot_14", LootData.Instance.LootUnlocked);
    // The count 2 comes from the PlayerLootData the cloud script wrote, which the game loaded
    // after the call.
    Assert.Equal(2u, LootData.Instance.LootDataById("loot_15").collectedTokens);
    Assert.Equal(0, TokenData.Instance.Tokens);
  }

  [Fact]
  public void EarnKeysNeedsAReadyAdThenClaimsTheKeys()
  {
    List<string> claims = new List<string>();
    LootMenuManager menu = OpenLootMenu(player => PlayFabServer.SetCloudScript("ClaimAdvertisingReward", call =>
    {
      claims.Add(LandingScene.AppArgs<string>(call));
      PlayFabServer.AddCurrency(player, "TK", 10);
      return new Dictionary<string, object> { ["VCKReward"] = LandingScene.Granted("TK", 10, 10) };
    }));

    // No ad result is set yet, so pressing does nothing. No claim is sent, no please-wait is shown
    // and the ad button stays hidden.
    menu.EarnKeysPressed();
    EngineLoop.RunFrames(10);
    Assert.Empty(claims);
    Assert.False(LandingScene.MenuManager.IsShowingPleaseWait);
    Assert.False(menu.ViewAdButton.gameObject.activeSelf);

    // A finished test result makes an ad available, and two frames later the ad button shows.
    Advertisement.TestResult = ShowResult.Finished;
    EngineLoop.RunFrames(2);
    Assert.True(menu.ViewAdButton.gameObject.activeSelf);
    menu.EarnKeysPressed();
    // The claim's reward shows a single keys card, closed with one tap.
    Assert.Equal(1, LandingScene.TapRewards());
    EngineLoop.RunFrames(10);
    // The claim's argument names the reward kind "Keys".
    Assert.Equal(new[] { "Keys" }, claims);
    Assert.Equal(10, TokenData.Instance.Tokens);
  }

  /// <summary>
  /// Builds a title quest with tiers identical tiers, each with target 10, 5 gems and no keys; with
  /// tiers = 2 it holds two tier entries.
  /// </summary>
  static string Quest(string id, string type, int tiers)
  {
    string data = string.Join(", ", Array.ConvertAll(new int[tiers], t => "{\"Target\": 10, \"GemReward\": 5, \"TokenReward\": 0}"));
    return "{\"QuestId\": \"" + id + "\", \"Type\": \"" + type + "\", \"QuestData\": [" + data + "]}";
  }

  /// <summary>
  /// Builds a player's progress entry for a quest. Completion is always 10, and tiersDone becomes
  /// CurrentCompleted, which decides whether a progressive quest counts as completed.
  /// </summary>
  static string Progress(string id, bool daily, bool completed, bool claimed, int tiersDone = 0)
  {
    return "{\"QuestId\": \"" + id + "\", \"IsDaily\": " + (daily ? "true" : "false") + ", \"Completion\": 10, \"IsCompleted\": "
      + (completed ? "true" : "false") + ", \"IsClaimed\": " + (claimed ? "true" : "false") + ", \"CurrentCompleted\": " + tiersDone + "}";
  }

  /// <summary>
  /// Title quests go into title data and progress into the player's read-only data, the two sources
  /// GameQuestData combines.
  /// </summary>
  static void SetQuests(string player, string[] quests, string[] progress)
  {
    PlayFabServer.TitleData["TitleQuestDataV2"] = "{\"Quests\": [" + string.Join(", ", quests) + "]}";
    PlayFabServer.SetReadOnlyData(player, "PlayerQuestData", "{\"Data\": [" + string.Join(", ", progress) + "]}");
  }

  // Two completed quests: one claimed from its cell, then the rest with "claim all"; the server
  // marks them claimed and grants 5 gems each.
  [Fact]
  public void CompletedQuestsAreClaimedOneByOneAndAll()
  {
    List<string> claims = new List<string>();
    MainMenuScreen main = LandingScene.Load(player =>
    {
      PlayFabServer.AddCurrency(player, "GM", 100);
      // q1 and q2 are completed but unclaimed, and q3 is still open.
      string[] quests = { Quest("q1", "SlayMonsters", 1), Quest("q2", "PlayGames", 1), Quest("q3", "CastSpells", 1) };
      SetQuests(player, quests, new[] { Progress("q1", true, true, false), Progress("q2", true, true, false), Progress("q3", true, false, false) });
      PlayFabServer.SetCloudScript("ClaimCompletedQuest", call =>
      {
        string id = LandingScene.AppArgs<ClaimQuestRewardObject>(call).questId;
        claims.Add(id);
        bool all = id == "all";
        PlayFabServer.AddCurrency(player, "GM", 5);
        // The handler adds 5 gems on every call and marks q1 claimed every time, but marks q2
        // claimed only when the game sends "all".
        SetQuests(player, quests, new[] { Progress("q1", true, true, true), Progress("q2", true, true, all), Progress("q3", true, false, false) });
        return new Dictionary<string, object> { ["gemsReward"] = 5 };
      });
    });
    // The main menu first opens the Quests help popup, which must be closed and focus returned
    // before the quests button is pressed.
    PlayerHelpMenu hint = LandingScene.Popup<PlayerHelpMenu>();
    Assert.Equal("*[Quests]", hint.HeadingText.text);
    hint.MenuExit();
    LandingScene.RunUntil(() => main.HasFocus);
    main.QuestsButtonPressed(LandingScene.Prefab<QuestsMenuManager>("QuestsMenu",
      menu => menu.cellPrefab = LandingScene.Prefab<QuestCell>("QuestCell").GetComponent<QuestCell>()));
    EngineLoop.RunFrames(2);
    QuestsMenuManager quests = LandingScene.MenuManager.GetCurrentMenu().GetComponent<QuestsMenuManager>();
    Assert.True(quests.ClaimAllButton.activeSelf);
    // Two of the three quests are completed, counting claimed and unclaimed alike.
    Assert.Equal("*[QUESTS_COMPLETED]: 2/3", quests.QuestsCompletedText.text);

    QuestCell first = quests.tableView.GetComponentInChildren<QuestCell>();
    Assert.True(first.UnclaimedObject.activeSelf);
    first.ClaimPressed();
    EngineLoop.RunFrames(5);
    Assert.Equal(1, GameQuestData.Instance.CompletedUnclaimedQuestsCount);
    // The first claim adds 5 gems to the starting 100, giving 105, and leaves only q2 unclaimed.
    Assert.Equal(105, GemData.Instance.Gems);

    quests.ClaimAllClicked();
    EngineLoop.RunFrames(5);
    Assert.Equal(new[] { "q1", "all" }, claims);
    Assert.Equal(0, GameQuestData.Instance.CompletedUnclaimedQuestsCount);
    Assert.Equal(2, GameQuestData.Instance.CompletedClaimedQuestsCount);
    // The "all" claim adds another 5, giving 110.
    Assert.Equal(110, GemData.Instance.Gems);
    // The text stays 2/3 because claiming does not change how many quests are completed.
    Assert.Equal("*[QUESTS_COMPLETED]: 2/3", quests.QuestsCompletedText.text);
  }

  // Completed quests are claimable until claimed, whether daily or not; open quests are daily or
  // progressive, and a progressive quest with every tier done counts as completed; quests of an
  // unknown type or without title data are left out.
  [Fact]
  public void QuestBucketsFollowTitleAndPlayerData()
  {
    // Each quest lands in its own bucket. a is completed and unclaimed, b is claimed, and c is an
    // open daily. d has 2 of 2 tiers done, so it is a completed progressive quest. e has 1 of 2
    // tiers done, so it is an available progressive quest. f has the type Juggling and is dropped.
    // g has progress but no title quest and is dropped.
    LandingScene.Load(player => SetQuests(player,
      new[] { Quest("a", "SlayMonsters", 1), Quest("b", "PlayGames", 1), Quest("c", "CastSpells", 1),
        Quest("d", "CityLevel", 2), Quest("e", "DragonsSlayed", 2), Quest("f", "Juggling", 1) },
      new[] { Progress("a", true, true, false), Progress("b", false, true, true), Progress("c", true, false, false),
        Progress("d", false, false, false, 2), Progress("e", false, false, false, 1), Progress("f", true, true, false),
        Progress("g", true, true, false) }));
    GameQuestData data = GameQuestData.Instance;

    Assert.Equal("a", data.GetCompletedUnclaimedQuestAtIndex(0).QuestId);
    Assert.Equal(1, data.CompletedUnclaimedQuestsCount);
    Assert.Equal("b", data.GetCompletedClaimedQuestAtIndex(0).QuestId);
    Assert.Equal(1, data.CompletedClaimedQuestsCount);
    Assert.Equal("c", data.GetAvailableDailyQuestAtIndex(0).QuestId);
    Assert.Equal(1, data.AvailableDailyQuestsCount);
    Assert.Equal("d", data.GetCompletedProgressiveQuestAtIndex(0).QuestId);
    Assert.Equal(1, data.CompletedProgressiveQuestsCount);
    Assert.Equal("e", data.GetAvailableProgressiveQuestAtIndex(0).QuestId);
    Assert.Equal(1, data.AvailableProgressiveQuestsCount);
  }

  // The puzzle scene's objects the in-game loot powers touch (the rest of that scene is left out),
  // for a player who owns the given loot and 100 gems.
  static PowerLootController GameLoot(params CatalogItem[] items)
  {
    TestEngine.StartLoggedIn();
    string player = PlayFabServer.CurrentPlayerId;
    PlayFabServer.Catalog.AddRange(items);
    // Only loot-class items are granted, so stones stay in the catalog without being owned.
    foreach (CatalogItem item in items)
      if (item.ItemClass == "loot_class")
        PlayFabServer.GrantItem(player, item.ItemId);
    PlayFabServer.AddCurrency(player, "GM", 100);
    // Reload makes the game read the seeded inventory, currency and catalog before the power
    // objects are built.
    LandingScene.Reload();
    LandingScene.Scene<SoundManager>("SoundManager");
    LandingScene.Scene<GameDebugController>("GameDebugController");
    LandingScene.Scene<ImageContainerManager>("ImageContainerManager");
    LandingScene.Scene<GameSoundController>("GameSoundController");
    LandingScene.Scene<GameBoardOverlayController>("GameBoardOverlay");
    LandingScene.Scene<CelIndicatorController>("CelIndicator",
      c => c.LootActivatePrefab = LandingScene.Prefab<LootActivateController>("LootActivate"));
    PowerLootController powers = LandingScene.Scene<PowerLootController>("PowerLoot", p =>
    {
      p.PowerTome = LandingScene.Child(p, "Tome", typeof(BoxCollider2D)).AddComponent<PowerContainerController>();
      p.PowerPotion = LandingScene.Child(p, "Potion", typeof(BoxCollider2D)).AddComponent<PowerContainerController>();
      p.PhilosophersStone = LandingScene.Child(p, "Stone", typeof(BoxCollider2D)).AddComponent<PowerContainerController>();
    });
    EngineLoop.RunFrames(2);
    // InitLootPower runs after two frames of the new objects, and the 150 frames after it let its
    // work finish before the test inspects the containers.
    powers.InitLootPower();
    EngineLoop.RunFrames(150);
    return powers;
  }

  /// <summary>
  /// Sends the mouse messages by name, in the order a click would deliver them.
  /// </summary>
  static void TapPower(PowerContainerController power)
  {
    power.SendMessage("OnMouseDown");
    power.SendMessage("OnMouseUp");
  }

  // A kept spell fills the tome and a kept ability the potion; a tap on a filled one uses it, a
  // tap on an empty one does nothing.
  [Fact]
  public void TomeAndPotionKeepAPowerUntilTapped()
  {
    // With loot_14 and loot_15 owned, the tome and potion start out empty, while the stone shows
    // no empty state.
    PowerLootController powers = GameLoot(Loot("loot_14", 3), Loot("loot_15", 10));
    List<string> used = new List<string>();
    powers.PowerTomeActivatedEvent += () => used.Add("tome " + powers.KeptSpell);
    powers.PowerPotionActivatedEvent += () => used.Add("potion " + powers.KeptAbility);
    Assert.True(powers.PowerTome.ItemUnfilledObject.activeSelf);
    Assert.True(powers.PowerPotion.ItemUnfilledObject.activeSelf);
    Assert.False(powers.PhilosophersStone.ItemUnfilledObject.activeSelf);
    // Tapping the empty tome must raise no event, as the final list shows.
    TapPower(powers.PowerTome);

    powers.ActivatePowerTome("Bolto");
    powers.ActivatePowerPotion("Ivee");
    Assert.Equal("Bolto", powers.SpellText.text);
    Assert.True(powers.PowerTome.ItemFilledObject.activeSelf);
    TapPower(powers.PowerTome);
    TapPower(powers.PowerPotion);
    powers.ClearPowerTome();
    // The tome was cleared, so this tap raises nothing, and KeptSpell is left empty.
    TapPower(powers.PowerTome);

    Assert.Equal(new[] { "tome Bolto", "potion Ivee" }, used);
    Assert.Equal(string.Empty, powers.KeptSpell);
    Assert.True(powers.PowerTome.ItemUnfilledObject.activeSelf);
  }

  /// <summary>
  /// Makes a stone of class stone_class with a single use, its level in CustomData and a price in
  /// GM.
  /// </summary>
  static CatalogItem Stone(string id, uint level, uint price)
  {
    return new CatalogItem { ItemId = id, ItemClass = "stone_class", DisplayName = id, CustomData = "{\"LEVEL\": \"" + level + "\"}",
      Consumable = new CatalogItemConsumableInfo { UsageCount = 1 }, VirtualCurrencyPrices = new Dictionary<string, uint> { ["GM"] = price } };
  }

  // The first stone of a game is free; the next ones are bought at the price of their level (the
  // top level's price beyond it) and used up at once.
  [Fact]
  public void PhilosophersStoneIsFreeOnceThenBoughtAndConsumed()
  {
    // The first stone costs 0, after which stoneCost becomes 10, the level 1 price. The second
    // stone costs 10, and stoneCost becomes 30, the level 2 price. The third stone also costs 30,
    // because level 3 falls back to the top price. This leaves 100 − 10 − 30 = 60 gems.
    PowerLootController powers = GameLoot(Loot("loot_16", 20), Stone("stone_1", 1, 10), Stone("stone_2", 2, 30));
    List<bool> results = new List<bool>();
    Assert.True(powers.StoneAvailable);
    Assert.Equal(0u, powers.stoneCost);

    powers.DoPhilosophersStonePurchase(results.Add);
    Assert.Equal(10u, powers.stoneCost);
    powers.DoPhilosophersStonePurchase(results.Add);
    EngineLoop.RunFrames(10);
    Assert.Equal(30u, powers.stoneCost);
    powers.DoPhilosophersStonePurchase(results.Add);
    EngineLoop.RunFrames(10);

    Assert.Equal(new[] { true, true, true }, results);
    Assert.Equal(30u, powers.stoneCost);
    PlayFabServer.PlayerRecord record = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId);
    Assert.Equal(60, record.Currency["GM"]);
    // Each bought stone is used up at once, so none remain in the inventory.
    Assert.DoesNotContain(record.Inventory, i => i.ItemClass == "stone_class");
    Assert.Equal(60, GemData.Instance.Gems);
  }
}
