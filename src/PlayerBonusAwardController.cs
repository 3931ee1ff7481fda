/*
 * Rolls what extra reward a slain monster drops, and pays out gem and token rewards with a sound
 * and a raised effect. Each kill from the game events manager runs the roll. A dragon kill only
 * blocks any further gem or token drop. Otherwise a scroll may be rolled first, and then a gem or
 * token for advanced monsters. The puzzle board's end-of-swipe event counts the scroll cooldown
 * down and clears the one-gem-or-token-per-swipe flag.
 */
using UnityEngine;
using System;

public class PlayerBonusAwardController : MonoBehaviour {
	public GameObject GemBonusEffect;
	public GameObject TokenBonusEffect;
	public AudioClip GemBonusSound;
	public AudioClip TokenBonusSound;
	public Sprite GemBonusSprite;
	public Sprite TokenBonusSprite;
	public GameObject BonusObject;
	public GameObject BonusEffectPrefab;

	public static PlayerBonusAwardController Instance { get; private set; }
	public int NoScrollTime { get; set; }

	private bool isActive;
	private GameObject BonusEffect;

	void Awake() {
		// The first instance stays the singleton, and any later copy destroys its own GameObject.
		if (Instance != null && Instance != this) {	Destroy(gameObject); return; }
		Instance = this;
	}

	/// <summary>
	/// Percent chance of a scroll, indexed by the number of spell items held; for example, 4 spell
	/// items give 4%.
	/// </summary>
	float[] ScrollBonusChance = new float[] { 0f,  1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f, 9f, 10f };
	private bool GivenGemTokenBonus;

	void Start () {
		BonusObject.gameObject.SetActive(false);
		// Subscribing in Start relies on the other singletons having set Instance in their Awake.
		GameEventsManager.Instance.monsterSlayEvent += Instance_monsterSlayEvent;
		PuzzleBoardController.Instance.endSwipeEvent += Instance_endSwipeEvent;
		NoScrollTime = 0;
		GivenGemTokenBonus = false;
	}

	void Instance_endSwipeEvent() {
		if (NoScrollTime > 0) { NoScrollTime--;  }
		GivenGemTokenBonus = false;
	}

	private void Instance_monsterSlayEvent(BoardPiece heroPiece, BoardPiece monsterpiece, int comboCount) {
		MonsterPieceScript monster = monsterpiece.GetComponent<MonsterPieceScript>();
		int numScrolls = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Scroll);

		monster.SlayBonusCount = 1;
		if (monster.MonsterType == MonsterPieceScript.BaseType.Dragon) {
			GivenGemTokenBonus = true;
			return;
		}
		// A scroll is rolled only when none is on the board, the cooldown is zero, more than three
		// of these monsters have been slain and more than one cell was last free.
		if (numScrolls == 0 && NoScrollTime == 0 && GameStatsManager.Instance.MonstersM1Slayed.Value > 3  && PuzzleGameBoard.Instance.LastFreeCount > 1) {
			float chance = ScrollBonusChance[SpellData.Instance.NumSpellItems];
			if (LootData.Instance.HasLootItem("loot_09")) {
				chance *= 1.8f;
			}
			if (HeroData.Instance.PlatinumGame) {
				chance *= 0.75f;
			}
			// Example: 5 spell items give 5%, loot_09 raises that to 9%, and a platinum game
			// lowers it to 6.75%. The cap holds any result at 15% at most, and the debug flag
			// replaces it with 80%.
			if (chance > 15f) { chance = 15f; }
			if (GameDebugController.Instance.SpellBonus) {
				chance = 80.0f;
			}
			if (UnityEngine.Random.Range(0.0f, 100.0f) < chance) {
				Debug.Log("Spawn a scroll!!!!!!");
				monster.SlayBonus = MonsterPieceScript.SlayBonusType.Scroll;
				NoScrollTime = 3;
				return;
			}
		}
		if (monster.IsAdvanced() == false || GivenGemTokenBonus == true) { return; }
		// Gem and token share one roll from 0 to 999. With a gem chance of 20 and a token chance
		// of 30, 0–19 gives a gem, 20–49 a token and 50 or more nothing.
		int val = UnityEngine.Random.Range(0, 1000);
		if (val < GameConfig.Instance.GemSpawnChance) {
			monster.SlayBonus = MonsterPieceScript.SlayBonusType.Gem;
			GivenGemTokenBonus = true;
			return;
		}
		val -= GameConfig.Instance.GemSpawnChance;
		if (val < GameConfig.Instance.TokenSpawnChance) {
			monster.SlayBonus = MonsterPieceScript.SlayBonusType.Token;
			GivenGemTokenBonus = true;
			return;
		}
	}

	void Update () {
		if (isActive) {
			SpriteRenderer r = BonusObject.GetComponent<SpriteRenderer>();
			Color c = r.color;
			// Alpha falls by 0.5 per second, so a fully opaque sprite reaches zero after two
			// seconds and is clamped there.
			c.a -= 0.5f * Time.deltaTime;
			if (c.a < 0.0f) { c.a = 0.0f; }
			r.color = c;
		}
	}

	public void GivePlayerGem(BoardPiece piece, int count) {
		GameStatsManager.Instance.BonusGems += count;
		SoundManager.Instance.PlaySound(GemBonusSound);
		GameObject Effect = Instantiate(GemBonusEffect);
		DoOneBonusPieceEffect(Effect, piece);
	}

	public void GivePlayerToken(BoardPiece piece, int count, bool showReward = true) {
		GameStatsManager.Instance.BonusTokens += count;
		SoundManager.Instance.PlaySound(TokenBonusSound);
		GameObject Effect = Instantiate(TokenBonusEffect);
		DoOneBonusPieceEffect(Effect, piece);
	}

	void DoOneBonusPieceEffect(GameObject effect, BoardPiece piece) {
		if (piece.Cell != null) {
			EffectsController.Instance.PlayEffectOverCell(effect, piece.Cell, false);
		} else {
			EffectsController.Instance.PlayEffectOverPiece(effect, piece, false);
		}
		Vector3 pos = effect.transform.localPosition;
		// The position is read back after the effect controller has placed the effect, so the
		// 110-unit raise adds to that placement.
		pos.y += 110.0f;
		effect.transform.localPosition = pos;
	}

}
