/*
 * Moves a board piece in two steps. MoveToPosition stores a target and callback and marks the
 * mover active, and StartAction starts an iTween move over PieceMoveTime. Either the tween's
 * completion or EndAction then clears IsActive and runs the callback.
 */
using UnityEngine;

public class BoardPieceMover : MonoBehaviour {
	public bool			IsActive = false;

	private Vector3 	positionTarget; 
	private bool		doMove = false;
	
	private System.Action completeAction;
	
	public void PieceDestroyed() {
		if (IsActive) {
			Debug.LogError("PieceMover was active");
		}
		StopAllCoroutines();
		iTween.Stop(gameObject);
		doMove = false;
		IsActive = false;
	}
	
	public bool MoveToPosition(Vector3 target, System.Action endAction = null) {
		if (IsActive) {
			return false;
		}

		bool doMove = true;
		if (transform.localPosition == target) {
			doMove = false;
		}

		
		Vector3 currentTarget = transform.localPosition;
		
		// The stored target sits 0.5 further along z; for example, target (10, 20, 5) becomes (10,
		// 20, 5.5).
		positionTarget = new Vector3(target.x, target.y, target.z + 0.5f);
		completeAction = endAction;
		
		this.doMove = true;
		IsActive = true;
		// Returns false when the piece already sits at the target, though the move is still armed.
		return doMove;
	}
	
	public void StartAction() {
		if (!this.doMove) {
			return;
		}
		IsActive = true;
		StartMoving();
		doMove = false;
	}
	
	public void EndAction() {
		if (IsActive) {
			// Snaps to the target at once and runs the callback; the IsActive check keeps the
			// callback from running again after OnMoveComplete already ran it.
			iTween.Stop(this.gameObject, "MoveTo");
			this.gameObject.transform.localPosition = positionTarget;
			
			IsActive = false;
			if (completeAction != null) {
				completeAction();	
			}
		
			StopAllCoroutines();
		}
	}
	
	private void StartMoving() {
		iTween.MoveTo(this.gameObject, iTween.Hash("position", positionTarget,
	                                                  "islocal", true,
	                                                   "time", GameConfig.Instance.PieceMoveTime,
	                                                   "easeType", "easeOutQuart",
	                                                   "oncomplete", "OnMoveComplete"));
	}

    public void OnMoveComplete() {
		IsActive = false;
		
		if (completeAction != null) {
			completeAction();
		}
    }

}
