/*
 * Tests the friends, friend-request and leaderboard flows against the in-process PlayFab server.
 * Each test seeds players through the callback it hands to LogInAsAnn, which runs before the
 * startup sequence so the game loads the seeded data. It then records the cloud-script calls it
 * checks, presses the game's own handlers and runs frames. It asserts on the recorded arguments,
 * the game's friend data and the open menus, and finally that the scene raised no exceptions.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class FriendsJobTests
{
  // A player of the title, with the user data the game keeps public.
  static string Player(string username, string hero)
  {
    // The display name is the username with its first letter capitalised ("bob" becomes "Bob"),
    // which is the name the leaderboard rows show; username must be non-empty.
    string id = PlayFabServer.AddPlayer(username, char.ToUpper(username[0]) + username.Substring(1));
    // UserDisplayName is upper-cased, so friends appear as "BOB". HeroLevel is stored as the
    // string "3" and read back as the number 3.
    foreach (KeyValuePair<string, string> entry in new Dictionary<string, string> { { "UniqueUsername", username }, { "UserDisplayName", username.ToUpper() }, { "currentHeroName", hero }, { "HeroLevel", "3" } })
      PlayFabServer.FindPlayer(id).UserData[entry.Key] = new UserDataRecord { Value = entry.Value, Permission = UserDataPermission.Public };
    PlayFabServer.Save();
    return id;
  }

  // Logged in as "ann" (her unique username comes with the LoginUpdate answer, as for a registered
  // player), on the Landing scene; seed runs on the server before the startup requests.
  static string LogInAsAnn(Action<string> seed = null)
  {
    TestEngine.StartLoggedIn();
    string id = PlayFabServer.CurrentPlayerId;
    PlayFabServer.FindPlayer(id).Username = "ann";
    PlayFabServer.FindPlayer(id).DisplayName = "Ann";
    // The seed runs before LoginUpdate is set and the scene is built, so the startup requests see
    // the seeded friends and requests.
    if (seed != null)
      seed(id);
    // The "ann" returned here is what later requests send as myUniqueCode.
    PlayFabServer.SetCloudScript("LoginUpdate", call => new Dictionary<string, string> { { "UniqueUsername", "ann" } });
    AccountScene.BuildLanding();
    GameAccountController.Instance.DoStartupSequence();
    EngineLoop.RunFrames(20);
    return id;
  }

  [Fact]
  public void FriendsMenuListsFriendsAndAddSendsARequestToAKnownName()
  {
    // These ids are only assigned when LogInAsAnn invokes the seed, so they stay null until then.
    string bob = null, cy = null;
    LogInAsAnn(id =>
    {
      bob = Player("bob", "Blayde");
      cy = Player("cy", "Quiva");
      PlayFabServer.FindPlayer(id).Friends.Add(bob);
    });
    // Recording starts here, so only calls made after the menu opens are listed.
    List<Dictionary<string, string>> requests = AccountScene.Record("CreateFriendRequest");
    FriendsMenuManager menu = AccountScene.Open<FriendsMenuManager>(false, m => m.AddFriendPrefab = AccountScene.Prefab<AddFriendMenuManager>());

    GameFriendInfo friend = Assert.Single(GameFriendsData.Instance.Friends);
    Assert.Equal(bob, friend.AccountId);
    Assert.Equal("Blayde", friend.HeroName);
    Assert.Equal(3, friend.HeroLevel);
    Assert.Equal("BOB", friend.DisplayName);
    Assert.Equal("ann", menu.userFriendCode.text);
    Assert.True(menu.RegisteredFriendInfoObject.activeSelf);
    FriendCell[] cells = menu.tableView.GetComponentsInChildren<FriendCell>();
    // One cell per friend plus a trailing empty cell (its NoFriendObject active) that leads to the
    // add-friend menu.
    Assert.Equal(2, cells.Length);
    Assert.Same(friend, cells[0].FriendData);
    Assert.True(cells[1].NoFriendObject.activeSelf);

    cells[1].AddFriendPressed();
    EngineLoop.RunFrames(2);
    AddFriendMenuManager add = MenuManager.Instance.GetCurrentMenu().GetComponent<AddFriendMenuManager>();
    add.inputName.OnFieldChanged("cy");
    add.AddButtonPressed();
    EngineLoop.RunFrames(5);
    // "nobody" matches no player, so no second request is recorded and an error is shown instead.
    add.inputName.OnFieldChanged("nobody");
    add.AddButtonPressed();
    EngineLoop.RunFrames(5);

    Dictionary<string, string> request = Assert.Single(requests);
    Assert.Equal("ann", request["myUniqueCode"]);
    Assert.Equal("cy", request["hisUniqueCode"]);
    Assert.True(ErrorController.Instance.HasAnError);
    // The please-wait overlay must be cleared even after the failed lookup.
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);

    // A friend's lookup answered after a newer batch from the server left it out adds nothing.
    FriendsListData list = FriendsListData.Instance;
    // The first batch adds cy but the second batch completes without him, so the late lookup for
    // cy must leave him out.
    list.ServerNewFriendData();
    list.ServerAddFriend(cy, "cy", "Cy");
    list.ServerCompletedNewFriendData();
    list.ServerNewFriendData();
    list.ServerCompletedNewFriendData();
    EngineLoop.RunFrames(5);
    Assert.False(list.IsAFriend("cy"));
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void AReceivedRequestIsAcceptedAndAnotherDeclinedFromTheNotificationPopups()
  {
    string dan = null, eve = null;
    string ann = LogInAsAnn(id =>
    {
      dan = Player("dan", "Burnie");
      eve = Player("eve", "Summer");
      // Two received requests, stored under ann's unique username. Adding her id to the group's
      // members lets her read it.
      PlayFabServer.SetSharedGroupData("ann_FriendRequests", "RequestList",
        "{\"dan\": {\"UniqueId\": \"dan\", \"Type\": \"Received\", \"Result\": \"\"}, \"eve\": {\"UniqueId\": \"eve\", \"Type\": \"Received\", \"Result\": \"\"}}");
      PlayFabServer.SharedGroups["ann_FriendRequests"].Members.Add(id);
    });
    List<Dictionary<string, string>> accepted = AccountScene.Record("AcceptFriendRequest");
    List<Dictionary<string, string>> declined = AccountScene.Record("DeclineFriendRequest");
    FriendsNotificationController notices = AccountScene.Add<FriendsNotificationController>();
    notices.ReceivedPrefab = AccountScene.Prefab<FriendNotificationPopup>();
    EngineLoop.RunFrames(2);
    Assert.Equal(2, FriendsDataManager.Instance.NumRequestsReceived());
    Assert.True(notices.NotificationObject.activeSelf);

    // Popups come in list order: dan first, then eve after dan's request is accepted.
    notices.ShowNotification();
    FriendNotificationPopup popup = MenuManager.Instance.GetCurrentPopup().GetComponent<FriendNotificationPopup>();
    Assert.Equal("dan", popup.friendCode.text);
    popup.ButtonAcceptPressed();
    EngineLoop.RunFrames(20);
    notices.ShowNotification();
    popup = MenuManager.Instance.GetCurrentPopup().GetComponent<FriendNotificationPopup>();
    Assert.Equal("eve", popup.friendCode.text);
    popup.ButtonDeclinePressed();
    EngineLoop.RunFrames(20);

    // Only the accepted request becomes a friend on the server; the declined one adds nothing.
    Assert.Equal(new[] { dan }, PlayFabServer.FindPlayer(ann).Friends);
    Assert.Equal("dan", Assert.Single(accepted)["hisUniqueCode"]);
    Assert.Equal("eve", Assert.Single(declined)["hisUniqueCode"]);
    Assert.Equal("ann", accepted[0]["myUniqueCode"]);
    Assert.Equal(dan, Assert.Single(GameFriendsData.Instance.Friends).AccountId);
    // With both requests answered the count drops to 0, which hides the notification object.
    Assert.Equal(0, FriendsDataManager.Instance.NumRequestsReceived());
    Assert.False(notices.NotificationObject.activeSelf);
    Assert.Null(MenuManager.Instance.GetCurrentPopup());
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void RemovingAFriendConfirmsThenRunsTheServerRemoval()
  {
    string bob = null;
    LogInAsAnn(id =>
    {
      bob = Player("bob", "Blayde");
      PlayFabServer.FindPlayer(id).Friends.Add(bob);
    });
    List<Dictionary<string, string>> removals = AccountScene.Record("RemoveFriend");
    FriendsMenuManager menu = AccountScene.Open<FriendsMenuManager>(false, m => m.RemoveFriendPrefab = AccountScene.Prefab<RemoveFriendConfirmPopup>());

    // Pressing remove only opens the confirm popup; nothing is sent until ConfirmPressed.
    menu.tableView.GetComponentInChildren<FriendCell>().RemovePressed();
    RemoveFriendConfirmPopup popup = MenuManager.Instance.GetCurrentPopup().GetComponent<RemoveFriendConfirmPopup>();
    Assert.Equal("BOB", popup.DisplayName.text);
    popup.ConfirmPressed();
    EngineLoop.RunFrames(5);

    Dictionary<string, string> removal = Assert.Single(removals);
    Assert.Equal(bob, removal["hisAccountId"]);
    Assert.Equal("bob", removal["hisUniqueCode"]);
    Assert.Equal("ann", removal["myUniqueCode"]);
    Assert.Empty(GameFriendsData.Instance.Friends);
    Assert.Null(MenuManager.Instance.GetCurrentPopup());
    Assert.Empty(AccountScene.Exceptions);
  }

  [Fact]
  public void LeaderboardMenuShowsFriendsTopAndAroundThePlayer()
  {
    LogInAsAnn(id =>
    {
      string bob = Player("bob", "Blayde");
      PlayFabServer.FindPlayer(id).Friends.Add(bob);
      // Scores are cy 900, bob 500, ann 300 and dan 100; only ann and bob belong to the friends
      // board.
      PlayFabServer.SetStatistic(id, "TotalScore", 300);
      PlayFabServer.SetStatistic(bob, "TotalScore", 500);
      PlayFabServer.SetStatistic(Player("cy", "Quiva"), "TotalScore", 900);
      PlayFabServer.SetStatistic(Player("dan", "Burnie"), "TotalScore", 100);
    });
    GameObject board = AccountScene.Prefab<LeaderboardMenuManager>();
    board.GetComponent<LeaderboardMenuManager>().LeaderboardList.ListEntryPrefab = AccountScene.Prefab<LeaderboardListEntry>();
    AccountScene.Open<FriendsMenuManager>(false, m => m.LeaderboardPrefab = board).LeaderboardPressed();
    EngineLoop.RunFrames(5);
    LeaderboardMenuManager menu = MenuManager.Instance.GetCurrentMenu().GetComponent<LeaderboardMenuManager>();
    Func<string> rows = () => string.Join(",", Array.ConvertAll(menu.LeaderboardList.GetComponentsInChildren<LeaderboardListEntry>(), e => e.PosName.text + "=" + e.Value.text));

    // The friends board numbers rows from 0 in score order. Its ten rows are two filled ones
    // followed by eight blank "=" rows.
    Assert.Equal("0. Bob=500,1. Ann=300,=,=,=,=,=,=,=,=", rows());
    Assert.False(MenuManager.Instance.IsShowingPleaseWait);
    menu.TopListButtonPressed();
    EngineLoop.RunFrames(2);
    // The top list ranks all four players, not just friends.
    Assert.StartsWith("0. Cy=900,1. Bob=500,2. Ann=300,3. Dan=100,=", rows());
    menu.UserListButtonPressed();
    EngineLoop.RunFrames(2);
    // With only four players, the list around ann holds the same four rows as the top list.
    Assert.StartsWith("0. Cy=900,1. Bob=500,2. Ann=300,3. Dan=100,=", rows());
    List<LeaderboardEntry> friends = LeaderboardData.Instance.GetLeaderboardType("TotalScore", LeaderboardData.BoardType.Friends);
    // On the friends board bob at 500 is entry 0 and flagged as a friend, and ann at 300 is entry
    // 1 and flagged as the player.
    Assert.True(friends[1].IsPlayer);
    Assert.True(friends[0].IsFriend);
    Assert.Empty(AccountScene.Exceptions);
  }
}
