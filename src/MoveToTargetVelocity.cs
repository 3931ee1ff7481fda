/*
 * Moves the object toward a fixed point at Velocity units per second in the XY plane, keeping its
 * own z. Progress is published as CompletionAmount, which MoveToTargetScaler reads. Either
 * StartEffect overload captures the target once; on arrival, Finished runs the callback and
 * destroys the object.
 */
using UnityEngine;
using System;

public class MoveToTargetVelocity : MonoBehaviour {
	public float Velocity;
	
	private Vector3 targetPos;
	private float startDistance;
	private float currentDistance;
	private bool IsRunning;
	private Action endAction;
	public float CompletionAmount { get; set; }
	
	public void StartEffect(GameObject target, Action action) {
		IsRunning = true;
		endAction = action;
		// The target's world position is copied here, so later movement of that object is not
		// followed.
		targetPos = target.transform.position;
		startDistance = Vector2.Distance(transform.position, targetPos);
		currentDistance = startDistance;
		CompletionAmount = 0f;
	}
	
	public void StartEffect(Vector3 target, Action action) {
		IsRunning = true;
		endAction = action;
		targetPos = target;
		startDistance = Vector2.Distance(transform.position, targetPos);
		currentDistance = startDistance;
		CompletionAmount = 0f;
	}

	// Update is called once per frame
	void Update () {
		if(IsRunning) {
			var speed = Velocity * Time.deltaTime;
			var pos = (Vector3)Vector2.MoveTowards(transform.position, targetPos, speed);
			pos.z = transform.position.z;
			transform.position = pos;
			currentDistance = Vector2.Distance(transform.position, targetPos);
			// For example, a start distance of 200 and a current distance of 50 give 0.75.
			CompletionAmount = 1f - (currentDistance/startDistance);
			// MoveTowards stops exactly on the target, so the distance reaches 0 on the final
			// step.
			if(currentDistance <= 0) {
				CompletionAmount = 1f;
				Finished();
			}
		}
	}
	
	public void Finished() {
		IsRunning = false;
		if(endAction != null)
			endAction();
		
		Destroy(gameObject);
	}
}
