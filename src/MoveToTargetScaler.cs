/*
 * Grows the object and shrinks it back as a sibling MoveToTargetVelocity travels. The scale
 * follows a sine of completion: 0.5 gives start scale plus ScaleMultiplier, and 0 or 1 gives the
 * start scale.
 */
using UnityEngine;

public class MoveToTargetScaler : MonoBehaviour {
	public float ScaleMultiplier;
	
	private MoveToTargetVelocity targetController;
	private Vector3 startLocalScale;
	
	void Awake() {
		targetController = GetComponent<MoveToTargetVelocity>();
		startLocalScale = transform.localScale;
	}

	// Update is called once per frame
	void Update () {
		float comp = targetController.CompletionAmount;
		float rad = (Mathf.PI/180f) * (comp * 180f);
		float val = (Mathf.Sin(rad) * ScaleMultiplier) + startLocalScale.x;
		transform.localScale = new Vector3(val, val, 1f);
	}
}
