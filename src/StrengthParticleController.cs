/*
 * Sends value-carrying particles to the strength display. Each request waits 0.3 seconds, spawns
 * the effect prefab under this object at the given local position and lets its mover fly to the
 * strength object's world position. On arrival the amount goes to the strength display update and
 * the bar effect plays, then a finished mover is dropped from the active list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrengthParticleController : MonoBehaviour
{
	public GameObject EffectPrefab;
	public static StrengthParticleController Instance { get; private set; }
	private List<MoveToTargetVelocity> ActiveEffects = new List<MoveToTargetVelocity>();

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}

	private void UpdateOneEffect()
	{

	}

	public void DoStrengthEffect(Vector3 localPos, int addValue)
	{
		// Each effect carries its own value to the bar.
		StartCoroutine(MoveCoroutine(localPos, addValue));
	}

	IEnumerator MoveCoroutine(Vector3 localPos, int addValue)
	{
		yield return new WaitForSeconds(0.3f);
		GameObject effect = Instantiate(EffectPrefab);
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = localPos;
		MoveToTargetVelocity mover = effect.GetComponent<MoveToTargetVelocity>();
		// The target position is read once, at spawn time.
		Vector3 targetPos = UIController.Instance.StrengthObject.transform.position;
		mover.StartEffect(targetPos, () => OneEndAction(addValue));
		ActiveEffects.Add(mover);
	}

	private void OneEndAction(int addValue)
	{
		GameEventsManager.Instance.StrengthSlayDisplayUpdate(addValue);
		StrengthBarController.Instance.DoBarEffect();

		// Picks the last listed mover whose CompletionAmount is exactly 1.
		MoveToTargetVelocity endMover = null;
		foreach (MoveToTargetVelocity mover in ActiveEffects)
		{
			if (mover.CompletionAmount == 1.0f)
			{
				endMover = mover;
			}
		}
		ActiveEffects.Remove(endMover);
	}
}
