/*
 * Fades a board piece's sprite in or out in two steps. First, ChangeBringOn or ChangeRemove
 * records the start and end colours, sets the start alpha at once and marks the piece active. Then
 * StartAction launches the matching coroutine, which waits half of GameConfig's PieceMoveTime and
 * has iTween tween the colour over the other half, feeding each value to OnUpdateValue. IsActive
 * clears about 0.05 s after the fade ends. PieceDestroyed stops every coroutine and tween and
 * resets the state.
 */
using UnityEngine;
using System.Collections;

public class BoardPieceChanger : MonoBehaviour {
	
	private enum PieceChange {
		None = 0,
		BringOn = 1,
		Remove = 2
	}
	
	public bool IsActive = false;
	
	/// <summary>
	/// Set by ChangeBringOn or ChangeRemove and consumed by StartAction; while it is None,
	/// StartAction starts nothing.
	/// </summary>
	private PieceChange Change = PieceChange.None;
	private Color startColor;
	private Color endColor;
	
	/// <summary>
	/// Logs an error when a fade is still running, but resets in any case so no tween keeps calling
	/// OnUpdateValue on this piece.
	/// </summary>
	public void PieceDestroyed() {
		if (IsActive) {
			Debug.LogError("PieceChanger was active");
		}
		
		StopAllCoroutines();
		iTween.Stop(gameObject);
		
		Change = PieceChange.None;
		IsActive = false;
	}
	
	public void StartAction () {
		if (Change == PieceChange.BringOn) {
			IsActive = true;
			StartCoroutine(BringOnCoroutine());
		} else if (Change == PieceChange.Remove) {
			IsActive = true;
			StartCoroutine(RemoveCoroutine());
		}
		// Reset after either branch, so calling StartAction again without a new Change call starts
		// nothing.
		Change = PieceChange.None;
	}
	
	/// <summary>
	/// Discards a change that StartAction has not launched yet; IsActive is left as it is.
	/// </summary>
	public void EndAction() {
		Change = PieceChange.None;
	}
	
	public void SetVisible() {
		// Uses the SpriteRenderer on this object if there is one, otherwise the renderer the
		// BoardPiece exposes; every method that touches colour repeats this lookup.
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			BoardPiece piece = GetComponent<BoardPiece>();
			renderer = piece.PieceRenderer;
		}
		
		Color color = renderer.color;
		color.a = 1.0f;
		renderer.color = color;
	}
	
	public void SetInvisible() {
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			BoardPiece piece = GetComponent<BoardPiece>();
			renderer = piece.PieceRenderer;
		}
		
		Color color = renderer.color;
		color.a = 0f;
		renderer.color = color;
	}
	
	public void ChangeBringOn() {
		// Ignored while a fade is armed or running, so the colours a running fade uses are not
		// overwritten.
		if (IsActive) {
			return;
		}
		
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			BoardPiece piece = GetComponent<BoardPiece>();
			renderer = piece.PieceRenderer;
		}
		
		startColor = renderer.color;
		endColor = startColor;
		// Only alpha differs between start and end, so the tint keeps its RGB; the piece turns
		// transparent at once and stays so until the fade runs.
		startColor.a = 0f;
		endColor.a = 1f;
		renderer.color = startColor;
		
		Change = PieceChange.BringOn;
		IsActive = true;
	}
	
	public void ChangeRemove() {
		if (IsActive) {
			return;
		}
		
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			BoardPiece piece = GetComponent<BoardPiece>();
			renderer = piece.PieceRenderer;
		}
		
		startColor = renderer.color;
		endColor = startColor;
		startColor.a = 1f;
		endColor.a = 0f;
		renderer.color = startColor;
		
		Change = PieceChange.Remove;
		IsActive = true;
	}

	IEnumerator BringOnCoroutine() {
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime*0.5f);
		iTween.ValueTo(this.gameObject, iTween.Hash(  
		                                			"from", startColor,
		                                            "to", endColor,
		                                           	"onupdatetarget", gameObject,
	                                               	"onupdate", "OnUpdateValue",
	 	                                               "time", GameConfig.Instance.PieceMoveTime*0.5f));	
		// Example: with PieceMoveTime 0.4, the fade starts at 0.2 s and ends at 0.4 s, and
		// IsActive clears at 0.45 s.
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime*0.5f);
		yield return new WaitForSeconds(0.05f);
		IsActive = false;
	}


	IEnumerator RemoveCoroutine() {
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime*0.5f);
		iTween.ValueTo(this.gameObject, iTween.Hash(
													"from", startColor,
													"to", endColor,
													"onupdatetarget", gameObject,
													"onupdate", "OnUpdateValue",
													"time", GameConfig.Instance.PieceMoveTime*0.5f));	
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime*0.5f);
		yield return new WaitForSeconds(0.05f);
		IsActive = false;
	}	
	
	public void OnUpdateValue(Color value) {
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			BoardPiece piece = GetComponent<BoardPiece>();
			renderer = piece.PieceRenderer;
		}
		renderer.color = value;
	}
}
