/*
 * Scene-wide singleton that listens to the board, combine, change and swipe controllers and turns
 * their piece-level events into game-level events, per-swipe tallies, stat updates and sounds.
 * Start subscribes the private handlers to those controllers. The start-of-swipe handler clears
 * the per-swipe counters, created-piece references and ThisSwipeEvents. The merge, combine, slay
 * and pickup handlers then fill them during the swipe, and the end-of-swipe handler decides
 * whether the kill combo carries on. Each kill also advances a slay counter that raises hero
 * strength at a configured threshold, while StrengthSlayDisplayUpdate runs a parallel counter for
 * the displayed strength.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEventsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; other classes reach the manager only through this property.
    /// </summary>
    public static GameEventsManager Instance { get; private set; }
    /// <summary>
    /// heroPiece is null when the kill comes from MonsterZappedWithSpell; comboCount is
    /// MonsterCombo at the moment of firing.
    /// </summary>
    public delegate void MonsterSlayDelegate(BoardPiece heroPiece, BoardPiece monsterpiece, int comboCount);
    public event PieceMergeDelegate treeMergeEvent;
    public event PieceMergeDelegate rockMergeEvent;
    public delegate void PieceCreatedDelegate(int sub1, int sub2, BoardPiece newPiece, GridCell cell);
    public event PieceCreatedDelegate villageCreatedEvent;
    public event PieceCreatedDelegate dungeonCreatedEvent;
    public delegate void PieceMergeDelegate(int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell);
    public event PieceMergeDelegate villageMergeEvent;
    public event PieceMergeDelegate dungeonMergeEvent;

    public enum eSwipeEvents
    {
        MonsterSlay,
        PickupScroll,
        GenerateScroll,
        ActivateAbility,
        EnterBuilding,
        HitOnDragon,
        HeroMerge
    }
    /// <summary>
    /// Kinds of events seen in the current swipe, in the order they happened; duplicates are kept,
    /// so two MonsterSlay entries mean two kills.
    /// </summary>
    [HideInInspector]
    public List<eSwipeEvents> ThisSwipeEvents = new List<eSwipeEvents>();
    /// <summary>
    /// Piece at the highest village level reached by a merge this swipe, or the latest village made
    /// by combining; null after a swipe starts.
    /// </summary>
    [HideInInspector]
    public BoardPiece VillageCreatedPiece = null;
    [HideInInspector]
    public BoardPiece DungeonCreatedPiece = null;

    public bool IsSwiping { get; set; }

    public AudioClip MaxCityMergeSound;
    public AudioClip MaxTowerMergeSound;

    public event MonsterSlayDelegate monsterSlayEvent;

    public event System.Action<BoardPiece> dragonSlayEvent;

    public event System.Action<BoardPiece> maxDungeonCreatedEvent;

    public event System.Action<BoardPiece> maxVillageCreatedEvent;

    public event System.Action<string, GridCell> heroJoinedByFriendEvent;

    public event System.Action<GridCell> scrollCollectedEvent;

    public event System.Action<BoardPiece> treasureCollectedEvent;

    public event System.Action heroStrengthIncreasedEvent;
    public event System.Action heroStrengthDisplayIncreasedEvent;

    public event System.Action boardSwipedEvent;

    /// <summary>
    /// Kills across a run of swipes; it is not reset when a swipe starts, only when a swipe ends
    /// having killed nothing.
    /// </summary>
    public int MonsterCombo { get; set; }
    public int CurrentSwipeMonsterKilled { get; set; }
    /// <summary>
    /// Highest village level produced this swipe, 0 if none; a plain combine counts as at least 1.
    /// </summary>
    public int CurrentSwipeVillageCreated { get; set; }

    /// <summary>
    /// Highest dungeon level produced this swipe, following the same rules as villages.
    /// </summary>
    public int CurrentSwipeDungeonCreated { get; set; }
    private void Awake()
    {
        // A second copy destroys its GameObject and returns, so Instance keeps pointing at the
        // first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Subscribes to other singletons, so each of them must already have its Instance set when this
    /// runs, or a NullReferenceException is thrown here.
    /// </summary>
    private void Start()
    {
        PieceChangeController.Instance.pieceChangedEvent += Instance_pieceChangedEvent;
        PieceCombineController.Instance.pieceConsumedEvent += Instance_pieceConsumedEvent;
        PieceCombineController.Instance.piecesMergedEvent += Instance_piecesMergedEvent;
        PieceCombineController.Instance.piecesCombinedEvent += Instance_piecesCombinedEvent;

        PuzzleGameBoard.Instance.monsterSlayEvent += Instance_monsterSlayEvent;
        PuzzleGameBoard.Instance.scrollCollectEvent += Instance_scrollCollectEvent;

        PuzzleGameBoard.Instance.treasureCollectEvent += Instance_treasureCollectEvent;

        PuzzleGameBoard.Instance.friendJoinedEvent += Instance_friendJoinedEvent;
        PuzzleGameBoard.Instance.friendJoinedFriendEvent += Instance_friendJoinedFriendEvent;

        PuzzleBoardController.Instance.startSwipeEvent += Instance_startSwipeEvent;
        PuzzleBoardController.Instance.endSwipeEvent += Instance_endSwipeEvent;

        PuzzleBoardController.Instance.swipeShiftingEvent += Instance_swipeShiftingEvent;

        PuzzleGameBoard.Instance.glayciaAbilityActivatedEvent += Instance_glayciaAbilityActivatedEvent;
    }

    /// <summary>
    /// Plays the effect on one random tower, then refreshes ice on every Dungeon cell, each of
    /// whose pieces is expected to carry a TowerPieceScript.
    /// </summary>
    private void Instance_glayciaAbilityActivatedEvent()
    {
        BoardPiece targetMonster = BoardStatus.Instance.GetRandomTower();
        EffectsController.Instance.PlayGlayciaMonsterPreventEffect(targetMonster);

        List<GridCell> towers = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Dungeon);
        foreach (GridCell tower in towers)
        {
            var towerScript = tower.Piece.GetComponent<TowerPieceScript>();
            towerScript.UpdateGlayciaIce();
        }
    }

    /// <summary>
    /// The HeroMerge entry is recorded only when something listens to heroJoinedByFriendEvent; the
    /// name comes from the friend and the cell from the hero it joined.
    /// </summary>
    private void Instance_friendJoinedEvent(BoardPiece heroPiece, BoardPiece friendPiece)
    {
        if (heroJoinedByFriendEvent != null)
        {
            ThisSwipeEvents.Add(eSwipeEvents.HeroMerge);
            HeroPieceScript friend = friendPiece.GetComponent<HeroPieceScript>();
            heroJoinedByFriendEvent(friend.HeroName, heroPiece.Cell);
        }
    }

    /// <summary>
    /// Mirrors the handler above, but the reported name is the joined piece's and the cell is the
    /// friend's.
    /// </summary>
    private void Instance_friendJoinedFriendEvent(BoardPiece joinedPiece, BoardPiece friendPiece)
    {
        if (heroJoinedByFriendEvent != null)
        {
            ThisSwipeEvents.Add(eSwipeEvents.HeroMerge);
            HeroPieceScript joined = joinedPiece.GetComponent<HeroPieceScript>();
            heroJoinedByFriendEvent(joined.HeroName, friendPiece.Cell);
        }
    }

    /// <summary>
    /// The direction is dropped; listeners learn only that the board shifted.
    /// </summary>
    private void Instance_swipeShiftingEvent(GameDefines.Direction direction)
    {
        if (boardSwipedEvent != null)
        {
            boardSwipedEvent();
        }
    }

    /// <summary>
    /// Counts the chest in GoblinTreasures and opens it through its Animator's "Open" bool before
    /// notifying listeners and playing "PickupChest".
    /// </summary>
    private void Instance_treasureCollectEvent(BoardPiece heroPiece, BoardPiece treasurePiece)
    {
        GameStatsManager.Instance.GoblinTreasures++;

        Vector3 pos = treasurePiece.gameObject.transform.position;
        pos.z = -20;
        treasurePiece.gameObject.transform.position = pos;

        Animator anim = treasurePiece.gameObject.GetComponent<Animator>();
        anim.SetBool("Open", true);

        if (treasureCollectedEvent != null)
        {
            treasureCollectedEvent(treasurePiece);
        }

        GameSoundController.PlaySound("PickupChest");
    }

    private void Instance_scrollCollectEvent(BoardPiece heroPiece, BoardPiece scrollPiece)
    {
        ThisSwipeEvents.Add(eSwipeEvents.PickupScroll);

        if (scrollCollectedEvent != null)
        {
            scrollCollectedEvent(scrollPiece.Cell);
        }
    }

    /// <summary>
    /// Adds nothing to ThisSwipeEvents, CurrentSwipeMonsterKilled or hero strength, and passes a
    /// null hero, so monsterSlayEvent listeners must allow for that.
    /// </summary>
    public void MonsterZappedWithSpell(BoardPiece monsterPiece)
    {
        MonsterPieceScript script = monsterPiece.gameObject.GetComponent<MonsterPieceScript>();

        //doesn't trigger monster combo etc.
        if (monsterSlayEvent != null)
        {
            monsterSlayEvent(null, monsterPiece, MonsterCombo);
        }

        if (script.MonsterType == MonsterPieceScript.BaseType.Dragon)
        {
            if (dragonSlayEvent != null)
            {
                dragonSlayEvent(monsterPiece);
            }

            PuzzleGameBoard.Instance.DragonPiece = null;
        }
    }

    /// <summary>
    /// Example: a swipe with 2 kills leaves MonsterCombo at 2, a next swipe with 1 kill raises it
    /// to 3, and a following swipe with none resets it to 0.
    /// </summary>
    private void Instance_endSwipeEvent()
    {
        IsSwiping = false;

        //Reset the combo after the swipe.
        if (CurrentSwipeMonsterKilled == 0)
        {
            MonsterCombo = 0;
        }
    }

    /// <summary>
    /// Must run before the swipe's merges and kills, since every per-swipe tally starts from zero
    /// here; MonsterCombo is left alone so a combo can span swipes.
    /// </summary>
    private void Instance_startSwipeEvent()
    {
        CurrentSwipeVillageCreated = 0;
        CurrentSwipeDungeonCreated = 0;
        CurrentSwipeMonsterKilled = 0;

        VillageCreatedPiece = null;
        DungeonCreatedPiece = null;

        IsSwiping = true;

        ThisSwipeEvents.Clear();
    }

    /// <summary>
    /// When a hero is the source, the piece it landed on decides the type and becomes the consumed
    /// piece; only the Treasure case raises a public event.
    /// </summary>
    private void Instance_pieceConsumedEvent(BoardPiece sourcePiece, BoardPiece destPiece)
    {
        BoardPiece.BaseType sourceType = sourcePiece.Type;
        BoardPiece consumedPiece = sourcePiece;
        if (sourcePiece.Type == BoardPiece.BaseType.Hero)
        {
            sourceType = destPiece.Type;
            consumedPiece = destPiece;
        }

        if (sourceType == BoardPiece.BaseType.Dungeon)
        {
            Debug.LogError("A dungeon was consumed, need an event here.");
        }

        if (sourceType == BoardPiece.BaseType.Treasure)
        {
            if (treasureCollectedEvent != null)
            {
                treasureCollectedEvent(consumedPiece);
            }
        }

        if (sourceType == BoardPiece.BaseType.Scroll)        //Scroll
        {
            Debug.LogError("Not done here any more");
        }

        if (sourceType == BoardPiece.BaseType.Hero)
        {
            Debug.LogError("Friend joining is not done here any more");
        }

        if (sourceType == BoardPiece.BaseType.Monster)
        {
            Debug.LogError("No longer handled here");
        }
    }

    /// <summary>
    /// Rock and tree merges only forward the event and queue a swipe sound; village and dungeon
    /// merges also update the per-swipe highest level and created piece.
    /// </summary>
    private void Instance_piecesMergedEvent(int sub1, int sub2, BoardPiece Piece, GridCell cell)
    {
        switch (Piece.Type)
        {
            case BoardPiece.BaseType.Rock:
                if (rockMergeEvent != null)
                {
                    rockMergeEvent(sub1, sub2, Piece.Level, Piece, cell);
                }
                string rockSound = KingdomGameResourceManager.Instance.GetRockMergeSoundId();
                SwipeSoundManager.Instance.AddSwipeSound(rockSound, 0.2f);
                break;

            case BoardPiece.BaseType.Tree:
                if (treeMergeEvent != null)
                {
                    treeMergeEvent(sub1, sub2, Piece.Level, Piece, cell);
                }
                string treeSound = KingdomGameResourceManager.Instance.GetTreeMergeSoundId();
                SwipeSoundManager.Instance.AddSwipeSound(treeSound, 0.2f);
                break;

            case BoardPiece.BaseType.Village:
                // The strict comparison keeps the first piece at a level: merges to 3, then 2,
                // then 3 again leave the tally at 3 and VillageCreatedPiece at the first level-3
                // piece.
                if (CurrentSwipeVillageCreated < Piece.Level)
                {
                    CurrentSwipeVillageCreated = Piece.Level;
                    VillageCreatedPiece = Piece;
                }

                if (villageMergeEvent != null)
                {
                    villageMergeEvent(sub1, sub2, Piece.Level, Piece, cell);
                }

                // Any level at or above VillageSingleMatchMax counts as maximal, while
                // achievements receive every merged village level.
                if (Piece.Level >= GameConfig.Instance.VillageSingleMatchMax)       //MAX Village
                {
                    if (maxVillageCreatedEvent != null)
                    {
                        maxVillageCreatedEvent(Piece);
                    }
                }

                if (Achievements.Instance != null)
                {
                    Achievements.Instance.VillageBuilt(Piece.Level);
                }

                PlayVillageSound(Piece.Level);

                break;

            case BoardPiece.BaseType.Dungeon:
                if (CurrentSwipeDungeonCreated < Piece.Level)
                {
                    CurrentSwipeDungeonCreated = Piece.Level;
                    DungeonCreatedPiece = Piece;
                }

                if (dungeonMergeEvent != null)
                {
                    dungeonMergeEvent(sub1, sub2, Piece.Level, Piece, cell);
                }

                // Towers count as maximal only at exactly BiggestTowerSize, unlike the at-or-above
                // test for villages; the same test picks the tower sound.
                if (Piece.Level == GameConfig.Instance.BiggestTowerSize)      //MAX Tower
                {
                    if (maxDungeonCreatedEvent != null)
                    {
                        maxDungeonCreatedEvent(Piece);
                    }
                }

                PlayTowerSound(Piece.Level == GameConfig.Instance.BiggestTowerSize);

                break;
        }

    }

    /// <summary>
    /// Maximal towers queue DungeonCreateSound with 0.6, all others TowerCreateSound with 0.4.
    /// </summary>
    private void PlayTowerSound(bool isMax)
    {
        if (isMax)
        {
            SwipeSoundManager.Instance.AddSwipeSound(
                KingdomGameResourceManager.Instance.DungeonCreateSound,
                0.6f);
        }
        else
        {
            SwipeSoundManager.Instance.AddSwipeSound(
                KingdomGameResourceManager.Instance.TowerCreateSound,
                0.4f);
        }
    }

    /// <summary>
    /// Level 1 queues VillageCreateSound, any other level below 40 queues CityCreateSound, and 40
    /// or more plays MaxCityMergeSound at once through SoundManager instead of the swipe queue;
    /// level 12, for example, queues CityCreateSound with 0.5.
    /// </summary>
    private void PlayVillageSound(int level)
    {
        if (level == 1)
        {
            SwipeSoundManager.Instance.AddSwipeSound(
                KingdomGameResourceManager.Instance.VillageCreateSound,
                0.3f);
        }
        else if (level < 40)
        {
            SwipeSoundManager.Instance.AddSwipeSound(
                KingdomGameResourceManager.Instance.CityCreateSound,
                0.5f);
        }
        else // MAX village / city
        {
            SoundManager.Instance.PlaySound(MaxCityMergeSound);
        }
    }

    /// <summary>
    /// Creation by combining rather than merging: tallies are raised to at least 1 without lowering
    /// a higher level from an earlier merge, but the created-piece reference is always replaced by
    /// this piece.
    /// </summary>
    private void Instance_piecesCombinedEvent(int sub1, int sub2, BoardPiece endPiece, GridCell cell)
    {
        if (endPiece.Type == BoardPiece.BaseType.Village)
        {
            if (CurrentSwipeVillageCreated < 1)
            {
                CurrentSwipeVillageCreated = 1;
            }
            if (villageCreatedEvent != null)
            {
                villageCreatedEvent(sub1, sub2, endPiece, cell);
            }

            VillageCreatedPiece = endPiece;

            PlayVillageSound(endPiece.Level);
        }

        if (endPiece.Type == BoardPiece.BaseType.Dungeon)
        {
            if (CurrentSwipeDungeonCreated < 1)
            {
                CurrentSwipeDungeonCreated = 1;
            }
            if (dungeonCreatedEvent != null)
            {
                dungeonCreatedEvent(sub1, sub2, endPiece, cell);
            }

            DungeonCreatedPiece = endPiece;

            SwipeSoundManager.Instance.AddSwipeSound(
                KingdomGameResourceManager.Instance.TowerCreateSound,
                0.4f);
        }
    }

    private void Instance_pieceChangedEvent(PieceChangeItem Item)
    {
    }

    /// <summary>
    /// Each kill adds one to the combo, and a popup appears only from the second kill on; pos is a
    /// struct copy, so the offset below leaves the caller's vector unchanged.
    /// </summary>
    void UpdatemonsterKillCombo(Vector3 pos)
    {
        MonsterCombo++;
        if (MonsterCombo > 1)
        {
            GameObject novaCombo = ComboController.Instance.AddCombo(MonsterCombo);
            pos.y += 48f; // Raise the combo position so it's readable!
            novaCombo.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// 2 step strength display counter
    /// </summary>    
    public void StrengthSlayDisplayUpdate(int value)
    {
        //sum up the strength slay display counter value.
        GameStatsManager.Instance.StrengthSlayDisplayCounter.Value += value;

        //check with the regard to the maximum value of strength native of the strength display.
        if (GameStatsManager.Instance.StrengthSlayDisplayCounter.Value == GameStatsManager.Instance.StrengthSlayDisplayMax.Value)
        {
            //update hero display strength.
            GameStatsManager.Instance.HeroDisplayStrength.Value++;
            // Listeners run before StrengthSlayDisplayMax is recomputed and the counter reset.
            // Example: counter 4, max 5, value 1 gives 5, so HeroDisplayStrength rises by one and
            // the counter returns to 0.
            if (heroStrengthDisplayIncreasedEvent != null)
            {
                heroStrengthDisplayIncreasedEvent();
            }

            // set it to the range of the Instance data.
            GameStatsManager.Instance.StrengthSlayDisplayMax.Value = GameConfigData.Instance.GetStrengthLevel(GameStatsManager.Instance.HeroDisplayStrength.Value);

            //reset its value.
            GameStatsManager.Instance.StrengthSlayDisplayCounter.Value = 0;
        }
    }

    /**
     * Benefit Game Hero strength after kills certain amount of monster any level.
     */
    private void DoMonsterSkillStrengthBenefit(Vector3 pos, int value, bool isHero)
    {
        // The effect shows value, but the slay counter advances by exactly one per call.
        StrengthParticleController.Instance.DoStrengthEffect(pos, value);
        //Increment the actual Count of monster level
        GameStatsManager.Instance.StrengthSlayCounter.Value++;

        // Check with MonsterLevelBonusMax
        if (GameStatsManager.Instance.StrengthSlayCounter.Value == GameStatsManager.Instance.StrengthSlayMax.Value)
        {
            // Benefit the Game Hero Strength
            GameStatsManager.Instance.HeroStrength.Value++;
            // The next threshold comes from the new strength, so each strength level can need a
            // different number of kills; with counter 2 and max 3, one more kill raises strength
            // and restarts the count at 0.
            GameStatsManager.Instance.StrengthSlayMax.Value = GameConfigData.Instance.GetStrengthLevel(GameStatsManager.Instance.HeroStrength.Value);      // set it to the range of the Instance data
            GameStatsManager.Instance.StrengthSlayCounter.Value = 0;                // reset its value

            // Unlike the display counter, listeners here run after the threshold and counter have
            // been reset.
            if (heroStrengthIncreasedEvent != null)
            {
                heroStrengthIncreasedEvent();
            }
        }
    }

    /// <summary>
    /// Handles a kill that turns the monster into another piece. Combo and strength effects are
    /// placed at the new piece's cell, and no MonsterSlay entry, dragon handling, achievement or
    /// loot check happens.
    /// </summary>
    public void MonsterWasChanged(BoardPiece heroPiece, BoardPiece monsterPiece, BoardPiece newPiece)
    {

        UpdatemonsterKillCombo(newPiece.Cell.pos);
        CurrentSwipeMonsterKilled++;
        MonsterPieceScript monster = monsterPiece.gameObject.GetComponent<MonsterPieceScript>();
        HeroPieceScript hero = heroPiece.gameObject.GetComponent<HeroPieceScript>();

        if (monsterSlayEvent != null)
        {
            monsterSlayEvent(heroPiece, monsterPiece, MonsterCombo);

            // Treasure is queued at the hero's cell only inside the subscriber check, so it
            // depends on monsterSlayEvent having listeners.
            if (monster.CreateTreasure)
            {
                BoardTreasureCreator.Instance.AddTreasureCreate(heroPiece.Cell);
            }
        }


        DoMonsterSkillStrengthBenefit(newPiece.Cell.pos, 1, hero.IsHero());
    }

    /// <summary>
    /// Order for a swipe kill: record MonsterSlay, advance the combo at the monster's local
    /// position, count it, notify listeners, and advance hero strength at the hero's cell. It then
    /// handles dragons, achievements and loot.
    /// </summary>
    private void Instance_monsterSlayEvent(BoardPiece heroPiece, BoardPiece monsterPiece)
    {
        ThisSwipeEvents.Add(eSwipeEvents.MonsterSlay);

        UpdatemonsterKillCombo(monsterPiece.transform.localPosition);
        CurrentSwipeMonsterKilled++;
        MonsterPieceScript monster = monsterPiece.gameObject.GetComponent<MonsterPieceScript>();
        HeroPieceScript hero = heroPiece.gameObject.GetComponent<HeroPieceScript>();

        if (monsterSlayEvent != null)
        {
            monsterSlayEvent(heroPiece, monsterPiece, MonsterCombo);

            if (monster.CreateTreasure)
            {
                BoardTreasureCreator.Instance.AddTreasureCreate(heroPiece.Cell);
            }
        }

        DoMonsterSkillStrengthBenefit(heroPiece.Cell.pos, 1, hero.IsHero());

        // The board's DragonPiece reference is cleared only after dragonSlayEvent listeners have
        // run.
        if (monster.MonsterType == MonsterPieceScript.BaseType.Dragon)
        {
            if (dragonSlayEvent != null)
            {
                dragonSlayEvent(monsterPiece);
            }

            PuzzleGameBoard.Instance.DragonPiece = null;
        }

        if (Achievements.Instance != null)
        {
            Achievements.Instance.MonsterSlayed(monster.MonsterType);
        }

        CheckActivateAdvancedMonsterLootItem(monster.MonsterType, heroPiece);
    }

    /// <summary>
    /// Only these four monster types activate a loot item, reported at the hero's column and row;
    /// any other type does nothing.
    /// </summary>
    void CheckActivateAdvancedMonsterLootItem(MonsterPieceScript.BaseType monsterType, BoardPiece heroPiece)
    {
        switch (monsterType)
        {
            case MonsterPieceScript.BaseType.ArmoredOrc:
                LootData.Instance.LootItemActivated("loot_03", heroPiece.Cell.column, heroPiece.Cell.row);
                break;

            case MonsterPieceScript.BaseType.Skeleton:
                LootData.Instance.LootItemActivated("loot_07", heroPiece.Cell.column, heroPiece.Cell.row);
                break;

            case MonsterPieceScript.BaseType.StoneGiant:
                LootData.Instance.LootItemActivated("loot_13", heroPiece.Cell.column, heroPiece.Cell.row);
                break;

            case MonsterPieceScript.BaseType.ForestGiant:
                LootData.Instance.LootItemActivated("loot_04", heroPiece.Cell.column, heroPiece.Cell.row);
                break;
        }
    }
}
