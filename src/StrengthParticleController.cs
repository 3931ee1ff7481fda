using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns particles that fly to the strength bar; each arrival adds to the bar and refreshes it.
/// </summary>
public class StrengthParticleController : MonoBehaviour
{
	public GameObject EffectPrefab;
	public static StrengthParticleController Instance { get; private set; }
	private List<MoveToTargetVelocity> ActiveEffects = new List<MoveToTargetVelocity>();
	private int AddToBarValue;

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
		// The value is stored here and captured by MoveCoroutine before its first yield, so each
		// effect adds its own value.
		AddToBarValue = addValue;
		StartCoroutine(MoveCoroutine(localPos));
	}

	IEnumerator MoveCoroutine(Vector3 localPos)
	{
		int value = AddToBarValue;
		// The particle appears 0.3 seconds after the request, not at once.
		yield return new WaitForSeconds(0.3f);
		GameObject effect = Instantiate(EffectPrefab);
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = localPos;
		MoveToTargetVelocity mover = effect.GetComponent<MoveToTargetVelocity>();
		Vector3 targetPos = UIController.Instance.StrengthObject.transform.position;
		mover.StartEffect(targetPos, () => { AddToBarValue = value; OneEndAction(); });
		ActiveEffects.Add(mover);
	}

	private void OneEndAction()
	{
		GameEventsManager.Instance.StrengthSlayDisplayUpdate(AddToBarValue);
		StrengthBarController.Instance.DoBarEffect();

		MoveToTargetVelocity endMover = null;
		foreach (MoveToTargetVelocity mover in ActiveEffects)
		{
			// Exact float compare: only a mover whose completion is exactly 1.0 is picked; if none
			// matches, Remove(null) leaves the list unchanged.
			if (mover.CompletionAmount == 1.0f)
			{
				endMover = mover;
			}
		}
		ActiveEffects.Remove(endMover);
	}
}
