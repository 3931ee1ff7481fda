/*
 * Covers two behaviours. In the first, each menu that announces MenuOpening joins the back stack,
 * and Escape reaches only the newest live one. A destroyed menu drops out, so the next press
 * reaches the one below it. In the second, the TimedEventManager and GameAssetList made in the
 * Loading scene stay alive across loads, the copies made by a reload remove themselves, and events
 * added before the loads are still there afterwards.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Game code that rests on the engine: frames, input, messages by name, destruction and scene loads.
public class EngineBehaviourTests
{
  [Fact]
  public void EscapeClosesOnlyTheTopMenuAndADestroyedMenuLeavesTheStack()
  {
    TestEngine.Fresh();
    new GameObject("BackStack").AddComponent<BackActionStackManager>();
    int firstClosed = 0, secondClosed = 0;
    BackButtonAction first = new GameObject("FirstMenu").AddComponent<BackButtonAction>();
    BackButtonAction second = new GameObject("SecondMenu").AddComponent<BackButtonAction>();
    first.OnBackPressedEvent.AddListener(() => firstClosed++);
    second.OnBackPressedEvent.AddListener(() => secondClosed++);
    // Menu prefabs call these by name.
    first.SendMessage("MenuOpening");
    second.SendMessage("MenuOpening");
    // One frame lets both MenuOpening calls take effect before the first Escape is pressed.
    EngineLoop.RunFrame();

    PressEscape();
    Assert.Equal(0, firstClosed);
    Assert.Equal(1, secondClosed);

    // Destroy takes effect at the end of the frame, so the frame below must run before the check
    // and the next press.
    Object.Destroy(second.gameObject);
    EngineLoop.RunFrame();
    // This is Unity's overloaded equality, which is true once the object is destroyed even though
    // the C# reference is still set.
    Assert.True(second == null);
    PressEscape();
    Assert.Equal(1, firstClosed);
    Assert.Equal(1, secondClosed);
  }

  /// <summary>
  /// The key is held for one frame and released on the next, so each call makes one press and
  /// leaves Escape up for the next call.
  /// </summary>
  static void PressEscape()
  {
    Input.SetKey(KeyCode.Escape, true);
    EngineLoop.RunFrame();
    Input.SetKey(KeyCode.Escape, false);
    EngineLoop.RunFrame();
  }

  [Fact]
  public void TimedEventManagerAndAssetListSurviveSceneLoadsAndTheirDuplicatesRemoveThemselves()
  {
    TestEngine.Fresh();
    SceneManager.SetSceneContent("Loading", () =>
    {
      new GameObject("TimedEvents").AddComponent<TimedEventManager>();
      new GameObject("GameAssetList").AddComponent<GameAssetList>();
    });
    SceneManager.LoadScene("Loading");
    EngineLoop.RunFrame();
    TimedEventManager manager = TimedEventManager.Instance;
    GameAssetList assets = GameAssetList.Instance;
    Assert.NotNull(manager);
    manager.AddGameTimedEvent("daily", new TimedGameEvent(TimedEventManager.TimedEventType.Daily, () => "2000-01-01"));

    SceneManager.LoadScene("MainMenu");
    EngineLoop.RunFrame();
    SceneManager.LoadScene("Loading");
    // The second load builds a new manager and asset list next to the surviving ones. Two frames
    // give the duplicates time to remove themselves before the checks below.
    EngineLoop.RunFrames(2);

    Assert.Equal("Loading", SceneManager.GetActiveScene().name);
    Assert.Same(manager, TimedEventManager.Instance);
    Assert.True(manager != null);
    // Exactly one manager exists, so the copy from the reload is gone, not just shadowed by
    // Instance.
    Assert.Single(Object.FindObjectsOfType<TimedEventManager>());
    Assert.Same(assets, GameAssetList.Instance);
    Assert.True(assets != null);
    // The event's date source returns a past day, so a negative remaining time shows the event
    // kept its data across the loads.
    Assert.True(manager.Remaining("daily") < System.TimeSpan.Zero);
  }
}
