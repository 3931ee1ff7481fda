/*
 * Checks smaller menu pieces against the test engine: platform achievements, image sharing,
 * connection loss in play and while loading, cloud-script debug buttons, debug button removal,
 * hero story chapters, PlayFab error routing and session tick timing. Objects come from
 * MiscMenuScene. Live fills blank inspector references with placeholder children before waking an
 * object, Menu makes prefabs to instantiate, and Landing sets up the menu manager and error menus.
 * TestEngine starts a fresh or logged-in session against PlayFabServer, whose Unavailable flag the
 * tests set to cut the server off. Time.timeScale is raised where the game waits on timers.
 */
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MiscMenuScene;
using static TestEngine;

public class MiscMenuJobTests
{
  [Fact]
  public void AchievementsButtonOpensThePlatformViewWithNobodySignedIn()
  {
    TestEngine.StartLoggedIn();
    // Disabled so that only the button handler runs, not the screen's own startup.
    MainMenuScreen main = Live<MainMenuScreen>("MainMenuScreen", m => m.enabled = false);

    // Captures console output during the press; with nobody signed in the platform view opens with
    // zero achievements reported.
    Assert.Contains("Social: achievements UI (0 reported)", Console(main.AchievementsButtonPressed));
    Assert.Equal(SocialController.eLoginState.NotLoggedIn, SocialManager.Instance.LoginState);
    Assert.Empty(Social.ReportedAchievements);
  }

  [Fact]
  public void ShareImageCapturesTheScreenAndPostsNothingWithoutFacebook()
  {
    TestEngine.StartLoggedIn();
    MenuManager menus = Landing();
    GameStateController game = Live<GameStateController>("GameStateController", g => g.enabled = false);
    // InputTag is set explicitly; the popup's other references get placeholders from Menu.
    ImageSharePopup popupPrefab = Menu<ImageSharePopup>("SharePopup", p => p.InputTag = Live<TmProTextInputHelper>("Input", null, p.transform));
    ImageShareController share = Live<ImageShareController>("ImageShare", s =>
    {
      s.enabled = false;
      s.SharePopupPrefab = popupPrefab.gameObject;
    });

    share.SharePressed();
    EngineLoop.RunFrames(2);
    ImageSharePopup popup = share.GetComponentInChildren<ImageSharePopup>();
    // The open popup registers itself in the busy list, which empties again once it closes.
    Assert.Equal(new[] { "SharePopup" }, game.BusyList);
    Assert.Equal(Screen.width, popup.CaptureImage.sprite.texture.width);
    Assert.False(share.SharePopupWatermark.activeSelf);
    Assert.False(share.ShareButton.gameObject.activeSelf);

    popup.SharePressed();
    EngineLoop.RunFrames(3);
    // Sharing without a Facebook login leaves no please-wait overlay and keeps the popup open.
    Assert.False(FB.IsLoggedIn);
    Assert.False(menus.IsShowingPleaseWait);
    Assert.True(popup.gameObject.activeInHierarchy);

    popup.BackPressed();
    EngineLoop.RunFrame();
    Assert.Null(share.GetComponentInChildren<ImageSharePopup>());
    Assert.Empty(game.BusyList);
  }

  [Fact]
  public void LosingTheServerShowsNoConnectionUntilASessionTickGetsThrough()
  {
    TestEngine.StartLoggedIn();
    MenuManager menus = Landing();
    // Thirty times speed lets the session tick timers expire within the frames waited.
    Time.timeScale = 30f;
    PlayFabServer.Unavailable = true;

    RunUntil(() => ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True, 400);
    // One more frame so the no-connection menu is instantiated under the canvas.
    EngineLoop.RunFrame();
    Assert.Equal(ConnectionManager.eConnection.False, ConnectionManager.Instance.IsConnected);
    Assert.Equal(AccountManager.InternetConnectionStrategy.NoConnection, AccountManager.Instance.ConnectionStrategy);
    Assert.True(ErrorController.Instance.HasAnError);
    Assert.True(menus.IsShowingError);
    Assert.Contains("NoConnection", ErrorMenusShown());
    Assert.NotNull(menus.MainCanvas.transform.Find("NoConnection(Clone)"));

    PlayFabServer.Unavailable = false;
    RunUntil(() => ConnectionManager.Instance.IsConnected == ConnectionManager.eConnection.True, 400);
    Assert.Equal(AccountManager.InternetConnectionStrategy.Connected, AccountManager.Instance.ConnectionStrategy);
    // The server error raised after the no-connection menu stays until the player closes it.
    Assert.True(ErrorController.Instance.HasAnError);
    Assert.Contains("SimpleError", ErrorMenusShown());
    // The no-connection menu goes away once the connection returns, while SimpleError remains.
    Assert.Null(menus.MainCanvas.transform.Find("NoConnection(Clone)"));
  }

