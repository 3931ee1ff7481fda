/*
 * Board action that, on any touch, removes every piece of the configured type one at a time in
 * random order. Each pick plays the sound and the effect over the piece's cell, then sends
 * PieceBeingCulled, which the piece may ignore. There is 0.7 s between picks and 1 s after the
 * last pick before completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardCullAction : BoardAction {
	public BoardPiece.BaseType pieceType;
	public GameObject EffectPrefab;
	public AudioClip EffectSound;

	bool IsActive;

	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		// Set before the coroutine starts, so further touches during the sequence are ignored.
		IsActive = true;
		StartCoroutine (CullPiecesCoroutine ());
		}

	/// <summary>
	/// Builds no markers; the list always holds one entry, so this always returns true.
	/// </summary>
	public override bool SetSelectionObjects() {
		List<BoardPiece.BaseType> typeList = new List<BoardPiece.BaseType>();
		typeList.Add(pieceType);
		return (typeList.Count > 0);
		}
	

	IEnumerator CullPiecesCoroutine() {
		List<GridCell> cellList = PuzzleGameBoard.Instance.GetAllCellsOfType(pieceType);
		while (cellList.Count > 0) {
			int index = UnityEngine.Random.Range(0, cellList.Count);
			GridCell cel = cellList[index];
			OnePieceAction(cel.Piece);
			cellList.RemoveAt(index);
			yield return new WaitForSeconds(0.7f);
			}
		yield return new WaitForSeconds(1f);
		ActionCompleted();
		}

	void OnePieceAction(BoardPiece piece) {
		SoundManager.Instance.PlaySound(EffectSound);
		GameObject effectObject = MonoBehaviour.Instantiate(EffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effectObject, piece.Cell, false);
		piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
		}

	void CullPieces(BoardPiece.BaseType type) {
		List<GridCell> cellList = PuzzleGameBoard.Instance.GetAllCellsOfType(type);
		foreach (GridCell cell in cellList) {
			cell.Piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
