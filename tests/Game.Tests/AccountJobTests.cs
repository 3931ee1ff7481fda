using System;
using System.Collections.Generic;
using PlayFab;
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
}