  [Fact]
  public void LoadingWithoutServerWaitsUntilThePlayerContinuesOffline()
  {
    TestEngine.Fresh();
    PlayFabServer.Unavailable = true;
    LoadingScene.Register();
    SceneManager.LoadScene(SceneList.Scenes.Loading.ToString());
    // Cleared after the load call, so only exceptions raised during the loading frames count.
    Exceptions.Clear();
    EngineLoop.RunFrames(150);

    // Each failed login try also shows the server error itself.
    Assert.Equal(LoadingScreen.LoadingState.NoConnection.ToString(), UnityEngine.Object.FindObjectOfType<LoadingScreen>().CurrentStateName);
    Assert.Equal(new[] { "NoConnection", "SimpleError", "SimpleError" }, ErrorMenusShown());
    Assert.Equal(ConnectionManager.eConnection.False, ConnectionManager.Instance.IsConnected);
    Assert.Empty(Exceptions);

    // The no-connection button chooses to continue offline: errors clear, the strategy becomes
    // Continue and Landing loads.
    ErrorController.ErrorMenu().transform.Find("NoConnection(Clone)").GetComponent<ErrorMenu>().ButtonPressed();
    EngineLoop.RunFrames(5);
    Assert.False(ErrorController.Instance.HasAnError);
    Assert.Equal(AccountManager.InternetConnectionStrategy.Continue, AccountManager.Instance.ConnectionStrategy);
    Assert.Equal(SceneList.Scenes.Landing.ToString(), SceneManager.GetActiveScene().name);

    PlayFabServer.Unavailable = false;
    // Once the server is back, the login gets through without the player doing anything.
    RunUntil(() => AccountLoginController.Instance.IsLoggedIn, 200);
    Assert.Equal(ConnectionManager.eConnection.True, ConnectionManager.Instance.IsConnected);
    Assert.Equal(AccountManager.InternetConnectionStrategy.Connected, AccountManager.Instance.ConnectionStrategy);
  }

  [Fact]
  public void CloudScriptTestButtonsRunScriptsAddCurrencyAndPurchase()
  {
    // A catalog item priced at 5 gm; the debug controller's startup reports it as added.
    StartLoggedIn(() => PlayFabServer.Catalog.Add(new CatalogItem
    {
      ItemId = "test_item",
      ItemClass = "test_class",
      DisplayName = "Test item",
      VirtualCurrencyPrices = new Dictionary<string, uint> { { "gm", 5 } }
    }));
    string sent = null;
    PlayFabServer.SetCloudScript("helloWorld", call =>
    {
      // Serializes what the game sent so the fixed basic test arguments can be compared as JSON.
      sent = JsonWrapper.SerializeObject(call.FunctionArgument);
      return new { messageValue = "Hello" };
    });
    CloudScriptTestController debug = Live<CloudScriptTestController>("CloudScriptTest", c =>
    {
      c.playFabManager = PlayFabAccountManager.Instance;
      c.purchaseManager = PurchaseManager.Instance;
    });
    EngineLoop.RunFrames(5);
    Assert.Contains("Test item added...", debug.resultTextField.text);

    debug.BasicTestArgsPressed();
    // Adds 25 gm; buying test_item at 5 then leaves 20 on the server and in the result text.
    debug.currencyInputField.text = "25";
    debug.OnAddCurrencyPressed();
    EngineLoop.RunFrames(5);
    Assert.Equal("{\"argName\":\"sentFromUnityArg\",\"argVal\":\"sentFromUnityVal\"}", sent);
    Assert.Contains("helloWorld succeeded", debug.resultTextField.text);
    Assert.Contains("gm = 25", debug.resultTextField.text);

    debug.purchaseInputField.text = "test_item";
    debug.OnPurchaseItemPressed();
    EngineLoop.RunFrames(5);
    Assert.Equal(20, Player.Currency["gm"]);
    Assert.Contains(Player.Inventory, item => item.ItemId == "test_item");
    Assert.EndsWith("gm = 20", debug.resultTextField.text);
  }

