/*
 * Plays whole games in the puzzle scene as xunit facts. StartGame resets the engine through
 * TestEngine, logs a player in, seeds Unity's random generator and builds the BuilderGame scene.
 * Each fact then lays out the 5x5 board by hand and drives it with keyboard swipes, running frames
 * until the game's state machine reaches a named state. Handlers registered with
 * PlayFabServer.SetCloudScript record what the game sends to the server and answer with rewards.
 * Every fact ends by asserting that the exception list it captured at the start is still empty.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using MonsterType = MonsterPieceScript.BaseType;
using PieceType = BoardPiece.BaseType;

// Jobs of the puzzle scene (BuilderGame): playing a game, its end and its rewards, quitting it.
public class PuzzleJobTests
{
  /// <summary>
  /// Facts compare this against state names such as "WaitingSwipe", "SpellActive" and
  /// "EndSequence".
  /// </summary>
  static string State
  {
    get { return GameStateController.Instance.CurrentStateName; }
  }

  // A new player, logged in, in a fresh BuilderGame scene run to its first wait for a swipe. Returns
  // the exceptions the game logs from then on. The player's own setup runs before the scene is built.
  internal static List<string> StartGame(int seed = 5, Action player = null)
  {
    TestEngine.StartLoggedIn();
    if (player != null)
      player();
    // Clearing here drops anything logged during login and the player's setup. The list returned
    // is the live shared list, so exceptions from the scene build onward still land in it.
    List<string> exceptions = Exceptions();
    // Seeding just before the build makes the starting board come out the same on every run, so
    // the counts asserted on it repeat.
    UnityEngine.Random.InitState(seed);
    BuilderGameScene.Build();
    RunUntil(() => State == "WaitingSwipe");
    return exceptions;
  }

  // The exceptions the game logs from now on.
  internal static List<string> Exceptions()
  {
    // Returns the shared list itself rather than a copy, so a caller's reference keeps filling
    // until the next Clear.
    TestEngine.Exceptions.Clear();
    return TestEngine.Exceptions;
  }

  internal static void RunUntil(Func<bool> done, int frames = 1500)
  {
    // TestEngine.RunUntil stops silently when it runs out of frames; the assertion after it turns
    // that timeout into a test failure.
    TestEngine.RunUntil(done, frames);
    Assert.True(done());
  }

  internal static BoardPiece At(int x, int y)
  {
    // Gives null for an empty cell, which ClearBoard and FillWithoutMoves rely on.
    return PuzzleGameBoard.Instance.GetCellAtPos(x, y).Piece;
  }

  // A swipe as the game reads it from the keyboard, run until the game reaches the given state.
  internal static void Swipe(KeyCode key, string until = "WaitingSwipe")
  {
    // The key is held for exactly one frame, so the game reads a single swipe. It is released
    // before the wait, so it is not read again.
    Input.SetKey(key, true);
    EngineLoop.RunFrame();
    Input.SetKey(key, false);
    RunUntil(() => State == until);
  }

  // Takes every piece but the hero off the board.
  internal static void ClearBoard()
  {
    // The loops assume the 5x5 board. The hero is kept so later swipes still have something to
    // move and fight with.
    for (int y = 0; y < 5; y++)
      for (int x = 0; x < 5; x++)
        if (At(x, y) != null && !PieceHelpers.IsHero(At(x, y)))
          At(x, y).JustDie();
  }

  // Trees and rocks alternate over every free cell, so no two neighbours can combine.
  internal static void FillWithoutMoves()
  {
    for (int y = 0; y < 5; y++)
      for (int x = 0; x < 5; x++)
        if (At(x, y) == null)
          PuzzleGameBoard.Instance.AddPieceTypeWithLevelAt((x + y) % 2 == 0 ? PieceType.Tree : PieceType.Rock, 1, x, y);
  }

  static int Count(PieceType type)
  {
    return PuzzleGameBoard.Instance.CountAllCellsOfType(type);
  }

  [Fact]
  public void PlayPuzzleShiftsMergesSpawnsSlaysAndGivesAbilityAndSpell()
  {
    List<string> exceptions = StartGame();
    PuzzleGameBoard board = PuzzleGameBoard.Instance;
    GameStatsManager stats = GameStatsManager.Instance;
    Assert.Equal("Ivee", At(2, 2).GetComponent<HeroPieceScript>().HeroName);
    Assert.InRange(Count(PieceType.Rock) + Count(PieceType.Tree), 3, 6);

    ClearBoard();
    // After ClearBoard only the hero at (2,2) is left. Pairs of equal level-1 pieces are placed in
    // the top and bottom rows so that a left swipe slides each pair together.
    board.AddPieceTypeWithLevelAt(PieceType.Tree, 1, 1, 0);
    board.AddPieceTypeWithLevelAt(PieceType.Tree, 1, 3, 0);
    board.AddPieceTypeWithLevelAt(PieceType.Rock, 1, 1, 4);
    board.AddPieceTypeWithLevelAt(PieceType.Rock, 1, 4, 4);
    Swipe(KeyCode.A);
    Assert.True(At(0, 0).IsEqual(PieceType.Tree, 2));
    Assert.True(At(0, 4).IsEqual(PieceType.Rock, 2));
    Assert.True(PieceHelpers.IsHero(At(0, 2)));
    // 25 cells minus the merged tree, the merged rock and the hero leaves 22; the expected 21
    // means the swipe added one more piece.
    Assert.Equal(21, board.GetBoardFreeCount());
    Assert.Equal(1, stats.GameSwipeCount);

    // The next kill fills the hero's strength; the monster carries a scroll as its slay bonus.
    board.AddMonster(MonsterType.Monster, 1, 2);
    At(1, 2).GetComponent<MonsterPieceScript>().SlayBonus = MonsterPieceScript.SlayBonusType.Scroll;
    // Putting the counter one below its maximum makes this kill fill it; the hero's strength is
    // then asserted as 2.
    stats.StrengthSlayCounter.Value = stats.StrengthSlayMax.Value - 1;
    // From (0,2) the hero meets the monster at (1,2), slays it for 10 points and ends the move at
    // the far edge.
    Swipe(KeyCode.RightArrow);
    Assert.True(PieceHelpers.IsHero(At(4, 2)));
    Assert.Equal(0, Count(PieceType.Monster));
    Assert.Equal(1, stats.MonstersM1Slayed.Value);
    Assert.Equal(10, stats.ScoreTotal.Value);
    Assert.Equal(2, stats.HeroStrength.Value);
    Assert.Equal(0, Count(PieceType.Rock));
    Assert.Equal(PieceType.Scroll, At(0, 2).Type);

    // Moving back onto the scroll at (0,2) collects it. The game then stops in SpellActive instead
    // of WaitingSwipe, so that state is what the swipe waits for.
    Swipe(KeyCode.LeftArrow, "SpellActive");
    Assert.True(PieceHelpers.IsHero(At(0, 2)));
    Assert.Equal(1, stats.ScrollsCollected.Value);
    Assert.True(BoardSpellController.Instance.SpellActive);
    Assert.Equal("Zapulate", BoardSpellController.Instance.ActiveSpell);
    Assert.Empty(exceptions);
  }

  [Fact]
  public void AReturningPlayersFirstSwipeShowsEachNoteItQueuedAndPlaysTheAttackOverTheMerge()
  {
    // The notification entry is set after login and before the scene is built, so the scene starts
    // with it already in place.
    List<string> exceptions = StartGame(seed: 1, player: () => UserNotificationData.Instance.SetEntry("GameIntro", true));
    ClearBoard();
    PuzzleGameBoard board = PuzzleGameBoard.Instance;
    board.AddPieceTypeWithLevelAt(PieceType.Tree, 1, 1, 0);
    board.AddPieceTypeWithLevelAt(PieceType.Tree, 1, 3, 0);
    board.AddMonster(MonsterType.Monster, 1, 2);
    // The tree merge and the hero's attack each add a swipe sound; only the higher, the attack, plays.
    AudioClip attack = At(2, 2).GetComponent<HeroPieceScript>().HeroAsset.AttackSounds[0];
    Swipe(KeyCode.A);
    // Zero waiting means every note queued for this first swipe was shown within it.
    Assert.Equal(0, GamePlayerNotifications.Instance.NotificationsWaiting);
    Assert.Contains(SoundManager.Instance.gameObject.GetComponents<AudioSource>(), source => source.clip == attack);
    Assert.Empty(exceptions);
  }

  [Fact]
  public void NoMovesEndsTheGameScoresOnTheServerShowsRewardsAndOpensThePostGameMenu()
  {
    List<string> exceptions = StartGame();
    GameFinishedObject sent = null;
    PlayFabServer.SetCloudScript("GameFinished", call =>
    {
      // The function argument is a JSON object whose "AppArgs" entry holds another JSON string, so
      // the game's payload is decoded twice.
      sent = JsonWrapper.DeserializeObject<GameFinishedObject>((string)((JsonObject)call.FunctionArgument)["AppArgs"]);
      // Adding five gems on the server side is what makes GemData report 5 after the return to
      // Landing.
      PlayFabServer.AddCurrency(call.PlayFabId, "GM", 5);
      return new
      {
        DrariNorGameRewards = new { QuestsCompleted = new string[0] },
        VCGReward = new { BalanceChange = 5, Balance = 5, BoostMultiplier = 2 },
        VCKReward = new { BalanceChange = 2, Balance = 2, BoostMultiplier = 2 },
        DrariNorStats = new { BaseScore = sent.finalScore, HeroBonusScore = 3, LevelBonusScore = 4, QuestProgression = 1, PlayerLevel = 2 },
      };
    });
    ClearBoard();
    PuzzleGameBoard board = PuzzleGameBoard.Instance;
    board.AddMonster(MonsterType.Monster, 1, 2);
    // The hero at (2,2) slays the monster at (1,2), which gives the single kill, the single swipe
    // and the score of 10 sent at the end.
    Swipe(KeyCode.A);

    // With every free cell blocked, the next swipe leaves no move and the game goes into its end
    // sequence.
    FillWithoutMoves();
    HeroData.Instance.HeroBonus = 10; // the score bonus of the heroes owned, in percent
    Swipe(KeyCode.D, "EndSequence");
    RunUntil(() => GameRewardsMenu.Instance != null && GameRewardsMenu.Instance.CurrentStateName == "WaitEnd");

    Assert.Empty(PuzzleGameBoard.Instance.MovesAvailable);
    Assert.Equal(1, LocalUserData.Instance.GetGameLoadCount());
    Assert.Equal("Ivee", sent.heroNameUsed);
    Assert.Equal(1, sent.baseMonstersKilled);
    Assert.Equal(1, sent.gameSwipes);
    Assert.Equal(10, sent.gameScore);
    // 10 points plus the 10 percent hero bonus gives 11.
    Assert.Equal(11, sent.finalScore);
    GameRewardsMenu rewards = GameRewardsMenu.Instance;
    Assert.Equal("x5", rewards.GemsText.text);
    Assert.Equal("x2", rewards.TokensText.text);
    // The menu adds the returned HeroBonusScore 3 and LevelBonusScore 4 to BaseScore, so it shows
    // 11 + 7 = 18 in comma format.
    Assert.Equal(TextHelpers.CommaSeparatedNumber(sent.finalScore + 7), rewards.EndGameScore.Score.text);

    rewards.ContinuePressed();
    // Continue leaves the puzzle scene; the limit is 300 frames here instead of 1500.
    RunUntil(() => SceneManager.GetActiveScene().name == "Landing", 300);
    Assert.Equal("PostGameMenu", GameController.Instance.MenuNameToOpen);
    Assert.Equal(5, GemData.Instance.Gems);
    Assert.Empty(exceptions);
  }

  [Fact]
  public void AGameEndedOfflineRunsGameFinishedOnceTheConnectionIsBack()
  {
    List<string> exceptions = StartGame();
    int calls = 0;
    PlayFabServer.SetCloudScript("GameFinished", call =>
    {
      calls++;
      return new { };
    });
    ClearBoard();
    PuzzleGameBoard.Instance.AddMonster(MonsterType.Monster, 1, 2);
    Swipe(KeyCode.A);
    FillWithoutMoves();
    GameObjectSceneConnector connector = GameObject.Find("SceneConnector").GetComponent<GameObjectSceneConnector>();
    // Error menus are attached to the scene connector so the game has somewhere to show the
    // connection error.
    connector.ErrorMenuController = MiscMenuScene.ErrorMenus(connector.transform);
    Swipe(KeyCode.D, "EndSequence");
    // The error is raised right after the end sequence starts, so the game is offline when it
    // tries to report the finished game.
    ConnectionManager.Instance.ConnectionError();
    RunUntil(() => EndGamePresentation.Instance.CurrentStateName == "NoConnection");

    ConnectionManager.Instance.ConnectionConfirmed();
    RunUntil(() => EndGamePresentation.Instance.CurrentStateName != "NoConnection", 100);
    // The extra frames give any repeated GameFinished call time to happen, so a count of exactly 1
    // rules out both a lost call and a duplicate one.
    EngineLoop.RunFrames(30);

    Assert.Equal(1, calls);
    Assert.Empty(exceptions);
  }

  [Fact]
  public void PostGameMenuFreeGiftClaimsGemsOnceThenWaitsForItsTimer()
  {
    TestEngine.StartLoggedIn();
    List<string> exceptions = Exceptions();
    int claims = 0;
    PlayFabServer.SetCloudScript("ClaimFreeGiftBonus", call =>
    {
      claims++;
      PlayFabServer.AddCurrency(call.PlayFabId, "GM", 10);
      // The handler moves the gift timestamp eight hours ahead, in the sortable "s" format. After
      // the claim the gift is not ready again, which hides the button and makes the second claim
      // send nothing.
      PlayFabServer.SetReadOnlyData(call.PlayFabId, "TimestampedData", JsonWrapper.SerializeObject(new { FreeGiftTimestamp = DateTime.Now.AddHours(8).ToString("s") }));
      return new { VCGReward = new { BalanceChange = 10, Balance = 10, BoostMultiplier = 1 }, gemReward = 10 };
    });
    // The Landing scene's menu manager with the post-game menu, and the rewards menu it shows.
    new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(SoundManager), typeof(MenuNameManager), typeof(SimpleTouchHandler));
    // The chained assignment sets the connector's RewardsMenu and keeps the same instance in
    // rewardsMenu.
    RewardsMenu rewardsMenu = new GameObject("SceneConnector", typeof(GameObjectSceneConnector)).GetComponent<GameObjectSceneConnector>().RewardsMenu
      = new GameObject("RewardsMenu", typeof(RewardsMenu)).GetComponent<RewardsMenu>();
    rewardsMenu.GemsRewardPrefab = BuilderGameScene.Wired<GemsRewardScript>("GemsReward").gameObject;
    rewardsMenu.StarburstPrefab = BuilderGameScene.Prefab("Starburst", typeof(StarburstRewardScript), typeof(Animator));
    GameObject postGame = BuilderGameScene.Wired<PostGameMenuManager>("PostGameMenu", typeof(Animator)).gameObject;
    GameObject managerObject = new GameObject("MenuManager");
    // Unity defers the components' Awake on an inactive object, so the manager starts only after
    // its canvas, prefabs and menu list are set, when the object is activated.
    managerObject.SetActive(false);
    MenuManager manager = managerObject.AddComponent<MenuManager>();
    manager.MainCanvas = new GameObject("MainCanvas", typeof(Canvas)).GetComponent<Canvas>();
    manager.PleaseWaitPrefab = BuilderGameScene.Prefab("PleaseWait");
    manager.menuList = new List<MenuEntry> { new MenuEntry { Name = "PostGameMenu", Prefab = postGame } };
    managerObject.SetActive(true);
    GameController.Instance.MenuNameToOpen = "PostGameMenu";
    GameController.Instance.SetMenuToRun();
    EngineLoop.RunFrames(3);

    PostGameMenuManager menu = manager.GetCurrentMenu().GetComponent<PostGameMenuManager>();
    Assert.True(menu.FreeGiftButton.gameObject.activeSelf);
    menu.ClaimFreeGiftBonus();
    // The please-wait overlay appears during the claim call itself, before any frame runs.
    Assert.True(manager.IsShowingPleaseWait);
    RunUntil(() => !manager.IsShowingPleaseWait, 60);
    EngineLoop.RunFrames(5);
    Assert.Equal(1, claims);
    Assert.Equal(10, GemData.Instance.Gems);
    Assert.True(rewardsMenu.gameObject.activeSelf);
    Assert.Equal("x10", rewardsMenu.GetComponentInChildren<GemsRewardScript>().CountText.text);
    Assert.False(menu.FreeGiftButton.gameObject.activeSelf);

    menu.ClaimFreeGiftBonus();
    EngineLoop.RunFrames(5);
    Assert.Equal(1, claims);
    Assert.Empty(exceptions);
  }

  [Fact]
  public void QuitFromTheSettingsMenuGoesToTheMainMenuWithoutTheServer()
  {
    List<string> exceptions = StartGame();
    int finished = 0;
    // The handler only counts calls, so a count of zero shows that quitting never reports a
    // finished game.
    PlayFabServer.SetCloudScript("GameFinished", call => finished++);

    UIController.Instance.OnMenuButtonPressed();
    EngineLoop.RunFrame();
    Assert.True(UIController.Instance.MenuCanvasStatus);
    Assert.True(GameBoardOverlayController.Instance.SettingsOn);
    UnityEngine.Object.FindObjectOfType<GameSettingsMenuController>().QuitPressed();
    RunUntil(() => SceneManager.GetActiveScene().name == "Landing", 300);

    Assert.Equal("MainMenu", GameController.Instance.MenuNameToOpen);
    // Quitting still leaves exactly one game load recorded.
    Assert.Equal(1, LocalUserData.Instance.GetGameLoadCount());
    Assert.Equal(0, finished);
    Assert.Empty(exceptions);
  }
}
