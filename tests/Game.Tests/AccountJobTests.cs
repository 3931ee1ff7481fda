using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountJobTests
{
  [Fact]
  public void DeviceLoginCreatesThePlayerAndTheSameFolderLogsItInAgain()
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    Assert.NotNull(id);
    Assert.Equal(id, PlayFabAccountManager.Instance.playFabId);
    Assert.Equal(id, AccountData.Instance.AccountId.Value);
    Assert.True(PlayFabAccountManager.NewlyCreated);
    Assert.Equal(AccountLoginController.LoginType.DeviceLogin, AccountLoginController.Instance._LoginType);
    Assert.Equal(SystemInfo.deviceUniqueIdentifier, PlayFabServer.FindPlayer(id).AndroidDeviceId);
    Assert.Equal("1.0.0", AccountData.Instance.AppInfo.latestId);
    Assert.True(AccountData.Instance.HasLatestCriticalVersion);
    Assert.True(AccountManager.Instance.GameSystemActive("RateApp"));
    Assert.True(AccountManager.IsLoggedIn);
    Assert.Equal(SceneList.Scenes.BuilderGame.ToString(), SceneManager.GetActiveScene().name);

    AccountScene.Restart();

    Assert.Equal(id, PlayFabServer.CurrentPlayerId);
    Assert.Equal(id, PlayFabAccountManager.Instance.playFabId);
    Assert.False(PlayFabAccountManager.NewlyCreated);
    Assert.Single(PlayFabServer.Players);
  }

  [Fact]
  public void RegisteringAnEmailGivesAUniqueUsernameAndAFriendRequestGroup()
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    PlayFabServer.AddPlayer("AnnLee", "Someone");
    PlayFabServer.FindPlayer(id).DisplayName = "Ann Lee!";
    AccountManager.Instance.GetAccountInfo();
    List<Dictionary<string, string>> saved = AccountScene.Record("SaveUniqueUsername");
    AccountScene.BuildLanding();
    RegistrationMenuManager menu = AccountScene.Open<RegistrationMenuManager>(true);
    AccountScene.Type(menu.inputEmail, "ann@example.com");

    menu.OnConfirmPressed();
    EngineLoop.RunFrames(30);

    PlayFabServer.PlayerRecord player = PlayFabServer.FindPlayer(id);
    Assert.Equal("AnnLee1", player.Username);
    Assert.Equal("ann@example.com", player.Email);
    Assert.Equal(AccountData.Instance.UserInfo.LinkPassword, player.Password);
    Assert.Equal(AccountData.LinkPasswordLength, player.Password.Length);
    Assert.Equal("AnnLee1", AccountData.Instance.UserInfo.UniqueUserName);
    Assert.True(AccountData.Instance.HasValidEmail());
    Assert.Contains(id, PlayFabServer.SharedGroups["AnnLee1_FriendRequests"].Members);
    Assert.Equal("AnnLee1", Assert.Single(saved)["UniqueUsername"]);
    Assert.Equal(player.Password, saved[0]["UniquePassword"]);
    Assert.True(RewardsController.Instance.HasRewards);
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
  }

  // Another player of the title who registered an email and password earlier.
  static string EmailPlayer(string email, string password)
  {
    string id = PlayFabServer.AddPlayer("Bea", "Bea");
    PlayFabServer.FindPlayer(id).Email = email;
    PlayFabServer.FindPlayer(id).Password = password;
    PlayFabServer.Save();
    return id;
  }

  [Fact]
  public void LinkingTheDeviceToAnEmailLogsThatAccountInAndSavesTheLogin()
  {
    TestEngine.StartLoggedIn();
    string bea = EmailPlayer("bea@example.com", "secret99");
    AccountScene.BuildLanding();
    LinkAccountMenuManager menu = AccountScene.Open<LinkAccountMenuManager>();
    AccountScene.Type(menu.newEmail, "bea@example.com");
    AccountScene.Type(menu.newPassword, "secret99");

    menu.LinkButtonPressed();
    EngineLoop.RunFrames(5);

    Assert.Equal(bea, PlayFabServer.CurrentPlayerId);
    Assert.Equal(bea, PlayFabAccountManager.Instance.playFabId);
    Assert.Equal(AccountLoginController.LoginType.EmailLogin, AccountLoginController.Instance._LoginType);
    Assert.Equal("bea@example.com", LocalUserData.Instance.GetEmail());
    Assert.Equal("secret99", LocalUserData.Instance.GetPassword());
    Assert.Equal("bea@example.com", menu.userEmail.text);
    Assert.True(menu.RegisteredObject.activeSelf);
    Assert.True(RewardsController.Instance.HasRewards);
  }

  [Fact]
  public void TheEmpireNameTakenByAnotherPlayerGetsASuffix()
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    PlayFabServer.AddPlayer("someone", "Ann");
    AccountScene.BuildLanding();
    EmpireMenuManager menu = AccountScene.Open<EmpireMenuManager>();
    AccountScene.Type(menu.inputName, "Ann");

    menu.OnNameButtonPressed();
    AccountScene.RunUntil(() => PlayFabServer.FindPlayer(id).UserData.ContainsKey(AccountData.kUserDisplayNameKey));

    Assert.Equal("Ann1", PlayFabServer.FindPlayer(id).DisplayName);
    Assert.Equal("Ann1", AccountData.Instance.ServerAccount.DisplayName);
    Assert.Equal("Ann", AccountData.Instance.UserInfo.DisplayName);
    Assert.Equal("Ann", PlayFabServer.FindPlayer(id).UserData[AccountData.kUserDisplayNameKey].Value);
    Assert.Equal(".Ann1", menu.userAccountCode.text);
    Assert.True(RewardsController.Instance.HasRewards);
  }

  [Fact]
  public void ASavedEmailAndPasswordLogInWithEmail()
  {
    TestEngine.StartLoggedIn();
    string bea = EmailPlayer("bea@example.com", "secret99");
    LocalUserData.Instance.SetEmail("bea@example.com");
    LocalUserData.Instance.SetPassword("secret99");
    EngineLoop.RunFrame();

    AccountScene.Restart();

    Assert.Equal(bea, PlayFabServer.CurrentPlayerId);
    Assert.Equal(bea, AccountData.Instance.AccountId.Value);
    Assert.Equal("bea@example.com", AccountData.Instance.ServerAccount.Email);
    Assert.Equal(AccountLoginController.LoginType.EmailLogin, AccountLoginController.Instance._LoginType);
    Assert.True(AccountManager.IsLoggedIn);
  }

  [Fact]
  public void AWrongSavedPasswordReportsTheErrorAndRetries()
  {
    TestEngine.StartLoggedIn();
    EmailPlayer("bea@example.com", "secret99");
    LocalUserData.Instance.SetEmail("bea@example.com");
    LocalUserData.Instance.SetPassword("wrong");
    EngineLoop.RunFrame();
    int errors = 0;

    AccountScene.Restart(() =>
    {
      AccountScene.BuildLanding();
      AccountLoginController.loginErrorEvent += () => errors++;
    }, 200);

    Assert.Null(PlayFabServer.CurrentPlayerId);
    Assert.False(AccountLoginController.Instance.IsLoggedIn);
    Assert.Equal(SceneList.Scenes.Loading.ToString(), SceneManager.GetActiveScene().name);
    Assert.Equal(PlayFabErrorCode.InvalidEmailOrPassword, PlayFabAccountManager.LastPlayFabError.Error);
    Assert.True(ErrorController.Instance.HasAnError);
    Assert.Contains("InvalidEmailOrPassword", ErrorController.ErrorMenu().GetComponentInChildren<ErrorMenu>().BodyText.text);
    Assert.True(errors >= 3, "retried every 1.5 s: " + errors);
  }

  static CatalogItem Item(string id, string itemClass, string name, uint gems, string customData)
  {
    return new CatalogItem
    {
      ItemId = id, ItemClass = itemClass, DisplayName = name, CustomData = customData,
      VirtualCurrencyPrices = gems == 0 ? null : new Dictionary<string, uint> { { "GM", gems } }
    };
  }

  // Logged in on the Landing scene with a catalog of two heroes and two spells, holding gems.
  static string Shop(int gems)
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    PlayFabServer.Catalog.Add(Item("hero_01", "hero_class", "Ivee", 0, "{\"HERO_BONUS\": \"5\", \"LEVEL_UNLOCK\": \"0\", \"ORDER\": \"1\"}"));
    PlayFabServer.Catalog.Add(Item("hero_02", "hero_class", "Blayde", 100, "{\"HERO_BONUS\": \"10\", \"LEVEL_UNLOCK\": \"0\", \"ORDER\": \"2\"}"));
    PlayFabServer.Catalog.Add(Item("spell_01", "spell_class", "Zapulate", 0, "{\"SPELL_BONUS\": \"0\"}"));
    PlayFabServer.Catalog.Add(Item("spell_02", "spell_class", "Bolto", 40, "{\"SPELL_BONUS\": \"15\"}"));
    PlayFabServer.AddCurrency(id, "GM", gems);
    AccountScene.BuildLanding();
    PlayFabAccountManager.Instance.GetLatestCatalog();
    AccountManager.Instance.GetCombinedAccountInfo(new List<AccountManager.eAccountDataPayload>
      { AccountManager.eAccountDataPayload.UserVirtualCurrency, AccountManager.eAccountDataPayload.UserInventory });
    EngineLoop.RunFrames(3);
    return id;
  }

  // The main menu's hero carousel (five slots), with the hero right of the centre tapped.
  static MainHeroSelectionController HeroCarousel()
  {
    MainHeroSelectionController carousel = AccountScene.Add<MainHeroSelectionController>(c =>
    {
      for (int i = 0; i < 5; i++)
      {
        MainHeroSelectionItem item = new GameObject("Hero" + i).AddComponent<MainHeroSelectionItem>();
        item.transform.SetParent(c.transform);
        item.SelectionController = c;
        c.HeroEntries.Add(AccountScene.Wire(item));
      }
    });
    EngineLoop.RunFrames(2);
    carousel.HeroEntries.Find(e => e.EntryId == 1).OnPointerUp(null);
    return carousel;
  }

  [Fact]
  public void BuyingAHeroWithEnoughGemsUnlocksIt()
  {
    string id = Shop(150);
    MainHeroSelectionController carousel = HeroCarousel();
    Assert.True(carousel.PurchaseButton.activeSelf);
    Assert.Equal("100", carousel.UnlockCost.text);

    carousel.PurchasePressed();
    EngineLoop.RunFrames(5);

    Assert.Contains(PlayFabServer.FindPlayer(id).Inventory, i => i.ItemId == "hero_02");
    Assert.Equal(50, PlayFabServer.FindPlayer(id).Currency["GM"]);
    Assert.Equal(50, GemData.Instance.Gems);
    Assert.False(HeroData.Instance.HeroDataWithName("Blayde").locked);
    Assert.Equal(15u, HeroData.Instance.HeroBonus);
    Assert.NotNull(RewardsController.RewardsMenu().GetComponentInChildren<HeroRewardScript>());
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void BuyingAHeroTheServerFindsTooFewGemsForGrantsNothing()
  {
    string id = Shop(150);
    MainHeroSelectionController carousel = HeroCarousel();
    PlayFabServer.AddCurrency(id, "GM", -80);

    carousel.PurchasePressed();
    EngineLoop.RunFrames(5);

    Assert.Empty(PlayFabServer.FindPlayer(id).Inventory);
    Assert.Equal(70, PlayFabServer.FindPlayer(id).Currency["GM"]);
    Assert.Equal(PlayFabErrorCode.InsufficientFunds, PlayFabAccountManager.LastPlayFabError.Error);
    Assert.Equal(AccountManager.ePurchaseResult.Fail, AccountManager.PurchaseResult);
    Assert.True(HeroData.Instance.HeroDataWithName("Blayde").locked);
    Assert.Contains("NOT_ENOUGH_GEMS", ErrorController.ErrorMenu().GetComponentInChildren<ErrorMenu>().BodyText.text);
    Assert.False(RewardsController.Instance.HasRewards);
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void BuyingASpellWithGemsUnlocksItAndClosesItsMenu()
  {
    string id = Shop(100);
    SpellDetailsMenuManager menu = AccountScene.Open<SpellDetailsMenuManager>();
    menu.spellData = SpellData.Instance.SpellDataAtIndex(1);
    menu.UpdateFields();
    Assert.Equal("40", menu.unlockCost.text);

    menu.PurchaseSpell();
    EngineLoop.RunFrames(5);

    Assert.Contains(PlayFabServer.FindPlayer(id).Inventory, i => i.ItemId == "spell_02");
    Assert.Equal(60, PlayFabServer.FindPlayer(id).Currency["GM"]);
    Assert.Contains("spell_02", SpellData.Instance.SpellsUnlocked);
    Assert.Equal(15u, SpellData.Instance.SpellBonus);
    Assert.NotNull(RewardsController.RewardsMenu().GetComponentInChildren<SpellRewardScript>());
    Assert.Null(MenuManager.Instance.GetCurrentMenu());
    Assert.Empty(AccountScene.Exceptions);
  }
}
