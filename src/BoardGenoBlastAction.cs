/*
 * Board action that, on any touch, clears every piece of the configured type at once under a
 * single effect. The sound plays, and 0.2 s later the target list is taken and the effect is shown
 * over cell (2, 2). After 0.6 s more, every listed piece is sent PieceBeingCulled, and completion
 * follows 1.6 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardGenoBlastAction : BoardAction {
	public BoardPiece.BaseType pieceType;
	public GameObject EffectPrefab;
	public AudioClip EffectSound;

	bool IsActive;

	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		IsActive = true;
		StartCoroutine (CullPiecesCoroutine ());
		}

	public override bool SetSelectionObjects() {
		List<BoardPiece.BaseType> typeList = new List<BoardPiece.BaseType>();
		typeList.Add(pieceType);
		return (typeList.Count > 0);
		}
	

	IEnumerator CullPiecesCoroutine() {
		SoundManager.Instance.PlaySound(EffectSound);
		yield return new WaitForSeconds(0.2f);
		// The list is taken before the 0.6 s wait, so pieces of that type that appear during the
		// wait are not culled.
		List<GridCell> cellList = PuzzleGameBoard.Instance.GetAllCellsOfType(pieceType);
		GridCell midCel = PuzzleGameBoard.Instance.GetCellAtPos(2, 2);
		GameObject effect = MonoBehaviour.Instantiate(EffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effect, midCel, false);
		yield return new WaitForSeconds(0.6f);
		foreach (GridCell cell in cellList) {
			BoardPiece piece = cell.Piece;
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			}
		yield return new WaitForSeconds(1.6f);
		ActionCompleted();
		}

	

	void CullPieces(BoardPiece.BaseType type) {
		List<GridCell> cellList = PuzzleGameBoard.Instance.GetAllCellsOfType(type);
		foreach (GridCell cell in cellList) {
			cell.Piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