  [Fact]
  public void DebugButtonsAreRemovedFromAReleaseBuild()
  {
    TestEngine.Fresh();
    GameDebugController debug = Live<GameDebugController>("GameDebug", d =>
      d.DebugButtons = new List<Button> { Live<Button>("AddPiece"), Live<Button>("PieceType") });
    EngineLoop.RunFrames(2);

    // In this build the controller destroys its buttons at startup and empties the list, the piece
    // type stays empty, and the spell bonus toggle still works.
    Assert.Empty(debug.DebugButtons);
    Assert.Null(GameObject.Find("AddPiece"));
    debug.PieceTypePressed();
    Assert.Equal("", debug.PieceTypeString);
    debug.ToggleSpellBonus();
    Assert.True(debug.SpellBonus);
    Assert.Equal("S", debug.SpellBonusText.text);
  }

  [Fact]
  public void HeroStoryChaptersGiveTheirKingdomAndGraphics()
  {
    TestEngine.Fresh();
    HeroStoryScript story = Live<HeroStoryScript>("Story", s => s.Story = new List<HeroParagraph>
    {
      Paragraph(s, 0, HeroParagraph.ParagraphType.Grasslands, false),
      Paragraph(s, 0, HeroParagraph.ParagraphType.Grasslands, false),
      Paragraph(s, 1, HeroParagraph.ParagraphType.Desert, false),
      Paragraph(s, 2, HeroParagraph.ParagraphType.SnowAndIce, true),
    });

    // Paragraph chapters run 0, 0, 1, 2, so the last chapter is 2, and each chapter's kingdom
    // follows its paragraphs' type.
    Assert.Equal(2, story.LastStoryChapter());
    Assert.Equal(GameDefines.GameWorlds.Desert, story.GetChapterKingdom(1));
    Assert.Equal(GameDefines.GameWorlds.SnowAndIce, story.GetChapterKingdom(2));
    // Turns on Story[2]'s graphic and nothing else.
    story.SetGraphicChapter(2);
    Assert.Equal(new[] { false, false, true, false }, story.Story.ConvertAll(p => p.graphic.activeSelf));
    story.UpdateGraphicChapter(0);
    Assert.True(story.Story[2].graphic.activeSelf);
    // Moves the display to Story[3]'s second graphic and turns Story[2]'s off.
    story.UpdateGraphicChapter(3);
    Assert.True(story.Story[3].graphic2.activeSelf);
    Assert.False(story.Story[2].graphic.activeSelf);
    story.TurnAllGraphicsOff();
    Assert.False(story.Story[3].graphic2.activeSelf);
  }

  static HeroParagraph Paragraph(HeroStoryScript story, int chapter, HeroParagraph.ParagraphType type, bool second)
  {
    // graphic2 exists only when second is true and is null otherwise.
    return new HeroParagraph
    {
      Chapter = chapter,
      type = type,
      graphic = Live<SpriteRenderer>("Graphic", null, story.transform).gameObject,
      graphic2 = second ? Live<SpriteRenderer>("Graphic2", null, story.transform).gameObject : null
    };
  }

