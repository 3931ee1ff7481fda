/*
 * Base for hero abilities. It holds the effect prefab and audio, the shared BoardPieceList, and
 * two callbacks. Callers run DoPieceSelection, then StartAbility(endAction); subclasses fill the
 * list, clear it, and call CompletedAbility to fire and drop the end callback. A second callback,
 * endIntroAction, is used by three iTween portrait and title animations (intro, fly to potion,
 * activation), and DoEndAction fires it once each finishes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HeroAbility : MonoBehaviour
{
	
	public GameObject EffectPrefab;
	public AudioClip[] BattleCryAudio;
	public AudioClip[] EffectAudio;

	private System.Action endIntroAction;

	public GameObject PortraitObject;
	public GameObject TitleObject;
	public string HeroName
	{ get; set; }

	private Action endAbilityAction;
	/// <summary>
	/// Filled by a subclass's DoPieceSelection and emptied by its clearing coroutine; it is the
	/// work queue for both stages.
	/// </summary>
	protected List<BoardPiece> BoardPieceList = new List<BoardPiece>();

	// Use this for initialization
	void Start ()
	{
	
	}

	public void PlayBattleCry()
	{
		// An empty clip array plays nothing instead of calling Random.Range on zero length.
		if (BattleCryAudio.Length == 0)
			return;
		int index = UnityEngine.Random.Range(0, BattleCryAudio.Length);
		SoundManager.Instance.PlaySound(BattleCryAudio[index]);
	}
	public void PlayOneEffectSound()
	{
		if (EffectAudio.Length == 0)
			return;
		int index = UnityEngine.Random.Range(0, EffectAudio.Length);
		SoundManager.Instance.PlaySound(EffectAudio[index]);
	}

	public virtual bool DoPieceSelection()
	{
		Debug.LogError("Need to override DoPieceSelection");
		return true;
	}

	/// <summary>
	/// Stores the callback before dispatching to the override, so a subclass that completes at once
	/// still reaches it.
	/// </summary>
	public void StartAbility(Action endAction)
	{
		endAbilityAction = endAction;
		StartAbility();
	}

	public virtual void StartAbility()
	{
		Debug.LogError("Need to override StartAbility");
	}

	protected void CompletedAbility()
	{
		// The callback is cleared after running, so a second call fires nothing.
		if (endAbilityAction != null)
		{
			endAbilityAction();
		}
		endAbilityAction = null;
	}

	protected void ZapPiecesAndFinish(Action singleAction=null)
	{
		StartCoroutine(ZapPiecesCoroutine(singleAction));
	}

	/// <summary>
	/// Picks a random remaining piece each step, runs the optional action, plays sound and effect,
	/// sends PieceBeingCulled, removes it and waits 0.2 seconds; five pieces take about one second
	/// before CompletedAbility.
	/// </summary>
	private IEnumerator ZapPiecesCoroutine(Action singleAction)
	{
		while (BoardPieceList.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, BoardPieceList.Count);
			BoardPiece piece = BoardPieceList[index];

			//Play the effect over the piece.
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			if (singleAction != null)
				singleAction();
			PlayOneEffectSound();
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			//Remove it from the list.
			BoardPieceList.RemoveAt(index);

			//Wait a little time.
			yield return new WaitForSeconds(0.2f);
		}

		CompletedAbility();
	}

	//INTRO
	public void ShowNewHeroAbilityIntro(Action endAction)
	{
		StartCoroutine(HeroAbilityIntroCoroutine());
		// Assigned after StartCoroutine, yet still in time, because the coroutine yields before
		// reaching DoEndAction.
		endIntroAction = endAction;
	}

	private IEnumerator HeroAbilityIntroCoroutine()
	{
		iTween.MoveTo(PortraitObject,
			iTween.Hash("position", Vector3.zero, "islocal", true,
			"time", 1.5f,
			"easeType", "easeInOutCubic"));
		iTween.ScaleTo(PortraitObject,
			iTween.Hash("scale", new Vector3(0.43f, 0.43f, 1.0f), "islocal", true,
				"time", 1.5f,
				"easeType", "easeInOutCubic"));
		iTween.MoveTo(TitleObject,
			iTween.Hash("position", new Vector3(0.0f, 247f, 0.0f), "islocal", true,
				"time", 1.5f,
				"easeType", "easeInOutCubic"));
		yield return new WaitForSeconds(2.5f);
		DoEndAction();
	}

	public void MoveAbilityToPotion(System.Action endAction, Vector3 potionPos)
	{
		StartCoroutine(AbilityToPotionCoroutine(potionPos));
		endIntroAction = endAction;
	}

	private IEnumerator AbilityToPotionCoroutine(Vector3 potionPos)
	{
		iTween.MoveTo(TitleObject,
			iTween.Hash("position", new Vector3(600f, 247f, 0), "islocal", true,
				"time", 0.8f,
				"easeType", "easeInOutCubic"));
		iTween.ScaleTo(PortraitObject,
			iTween.Hash("scale", new Vector3(0.15f, 0.15f, 1.0f), "islocal", true,
				"time", 0.8f
				)
				);
		// Speed grows by 70 per step until it reaches 1900 or more: 900 plus 15 steps of 70 gives
		// 1950, after which it stops growing.
		float speed = 900f;
		float maxSpeed = 1900f;
		bool finished = false;
		while (!finished)
		{
			// Each 0.02-second step moves speed × 0.02 units, 18 at the start; assigning a Vector2
			// sets the local z to 0.
			PortraitObject.transform.localPosition =
				Vector2.MoveTowards(PortraitObject.transform.localPosition,
					potionPos,
					speed * 0.02f);

			float distance = Vector2.Distance(PortraitObject.transform.localPosition, potionPos);
			yield return new WaitForSeconds(0.02f);
			// Distance is measured after the move, so the loop ends within 6 units of the target.
			finished = (distance <= 6f);
			if (speed < maxSpeed)
				speed += 70f;
		}
		DoEndAction();
	}

	//POWER UP
	public void ActivatingFromPos(Vector3 startPos)
	{
		PortraitObject.transform.localPosition = startPos;
	}

	public void ActivateHeroAbility(System.Action endAction)
	{
		StartCoroutine(AbilityActivateCoroutine());
		endIntroAction = endAction;
	}

	private IEnumerator AbilityActivateCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo(PortraitObject,
			iTween.Hash("position", new Vector3(-400f, 0f, 0f), "islocal", true,
				"time", 1.3f));
		iTween.ScaleTo(PortraitObject,
			iTween.Hash("scale", new Vector3(0.15f, 0.15f, 1.0f), "islocal", true,
				"time", 1.3f));
		iTween.MoveTo(TitleObject,
			iTween.Hash("position", new Vector3(600f, 247f, 0f), "islocal", true,
				"time", 1.9f));
		yield return new WaitForSeconds(1.3f);
		DoEndAction();

	}

	private void DoEndAction()
	{
		// Cleared before invoking, so the callback can start another animation that sets a new
		// endIntroAction.
		System.Action action = endIntroAction;
		endIntroAction = null;
		if (action != null)
		{
			action();
		}
	}
}
