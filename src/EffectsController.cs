/*
 * Spawns one-shot visual effects for the board. Each Start or Play method instantiates a prefab,
 * parents it under this controller and places it at one of three spots: a board piece's
 * localPosition, a grid cell's pos, or the StoneObject's position. Those coordinates are reused as
 * positions in this controller's local space. Start methods return the instance and leave its
 * lifetime to the caller. Play methods either keep nothing or hand the object to a coroutine that
 * destroys it once the particle duration from ParticleEffectsHelpers has passed.
 */
using UnityEngine;
using System.Collections;
using System;

public class EffectsController : MonoBehaviour {
	public GameObject MultiCoinEffectPrefab;
	public GameObject OrcArmorFlyPrefab;
	public GameObject SkeletonBonesPrefab;
	public GameObject StoneGiantRocksPrefab;
	public GameObject TreeGiantRocksPrefab;
	public GameObject GoblinTreasurePrefab;
	public GameObject DragonFireballPrefab;
	public GameObject UndeadMageSpellPrefab;
	public GameObject HeroAbilityIntroPrefab;
	public GameObject GlayciaMonsterPreventPrefab;
	public GameObject StoneProjectileEffectPrefab;
	public GameObject StoneParticleEffectPrefab;
	public GameObject StoneParticleEndEffectPrefab;
	
	public GameObject ScoreObject;
	public GameObject StoneObject;
	public GameObject DragonHitPrefab;
	public GameObject DragonHitEffect01Prefab;
	public GameObject DragonHitEffect02Prefab;
	
	/// <summary>
	/// Found on this same GameObject in Awake; PlayContainerEffectOverCell asks it for effects by
	/// name.
	/// </summary>
	ParticleEffectContainer EffectContainer;

	/// <summary>
	/// Set in Awake by the surviving instance; other scripts, such as LootCoinController, reach the
	/// controller through it.
	/// </summary>
	public static EffectsController Instance { get; private set; }
	/// <summary>
	/// A second instance destroys its GameObject and returns, so the first Awake keeps the static
	/// reference.
	/// </summary>
	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		Instance = this;
		
