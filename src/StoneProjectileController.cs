/*
 * Flies a stone at a board piece and reports the hit. Start darkens the sprite by a random amount
 * per channel and gives a child SimpleRotation a random spin. StartFly launches the stone up to 30
 * degrees off the target direction for a brief dash. It then steers toward the piece every 0.02 s
 * until within 68 units, calls completeAction with the piece, and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System;

public class StoneProjectileController : MonoBehaviour {
	
	public SpriteRenderer sprite;
	
	// Use this for initialization
	void Start () {
		if(sprite != null) {
			var col = sprite.color;
			// Each channel drops by 0 to 0.4, e.g. a white 1.0 channel can end anywhere down to
			// 0.6.
			col.r -= UnityEngine.Random.Range(0, 0.4f);
			col.g -= UnityEngine.Random.Range(0, 0.4f);
			col.b -= UnityEngine.Random.Range(0, 0.4f);
			sprite.color = col;
		}

		var simpleRotater = GetComponentInChildren<SimpleRotation>();
		if(simpleRotater != null) {
			simpleRotater.rotation = UnityEngine.Random.Range(-20f, 20f);
		}
	}

	public void StartFly(BoardPiece removePiece, Action<BoardPiece> completeAction) {
		StartCoroutine(FlyCoroutine(removePiece, completeAction));
	}

	private float GetTargetAngle(GameObject target) {
		Vector3 relative = target.transform.localPosition - transform.localPosition;
		float angle = Mathf.Atan2(relative.y ,relative.x) * Mathf.Rad2Deg;
		// For example, a target straight above gives Atan2 90°, and 90 - 90 = 0, which faces the
		// stone's local up.
		return angle - 90; //converts axis from down to up
	}
	
	private IEnumerator FlyCoroutine(BoardPiece removePiece, Action<BoardPiece> completeAction) {
		GameObject target = removePiece.gameObject;
		float angle = GetTargetAngle(target); // degrees
		// The integer overload of Random.Range returns -30 to 29, so the initial heading is skewed
		// by up to 30 degrees either side.
		float randomAngle = angle + UnityEngine.Random.Range(-30, 30);
		transform.localRotation = Quaternion.Euler(0f, 0f, randomAngle);

		float speed = 620f;
		float time = 0.1f;
		float delta = 0.02f;
		while(time > 0) {
			transform.Translate(0, speed * delta, 0, Space.Self);
			yield return new WaitForSeconds(delta);
			time -= delta;
		}
		
		while(true) {
			Vector3 relative = target.transform.localPosition - transform.localPosition;
			angle = GetTargetAngle(target);
			Quaternion targetQuat = Quaternion.Euler(0f, 0f, angle );
			// A blend of 0.32 per step turns the stone faster than the coin's 0.18.
			transform.localRotation = Quaternion.Slerp (transform.localRotation, targetQuat,0.32f);
			
			// translate
			transform.Translate(0, speed * delta, 0, Space.Self);
			yield return new WaitForSeconds(delta);
			
			float dif = relative.magnitude;
			if(dif < 68) {
				// The callback runs before EndAction, so the piece is handed over while the stone
				// still exists.
				completeAction(removePiece);
				EndAction();
			}
		}
	}

	private void EndAction() {
		StopAllCoroutines();
		Destroy(gameObject);
	}
}
