/*
 * Builds menu scenes by hand from bare GameObjects and steps the engine loop to check the menu
 * manager, the credits popup and the sound settings. Fresh points PERSISTENT_DATA_PATH at a new
 * temporary folder and resets EngineLoop, and each test calls it before making any object.
 * MenuScene adds the objects the menu manager works with, and GameController.MenuNameToOpen picks
 * which menuList entry gets opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuJobTests
{
  static void Fresh()
  {
    // A unique folder per call, so files written by one test are not seen by another.
    string dir = Path.Combine(Path.GetTempPath(), "menujobs-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(dir);
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
    EngineLoop.Reset();
  }

  static T Make<T>(string name, Transform parent = null) where T : Component
  {
    GameObject go = new GameObject(name);
    // With false the child keeps its local values and sits at its parent's origin.
    if (parent != null)
      go.transform.SetParent(parent, false);
    return go.AddComponent<T>();
  }

  // The Landing scene's menu objects: event system, game controller, error and reward controllers,
  // sound manager and the menu manager on its canvas.
  static MenuManager MenuScene(string menuToOpen, List<MenuEntry> menus)
  {
    Make<EventSystem>("EventSystem");
    GameController game = Make<GameController>("GameController");
    // The manager opens the menuList entry whose Name matches; the credits test passes an empty
    // name and an empty list.
    game.MenuNameToOpen = menuToOpen;
    Make<ErrorController>("ErrorController");
    Make<RewardsController>("RewardsController");
    Make<SoundManager>("SoundManager");
    MenuManager manager = Make<MenuManager>("MenuManager");
    manager.MainCanvas = Make<Canvas>("MainCanvas");
    manager.menuList = menus;
    return manager;
  }

  [Fact]
  public void MenuManagerOpensTheMenuGameControllerNames()
  {
    Fresh();
    GameObject prefab = new GameObject("MainMenuScreen");
    // Kept inactive so the manager's copy of it is what wakes, not the prefab itself.
    prefab.SetActive(false);
    prefab.AddComponent<Animator>();
    prefab.AddComponent<MenuScreen>();
    MenuManager manager = MenuScene("MainMenu", new List<MenuEntry> { new MenuEntry { Name = "MainMenu", Prefab = prefab } });

    EngineLoop.RunFrames(3);

    GameObject menu = manager.GetCurrentMenu();
    Assert.NotNull(menu);
    Assert.True(menu.activeInHierarchy);
    Assert.Same(manager.MainCanvas.transform, menu.transform.parent);
    Assert.True(menu.GetComponent<MenuScreen>().HasFocus);
    // Even with the menu open and focused, MenuIsReady is expected to stay false.
    Assert.True(menu.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));
    Assert.False(GameController.Instance.MenuIsReady);
  }

  [Fact]
  public void CreditsPageThroughTheirEntriesThenClose()
  {
    Fresh();
    MenuManager manager = MenuScene("", new List<MenuEntry>());
    GameObject popup = new GameObject("CreditsMenu");
    popup.SetActive(false);
    Animator anim = popup.AddComponent<Animator>();
    Make<CreditsAnimHelper>("Anim", popup.transform);
    CreditsMenu credits = popup.AddComponent<CreditsMenu>();
    credits.MainHeadingText = Make<TextMeshProUGUI>("Main", popup.transform);
    credits.SubHeadingText = Make<TextMeshProUGUI>("Sub", popup.transform);
    credits.EntryBodyText = Make<TextMeshProUGUI>("Body", popup.transform);
    // Short waits so that both pages and the close fit within the frames run below.
    credits.BaseEntryWait = 1f;
    credits.AdditionalEntryWait = 0.5f;
    credits.CreditEntries = new List<CreditEntry>
    {
      new CreditEntry { MainHeading = "Game", SubHeading = "Code", Entries = new List<string> { "Ann", "Bob" } },
      new CreditEntry { MainHeading = "Game", SubHeading = "Art", Entries = new List<string> { "Cy" } },
    };
    EngineLoop.RunFrames(2);

    // OpenPopup takes the popup's Animator; two frames later the first page shows with its names
    // joined by newlines.
    manager.OpenPopup(anim);
    EngineLoop.RunFrames(2);
    Assert.Equal("Code", credits.SubHeadingText.text);
    Assert.Equal("Ann\nBob", credits.EntryBodyText.text);

    EngineLoop.RunFrames(120);
    Assert.Equal("Art", credits.SubHeadingText.text);
    Assert.Equal("Cy", credits.EntryBodyText.text);
    Assert.True(popup.activeSelf);

    // After the last page the popup closes itself and is no longer the manager's current popup.
    EngineLoop.RunFrames(150);
    Assert.False(popup.activeSelf);
    Assert.Null(manager.GetCurrentPopup());
  }

  [Fact]
  public void SoundSlidersSaveVolumesThroughTheSoundManager()
  {
    Fresh();
    SoundManager sound = Make<SoundManager>("SoundManager");
    GameObject panel = new GameObject("Sound");
    // Kept inactive while the bars are assigned, so the helper wakes with them in place.
    panel.SetActive(false);
    SoundConfigHelper helper = panel.AddComponent<SoundConfigHelper>();
    helper.MusicBar = Bar("Music", panel.transform);
    helper.SfxBar = Bar("Sfx", panel.transform);
    panel.SetActive(true);
    EngineLoop.RunFrames(2);
    // With no saved prefs the music slider starts at 0.7.
    Assert.Equal(0.7f, helper.MusicBar.Slider.value, 3);

    helper.MusicBar.Slider.value = 0.25f;
    // Changes are forwarded by hand because no UI event fires here; only the sfx bar gets a
    // release call.
    helper.MusicBar.OnSliderChanged();
    helper.SfxBar.Slider.value = 0f;
    helper.SfxBar.OnSliderChanged();
    helper.SfxBar.OnSliderReleased();
    EngineLoop.RunFrames(2);

    // Volumes are stored as 0 to 100, so 0.25 saves 25. The -1 default tells a missing SfxPrefs
    // key apart from a saved 0.
    Assert.Equal(25, sound.MusicVolume);
    Assert.Equal(25, PlayerPrefs.GetInt("MusicPrefs"));
    Assert.Equal(0, PlayerPrefs.GetInt("SfxPrefs", -1));
  }

  static SliderBar Bar(string name, Transform parent)
  {
    GameObject go = new GameObject(name);
    // Inactive until Slider and SliderTransform are set, so the bar wakes with both.
    go.SetActive(false);
    go.transform.SetParent(parent, false);
    SliderBar bar = go.AddComponent<SliderBar>();
    bar.Slider = go.AddComponent<Slider>();
    bar.SliderTransform = Make<Image>("Fill", go.transform).GetComponent<RectTransform>();
    go.SetActive(true);
    return bar;
  }
}