  [Fact]
  public void ErrorControllerRoutesPlayFabErrorsAndClearsOnlyWhatItShould()
  {
    TestEngine.StartLoggedIn();
    MenuManager menus = Landing();
    ErrorController errors = ErrorController.Instance;
    int handled = 0;
    // Registered codes are handled without showing a menu, a null action still counts as handled,
    // and PartyNotFound is handled with nothing registered.
    errors.AddErrorAction(PlayFabErrorCode.InsufficientFunds, () => handled++);
    errors.AddErrorAction(PlayFabErrorCode.ItemNotFound, null);
    foreach (PlayFabErrorCode code in new[] { PlayFabErrorCode.InsufficientFunds, PlayFabErrorCode.ItemNotFound, PlayFabErrorCode.PartyNotFound })
      Assert.True(errors.ProcessPlayfabError(new PlayFabError { Error = code }));
    Assert.Equal(1, handled);
    Assert.False(errors.HasAnError);
    Assert.Empty(ErrorMenusShown());

    errors.ProcessPlayfabError(new PlayFabError { Error = PlayFabErrorCode.InvalidParams });
    EngineLoop.RunFrame();
    ErrorMenu shown = ErrorController.ErrorMenu().GetComponentInChildren<ErrorMenu>();
    Assert.Equal("*[INVALID_PARAMS]", shown.BodyText.text);
    Assert.True(menus.IsShowingError);
    // ClearNoConnectionErrors leaves this error in place; only the player's button press clears
    // it.
    errors.ClearNoConnectionErrors();
    Assert.True(errors.HasAnError);
    shown.ButtonPressed();
    EngineLoop.RunFrame();
    Assert.False(errors.HasAnError);
    Assert.False(menus.IsShowingError);
    Assert.Empty(ErrorMenusShown());

    // AccountBanned marks the account banned and shows the critical error menu.
    errors.ProcessPlayfabError(new PlayFabError { Error = PlayFabErrorCode.AccountBanned });
    Assert.True(AccountData.Instance.IsBanned());
    Assert.Equal(new[] { "CriticalError" }, ErrorMenusShown());

    // A critical error stays pending: the next scene's error menus raise it again.
    errors.RaiseDuplicateLoginError();
    // A new error menu controller without a parent, as a next scene would create.
    ErrorMenuController next = ErrorMenus(null);
    EngineLoop.RunFrame();
    Assert.Equal("*[DUPLICATE_LOGIN_ERROR]", next.GetComponentInChildren<ErrorMenu>().BodyText.text);
  }

  [Fact]
  public void SessionTicksComeEvery90SecondsAndEvery2WhileDisconnected()
  {
    TestEngine.StartLoggedIn();
    Landing();
    List<float> ticks = new List<float>();
    // Records Time.time on each SessionTick log line so the gaps between ticks can be measured.
    Application.LogCallback counter = (text, stack, type) =>
    {
      if (text == "RunCloudScript : SessionTick")
        ticks.Add(Time.time);
    };
    Application.logMessageReceived += counter;
    Time.timeScale = 30f;
    try
    {
      // One tick, then three more with the server cut off, then two more with it back: six ticks
      // and five gaps.
      RunUntil(() => ticks.Count == 1, 400);
      EngineLoop.RunFrame();
      PlayFabServer.Unavailable = true;
      RunUntil(() => ticks.Count == 4, 400);
      Assert.Equal(ConnectionManager.eConnection.False, ConnectionManager.Instance.IsConnected);
      PlayFabServer.Unavailable = false;
      RunUntil(() => ticks.Count == 6, 400);
    }
    finally
    {
      // Unhooked in finally so the handler does not outlive the test.
      Application.logMessageReceived -= counter;
    }

    // Each wait is chosen before the tick's answer arrives: a lost connection is first seen by the
    // tick after, and the first tick that gets through is followed by one more 2 s poll.
    float[] expected = { 90f, 90f, 2f, 2f, 90f };
    for (int i = 0; i < expected.Length; i++)
      Assert.InRange(ticks[i + 1] - ticks[i], expected[i] - 0.6f, expected[i] + 0.6f);
    Assert.Equal(ConnectionManager.eConnection.True, ConnectionManager.Instance.IsConnected);
  }
}
