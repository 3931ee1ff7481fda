using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Xunit;

public class MainMenuJobTests
{
  static object Reward(string currency, int change, int balance)
  {
    return new { VirtualCurrency = currency, BalanceChange = change, Balance = balance, BoostMultiplier = 1 };
  }

  // A day later: the daily update grants 10 gems (3rd day in a row) and 5 keys of a subscription;
  // a newer version is out; a news item carries 5 gems.
  [Fact]
  public void DailyLoginAndStartupPopupsRunToComplete()
  {
    Dictionary<string, object> newsRead = null;
    MainMenuScreen main = LandingScene.Load(player =>
    {
      DailyLoginData.Instance.LastUpdateTime -= 120f;
      PlayFabServer.SetCloudScript("CheckDailyUpdate", call =>
      {
        PlayFabServer.AddCurrency(player, "GM", 10);
        PlayFabServer.AddCurrency(player, "TK", 5);
        return new Dictionary<string, object>
        {
          ["VCGDailyReward"] = Reward("GM", 10, 10), ["LoginStreak"] = 3, ["VCKSubs"] = Reward("TK", 5, 5),
          ["Subscriptions"] = new[] { new { Type = "TK", Count = 5, RemainingDays = 6 } }
        };
      });
      PlayFabServer.SetCloudScript("NewsRead", call =>
      {
        newsRead = LandingScene.AppArgs(call);
        PlayFabServer.AddCurrency(player, "GM", 5);
        return new Dictionary<string, object> { ["VCGReward"] = Reward("GM", 5, 15) };
      });
      PlayFabServer.TitleData["VersionData"] = "{\"android\": {\"latestId\": \"1.1.0\", \"lastCriticalId\": \"1.0.0\", \"storeURL\": \"store\"}}";
      PlayFabServer.News.Add(new TitleNewsItem { NewsId = "n1", Timestamp = DateTime.UtcNow,
        Body = "{\"type\": \"simple\", \"bodyEN\": \"Hello\", \"newsRewardId\": \"r1\", \"rewardCount\": 5}" });
    });
    MainMenuOverlayController overlay = main.MainOverlay;

    NewVersionPopup version = LandingScene.Popup<NewVersionPopup>();
    Assert.Equal("1.1.0", version.Version.text);
    Assert.True(version.BackButton.activeSelf);
    Assert.True(PlayerDataGameTimestamps.Instance.ContainsKey("VersionPopupRequest"));
    Assert.Equal(0, GemData.Instance.Gems);
    version.BackPressed();

    DailyLoginPopup daily = LandingScene.Popup<DailyLoginPopup>();
    Assert.Equal("x10", daily.RewardCount.text);
    Assert.True(daily.RewardList[2].Tick.activeSelf);
    Assert.False(daily.RewardList[3].Tick.activeSelf);
    daily.ClaimPressed();
    Assert.Equal(1, LandingScene.TapRewards());

    SubscriptionPopup subscription = LandingScene.Popup<SubscriptionPopup>();
    Assert.Equal(10, GemData.Instance.Gems);
    Assert.True(subscription.KeyRewardObject.activeSelf);
    Assert.Equal("5", subscription.RewardCount.text);
    subscription.ClaimPressed();
    Assert.Equal(1, LandingScene.TapRewards());

    NewsPopupManager news = LandingScene.Popup<NewsPopupManager>();
    Assert.Equal("Hello", news.RewardBody.text);
    news.ClaimPressed();
    Assert.Equal(1, LandingScene.TapRewards());
    LandingScene.RunUntil(() => overlay.IsComplete);

    Assert.Equal("Complete", overlay.CurrentStateName);
    Assert.Equal("r1", newsRead["rewardId"]);
    EngineLoop.RunFrames(250);
    PlayFabServer.PlayerRecord record = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId);
    Assert.Contains("n1", record.UserData["NewsItemsViewed"].Value);
    Assert.Equal(15, record.Currency["GM"]);
    Assert.Equal(15, GemData.Instance.Gems);
    Assert.Equal(3, AccountUserData.Instance.dailyLoginStreak);
  }
}
