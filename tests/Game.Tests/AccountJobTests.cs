/*
 * Account and shop jobs run end to end against PlayFabServer. Each test starts logged in through
 * TestEngine and drives the game's own managers, or the menus AccountScene builds. EngineLoop then
 * runs frames so the server calls get their answers. The test checks both the server's player
 * record and the game's AccountData, LocalUserData and menu state. AccountScene.Restart plays a
 * second launch in the same persistent folder, so a saved login and the device id carry over.
 * EmailPlayer, Item, Shop and HeroCarousel set up the server players, catalog, gems and hero
 * carousel that several tests share.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountJobTests
{
  /// <summary>
  /// The first start finds no player for this device, so a device login creates one and stores
  /// SystemInfo.deviceUniqueIdentifier with it. The restart logs that same player in, and the
  /// server still holds exactly one player.
  /// </summary>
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
    // Another player already owns the username AnnLee, which is what the display name set next
    // reduces to once the space and "!" are dropped, so the registration has to move on to
    // AnnLee1.
    PlayFabServer.AddPlayer("AnnLee", "Someone");
    PlayFabServer.FindPlayer(id).DisplayName = "Ann Lee!";
    // Reloads the account info so the game sees the display name just set on the server.
    AccountManager.Instance.GetAccountInfo();
    // Recorded before the menu opens, so every SaveUniqueUsername cloud-script call the
    // registration makes is captured; the test expects exactly one.
    List<Dictionary<string, string>> saved = AccountScene.Record("SaveUniqueUsername");
    AccountScene.BuildLanding();
    RegistrationMenuManager menu = AccountScene.Open<RegistrationMenuManager>(true);
    menu.inputEmail.OnFieldChanged("ann@example.com");

    // Console captures what is logged while the confirm runs and the frames pass; the log must
    // show the email sent as a data item.
    string log = MiscMenuScene.Console(() =>
    {
      menu.OnConfirmPressed();
      EngineLoop.RunFrames(30);
    });

    PlayFabServer.PlayerRecord player = PlayFabServer.FindPlayer(id);
    Assert.Equal("AnnLee1", player.Username);
    Assert.Equal("ann@example.com", player.Email);
    // The server password is the generated link password of AccountData.LinkPasswordLength
    // characters, and the same value goes to the cloud script as UniquePassword.
    Assert.Equal(AccountData.Instance.UserInfo.LinkPassword, player.Password);
    Assert.Equal(AccountData.LinkPasswordLength, player.Password.Length);
    Assert.Equal("AnnLee1", AccountData.Instance.UserInfo.UniqueUserName);
    Assert.True(AccountData.Instance.HasValidEmail());
    Assert.Contains(id, PlayFabServer.SharedGroups["AnnLee1_FriendRequests"].Members);
    Assert.Equal("AnnLee1", Assert.Single(saved)["UniqueUsername"]);
    Assert.Equal(player.Password, saved[0]["UniquePassword"]);
    Assert.Contains("\"dBitemName\":\"Email\",\"dBitemValue\":\"ann@example.com\"", log);
    Assert.NotNull(RewardsController.RewardsMenu().GetComponentInChildren<RewardScript>());
    Assert.Null(MenuManager.Instance.GetCurrentPopup());
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
    Assert.Empty(AccountScene.Exceptions);
  }

  // Another player of the title who registered an email and password earlier.
  static string EmailPlayer(string email, string password)
  {
    string id = PlayFabServer.AddPlayer("Bea", "Bea");
    PlayFabServer.FindPlayer(id).Email = email;
    PlayFabServer.FindPlayer(id).Password = password;
    // Saved so the record survives the PlayFabServer.Reset that AccountScene.Restart does in the
    // same folder.
    PlayFabServer.Save();
    return id;
  }

  [Fact]
  public void LinkingTheDeviceToAnEmailLogsThatAccountInAndSavesTheLogin()
  {
    TestEngine.StartLoggedIn();
    string bea = EmailPlayer("bea@example.com", "secret99");
    AccountScene.BuildLanding();
    // Linking with an existing account's email and password switches the game to that account,
    // rather than adding the email to the device player.
    LinkAccountMenuManager menu = AccountScene.Open<LinkAccountMenuManager>();
    menu.newEmail.OnFieldChanged("bea@example.com");
    menu.newPassword.OnFieldChanged("secret99");

    menu.LinkButtonPressed();
    EngineLoop.RunFrames(5);

    Assert.Equal(bea, PlayFabServer.CurrentPlayerId);
    Assert.Equal(bea, PlayFabAccountManager.Instance.playFabId);
    Assert.Equal(AccountLoginController.LoginType.EmailLogin, AccountLoginController.Instance._LoginType);
    // The email login is also stored in LocalUserData, which is what a later start reads to log in
    // by email.
    Assert.Equal("bea@example.com", LocalUserData.Instance.GetEmail());
    Assert.Equal("secret99", LocalUserData.Instance.GetPassword());
    Assert.Equal("bea@example.com", menu.userEmail.text);
    Assert.True(menu.RegisteredObject.activeSelf);
    Assert.True(RewardsController.Instance.HasRewards);
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void TheEmpireNameTakenByAnotherPlayerGetsASuffix()
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    // Another player's display name is already the "Ann" typed below.
    PlayFabServer.AddPlayer("someone", "Ann");
    AccountScene.BuildLanding();
    EmpireMenuManager menu = AccountScene.Open<EmpireMenuManager>();
    menu.inputName.OnFieldChanged("Ann");

    menu.OnNameButtonPressed();
    // Runs frames until the typed name appears in the player's server user data.
    AccountScene.RunUntil(() => PlayFabServer.FindPlayer(id).UserData.ContainsKey(AccountData.kUserDisplayNameKey));

    // The server display name takes the first free suffix, Ann1, while the user data and UserInfo
    // keep the typed Ann; the account code shows the server name after a dot.
    Assert.Equal("Ann1", PlayFabServer.FindPlayer(id).DisplayName);
    Assert.Equal("Ann1", AccountData.Instance.ServerAccount.DisplayName);
    Assert.Equal("Ann", AccountData.Instance.UserInfo.DisplayName);
    Assert.Equal("Ann", PlayFabServer.FindPlayer(id).UserData[AccountData.kUserDisplayNameKey].Value);
    Assert.Equal(".Ann1", menu.userAccountCode.text);
    Assert.True(RewardsController.Instance.HasRewards);
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void ASavedEmailAndPasswordLogInWithEmail()
  {
    TestEngine.StartLoggedIn();
    string bea = EmailPlayer("bea@example.com", "secret99");
    // With this email and password saved, the next start logs in by email as the other player
    // instead of as the device player.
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

    // The landing objects and the error counter are set up only after the Loading scene has
    // loaded, so the error menu exists when the login fails. The 200 frames bound the wait,
    // because the game never leaves Loading.
    AccountScene.Restart(() =>
    {
      AccountScene.BuildLanding();
      AccountLoginController.loginErrorEvent += () => errors++;
    }, 200);

    // A failed email login leaves no session and no logged-in state, and the error text names
    // InvalidEmailOrPassword.
    Assert.Null(PlayFabServer.CurrentPlayerId);
    Assert.False(AccountLoginController.Instance.IsLoggedIn);
    Assert.Equal(SceneList.Scenes.Loading.ToString(), SceneManager.GetActiveScene().name);
    Assert.Equal(PlayFabErrorCode.InvalidEmailOrPassword, PlayFabAccountManager.LastPlayFabError.Error);
    Assert.True(ErrorController.Instance.HasAnError);
    Assert.Contains("InvalidEmailOrPassword", ErrorController.ErrorMenu().GetComponentInChildren<ErrorMenu>().BodyText.text);
    Assert.True(errors >= 3, "retried every 1.5 s: " + errors);
    Assert.Empty(AccountScene.Exceptions);
  }

  static CatalogItem Item(string id, string itemClass, string name, uint gems, string customData)
  {
    // A price of zero leaves VirtualCurrencyPrices null, so the item has no GM price at all.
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
    // The gems are granted on the server only; the game learns of them from the combined account
    // fetch below.
    PlayFabServer.AddCurrency(id, "GM", gems);
    AccountScene.BuildLanding();
    // The catalog and the player's currency and inventory are fetched before any purchase, and
    // three frames let both answers arrive.
    PlayFabAccountManager.Instance.GetLatestCatalog();
    AccountManager.Instance.GetCombinedAccountInfo(new List<AccountManager.eAccountDataPayload>
      { AccountManager.eAccountDataPayload.UserVirtualCurrency, AccountManager.eAccountDataPayload.UserInventory });
    EngineLoop.RunFrames(3);
    return id;
  }

  // The main menu's hero carousel (five slots), with the hero right of the centre tapped.
  static MainHeroSelectionController HeroCarousel()
  {
    // Add runs this setup before wiring and before the object turns active, so the carousel's
    // Awake already sees all five entries.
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
    // Tapping entry 1 selects the hero whose purchase button and 100-gem cost the buying tests
    // check.
    carousel.HeroEntries.Find(e => e.EntryId == 1).OnPointerUp(null);
    return carousel;
  }

  [Fact]
  public void BuyingAHeroWithEnoughGemsUnlocksIt()
  {
    // 150 gems pay for the 100-gem hero_02, leaving 50 both on the server and in GemData.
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
    // 15 is 5 + 10, the HERO_BONUS values of the two catalog heroes.
    Assert.Equal(15u, HeroData.Instance.HeroBonus);
    Assert.NotNull(RewardsController.RewardsMenu().GetComponentInChildren<HeroRewardScript>());
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void BuyingAHeroTheServerFindsTooFewGemsForGrantsNothing()
  {
    string id = Shop(150);
    MainHeroSelectionController carousel = HeroCarousel();
    // The server drops to 150 − 80 = 70 gems while the game still holds 150, so only the server
    // can refuse the 100-gem purchase.
    PlayFabServer.AddCurrency(id, "GM", -80);

    carousel.PurchasePressed();
    EngineLoop.RunFrames(5);

    Assert.Empty(PlayFabServer.FindPlayer(id).Inventory);
    Assert.Equal(70, PlayFabServer.FindPlayer(id).Currency["GM"]);
    // The refusal arrives as InsufficientFunds and is shown as the NOT_ENOUGH_GEMS error prompt;
    // the 70 gems stay and no reward is queued.
    Assert.Equal(PlayFabErrorCode.InsufficientFunds, PlayFabAccountManager.LastPlayFabError.Error);
    Assert.Equal(AccountManager.ePurchaseResult.Fail, AccountManager.PurchaseResult);
    Assert.True(HeroData.Instance.HeroDataWithName("Blayde").locked);
    ErrorMenu prompt = ErrorController.ErrorMenu().GetComponentInChildren<ErrorMenu>();
    Assert.Contains("NOT_ENOUGH_GEMS", prompt.BodyText.text);
    Assert.Equal("[ERROR]", prompt.HeadingCurvedText.thisName);
    Assert.False(RewardsController.Instance.HasRewards);
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void BuyingASpellWithGemsUnlocksItAndClosesItsMenu()
  {
    string id = Shop(100);
    SpellDetailsMenuManager menu = AccountScene.Open<SpellDetailsMenuManager>();
    // The asserted cost of 40 shows that index 1 holds spell_02.
    menu.spellData = SpellData.Instance.SpellDataAtIndex(1);
    menu.UpdateFields();
    Assert.Equal("40", menu.unlockCost.text);

    menu.PurchaseSpell();
    EngineLoop.RunFrames(5);

    Assert.Contains(PlayFabServer.FindPlayer(id).Inventory, i => i.ItemId == "spell_02");
    Assert.Equal(60, PlayFabServer.FindPlayer(id).Currency["GM"]);
    Assert.Contains("spell_02", SpellData.Instance.SpellsUnlocked);
    // 100 − 40 leaves 60 gems. The SpellBonus of 15 is 0 + 15, the SPELL_BONUS values of the two
    // spells.
    Assert.Equal(15u, SpellData.Instance.SpellBonus);
    Assert.NotNull(RewardsController.RewardsMenu().GetComponentInChildren<SpellRewardScript>());
    Assert.Null(MenuManager.Instance.GetCurrentMenu());
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void UniqueUsernamesKeepLettersAndDigitsSkipTakenNamesAndPasswordsAreHex()
  {
    TestEngine.StartLoggedIn();
    PlayFabServer.AddPlayer("Joe9", "x");
    PlayFabServer.AddPlayer("Joe91", "y");
    AccountScene.BuildLanding();
    bool? unreachable = null;
    // While PlayFabServer is unavailable, the username lookup still calls back, with false.
    PlayFabServer.Unavailable = true;
    AccountManager.Instance.GenerateUniqueUsername("Joe", ok => unreachable = ok);
    AccountScene.RunUntil(() => unreachable != null);
    Assert.False(unreachable);
    PlayFabServer.Unavailable = false;
    bool done = false;

    // Only letters and digits are kept, so "Jo_e 9!" becomes Joe9. That name is taken, and so is
    // Joe91, so Joe92 is chosen.
    AccountManager.Instance.GenerateUniqueUsername("Jo_e 9!", ok => done = ok);
    AccountScene.RunUntil(() => done);

    Assert.Equal("Joe92", AccountData.Instance.UserInfo.UniqueUserName);
    done = false;
    // Once a unique username is set, another request answers true at once, before any frame runs,
    // and the name stays Joe92.
    AccountManager.Instance.GenerateUniqueUsername("Someone else", ok => done = ok);
    Assert.True(done);
    Assert.Equal("Joe92", AccountData.Instance.UserInfo.UniqueUserName);
    // Passwords are lowercase hex of the asked length and differ between calls; a length of 33 is
    // out of range.
    string password = AccountManager.Instance.GenerateUniquePassword(32);
    Assert.Matches("^[0-9a-f]{32}$", password);
    Assert.NotEqual(password, AccountManager.Instance.GenerateUniquePassword(32));
    Assert.Equal(AccountData.LinkPasswordLength, AccountManager.Instance.GenerateUniquePassword(AccountData.LinkPasswordLength).Length);
    Assert.Throws<ArgumentOutOfRangeException>(() => AccountManager.Instance.GenerateUniquePassword(33));
  }

  [Fact]
  public void VersionsCompareByPartsAndAnOutdatedCriticalVersionStopsUserData()
  {
    TestEngine.StartLoggedIn();
    AccountData data = AccountData.Instance;
    // Each of the three parts takes two decimal digits: 1.2.3 is 1×10000 + 2×100 + 3 = 10203, and
    // 10.0.1 is 100001. A version without three parts gives 0.
    Assert.Equal(10203, data.VersionToValue("1.2.3"));
    Assert.Equal(100001, data.VersionToValue("10.0.1"));
    Assert.Equal(0, data.VersionToValue("1.2"));
    PlayFabServer.PlayerRecord player = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId);
    List<AccountManager.eAccountDataPayload> titleAndUser = new List<AccountManager.eAccountDataPayload>
      { AccountManager.eAccountDataPayload.TitleData, AccountManager.eAccountDataPayload.UserData };
    // Serves a version entry under the android key together with a display name, then fetches
    // title and user data in one combined call.
    Action<string, string, string> serve = (latest, critical, name) =>
    {
      PlayFabServer.TitleData["VersionData"] = "{\"android\": {\"latestId\": \"" + latest + "\", \"lastCriticalId\": \"" + critical + "\"}}";
      player.UserData[AccountData.kUserDisplayNameKey] = new UserDataRecord { Value = name };
      AccountManager.Instance.GetCombinedAccountInfo(titleAndUser);
      EngineLoop.RunFrames(2);
    };

    // Latest 1.1.0 is newer than the app, but the app passes the critical 1.0.0, so the user data
    // still applies and the name becomes Zed.
    serve("1.1.0", "1.0.0", "Zed");
    Assert.False(data.HasLatestVersion);
    Assert.True(data.HasLatestCriticalVersion);
    Assert.Equal("Zed", data.UserInfo.DisplayName);

    // The app does not reach a critical 1.0.1, so HasLatestCriticalVersion clears. The user data
    // from the same fetch is then not applied, and the name stays Zed.
    serve("1.1.0", "1.0.1", "Yan");
    Assert.False(data.HasLatestCriticalVersion);
    Assert.Equal("Zed", data.UserInfo.DisplayName);
  }

  [Fact]
  public void ChangedUserDataGoesToTheServerNineKeysEveryFourSeconds()
  {
    TestEngine.StartLoggedIn();
    Dictionary<string, UserDataRecord> server = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId).UserData;
    // Waits until the writes made by the login itself are flushed, so only the twelve test keys
    // are pending.
    AccountScene.RunUntil(() => !UserTitleData.Instance.dataChanged);
    for (int i = 0; i < 12; i++)
      UserTitleData.Instance.UpdateUserData("k" + i, "v" + i);
    Func<int> sent = () => new List<string>(server.Keys).FindAll(k => k.StartsWith("k")).Count;

    // The first batch sends 9 of the 12 keys.
    AccountScene.RunUntil(() => sent() > 0);
    Assert.Equal(9, sent());
    // Changes made after the first batch: k11 gets a new value, k0 is written with the value it
    // already has, and k1 is removed.
    UserTitleData.Instance.UpdateUserData("k11", "changed");
    UserTitleData.Instance.UpdateUserData("k0", "v0");
    UserTitleData.Instance.RemoveUserData("k1");
    EngineLoop.RunFrames(200);
    Assert.Equal(9, sent());
    // The second batch leaves 11 k keys: the 12 written less the removed k1. k11 carries its new
    // value and Public permission.
    AccountScene.RunUntil(() => sent() != 9, 60);

    Assert.Equal(11, sent());
    Assert.False(server.ContainsKey("k1"));
    Assert.Equal("changed", server["k11"].Value);
    Assert.Equal(UserDataPermission.Public, server["k11"].Permission);
    Assert.False(UserTitleData.Instance.dataChanged);
  }

  [Fact]
  public void ALostSessionLogsInAgainAndAnUnreachableServerShowsNoConnectionUntilAnAnswer()
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    AccountScene.BuildLanding();
    int logins = 0;
    AccountLoginController.loggedInEvent += () => logins++;
    // Reset drops the server's session, so the next call comes back NotAuthenticated.
    PlayFabServer.Reset();

    AccountManager.Instance.GetUserData();
    EngineLoop.RunFrames(5);

    Assert.Equal(PlayFabErrorCode.NotAuthenticated, PlayFabAccountManager.LastPlayFabError.Error);
    // A NotAuthenticated reply triggers exactly one login of the same player, counted through
    // loggedInEvent, and RefreshingLogin is clear again afterwards.
    Assert.Equal(1, logins);
    Assert.Equal(id, PlayFabServer.CurrentPlayerId);
    Assert.False(AccountLoginController.Instance.RefreshingLogin);

    PlayFabAccountManager accounts = PlayFabAccountManager.Instance;
    // Only a connection error such as ServiceUnavailable counts. It marks the game not connected,
    // switches to the NoConnection strategy and shows the no-connection error.
    Assert.False(accounts.CheckConnectionError(new PlayFabError { Error = PlayFabErrorCode.InvalidParams }));
    Assert.True(accounts.CheckConnectionError(new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable }));
    Assert.Equal(ConnectionManager.eConnection.False, ConnectionManager.Instance.IsConnected);
    Assert.Equal(AccountManager.InternetConnectionStrategy.NoConnection, AccountManager.Instance.ConnectionStrategy);
    Assert.True(ErrorController.ErrorMenu().ErrorIsNoConnection);
    // The next call that gets an answer restores the connected state and clears the error.
    AccountManager.Instance.GetUserData();
    EngineLoop.RunFrames(2);
    Assert.Equal(ConnectionManager.eConnection.True, ConnectionManager.Instance.IsConnected);
    Assert.Equal(AccountManager.InternetConnectionStrategy.Connected, AccountManager.Instance.ConnectionStrategy);
    Assert.False(ErrorController.Instance.HasAnError);
    Assert.Empty(AccountScene.Exceptions);
  }
}
