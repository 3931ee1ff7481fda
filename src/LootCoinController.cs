/*
 * Animates one loot coin from its burst to the score display. StartLoot launches a short dash in a
 * random direction, after which the coin steers toward EffectsController's score object every 0.02
 * s. The coin finishes when it comes within 64 units or touches a collider tagged Score. Finishing
 * plays the coin sound, adds LootAddToDisplay to the displayed total and destroys the coin.
 */
using UnityEngine;
using System.Collections;
using System;

public class LootCoinController : MonoBehaviour {
	public AudioClip LootCoinSound;

	public int LootAddToDisplay { get; set; }
	 
	void OnTriggerEnter2D(Collider2D coll) {
		if(coll.gameObject.tag == "Score") {
			EndAction();
		}
	}
	
	public void StartLoot() { // start the coroutine
		StartCoroutine(FlyCoroutine());
	}

	private IEnumerator FlyCoroutine() {
		float direction = UnityEngine.Random.Range(0,360); // degrees
		transform.localRotation = Quaternion.Euler(0f, 0f, direction);
		float speed = 720f;
		float time = 0.12f;
		float delta = 0.02f;
		// 0.12 s in 0.02 s steps gives about six moves of 14.4 units each (720 × 0.02).
		while(time > 0) {
			transform.Translate(0, speed * delta, 0, Space.Self);
			yield return new WaitForSeconds(delta);
			time -= delta;
		}
		
		GameObject target = EffectsController.Instance.GetScoreObject();
		while(true) {
			// rotate
			Vector3 relative = target.transform.localPosition - transform.localPosition;
			float angle = Mathf.Atan2(relative.y ,relative.x) * Mathf.Rad2Deg;
			Quaternion targetQuat = Quaternion.Euler(0f, 0f, angle - 90f );
			// Slerping 0.18 of the way each step makes the coin curve toward the target instead of
			// snapping to face it.
			transform.localRotation = Quaternion.Slerp (transform.localRotation, targetQuat,0.18f);
			
			// translate
			transform.Translate(0, speed * delta, 0, Space.Self);
			yield return new WaitForSeconds(delta);
			
			// set distance for finish
			var dif = relative.magnitude;
			if(dif < 64) {
				EndAction();
			}
		}
	}

	private void EndAction() {
		SoundManager.Instance.PlaySound(LootCoinSound);
		GameStatsManager.Instance.ScoreDisplayTotal.Value += LootAddToDisplay;

		// Destroy only takes effect at the end of the frame, so the fly loop is stopped explicitly
		// to keep it from stepping again.
		StopAllCoroutines();
		Destroy(gameObject);
	}
}
