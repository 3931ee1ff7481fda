/*
 * Builds the puzzle scene's objects for tests and registers builders for the scenes loaded on top
 * of it. Obj makes each root object inactive, runs the caller's setup on its component, then lets
 * Wire fill every reference still empty with blank children or the shared fx prefab. Build
 * collects these roots in a shared list and activates them only once all of them exist. Prefab,
 * Piece, Container and Sub make the blank prefabs and child parts that the setups hand out. Load
 * and RegisterAdditiveScenes register Build and the story, hero and kingdom builders under scene
 * names, to run when that scene is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using MonsterType = MonsterPieceScript.BaseType;
using PieceType = BoardPiece.BaseType;

// The "BuilderGame" (puzzle) scene as the editor would hold it: its singletons with the inspector
// values their scripts read, blank placeholder prefabs for the pieces, effects and overlays, and the
// additive scenes the game loads from it (hero story, hero data and kingdom scenes). Art and sound
// stay blank. Build() fills the active scene; Load() makes a scene change to BuilderGame build it.
public static class BuilderGameScene
{
  /// <summary>
  /// Build turns each name into a BoardSpellItem whose prefab is a blank object holding a
  /// BoardAction, so the spell list has exactly these ten entries in this order.
  /// </summary>
  public static readonly string[] Spells = { "Zapulate", "Telepop", "Rowzy", "Bolto", "Friend Zone", "Goldfinger", "Swapify", "Ka-Boom", "Unrock", "Genoblast" };
  /// <summary>
  /// The root objects made by Obj during the current Build; Build replaces the list first, so only
  /// that build's roots are activated at its end.
  /// </summary>
  static List<GameObject> roots;
  /// <summary>
  /// Backing field of fx: it is created on first use and then reused, so every effect or particle
  /// field filled here points to the same prefab.
  /// </summary>
  static GameObject effect;

  // The blank particle effect that stands in for every effect prefab.
  static GameObject fx
  {
    get
    {
      if (effect == null)
      {
        effect = Prefab("Effect", typeof(ParticleSystem), typeof(ParticleEffectsHelpers), typeof(ColorHeroParticles), typeof(Animator));
        effect.GetComponent<ParticleEffectsHelpers>().DestroyAutoTimer = 0.5f;
      }
      return effect;
    }
  }

  // Registers the scene and goes there as the game does (through the Loading scene). A returning
  // player's game opens with a one-page story: a tap (Input Mouse0) turns it.
  public static void Load()
  {
    // Build is registered under the BuilderGame name before the scene change, so the scene manager
    // builds the scene's objects when it loads that scene rather than now.
    SceneManager.SetSceneContent(SceneList.Scenes.BuilderGame.ToString(), Build);
    GameSceneManager.Instance.ChangeScene(SceneList.Scenes.BuilderGame, 0f);
  }

  public static void Build()
  {
    // This runs before any object exists, so any hero story, hero data or kingdom scene loaded
    // later already has a builder.
    RegisterAdditiveScenes();
    roots = new List<GameObject>();
    Obj<SoundManager>();
    Obj<GameSoundController>();
    Obj<BoardConfig>(c => { c.CellWidth = c.CellHeight = 100f; c.CellXStart = -200f; c.CellYStart = 200f; });
    Obj<GridHelpers>();
    Obj<InputController>();
    Obj<SimpleTouchHandler>();
    // The swiper gets a BoxCollider2D; in the stub such a box is one unit square at the object's
    // position, scaled by its transform, and it answers point tests only while enabled.
    Obj<BoardSwiper>(s => s.gameObject.AddComponent<BoxCollider2D>());
    PieceContainerManager pieces = Obj<PieceContainerManager>();
    // The container manager is made first so that the board's PieceContainer can point at its
    // object.
    Obj<PuzzleGameBoard>(b => b.PieceContainer = pieces.gameObject);
    // PieceContainers serves as the setup, filling the controller's container array before Wire
    // sees it.
    Obj<PieceTypeController>(PieceContainers);
    Obj<PieceCombineController>();
    Obj<PieceChangeController>();
    Obj<BoardStatus>();
    Obj<GameStatsManager>();
    Obj<GameEventsManager>();
    Obj<GameScoringController>();
    Obj<RandomPieceSpawner>();
    Obj<TowerPairController>();
    Obj<BoardTreasureCreator>();
    Obj<ScrollEffectsController>();
    Obj<EffectsController>(e => e.gameObject.AddComponent<ParticleEffectContainer>().PrefabList =
      new[] { "BigChoppa", "UrbanUnguent" }.Select(n => new EffectAsset { Name = n, EffectPrefab = fx }).ToArray());
    Obj<SwipeSoundManager>();
    // One HeroAsset per GameHeroes name, on a HeroAssetManager held by a child object.
    Obj<HeroGameResourceManager>(h => Sub<HeroAssetManager>(h).HeroAssetList = Enum.GetNames(typeof(HeroData.GameHeroes)).Select(HeroAsset).ToArray());
    Obj<KingdomGameResourceManager>(k =>
    {
      k.VillagePieces = new Sprite[4];
      k.CastlePieces = new Sprite[5];
      k.TowerPieces = new Sprite[4];
      // One KingdomResource per world, pointing at that world's kingdom scene with one blank music
      // clip.
      foreach (GameDefines.GameWorlds world in Enum.GetValues(typeof(GameDefines.GameWorlds)))
        k.Kingdoms.Add(new KingdomResource { GameWorld = world, WorldScene = KingdomScene(world), Music = new[] { new AudioClip() } });
    });
    // Tagged so that Camera.main, which in the stub returns the first enabled camera on a
    // MainCamera-tagged object, finds it.
    Obj<Camera>(c => c.gameObject.tag = "MainCamera");
    // The story texts start before the story controller hides them.
    TextRevealScript text = Obj<TextRevealScript>(t => t.gameObject.AddComponent<TMPro.TextMeshPro>());
    // Made before the StoryController so that its setup can hand both text objects to it.
    TextRevealScript heroicText = Obj<TextRevealScript>(t => t.gameObject.AddComponent<TMPro.TextMeshPro>());
    Obj<StoryController>(s =>
    {
      s.TextObject = text.gameObject;
      s.HeroicTextObject = heroicText.gameObject;
      // The sepia and fire effects each sit on their own child that holds a SpriteRenderer.
      s.SepiaImage = Sub<SpriteRenderer>(s).gameObject.AddComponent<_2dxFX_Sepia>();
      s.FireImage = Sub<SpriteRenderer>(s).gameObject.AddComponent<_2dxFX_Fire>();
    });
    Obj<HeroAbilityController>();
    Obj<BoardSpellController>(s => s.SpellList = Spells.Select(n => new BoardSpellItem { Name = n, SpellPrefab = Prefab(n, typeof(BoardAction)) }).ToList());
    Obj<PowerLootController>(p =>
    {
      // Three power containers, each a separate child with its own collider and its own filled and
      // unfilled parts.
      p.PowerTome = PowerContainer(p);
      p.PowerPotion = PowerContainer(p);
      p.PhilosophersStone = PowerContainer(p);
    });
    Obj<QuestActionController>();
    Obj<GameNotificationController>();
    Obj<GamePlayerNotifications>();
    Obj<GameBoardOverlayController>(o =>
    {
      // The overlay prefabs are wired at once, so their own references are filled and the overlay
      // controller's Wire finds these fields already set.
      o.SettingsPrefab = Wired<GameSettingsMenuController>("Settings").gameObject;
      o.SpellTitlePrefab = Wired<SpellTitleController>("SpellTitle").gameObject;
      o.SpellActivateHelperPrefab = Wired<BoardSpellHelper>("SpellHelper").gameObject;
    });
    Obj<UIController>();
    Obj<StrengthParticleController>(s => s.EffectPrefab = Prefab("Strength", typeof(MoveToTargetVelocity)));
    Obj<StrengthBarController>();
    Obj<ComboController>(c => c.ComboPrefab = Wired<ComboPresentation>("Combo").gameObject);
    Obj<DragonHealthScript>(d => d.HeartList = Enumerable.Range(0, 4).Select(i => Sub<SpriteRenderer>(d)).ToList());
    Obj<PlayerBonusAwardController>();
    Obj<GameDebugController>(d => d.NoGameNotifications = true);
    Obj<ImageShareController>();
    Obj<MenuNameManager>();
    Obj<CelIndicatorController>(c => c.LootActivatePrefab = Wired<LootActivateController>("LootActivate").gameObject);
    Obj<ImageContainerManager>();
    Obj<EndSequenceController>(e => e.EndGamePrefab = EndGamePrefab());
    // Renamed to SceneConnector, the same name that the Landing build in AccountScene gives its
    // connector object.
    Obj<GameObjectSceneConnector>().gameObject.name = "SceneConnector";
    Obj<GameStateController>();
    Obj<PuzzleBoardController>();
    // Activation waits until every root has been made and wired, so no root wakes before the
    // others and their references exist.
    foreach (GameObject go in roots)
      go.SetActive(true);
  }

  // The overlay shown at the end of a game: the presentation, the server call and the rewards menu.
  static GameObject EndGamePrefab()
  {
    GameObject end = Prefab("EndGame", typeof(Animator), typeof(EndAnimationController));
    EndGamePresentation presentation = end.AddComponent<EndGamePresentation>();
    presentation.AnimationController = end.GetComponent<EndAnimationController>();
    presentation.ServerResultData = end.AddComponent<GameOverServerData>();
    GameRewardsMenu rewards = end.AddComponent<GameRewardsMenu>();
    // The rewards menu reads the same GameOverServerData as the presentation; it is assigned
    // before Wire so that Wire does not give it a blank one.
    rewards.ServerResultData = presentation.ServerResultData;
    // Wired only after the shared references are set, since Wire leaves set fields alone and fills
    // the rest.
    Wire(presentation);
    Wire(rewards);
    Wire(presentation.AnimationController);
    // Relies on Wire having filled both HeroProgression fields; each display gets five null star
    // sprites.
    foreach (HeroProgressionDisplay stars in new[] { presentation.HeroProgression, rewards.HeroProgression })
      stars.CompletionStars.AddRange(new Sprite[5]);
    return end;
  }

  static void PieceContainers(PieceTypeController controller)
  {
    // The monster container is made without a piece; the loop below puts one prefab per monster
    // type into its fields.
    MonsterTypeContainer monsters = Container<MonsterTypeContainer>(controller, PieceType.Monster, null);
    foreach (MonsterType kind in Enum.GetValues(typeof(MonsterType)))
    {
      GameObject monster = Piece(kind.ToString(), PieceType.Monster, typeof(MonsterPieceScript));
      MonsterPieceScript script = monster.GetComponent<MonsterPieceScript>();
      script.MonsterType = kind;
      script.ResetMonsterLevel();
      script.DeathParticle = fx;
      if (kind == MonsterType.Dragon)
      {
        script.HitCount = 3;
        monster.AddComponent<DragonHelperScript>();
      }
      // The plain Monster kind fills PiecePrefab and each other kind fills the field named after
      // it, so Dragon fills DragonPrefab; for a kind without such a field GetField returns null
      // and SetValue throws a NullReferenceException.
      typeof(MonsterTypeContainer).GetField(kind == MonsterType.Monster ? "PiecePrefab" : kind + "Prefab").SetValue(monsters, monster);
    }
    // The tower serves as both the dungeon container's piece and its DungeonTenPrefab.
    GameObject tower = Piece("Tower", PieceType.Dungeon, typeof(TowerPieceScript));
    tower.GetComponent<TowerPieceScript>().FlagObject = Sub(tower);
    tower.GetComponent<TowerPieceScript>().IceRenderer = Sub(tower).AddComponent<SpriteRenderer>();
    GameObject village = Piece("Village", PieceType.Village, typeof(VillagePieceScript));
    village.GetComponent<VillagePieceScript>().FlagObject = Sub(village);
    GameObject chest = Piece("Chest", PieceType.Treasure, typeof(TreasurePieceScript));
    chest.GetComponent<TreasurePieceScript>().ShadowRenderer = Sub(chest).AddComponent<SpriteRenderer>();
    GameObject scroll = Piece("Scroll", PieceType.Scroll, typeof(ScrollPieceScript));
    scroll.GetComponent<ScrollPieceScript>().ShadowRenderer = Sub(scroll).AddComponent<SpriteRenderer>();
    MiscPieceTypeContainer misc = Container<MiscPieceTypeContainer>(controller, PieceType.Misc, null);
    misc.BonePilePrefab = Piece("BonePile", PieceType.Misc, typeof(MiscPieceScript));
    misc.ScorchedPilePrefab = Piece("ScorchedPile", PieceType.Misc, typeof(MiscPieceScript));
    // Only the scorched pile gets a MiscType; the bone pile keeps the field's default.
    misc.ScorchedPilePrefab.GetComponent<MiscPieceScript>().MiscType = MiscPieceScript.BaseType.ScorchedPile;
    // The hero and treasure containers get no PiecePrefab: hero pieces are made in HeroScene, and
    // the chest goes to ChestPiecePrefab instead.
    controller.PieceContainer = new PieceTypeContainer[]
    {
      Container<RockPieceTypeContainer>(controller, PieceType.Rock, Piece("Rock", PieceType.Rock, typeof(RockPieceScript))),
      Container<TreePieceTypeContainer>(controller, PieceType.Tree, Piece("Tree", PieceType.Tree, typeof(TreePieceScript))),
      monsters,
      Container<HeroTypeContainer>(controller, PieceType.Hero, null),
      Container<DungeonTypeContainer>(controller, PieceType.Dungeon, tower, c => c.DungeonTenPrefab = tower),
      Container<VillageTypeContainer>(controller, PieceType.Village, village),
      Container<TreasureTypeContainer>(controller, PieceType.Treasure, null, c => c.ChestPiecePrefab = chest),
      Container<ScrollTypeContainer>(controller, PieceType.Scroll, scroll),
      misc,
    };
  }

  // Rocks and trees merge to one level above the higher piece (their art runs to level 5).
  static T Container<T>(Component parent, PieceType type, GameObject piece, Action<T> setup = null) where T : PieceTypeContainer
  {
    GameObject go = Sub(parent);
    // Every container sits on its own child of the controller, with an ObjectPool beside it.
    go.AddComponent<ObjectPool>();
    T container = go.AddComponent<T>();
    container.Type = type;
    container.PiecePrefab = piece;
    container.IncrementOnMatch = type == PieceType.Rock || type == PieceType.Tree;
    // setup runs last, so it can change any value set above.
    if (setup != null)
      setup(container);
    return container;
  }

  // A board piece prefab: blank sprite and animator, the piece and its type's script.
  static GameObject Piece(string name, PieceType type, params Type[] scripts)
  {
    GameObject prefab = Prefab(name, typeof(SpriteRenderer), typeof(Animator), typeof(BoardPiece));
    BoardPiece piece = prefab.GetComponent<BoardPiece>();
    piece.Type = type;
    // Every piece prefab starts at level 1 with a Single attack level; the type scripts are added
    // after BoardPiece is set up.
    piece.Level = 1;
    piece.AttackLevel = BoardPiece.ActionLevelTypes.Single;
    piece.PieceRenderer = prefab.GetComponent<SpriteRenderer>();
    piece.Animator = prefab.GetComponent<Animator>();
    foreach (Type script in scripts)
      prefab.AddComponent(script);
    return prefab;
  }

  static PowerContainerController PowerContainer(Component parent)
  {
    GameObject go = Sub(parent);
    go.AddComponent<BoxCollider2D>();
    PowerContainerController container = go.AddComponent<PowerContainerController>();
    container.ItemFilledObject = Sub(go);
    container.ItemUnfilledObject = Sub(go);
    return container;
  }

  static HeroAsset HeroAsset(string hero)
  {
    // The scene values are parsed from the hero's name plus Story or Hero; a name with no such
    // SceneList.Scenes member makes Enum.Parse throw an ArgumentException.
    return new HeroAsset
    {
      Name = hero,
      StartingWorld = GameDefines.GameWorlds.Grasslands,
      HeroStoryScene = (SceneList.Scenes)Enum.Parse(typeof(SceneList.Scenes), hero + "Story"),
      HeroDataScene = (SceneList.Scenes)Enum.Parse(typeof(SceneList.Scenes), hero + "Hero"),
    };
  }

  static SceneList.Scenes KingdomScene(GameDefines.GameWorlds world)
  {
    // Indexed by the world's integer value, so world 0 gives GrassKingdom and world 4 gives
    // LavaKingdom; this order must follow the GameWorlds declaration, and a value outside 0 to 4
    // throws IndexOutOfRangeException.
    return new[] { SceneList.Scenes.GrassKingdom, SceneList.Scenes.DesertKingdom, SceneList.Scenes.MountainsKingdom, SceneList.Scenes.HauntedKingdom, SceneList.Scenes.LavaKingdom }[(int)world];
  }

  // The scenes added on top of BuilderGame: each holds one root object with its data.
  static void RegisterAdditiveScenes()
  {
    foreach (string hero in Enum.GetNames(typeof(HeroData.GameHeroes)))
    {
      string name = hero;
      // Each lambda runs when its scene loads, so every load makes a fresh root object and a fresh
      // story prefab.
      SceneManager.SetSceneContent(name + "Story", () => new GameObject(name + "Story", typeof(HeroStorySceneData))
        .GetComponent<HeroStorySceneData>().HeroStoryPrefab = StoryPrefab());
      SceneManager.SetSceneContent(name + "Hero", () => HeroScene(name));
    }
    foreach (GameDefines.GameWorlds world in Enum.GetValues(typeof(GameDefines.GameWorlds)))
      SceneManager.SetSceneContent(KingdomScene(world).ToString(), () =>
      {
        // The kingdom scene's root only carries five null rock sprites and five null tree sprites.
        KingdomSceneData data = new GameObject("Kingdom", typeof(KingdomSceneData)).GetComponent<KingdomSceneData>();
        data.RockPieces = new Sprite[5];
        data.TreePieces = new Sprite[5];
      });
  }

  // A story of one page, shown before a returning player's game; a tap turns the page.
  static GameObject StoryPrefab()
  {
    GameObject story = Prefab("Story", typeof(HeroStoryScript));
    GameObject picture = Sub(story);
    picture.AddComponent<SpriteRenderer>();
    // The one paragraph has placeholder text and a child picture holding a blank SpriteRenderer.
    story.GetComponent<HeroStoryScript>().Story.Add(new HeroParagraph { paragraph = "[STORY]", graphic = picture });
    return story;
  }

  static void HeroScene(string hero)
  {
    HeroSceneData data = new GameObject(hero + "Hero", typeof(HeroSceneData)).GetComponent<HeroSceneData>();
    data.HeroName = hero;
    data.StartQuestSound = new AudioClip();
    GameObject piece = Piece(hero, PieceType.Hero, typeof(HeroPieceScript));
    piece.GetComponent<HeroPieceScript>().MoveParticle = fx;
    data.HeroGameAssetPrefab = Prefab(hero + "Asset", typeof(HeroGameAsset));
    HeroGameAsset asset = data.HeroGameAssetPrefab.GetComponent<HeroGameAsset>();
    asset.HeroPrefab = asset.FriendPrefab = piece;
    asset.AttackSounds.Add(new AudioClip());
    // Picks the first HeroAbility subclass in that assembly whose name starts with the hero's
    // name, in GetTypes order; if there is none, First throws InvalidOperationException, and if
    // there are several, which one wins depends on that order.
    Type ability = typeof(HeroAbility).Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(HeroAbility)) && t.Name.StartsWith(hero));
    data.HeroAbilityPrefab = Prefab(hero + "Ability", ability);
    HeroAbility script = data.HeroAbilityPrefab.GetComponent<HeroAbility>();
    script.PortraitObject = Sub(script);
    script.TitleObject = Sub(script);
    script.EffectPrefab = fx;
  }

  // A scene object, made inactive so that Awake sees the values set here; Build activates them all.
  static T Obj<T>(Action<T> setup = null) where T : Component
  {
    GameObject go = new GameObject(typeof(T).Name);
    go.SetActive(false);
    roots.Add(go);
    T component = go.AddComponent<T>();
    // setup runs before Wire, so the references it sets are kept and only those still empty get
    // blank parts.
    if (setup != null)
      setup(component);
    Wire(component);
    return component;
  }

  internal static GameObject Prefab(string name, params Type[] components)
  {
    GameObject prefab = EngineLoop.NewPrefab(name);
    foreach (Type type in components)
      prefab.AddComponent(type);
    return prefab;
  }

  // A prefab holding the component, its references filled with blank parts.
  internal static T Wired<T>(string name, params Type[] components) where T : Component
  {
    T component = Prefab(name, components).AddComponent<T>();
    Wire(component);
    return component;
  }

  static GameObject Sub(Component parent)
  {
    return Sub(parent.gameObject);
  }

  static GameObject Sub(GameObject parent)
  {
    // The child is named after its parent plus Part; SetParent with false keeps the child's local
    // position, rotation and scale instead of its world ones.
    GameObject go = new GameObject(parent.name + "Part");
    go.transform.SetParent(parent.transform, false);
    return go;
  }

  static T Sub<T>(Component parent) where T : Component
  {
    return Sub(parent).AddComponent<T>();
  }

  // Fills the references an editor scene would have set and that are still empty: a prefab field
  // gets the blank effect prefab, an object or component field a child holding it (filled alike).
  static void Wire(Component component, int depth = 0)
  {
    // Walks from the component's own type up to, but not including, MonoBehaviour, taking each
    // level's declared fields once; a type not derived from MonoBehaviour is walked to the end of
    // its chain.
    for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
      foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
      {
        Type type = field.FieldType;
        // Skips fields that already hold an engine object (the as-cast gives null for anything
        // else) and fields that are neither a GameObject nor a Component.
        if (field.GetValue(component) as UnityEngine.Object != null || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
          continue;
        // A GameObject field whose name contains Prefab or Particle gets the shared fx; any other
        // GameObject field gets a new child.
        if (type == typeof(GameObject))
          field.SetValue(component, field.Name.Contains("Prefab") || field.Name.Contains("Particle") ? fx : Sub(component));
        else if (typeof(Transform).IsAssignableFrom(type))
          field.SetValue(component, Sub(component).transform);
        else if (!type.IsAbstract)
        {
          // Abstract component types are left empty, since no instance of them can be added.
          Component part = Sub(component).AddComponent(type);
          field.SetValue(component, part);
          // Depth runs 0, 1, 2: parts made at depth 2 are added but not wired further, so nesting
          // stops three levels below the component.
          if (depth < 2)
            Wire(part, depth + 1);
        }
      }
  }
}
