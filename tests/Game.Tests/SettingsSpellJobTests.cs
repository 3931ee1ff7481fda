/*
 * Checks the settings menu, the spell book, language lookup and local user data persisting between
 * launches. Helpers imported statically from MiscMenuScene and TestEngine build the scene objects,
 * capture the console, poll and reach the server player. MainMenu builds a disabled main menu
 * holding a disabled hero selection controller and marks the menu focused, ready for its button
 * handlers to be called. Most tests start from StartLoggedIn. The last one restarts the engine on
 * the same data folder to read the saved values back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MiscMenuScene;
using static TestEngine;

public class SettingsSpellJobTests
{
  const string SupportUrl = "https://helpdesk.example/support";

  // The main menu as the settings and spells buttons find it: focused, its hero panel showing.
  static MainMenuScreen MainMenu()
  {
    // Each localizer gets a TextMeshProUGUI, so its value can be read after a language change.
    MainHeroSelectionController heroes = Live<MainHeroSelectionController>("Heroes", h =>
    {
      h.enabled = false;
      h.PurchaseLocalizer = Live<TextLocalizerTMPro>("Purchase", l => l.gameObject.AddComponent<TextMeshProUGUI>());
      h.PlayLocalizer = Live<TextLocalizerTMPro>("Play", l => l.gameObject.AddComponent<TextMeshProUGUI>());
    });
    MainMenuScreen main = Live<MainMenuScreen>("MainMenuScreen", m =>
    {
      m.enabled = false;
      m.HeroSelectionController = heroes;
    });
    main.HasFocus = true;
    return main;
  }

  [Fact]
  public void SettingsChangeTheLanguageAndOpenSupport()
  {
    // VersionData carries the support address that the support button opens.
    StartLoggedIn(() => PlayFabServer.TitleData["VersionData"] =
      "{\"android\":{\"latestId\":\"1.0.0\",\"lastCriticalId\":\"1.0.0\",\"techSupportURL\":\"" + SupportUrl + "\"}}");
    MenuManager menus = Landing();
    // French gets one text source holding only [PLAY], so switching to French changes the Play
    // label.
    LanguageTextController.Instance.Languages[TextHelpers.GameLanguage.French].sourceList =
      new List<TextAsset> { new TextAsset("{\"[PLAY]\":\"Jouer\"}") };
    MainMenuScreen main = MainMenu();
    main.HeroSelectionController.PlayLocalizer.key = "[PLAY]";
    // Five flags spaced 100 apart on x. The selector sits on the flag of the current language, so
    // language 0 is at 0 and French, language 1, is at 100.
    SettingeMenuManager prefab = Menu<SettingeMenuManager>("SettingsMenu", s =>
    {
      s.flagTransforms = new List<Transform>();
      for (int i = 0; i < 5; i++)
        s.flagTransforms.Add(Live<Image>("Flag" + i, f => f.transform.localPosition = new Vector3(100 * i, 0, 0), s.transform).transform);
    });
    EngineLoop.RunFrames(2);
    // Before the switch, [PLAY] has no text in the current language, so it shows with the "*"
    // marker.
    Assert.Equal("*[PLAY]", main.HeroSelectionController.PlayLocalizer.value);

    main.SettingsMenuPressed(prefab.gameObject);
    EngineLoop.RunFrames(2);
    SettingeMenuManager settings = menus.GetCurrentPopup().GetComponent<SettingeMenuManager>();
    Assert.Equal(0f, settings.flagSelector.transform.localPosition.x);
    Assert.False(settings.ClearLogObject.activeSelf);

    // Setting French twice logs one options event: splitting the log into 2 pieces means exactly
    // one match. The choice is saved locally as Language 1 under a key built from TitleId twice
    // and "kTQUserData".
    string log = Console(() =>
    {
      settings.SetLanguage(TextHelpers.GameLanguage.French);
      settings.SetLanguage(TextHelpers.GameLanguage.French);
      EngineLoop.RunFrames(2);
    });
    Assert.Equal(2, log.Split("DDNA event options").Length);
    Assert.Contains("DDNA event options {\"action\":\"Change\",\"option\":\"Language\",\"optionValue\":1}", log);
    Assert.Equal(1, LanguageTextController.Instance.CurrentGameLanguage);
    Assert.Equal("Jouer", main.HeroSelectionController.PlayLocalizer.value);
    Assert.Equal("Ivee", main.HeroSelectionController.HeroPanel.UnlockedName.thisName);
    Assert.Equal(100f, settings.flagSelector.transform.localPosition.x);
    string saved = PlayerPrefs.GetString(LoadingScene.TitleId + LoadingScene.TitleId + "kTQUserData");
    Assert.Equal(1, JsonUtility.FromJson<LocalGameUserData>(saved).Language);

    // The support button opens the address from VersionData and leaves ClearLogObject hidden.
    Assert.Contains("Application.OpenURL: " + SupportUrl + "\n", Console(settings.SupportButtonPressed));
    Assert.False(settings.ClearLogObject.activeSelf);
  }

  /// <summary>
  /// Spell(n, gems) makes item spell_0n with a bonus of n, a localized-name key and a price in GM.
  /// </summary>
  static CatalogItem Spell(int number, uint gems)
  {
    return new CatalogItem
    {
      ItemId = "spell_0" + number,
      ItemClass = "spell_class",
      DisplayName = "Spell" + number,
      CustomData = "{\"SPELL_BONUS\":\"" + number + "\",\"LOCAL_NAME\":\"[SPELL_0" + number + "]\"}",
      VirtualCurrencyPrices = new Dictionary<string, uint> { { "GM", gems } }
    };
  }

  [Fact]
  public void SpellBookChangesAreSavedToUserDataWhenTheMenuCloses()
  {
    // The spells are added out of order, but SpellData is expected to index them so that entry 1
    // is spell_02.
    StartLoggedIn(() => PlayFabServer.Catalog.AddRange(new[] { Spell(3, 300), Spell(1, 0), Spell(2, 200) }));
    MenuManager menus = Landing();
    MainMenuScreen main = MainMenu();
    SpellsMenuManager prefab = Menu<SpellsMenuManager>("SpellsMenu", s =>
    {
      s.ScrollTutorialPrefab = Menu<MenuScreen>("ScrollTutorial").gameObject;
      s.selectedSpellsObjects = new List<GameObject>();
      for (int i = 0; i < 3; i++)
        s.selectedSpellsObjects.Add(Live<Image>("Slot" + i, null, s.transform).gameObject);
    });
    Assert.Equal(3, SpellData.Instance.NumSpellItems);
    Assert.Equal("spell_02", SpellData.Instance.SpellDataAtIndex(1).itemId);

    main.SpellsButtonPressed(prefab.gameObject);
    EngineLoop.RunFrames(2);
    SpellsMenuManager spells = menus.GetCurrentMenu().GetComponent<SpellsMenuManager>();
    Assert.Equal(3, spells.tableView.GetComponentsInChildren<SpellCell>().Length);
    // The scroll tutorial popup opens with the menu and is closed before any spell is selected.
    Assert.Equal("ScrollTutorial(Clone)", menus.GetCurrentPopup().name);
    menus.ClosePopup();

    // Trace: select 02, clear slot 0, then select 03, 01 and 02, leaving no free slot. SpellSlots
    // still holds the earlier state until the menu closes, then becomes 03, 02, 01.
    spells.SpellSelectPressed("spell_02");
    spells.RemoveButtonPressed(0);
    spells.SpellSelectPressed("spell_03");
    spells.SpellSelectPressed("spell_01");
    spells.SpellSelectPressed("spell_02");
    Assert.False(spells.SlotIsAvailable());
    Assert.True(spells.selectedSpellsObjects[1].activeSelf);
    Assert.Equal(new[] { "spell_01", "none", "none" }, SpellData.Instance.SpellSlots);

    spells.MenuBaseCloseCurrent();
    // Polls, with a limit of 300, until the closing save has written PlayerSpellBook on the
    // server.
    RunUntil(() => Player.UserData.ContainsKey("PlayerSpellBook"), 300);
    Assert.Equal(new[] { "spell_03", "spell_02", "spell_01" }, SpellData.Instance.SpellSlots);
    Assert.Equal("{\"Spell01\":\"spell_03\",\"Spell02\":\"spell_02\",\"Spell03\":\"spell_01\"}", Player.UserData["PlayerSpellBook"].Value);
    Assert.Equal(3, UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.ChangedSpells.ToString()));
    Assert.False(spells.gameObject.activeSelf);
  }

  [Fact]
  public void LanguageTextsLookUpTheCurrentLanguageWithMarkedFallbacks()
  {
    TestEngine.StartLoggedIn();
    LanguageTextController texts = LanguageTextController.Instance;
    // Language 0 has two sources that both define [OK]. The expected "OK" shows that the first
    // source wins. Language 3 defines only [YES].
    texts.Languages[0].sourceList = new List<TextAsset> { new TextAsset("{\"[OK]\":\"OK\",\"[NO]\":\"No\"}"), new TextAsset("{\"[OK]\":\"Fine\",\"[YES]\":\"Yes\"}") };
    texts.Languages[3].sourceList = new List<TextAsset> { new TextAsset("{\"[YES]\":\"Ja\"}") };
    texts.PlayerChangeLanguage(3);

    // Changing to the language already in use returns false. A real change returns true.
    Assert.False(texts.PlayerChangeLanguage(3));
    Assert.Equal("Ja", TextHelpers.LocalizedText("[YES]"));
    // A key that language 3 lacks but language 0 has comes back as the key with a "*" marker. A
    // key found nowhere, such as "plain", is also marked.
    Assert.Equal("*[OK]", texts.Text("[OK]"));
    Assert.True(texts.PlayerChangeLanguage(0));
    Assert.Equal("OK", texts.Text("[OK]"));
    Assert.Equal("Yes", texts.Text("[YES]"));
    Assert.Equal("*plain", texts.Text("plain"));

    // Pressing and releasing Backspace switches the lookup. Afterwards a known key returns the
    // bare key, an unknown bracketed key stays marked, and plain text comes back unmarked.
    Input.SetKey(KeyCode.Backspace, true);
    EngineLoop.RunFrame();
    Input.SetKey(KeyCode.Backspace, false);
    EngineLoop.RunFrame();
    Assert.Equal("[OK]", texts.Text("[OK]"));
    Assert.Equal("*[MISSING]", texts.Text("[MISSING]"));
    Assert.Equal("plain", texts.Text("plain"));

    CultureInfo culture = CultureInfo.CurrentCulture;
    // The invariant culture makes the grouping separator a comma, so 1234567 becomes "1,234,567".
    // The old culture is put back afterwards.
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    Assert.Equal("0", TextHelpers.CommaSeparatedNumber(0));
    Assert.Equal("1,234,567", TextHelpers.CommaSeparatedNumber(1234567));
    CultureInfo.CurrentCulture = culture;
  }

  [Fact]
  public void LocalUserDataIsReadBackOnTheNextLaunch()
  {
    TestEngine.StartLoggedIn();
    string folder = Application.persistentDataPath;
    string device = LocalUserData.Instance.GetDeviceIdentifier();
    string player = PlayFabServer.CurrentPlayerId;
    // The language and load count are set, then two frames pass before the engine is torn down.
    LocalUserData.Instance.SetLanguage(TextHelpers.GameLanguage.German);
    LocalUserData.Instance.SetGameLoadCount(7);
    EngineLoop.RunFrames(2);

    TestEngine.Fresh();
    // Pointing the new engine at the first run's data folder lets Launch read back the language,
    // load count, device id and player id.
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
    EngineLoop.Reset();
    PlayFabServer.Reset();
    Launch();

    Assert.Equal(TextHelpers.GameLanguage.German, LanguageTextController.Instance.CurrentGameLanguage);
    Assert.Equal(7, LocalUserData.Instance.GetGameLoadCount());
    Assert.Equal(device, LocalUserData.Instance.GetDeviceIdentifier());
    Assert.Equal(player, PlayFabServer.CurrentPlayerId);
  }
}