		// Only the instance that survives the duplicate check gets here, so a destroyed duplicate
		// never looks up the container.
		EffectContainer = GetComponent<ParticleEffectContainer>();
	}

	/// <summary>
	/// Flying loot coins read this to find the point they steer toward.
	/// </summary>
	public GameObject GetScoreObject() {
		return ScoreObject;
	}

	public GameObject StartUndeadMageSpellEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(UndeadMageSpellPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartDragonfireballEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(DragonFireballPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}


	public void PlayDragonSparkEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(DragonHitPrefab);
		start.transform.SetParent(gameObject.transform);
		
		Vector3 pos = piece.transform.localPosition;
		// The spark is placed 100 units lower on z than the piece, e.g. a piece at z 0 gives a
		// spark at z -100.
		pos.z -= 100f;
		start.transform.localPosition = pos;
	}

	public void PlayDragonHitEffect(BoardPiece piece, int hitcount) {
		GameObject dhit = null;
		// Exactly three hits picks the first hit prefab; any other count, including 0 or 4, uses
		// the second.
		if(hitcount == 3) {
			dhit = (GameObject)Instantiate(DragonHitEffect01Prefab);
		}
		else {
			dhit = (GameObject)Instantiate(DragonHitEffect02Prefab);
		}

		dhit.transform.SetParent(gameObject.transform);

		Vector3 pos = piece.transform.localPosition;
		// The offset here is -90, so the hit effect sits 10 units higher on z than a spark on the
		// same piece.
		pos.z -= 90f;
		dhit.transform.localPosition = pos;
	}
	public GameObject StartGoblinTreasureEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(GoblinTreasurePrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartStoneProjectileEffect() {
		var start = (GameObject)Instantiate(StoneProjectileEffectPrefab);
		start.transform.SetParent(gameObject.transform);
		
		// The projectile starts at the StoneObject rather than at a piece, and keeps its z
		// unchanged, unlike the two stone particle effects.
		start.transform.localPosition = StoneObject.transform.localPosition;
		return start;
	}

	public GameObject StartStoneEffect() {
		var start = (GameObject)Instantiate(StoneParticleEffectPrefab);
		start.transform.SetParent(gameObject.transform);
		
		Vector3 pos = StoneObject.transform.localPosition;
		// Start and end stone effects use the same -420 z offset, so both appear at the same
		// point.
		pos.z -= 420f;
		start.transform.localPosition = pos;
		return start;
	}

	public void StartStoneEndEffect() {
		var start = (GameObject)Instantiate(StoneParticleEndEffectPrefab);
		start.transform.SetParent(gameObject.transform);
		Vector3 pos = StoneObject.transform.localPosition;
		pos.z -= 420f;
		start.transform.localPosition = pos;
	}
	
	public GameObject StartLootEffect(BoardPiece piece, Action endAction) {
		var start = (GameObject)Instantiate(MultiCoinEffectPrefab);
		start.transform.SetParent(gameObject.transform);

		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartArmoredOrcAttackedEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(OrcArmorFlyPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartSkeletonBonePileEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(SkeletonBonesPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartStoneGiantRockEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(StoneGiantRocksPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartTreeGiantRockEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(TreeGiantRocksPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;
		return start;
	}

	public GameObject StartHeroAbilityEffect(GridCell gridCell) {
		GameObject wand = (GameObject)Instantiate(HeroAbilityIntroPrefab);
		wand.transform.SetParent(gameObject.transform);
		// With a null cell, the effect keeps whatever local position SetParent gave it;
		// PlayHeroAbilityEffectOverPiece can place it on a cell later.
		if(gridCell != null) {
			wand.transform.localPosition = gridCell.pos;
		}

		return wand;
	}

	/// <summary>
	/// Takes an effect that already exists, such as the one returned by StartHeroAbilityEffect,
	/// moves it onto the cell and schedules its removal.
	/// </summary>
	public void PlayHeroAbilityEffectOverPiece(GridCell cell, GameObject effect) {
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = cell.pos;
		StartCoroutine(HeroAbilityEffectCoroutine(effect));
	}

	/// <summary>
	/// Waits the particle duration only when a ParticleEffectsHelpers component is present; the
	/// following 5-second wait runs in every case, so an effect without the helper is removed after
	/// 5 seconds.
	/// </summary>
	IEnumerator HeroAbilityEffectCoroutine(GameObject effect) {
		ParticleEffectsHelpers pfxHelper = effect.GetComponent<ParticleEffectsHelpers>();
		if(pfxHelper != null) {
			float duration = pfxHelper.GetParticleDuration();
			yield return new WaitForSeconds(duration);
			Destroy(effect);
		}
		yield return new WaitForSeconds(5f);
		Destroy(effect);
	}

	public void PlayGlayciaMonsterPreventEffect(BoardPiece piece) {
		var start = (GameObject)Instantiate(GlayciaMonsterPreventPrefab);
		start.transform.SetParent(gameObject.transform);
		
		start.transform.localPosition = piece.transform.localPosition;

		// Reusing the hero-ability coroutine gives this effect the same duration-or-5-second
		// removal.
		StartCoroutine(HeroAbilityEffectCoroutine(start));
	}

	public void PlayContainerEffectOverCell(string effectName, GridCell cell) {
		
		GameObject effect = EffectContainer.ActivateEffect(effectName);
		// Removal is always requested for container effects.
		PlayEffectOverCell(effect, cell, true);
	}

	/// <summary>
	/// With runCoroutine false, nothing here destroys the effect, so the caller must.
	/// </summary>
	public void PlayEffectOverCell(GameObject effect, GridCell cell, bool runCoroutine = true) {
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = cell.pos;
		//status callback: removes effect after pfx expires
		if(runCoroutine)
			StartCoroutine(PlayEffectCoroutine(effect));
	}

	public void PlayEffectOverPiece(GameObject effect, BoardPiece piece, bool runCoroutine = true) {
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = piece.transform.localPosition;
		//status callback: removes effect after pfx expires
		if(runCoroutine)
			StartCoroutine(PlayEffectCoroutine(effect));
	}
	
	/// <summary>
	/// There is no fallback timer here: an effect without ParticleEffectsHelpers stays in the
	/// scene.
	/// </summary>
	IEnumerator PlayEffectCoroutine(GameObject effect) {
		ParticleEffectsHelpers pfxHelper = effect.GetComponent<ParticleEffectsHelpers>();
		if(pfxHelper == null)
			yield break;

		float duration = pfxHelper.GetParticleDuration();
		yield return new WaitForSeconds(duration);
		Destroy(effect);
	}
}
