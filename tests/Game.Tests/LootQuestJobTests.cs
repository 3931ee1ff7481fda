using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LootQuestJobTests
{
  static object Reward(string currency, int change, int balance)
  {
    return new { VirtualCurrency = currency, BalanceChange = change, Balance = balance, BoostMultiplier = 1 };
  }

  static CatalogItem Loot(string id, uint cost)
  {
    return new CatalogItem { ItemId = id, ItemClass = "loot_class", DisplayName = id, CustomData = "{}",
      VirtualCurrencyPrices = new Dictionary<string, uint> { ["TK"] = cost } };
  }

  // Opens the loot menu from the main menu's button, as a player who owns loot_01 and 100 gems.
  static LootMenuManager OpenLootMenu(Action<string> seed)
  {
    MainMenuScreen main = LandingScene.Load(player =>
    {
      foreach (CatalogItem loot in new[] { Loot("loot_01", 5), Loot("loot_14", 3), Loot("loot_15", 10) })
        PlayFabServer.Catalog.Add(loot);
      PlayFabServer.GrantItem(player, "loot_01");
      PlayFabServer.AddCurrency(player, "GM", 100);
      seed(player);
    });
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
      PlayFabServer.AddCurrency(player, "TK", 5);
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
    Assert.Equal(3, menu.tableView.transform.childCount);
    Assert.Equal(5, TokenData.Instance.Tokens);

    menu.OpenTokens();
    List<string> cards = new List<string>();
    LandingScene.RunUntil(() =>
    {
      LootRewardScript chest = RewardsController.RewardsMenu().GetComponentInChildren<LootRewardScript>();
      if (chest != null && chest.CurrentStateName.StartsWith("Show") && !cards.Contains(chest.CurrentStateName))
        cards.Add(chest.CurrentStateName);
      return !LandingScene.MenuManager.IsShowingRewards;
    }, 1200);

    Assert.Equal(5, keysSent);
    Assert.Equal(new[] { "ShowWillUnlock", "ShowWillNotUnlock" }, cards);
    Assert.Contains("loot_14", LootData.Instance.LootUnlocked);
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
      return new Dictionary<string, object> { ["VCKReward"] = Reward("TK", 10, 10) };
    }));

    menu.EarnKeysPressed();
    EngineLoop.RunFrames(10);
    Assert.Empty(claims);
    Assert.False(LandingScene.MenuManager.IsShowingPleaseWait);
    Assert.False(menu.ViewAdButton.gameObject.activeSelf);

    Advertisement.TestResult = ShowResult.Finished;
    EngineLoop.RunFrames(2);
    Assert.True(menu.ViewAdButton.gameObject.activeSelf);
    menu.EarnKeysPressed();
    Assert.Equal(1, LandingScene.TapRewards());
    EngineLoop.RunFrames(10);
    Assert.Equal(new[] { "Keys" }, claims);
    Assert.Equal(10, TokenData.Instance.Tokens);
  }
}
