/*
 * Spawns scroll, kill and removal effects for board pieces. Most Start methods instantiate a
 * prefab and pass it to StartOneEffectOnPiece, which makes the effect a child of the piece at
 * local z -30, so it moves with the piece. City and tower removal pick their prefab from
 * piece.Level. The two StartOneEffect overloads instead parent the effect under this controller at
 * a piece's or cell's position. PlayOnceOnlyEffect schedules destruction for an effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ScrollEffectsController : MonoBehaviour {
	public GameObject PickupScrollEffectPrefab;
	public GameObject SummonFriendPrefab;
	
	public GameObject RockRemovePrefab;
	public GameObject TreeRemovePrefab;
	
	public List<GameObject> VillageEffectPrefabs;
	public List<GameObject> TowerEffectPrefabs;
	public List<GameObject> CastleEffectPrefabs;
	
	public GameObject DungeonEffectPrefab;

	/// <summary>
	/// Set in Awake; a second instance destroys its own GameObject and leaves this reference alone.
	/// </summary>
	public static ScrollEffectsController Instance { get; private set; }
	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		Instance = this;
	}

	
	public GameObject StartPickupScrollEffect(BoardPiece piece) {
		var fx = (GameObject)Instantiate(PickupScrollEffectPrefab);
		return StartOneEffectOnPiece(fx, piece);
	}

	public GameObject StartMonsterKillEffect(BoardPiece piece) {
		// Monster kills reuse the scroll pickup prefab.
		var fx = (GameObject)Instantiate(PickupScrollEffectPrefab);
		return StartOneEffectOnPiece(fx, piece);
	}

	public GameObject StartSummonFriendScrollEffect(BoardPiece piece) {
		var fx = (GameObject)Instantiate(SummonFriendPrefab);
		return StartOneEffectOnPiece(fx, piece);
	}

	public GameObject StartRockRemoveEffect(BoardPiece piece) {
		var fx = (GameObject)Instantiate(RockRemovePrefab);
		return StartOneEffectOnPiece(fx, piece);
	}
	
	public GameObject StartTreeRemoveEffect(BoardPiece piece) {
		var fx = (GameObject)Instantiate(TreeRemovePrefab);
		return StartOneEffectOnPiece(fx, piece);
	}

	public GameObject StartCityRemoveEffect(BoardPiece piece) {
		int level = piece.Level;
		GameObject fx = null;
		// Levels 1–4 map to VillageEffectPrefabs[0..3], and 5, 10, 20 and 40 map to
		// CastleEffectPrefabs[0..3]. Any other level, e.g. 7, also gets CastleEffectPrefabs[3].
		// Both lists need at least four entries.
		switch(level) {
		case 1: fx = (GameObject)Instantiate(VillageEffectPrefabs[0]);
			break;
		case 2: fx = (GameObject)Instantiate(VillageEffectPrefabs[1]);
			break;
		case 3: fx = (GameObject)Instantiate(VillageEffectPrefabs[2]);
			break;
		case 4: fx = (GameObject)Instantiate(VillageEffectPrefabs[3]);
			break;
		case 5: fx = (GameObject)Instantiate(CastleEffectPrefabs[0]);
			break;
		case 10: fx = (GameObject)Instantiate(CastleEffectPrefabs[1]);
			break;
		case 20: fx = (GameObject)Instantiate(CastleEffectPrefabs[2]);
			break;
		case 40: fx = (GameObject)Instantiate(CastleEffectPrefabs[3]);
			break;
		default: fx = (GameObject)Instantiate(CastleEffectPrefabs[3]);
			break;
		}

		GameObject effect = null;
		if(fx != null) {
			effect = StartOneEffectOnPiece(fx, piece);
		}

		return effect;
	}

	public GameObject StartTowerRemoveEffect(BoardPiece piece) {
		int level = piece.Level;
		GameObject fx = null;
		// Levels 1–4 use TowerEffectPrefabs[0..3] and level 5 uses the dungeon prefab; any other
		// level leaves fx null, so nothing is spawned and null is returned.
		switch(level) {
		case 1: fx = (GameObject)Instantiate(TowerEffectPrefabs[0]);
			break;
		case 2: fx = (GameObject)Instantiate(TowerEffectPrefabs[1]);
			break;
		case 3: fx = (GameObject)Instantiate(TowerEffectPrefabs[2]);
			break;
		case 4: fx = (GameObject)Instantiate(TowerEffectPrefabs[3]);
			break;
		case 5: fx = (GameObject)Instantiate(DungeonEffectPrefab);
			break;
		}

		GameObject effect = null;
		if(fx != null) {
			effect = StartOneEffectOnPiece(fx, piece);
		}

		return effect;
	}

	public void PlayOnceOnlyEffect(GameObject effect) {
		StartCoroutine(EffectCoroutine(effect));
	}

	IEnumerator EffectCoroutine(GameObject effect) {
		// The effect needs a ParticleEffectsHelpers component; it is destroyed after twice the
		// reported particle duration.
		ParticleEffectsHelpers pfxHelper = effect.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();
		yield return new WaitForSeconds(duration*2);
		Destroy(effect);
	}


	public GameObject StartOneEffect(GameObject effect, BoardPiece piece) {
		effect.transform.SetParent(gameObject.transform);

		var pos = piece.transform.localPosition;
		// z is forced to -30 whatever the piece's own z; x and y are the piece's local position
		// reused in this controller's space.
		pos.z = -30f;
		var vec = new Vector3(pos.x, pos.y, pos.z);
		effect.transform.localPosition = vec;
		return effect;
	}

	public GameObject StartOneEffectOnPiece(GameObject effect, BoardPiece piece) {
		// Because the effect is a child of the piece, destroying the piece destroys the effect
		// with it.
		effect.transform.SetParent(piece.gameObject.transform);
		// A zero vector with z -30 centres the effect on the piece.
		Vector3 vec = new Vector3();
		vec.z = -30f;
		effect.transform.localPosition = vec;
		return effect;
	}

		public GameObject StartOneEffect(GameObject effect, GridCell cell) {
		// The cell's z is dropped in favour of the same fixed -30 used for pieces.
		var vec = new Vector3(cell.pos.x, cell.pos.y, -30f);
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = vec;
		return effect;
	}

	
}
