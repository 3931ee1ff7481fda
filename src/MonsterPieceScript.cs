/*
 * Drives one monster piece on the puzzle board. It reacts to messages from board effects (attack,
 * zap, destroy, activation, end of swipe), scores and pays out loot when the monster is slain, and
 * runs per-type actions at the end of each swipe. Dragons lose HitCount on player hits and breathe
 * fire on a neighbouring village or tree. Slimes copy themselves into free neighbouring cells, and
 * undead mages turn level-1 villages into skeletons. Most timed visuals run as coroutines that
 * raise the piece's IsBusy counter while they play and lower it when they finish. Slay results
 * pass through AwardedLoot, SlayBonus and SlayBonusCount, and ResetMonsterLevel clears them and
 * restores the type's level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterPieceScript : MonoBehaviour {

	/// <summary>
	/// Extra reward that CheckGiveSlayBonus hands out when this monster is slain; NoBonus skips it.
	/// </summary>
	public enum SlayBonusType {
		NoBonus = 0,
		Scroll = 1,
		Gem = 2,
		Token = 3
	};

	/// <summary>
	/// Hits a dragon still needs. PlayerInteraction lowers it, and HitWithZapulate slays a dragon
	/// only once it is 1 or less. It is restored from startHitCount after each slay.
	/// </summary>
	public int HitCount = 1;

	public enum BaseType {
		Monster = 0,
		Orc = 1,
		ArmoredOrc = 2,
		Dragon = 3,
		StoneGiant = 4,
		ForestGiant = 5,
		Slime = 6,
		Goblin = 7,
		Skeleton = 8,
		UndeadMage = 9,
	};

	public BaseType MonsterType = BaseType.Monster;

	/// <summary>
	/// Scoring tier passed to GetMonsterScoreAmount. ResetMonsterLevel sets it from MonsterType,
	/// and the armored orc change sets it to 1.
	/// </summary>
	public int MonsterLevel = 0; // 0, 1, 2
	public bool CreateTreasure = false;

	/// <summary>
	/// Number of TurnLifeCount steps a dragon, slime or undead mage must wait after LastActionSwipe
	/// before it may act again.
	/// </summary>
	public int ActionWait = 0;
	/// <summary>
	/// Percent chance to act, compared with an integer roll of 0..99. The monster acts when the
	/// roll is at or below this value, so 25 lets rolls 0 through 25 act, which is 26 of 100.
	/// </summary>
	public float ActionChance = 0;

	public GameObject LootCoinPrefab;
	public GameObject SpawnParticle;
	public GameObject DeathParticle;
	public GameObject ExtraDeathParticle;

	public AudioClip DragonDeathSound;

	public static MonsterPieceScript Instance
	{
		get;
		private set;
	} 

	/// <summary>
	/// Several entry points fetch this again with GetComponent before they use it, rather than
	/// relying on the value Start stored.
	/// </summary>
	private BoardPiece boardPiece = null;
	private DragonHelperScript dragonScript = null;
	/// <summary>
	/// TurnLifeCount value when this monster last acted or, for a dragon, was last hit; the
	/// ActionWait delay counts from here.
	/// </summary>
	private int LastActionSwipe = 0;
	/// <summary>
	/// Set by PlayerInteraction and consumed by the next DoDragon, which then reacts to the hit
	/// instead of taking an action.
	/// </summary>
	private bool WasHit = false;

	/// <summary>
	/// HitCount as it stood after Start, including the platinum extra for dragons; it is copied
	/// back into HitCount after every slay.
	/// </summary>
	private int startHitCount = 0;

	/// <summary>
	/// Score from the last slay. GenerateLootCoins splits it into coins, and ResetMonsterLevel sets
	/// it back to 0.
	/// </summary>
	public int AwardedLoot
	{
		get;
		set;
	}

	/// <summary>
	/// Has a public setter. A bonus-loot zap sets it to Token, and ResetMonsterLevel returns it to
	/// NoBonus.
	/// </summary>
	public SlayBonusType SlayBonus
	{
		get;
		set;
	}

	/// <summary>
	/// Number of gems or tokens CheckGiveSlayBonus awards; the Scroll bonus does not read it.
	/// </summary>
	public int SlayBonusCount
	{
		get;
		set;
	}

	// Use this for initialization
	void Start () {
		boardPiece = gameObject.GetComponent<BoardPiece>();


		// Both the live and the saved hit count get the platinum extra, so a reset after a slay
		// keeps the dragon's extra hit.
		startHitCount = HitCount;
		if (MonsterType == BaseType.Dragon)
		{
			dragonScript = GetComponent<DragonHelperScript>();
			if (HeroData.Instance.PlatinumGame)
			{
				startHitCount += 1;
				HitCount += 1;
			}
		}

	}

	/// <summary>
	/// These three checks read MonsterLevel only, not MonsterType.
	/// </summary>
	public bool IsBasic()
	{
		return MonsterLevel == 0;
	}

	public bool IsAdvanced()
	{
		return MonsterLevel == 1;
	}

	public bool IsDragon()
	{
		return MonsterLevel == 2;
	}


	//Message from importance 2 effect
	private void AttackedByPlayer () {
		// Starts only the death visuals; this handler does no scoring or loot.
		StartCoroutine(MonsterDieCoroutine());
	}

	//Message from importance 25 effect
	private void IsBeingActivated() {
		// Points the dragon health display at this object while it is active; IsBeingDeactivated
		// clears it again.
		if (MonsterType == BaseType.Dragon)
		{
			DragonHealthScript.Instance.DragonObject = gameObject;
		}
	}

	//Message from importance 5 effect
	private void IsBeingDeactivated() {
		if (MonsterType == BaseType.Dragon)
		{
			DragonHealthScript.Instance.DragonObject = null;
		}
	}


	private IEnumerator MonsterDieCoroutine()
	{
		boardPiece.IsDieing = true;
		// The effects start half a move time after the attack, so a PieceMoveTime of 0.6 gives 0.3
		// s, and IsDieing stays true for that wait.
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime/2);

		GameObject deathParticle = StartDeathParticle(boardPiece);
		ScrollEffectsController.Instance.PlayOnceOnlyEffect(deathParticle);
		StartExtraDeathParticle(boardPiece);
		if (MonsterType == BaseType.Dragon)
		{
			SoundManager.Instance.PlaySound(DragonDeathSound);

		}
		boardPiece.IsDieing = false;
		//move it back a little bit to ensure the explosion is in fron of the structure
		Vector3 mpos = transform.localPosition;
		Vector3 pos = deathParticle.transform.localPosition;
		pos.z = mpos.z - 30;
		deathParticle.transform.localPosition = pos;

	}


	//Message from importance 55 effect  -- multi tap stab only
	private void PieceBeingCulled () {
		// Zaps without extra loot. The event fires only when the zap slew the monster, because a
		// dragon with hits left returns false.
		if (HitWithZapulate(false))
		{
			GameEventsManager.Instance.MonsterZappedWithSpell(boardPiece);
		}
	}

	//Message from importance 100 effect  -- double score
	private void PieceBeingCulledWithBonusLoot () {
		if (HitWithZapulate(true))
		{
			GameEventsManager.Instance.MonsterZappedWithSpell(boardPiece);
		}
	}


    //Message from heroscript player interaction
	public void PlayerInteraction()
	{
		// Only dragons react to direct interaction. The hit is logged for this swipe, HitCount
		// drops by one, and WasHit makes the next DoDragon react instead of act.
		if (MonsterType == BaseType.Dragon)
		{
			GameEventsManager.Instance.ThisSwipeEvents.Add(GameEventsManager.eSwipeEvents.HitOnDragon);
			HitCount--;
			WasHit = true;
		}
	}


	public GameObject StartDeathParticle(BoardPiece piece)
	{
		// Returns the object that StartOneEffect gives back; MonsterDieCoroutine later moves that
		// object in z.
		GameObject particleObject = (GameObject) GameObject.Instantiate (DeathParticle);
		return ScrollEffectsController.Instance.StartOneEffect(particleObject, piece);
	}

	public void StartExtraDeathParticle(BoardPiece piece)
	{
		// An unset prefab means this monster has no extra death effect.
		if (ExtraDeathParticle == null)
			return;
		GameObject particleObject = (GameObject) GameObject.Instantiate (ExtraDeathParticle);
		ScrollEffectsController.Instance.StartOneEffect(particleObject, piece);
	}	


	public GameObject StartSpawnParticle(BoardPiece piece)
	{
		// Returns null when no spawn prefab is set, and GenerateMeFromTower checks for that.
		if (SpawnParticle == null)
			return null;
		
		GameObject particleObject = (GameObject) GameObject.Instantiate (SpawnParticle);
		return ScrollEffectsController.Instance.StartOneEffect(particleObject, piece);
	}	


	/// <summary>
	/// Only the four types with a change form can be changed, and only while the player lacks that
	/// type's loot item. With the item, CheckPiecesForChange spends it instead of changing the
	/// monster. Every other type returns false.
	/// </summary>
	public bool CanBeChanged()
	{
		if (MonsterType == BaseType.ArmoredOrc)
		{
			return !LootData.Instance.HasLootItem("loot_03");
		}
		if (MonsterType == BaseType.StoneGiant)
		{
			return !LootData.Instance.HasLootItem("loot_13");
		}
		if (MonsterType == BaseType.ForestGiant)
		{
			return !LootData.Instance.HasLootItem("loot_04");
		}	
		if (MonsterType == BaseType.Skeleton)
		{
			return !LootData.Instance.HasLootItem("loot_07");
		}	
		return false;
	}

	/// <summary>
	/// Takes this monster off its cell through its BoardPiece; the newPiece argument is not read
	/// here.
	/// </summary>
	public void ChangePieceInto(BoardPiece newPiece)
	{
		boardPiece = gameObject.GetComponent<BoardPiece> ();

		boardPiece.RemovePieceAtEnd();
		boardPiece.RemovePieceFromCell();

	}

	/// <summary>
	/// This object is the newly created orc and oldPiece is the armored orc it replaces. The orc
	/// stays invisible until ArmoredOrcChangeToOrcCoroutine reveals it.
	/// </summary>
	public void ChangeFromArmoredOrc (BoardPiece oldPiece)
	{
		boardPiece = gameObject.GetComponent<BoardPiece> ();
		boardPiece.SetInvisible();

		//put the armor under the new monster
		oldPiece.transform.SetParent (boardPiece.transform);


		StartCoroutine(ArmoredOrcChangeToOrcCoroutine(oldPiece));
	}

	private IEnumerator ArmoredOrcChangeToOrcCoroutine(BoardPiece oldPiece)
	{
		boardPiece = gameObject.GetComponent<BoardPiece>();
		// IsBusy is a counter, so overlapping coroutines on one piece each add and remove their
		// own share.
		boardPiece.IsBusy += 1;

		// 0.33 seconds should get us about near the end of the appear animation.
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime/3);

		boardPiece.SetVisible();

		// An orc that came from armor keeps level 1 instead of a plain orc's 0, until
		// ResetMonsterLevel runs.
		MonsterLevel = 1;

		oldPiece.JustDie();

		GameObject newObj = EffectsController.Instance.StartArmoredOrcAttackedEffect(boardPiece);
		// The attack effect is attached to the orc and placed 3 units in front of the piece's
		// origin.
		newObj.transform.SetParent (boardPiece.transform);
		newObj.transform.position = new Vector3(0, 0, 0);
		newObj.transform.localPosition = new Vector3(0,0,-3);
		
		boardPiece.IsBusy -= 1;

	}
	
	//message from importance 20 effect
	private void EndSwipe () {
		// A piece with no cell is off the board and gets no turn. Only dragons, slimes and undead
		// mages do anything at the end of a swipe.
		boardPiece = gameObject.GetComponent<BoardPiece>();

		if (boardPiece.Cell == null)
			return; 

		switch (MonsterType)
		{
		case BaseType.Dragon:
			DoDragon();
			break;

		case BaseType.Slime:
			DoSlime();
			break;

		case BaseType.UndeadMage:
			DoUndeadMage();
			break;

		}
	}	

	/// <summary>
	/// Returns false only for a dragon with more than one hit left, after telling its helper it was
	/// hit. Otherwise the monster is scored, its bonus and coins are paid, its level and hit count
	/// are reset, and the piece is removed. A dragon is removed by DragonZzapCoroutine after its
	/// effect plays, and any other monster is removed at once.
	/// </summary>
	public bool HitWithZapulate(bool bonusLoot)
	{
		if (MonsterType == BaseType.Dragon)
		{
			if (HitCount > 1)
			{
				dragonScript.DragonWasHitWithZapulate();
				return false;
			}
			GameStatsManager.Instance.SlayStatsUpdate(boardPiece);

			StartCoroutine(MonsterDieCoroutine());
		}
		else
		{					
			GameStatsManager.Instance.SlayStatsUpdate(boardPiece);
		}

		ParticleEffectsHelpers effect = GetComponent<ParticleEffectsHelpers>();
		if (effect != null)
		{
			ScrollEffectsController.Instance.StartOneEffect(effect.gameObject, boardPiece);
		}

		// score the victory
		AwardedLoot = GameScoringController.Instance.GetMonsterScoreAmount (MonsterLevel, GameStatsManager.Instance.BoardTowerValue(), 0);
		// Bonus loot doubles the score and replaces any set bonus with a single token, so a score
		// of 7 becomes 14.
		if (bonusLoot)
		{
			AwardedLoot = AwardedLoot + AwardedLoot;
			SlayBonus = SlayBonusType.Token;
			SlayBonusCount = 1;
		}

		CheckGiveSlayBonus ();

		GenerateLootCoins ();

		// The reset must come after the payouts, because it clears the AwardedLoot and SlayBonus
		// that those calls read.
		ResetMonsterLevel();
		HitCount = startHitCount;

		if (MonsterType == BaseType.Dragon)
		{
			StartCoroutine(DragonZzapCoroutine ());
		}
		else
		{
			// boardPiece is replaced by the piece that RetrievePiece returns from the cell, and
			// that piece is then destroyed at once.
			boardPiece = boardPiece.Cell.RetrievePiece();
			boardPiece.InstantDestroy();
		}

		return true;
	}

	
	/// <summary>
	/// Message handler for a destroyed monster. It plays the attached effect and grants the slay
	/// bonus. Coins drop only when a coin prefab is set and, for the four changeable types, only
	/// when the player owns that type's loot item.
	/// </summary>
	private void PieceDestroyed () {
			ParticleEffectsHelpers effect = GetComponent<ParticleEffectsHelpers>();
		if (effect != null)
		{
			ScrollEffectsController.Instance.StartOneEffect(effect.gameObject, boardPiece);
		}

		CheckGiveSlayBonus();
		
		//Do not generate coins if not loot
		bool generateCoins = LootCoinPrefab != null;
		// These item checks match CanBeChanged: coins drop only when CanBeChanged would return
		// false for that type.
		if (MonsterType == BaseType.ArmoredOrc)
		{
			if (!LootData.Instance.HasLootItem("loot_03"))
			{
				generateCoins = false;
			}
		}
		if (MonsterType == BaseType.ForestGiant)
		{
			if (!LootData.Instance.HasLootItem("loot_04"))
			{
				generateCoins = false;
			}
		}
		if (MonsterType == BaseType.StoneGiant)
		{
			if (!LootData.Instance.HasLootItem("loot_13"))
			{
				generateCoins = false;
			}
		}
		if (MonsterType == BaseType.Skeleton)
		{
			if (!LootData.Instance.HasLootItem("loot_07"))
			{
				generateCoins = false;
			}
		}

		if (generateCoins)
		{
			GenerateLootCoins();
		}

		ResetMonsterLevel();	
		HitCount = startHitCount;
	}


	private void GenerateLootCoins()
	{
		// generate loot
		if (LootCoinPrefab != null)
		{
            // Pays out in coins of 6 with one coin for the remainder. For example, 14 gives two
            // coins of 6, leaving AwardedLoot at 2, and then one coin of 2.
            for (int i = AwardedLoot / 6; i != 0; i--)
            {
                DoOneLootCoin(6);
                AwardedLoot -= 6;
            }

            if (AwardedLoot > 0)
                DoOneLootCoin(AwardedLoot);
		}
	}
	
	/// <summary>
	/// Spawns a loot effect at this piece and makes its LootCoinController show the given amount.
	/// </summary>
	private void DoOneLootCoin(int loot)
	{
		GameObject newObj = EffectsController.Instance.StartLootEffect(boardPiece, null);
		LootCoinController coin = newObj.GetComponent<LootCoinController>();
		
		coin.LootAddToDisplay = loot;
		coin.StartLoot();	
	}
	
	private void CheckGiveSlayBonus()
	{
		if (SlayBonus == SlayBonusType.NoBonus)
			return;

		Debug.Log("Giving Bonus");

		// Scroll puts one scroll on the board at this piece; Gem and Token each give
		// SlayBonusCount of their kind.
		switch (SlayBonus)
		{
		case SlayBonusType.Scroll:
			PuzzleGameBoard.Instance.AddScrollToBoard(boardPiece);
			break;
				
		case SlayBonusType.Gem:
			PlayerBonusAwardController.Instance.GivePlayerGem(boardPiece, SlayBonusCount);
			break;

		case SlayBonusType.Token:
			PlayerBonusAwardController.Instance.GivePlayerToken(boardPiece, SlayBonusCount, true);
			break;
		}
	}


	public void UpdateDragonHealth()
	{		
		DragonHealthScript.Instance.UpdateHealth(HitCount);
	}

	/// <summary>
	/// A dragon's end-of-swipe turn. It refreshes the health display, and a hit this swipe replaces
	/// the action. Otherwise it waits out ActionWait and rolls against ActionChance. It then tries
	/// random occupied neighbours until one is a village or tree, which loot item "loot_05" douses
	/// or the dragon burns. Each neighbour that does not match is removed from the list, so each
	/// one is tried at most once.
	/// </summary>
	private void DoDragon()
	{
		int waitCount = ActionWait;
		float actionChance = ActionChance;


		DragonHealthScript.Instance.UpdateHealth(HitCount);
		if (WasHit)
		{
			WasHit = false;
			// A hit restarts the wait: with ActionWait 3 and a hit at TurnLifeCount 10, the dragon
			// cannot act before 13.
			LastActionSwipe = boardPiece.TurnLifeCount;
			dragonScript.DragonWasHit();
			return;
		}

		// free until it takes an action
		if (boardPiece.TurnLifeCount < (LastActionSwipe + waitCount))
			return;

		// chance to act
		float rand = UnityEngine.Random.Range(0, 100);
		if (rand > actionChance)
			return;

		// get action options
		List<GridCell> options = boardPiece.Cell.GetOccupiedAdjacentCells();
		while (options.Count > 0)
		{
			int cell = UnityEngine.Random.Range(0, options.Count);
			BoardPiece optionPiece = options[cell].Piece;
			GridCell optionCell = options[cell];

			if (optionPiece.Type == BoardPiece.BaseType.Village || optionPiece.Type == BoardPiece.BaseType.Tree)
			{
				if (LootData.Instance.HasLootItem("loot_05"))
				{
					//use fire extinguish loot
					LootData.Instance.LootItemActivated("loot_05", boardPiece.Cell.column, boardPiece.Cell.row);
					DoDragonDouserEffect();
				}
				else
				{
					StartCoroutine(DragonFireCoroutine(optionCell));
				}
				// The wait restarts whether the fire was doused or burned.
				LastActionSwipe = boardPiece.TurnLifeCount;
				return;
			}
			options.RemoveAt (cell);				
		}
	}
	private void DoSlimeRemoverEffect()
	{
		ParticleEffectContainer container = GetComponent<ParticleEffectContainer>();
		GameObject FX = container.ActivateEffect("SlimeRemover");
		EffectsController.Instance.PlayEffectOverCell(FX, boardPiece.Cell, true);
	}
	private void DoDragonDouserEffect()
	{
		GameSoundController.PlaySound("DragonBreath");
		ParticleEffectContainer container = GetComponent<ParticleEffectContainer>();
		GameObject FX = container.ActivateEffect("DragonDouser");
		EffectsController.Instance.PlayEffectOverCell(FX, boardPiece.Cell, true);
	}
	/// <summary>
	/// The fireball flies for half the particle duration. The target is then swapped for a scorched
	/// pile, and the rest of the duration is waited out. Time drops in 0.1 s steps, so a 1.0 s
	/// duration swaps the piece after about five steps. DoPiecesSnap sets time to 0, which ends
	/// both waits.
	/// </summary>
	private IEnumerator DragonFireCoroutine(GridCell targetCell)
	{
		GameSoundController.PlaySound("DragonBreath");

		boardPiece.IsBusy++;

		// setup effect
		GameObject fireball = EffectsController.Instance.StartDragonfireballEffect(boardPiece);
		ParticleEffectsHelpers pfxHelper = fireball.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();
		float time = duration;

		// send fireball
		Vector3 targetPos = boardPiece.GetPieceCellPos(targetCell);
		iTween.MoveTo(fireball.gameObject, iTween.Hash("position", targetPos, "islocal", true, "time", duration / 2));

		// wait for fireball to reach target
		while (time > (duration / 2))
		{
			yield return new WaitForSeconds(0.1f);
			time -= 0.1f;

			if (GameStateController.Instance.DoPiecesSnap())
				time = 0;
		}

		// destroy the piece and add ashes
		BoardPiece oldPiece = targetCell.RetrievePiece();
		GameObject newObj = PuzzleGameBoard.Instance.AddMisc(MiscPieceScript.BaseType.ScorchedPile, targetCell.column, targetCell.row);
		// The old sprite is read before JustDie and copied onto the new pile.
		SpriteRenderer oldSprite = oldPiece.gameObject.GetComponent<SpriteRenderer>();
		SpriteRenderer newSprite = newObj.GetComponent<SpriteRenderer>();

		newSprite.sprite = oldSprite.sprite;
		oldPiece.JustDie();

		// wait for fireball to finish
		while (time > 0)
		{
			yield return new WaitForSeconds(0.1f);
			time -= 0.1f;

			if (GameStateController.Instance.DoPiecesSnap())
				time = 0;
		}

		// destroy the effect
		Destroy(fireball);
		
		boardPiece.IsBusy--;
	}



	/// <summary>
	/// Uses the same wait and chance gate as the dragon, but only a neighbouring village at level 1
	/// can be a target; MageSpellCoroutine turns it into a skeleton.
	/// </summary>
	private void DoUndeadMage()
	{
		// free until it takes an action
		if (boardPiece.TurnLifeCount < (LastActionSwipe + ActionWait))
			return;

		// chance to act
		float rand = UnityEngine.Random.Range(0, 100);
		if (rand > ActionChance)
			return;
		
		// get action options
		List<GridCell> options = boardPiece.Cell.GetOccupiedAdjacentCells();
		while (options.Count > 0)
		{
			int cell = UnityEngine.Random.Range(0, options.Count);
			BoardPiece optionPiece = options[cell].Piece;
			GridCell optionCell = options[cell];
			
			if (optionPiece.Type == BoardPiece.BaseType.Village && optionPiece.Level == 1)
			{
				StartCoroutine(MageSpellCoroutine(optionCell));
				LastActionSwipe = boardPiece.TurnLifeCount;
				return;
			}
			options.RemoveAt (cell);				
		}
	}

	/// <summary>
	/// The travel phase always waits half the duration, with no DoPiecesSnap check, and then places
	/// the spell on the target. Only the later full-duration wait can be cut short.
	/// </summary>
	private IEnumerator MageSpellCoroutine(GridCell targetCell)
	{
		GameSoundController.PlaySound("MageSpell");

		boardPiece.IsBusy++;
		
		// setup effect
		GameObject spell = EffectsController.Instance.StartUndeadMageSpellEffect(boardPiece);
		ParticleEffectsHelpers pfxHelper = spell.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();
		float time = duration / 2;

		// send ball
		Vector3 targetPos = boardPiece.GetPieceCellPos(targetCell);
		iTween.MoveTo(spell.gameObject, iTween.Hash("position", targetPos, "islocal", true, "time", duration / 2));

		while (time > 0)
		{
			yield return new WaitForSeconds(0.1f);
			time -= 0.1f;
		}

		// snap to destination quickly
		iTween.Stop(spell.gameObject);
		spell.gameObject.transform.localPosition = targetPos;

		time = duration;

		// wait for spell to finish
		if (GameStateController.Instance.DoPiecesSnap())
			time = 0;

		BoardPiece oldPiece = targetCell.RetrievePiece();
		oldPiece.JustDie();
		// The village is removed before the skeleton is added to the same cell.
		PuzzleGameBoard.Instance.AddMonster(MonsterPieceScript.BaseType.Skeleton, targetCell.column, targetCell.row);

		while (time > 0)
		{
			yield return new WaitForSeconds(0.1f);
			time -= 0.1f;

			if (GameStateController.Instance.DoPiecesSnap())
				time = 0;
		}

		boardPiece.IsBusy--;
	}

	/// <summary>
	/// Acts only when at least one free neighbour exists. Owning "loot_12" prevents the copy.
	/// Otherwise a new slime is added to a random free cell and slides there from this slime's
	/// position. The wait restart and the sound happen in both branches.
	/// </summary>
	private void DoSlime()
	{
		int waitCount = ActionWait;
		float actionChance = ActionChance;

		// free until it takes an action
		if (boardPiece.TurnLifeCount < (LastActionSwipe + waitCount))
			return;
		
		// chance to act
		float rand = UnityEngine.Random.Range(0, 100);
		if (rand > actionChance)
			return;
		
		// get free cells
		List<GridCell> freeCells = boardPiece.Cell.GetFreeAdjacentCells();
		if (freeCells.Count == 0)
			return;

		if (LootData.Instance.HasLootItem("loot_12"))
		{
			//use slime remover loot
			LootData.Instance.LootItemActivated("loot_12", boardPiece.Cell.column, boardPiece.Cell.row);
			DoSlimeRemoverEffect();
		}
		else
		{
			int freeCell = UnityEngine.Random.Range(0, freeCells.Count);
			PuzzleGameBoard.Instance.AddMonster(MonsterPieceScript.BaseType.Slime, freeCells[freeCell].column, freeCells[freeCell].row);
		
			// The newly added slime is found through the board by the chosen cell's column and
			// row.
			GridCell newCell = PuzzleGameBoard.Instance.GetCellAtPos(freeCells[freeCell].column, freeCells[freeCell].row);
			BoardPiece newPiece = newCell.Piece;
			MonsterPieceScript newMonsterScript = newPiece.GetComponent<MonsterPieceScript>();
			// The new slime starts on its parent's position, and MoveNewSlimeToPosition slides it
			// out to its own cell.
			newPiece.SetToPiecePosition(boardPiece);
		
			newMonsterScript.MoveNewSlimeToPosition(boardPiece.GetPieceCellPos(newCell));
		}
		
		LastActionSwipe = boardPiece.TurnLifeCount;
		GameSoundController.PlaySound("SlimeDuplicate");
	}

	public void MoveNewSlimeToPosition(Vector3 target)
	{
		boardPiece = gameObject.GetComponent<BoardPiece>();
		StartCoroutine(MoveSlimeCoroutine(target));
	}

	/// <summary>
	/// The wait runs 0.1 s longer than the tween of 2 × PieceMoveTime, so a move time of 0.5 gives
	/// a 1.0 s tween and a 1.1 s wait. Stopping the tween and forcing the position afterwards makes
	/// a snap still end exactly on target.
	/// </summary>
	private IEnumerator MoveSlimeCoroutine(Vector3 target)
	{
		boardPiece.IsBusy += 1;
		Animator pieceAnimator = GetComponent<Animator>();
		pieceAnimator.SetBool("Moving", true);

		iTween.MoveTo(gameObject, iTween.Hash("position", target, "islocal", true, "time", GameConfig.Instance.PieceMoveTime * 2));
		float time = GameConfig.Instance.PieceMoveTime * 2 + 0.1f;
		while (time > 0)
		{
			yield return new WaitForSeconds(0.1f);
			time -= 0.1f;
			if (GameStateController.Instance.DoPiecesSnap())
				time = 0;
		}
		iTween.Stop(gameObject);
		boardPiece.transform.localPosition = target;
		pieceAnimator.SetBool("Moving", false);

		boardPiece.IsBusy -= 1;
	}


	public void GenerateDragonFromTower(GridCell sourceCel)
	{
		// Fetches the helper if Start has not stored it yet.
		if (dragonScript == null)
		{
			dragonScript = gameObject.GetComponent<DragonHelperScript>();
		}

		dragonScript.GenerateFromTower(sourceCel);
	}

	/// <summary>
	/// Spawns this monster from the tower paired with its type. It plays the optional spawn effect
	/// in front of the monster, resets level and loot, places the piece at the tower and starts its
	/// move into its cell.
	/// </summary>
	public void GenerateMeFromTower()
	{		
		boardPiece = gameObject.GetComponent<BoardPiece>();
		BoardPiece towerPiece = BoardStatus.Instance.FindMonsterPairTypeTower(MonsterType);
		GameObject newObj = StartSpawnParticle(boardPiece);
		if (newObj != null)
		{
			ScrollEffectsController.Instance.PlayOnceOnlyEffect(newObj);
			//move it back a little bit to ensure the explosion is in fron of the structure
			Vector3 mpos = transform.localPosition;
			Vector3 pos = newObj.transform.localPosition;
			pos.z = mpos.z - 30;
			newObj.transform.localPosition = pos;
		}

		ResetMonsterLevel();
		boardPiece.SetToPiecePosition(towerPiece);
		boardPiece.DoPieceMoveOnSpawnToCell();
	}


	/// <summary>
	/// Clears the slay state and sets the tier by type. Monster, Orc, ForestGiant, Goblin and
	/// Skeleton get 0; ArmoredOrc, StoneGiant, Slime and UndeadMage get 1; Dragon gets 2.
	/// SlayBonusCount is left unchanged.
	/// </summary>
	public void ResetMonsterLevel()
	{
		AwardedLoot = 0;
		SlayBonus = SlayBonusType.NoBonus;

		switch (MonsterType)
		{
		case BaseType.Monster :
			MonsterLevel = 0;
			break;
		case BaseType.Orc :
			MonsterLevel = 0;
			break;
		case BaseType.ArmoredOrc :
			MonsterLevel = 1;
			break;
		case BaseType.Dragon :
			MonsterLevel = 2;
			break;
		case BaseType.StoneGiant :
			MonsterLevel = 1;
			break;
		case BaseType.ForestGiant :
			MonsterLevel = 0;
			break;
		case BaseType.Slime :
			MonsterLevel = 1;
			break;
		case BaseType.Goblin :
			MonsterLevel = 0;
			break;
		case BaseType.Skeleton :
			MonsterLevel = 0;
			break;
		case BaseType.UndeadMage :
			MonsterLevel = 1;
			break;
		}
	}
	
	/// <summary>
	/// Hides the dragon and plays the kill effect for its full particle duration, in two halves,
	/// with no snap check. It then destroys the effect, lowers IsBusy and removes the dragon from
	/// its cell.
	/// </summary>
	private IEnumerator DragonZzapCoroutine()
	{
		boardPiece.IsBusy += 1;

		boardPiece.SetInvisible();

		// setup effect
		GameObject spell = ScrollEffectsController.Instance.StartMonsterKillEffect(boardPiece);
		ParticleEffectsHelpers pfxHelper = spell.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();

		yield return new WaitForSeconds(duration/2);

		// wait for spell to finish
		yield return new WaitForSeconds(duration/2);
		
		Destroy(spell);
		
		boardPiece.IsBusy -= 1;

		boardPiece = boardPiece.Cell.RetrievePiece();
		boardPiece.InstantDestroy();
		
	}
}
