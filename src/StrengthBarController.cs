/*
 * Singleton that spawns one EffectPrefab instance per DoBarEffect call, centred on this object's
 * local origin. A duplicate instance destroys itself in Awake.
 */
using UnityEngine;

public class StrengthBarController : MonoBehaviour
{
	public GameObject EffectPrefab;

	public static StrengthBarController Instance { get; private set; }
	
	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		Instance = this;
	}
	
	public void DoBarEffect() {
		GameObject effect = (GameObject)Instantiate(EffectPrefab);
		effect.transform.SetParent(gameObject.transform);
		effect.transform.localPosition = new Vector3();
	}
}
