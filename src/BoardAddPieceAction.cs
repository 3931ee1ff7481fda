/*
 * Board action that places a new piece on an empty cell the player touches. SetSelectionObjects
 * reads the piece and monster types from the debug controller and builds selection markers. The
 * first touch on an empty cell locks the action, clears the markers and runs a coroutine that
 * creates the piece and then reports completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardAddPieceAction : BoardAction {
	BoardPiece.BaseType pieceType;
	MonsterPieceScript.BaseType monsterType;
	int level;

	bool IsActive;


	public override bool SetSelectionObjects() {
		pieceType = GameDebugController.Instance.AddPieceType;
		monsterType = GameDebugController.Instance.MonsterPieceType;
		level = 1;
		return SpellSelectorController.Instance.CreateSelectionObjects(null);
		}
	
	
	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY); 
		if (cell.Piece == null) {
			IsActive = true;
			SpellSelectorController.Instance.RemoveSelectionObjects();
			StartCoroutine (AddPieceCoroutine(cell));
			Debug.Log("Board was touched!  : " + CellX + ", " + CellY);
			} 
		}
	
	IEnumerator AddPieceCoroutine(GridCell cell) {
		// GetRandomFreeCell is used only to check whether the board is full. When it returns null,
		// the new piece goes to the game state as an extra piece at cell (2, 2) instead of into
		// the touched cell.
		GridCell freeCel = PuzzleGameBoard.Instance.GetRandomFreeCell();
		if (freeCel == null) {
			GameObject newObj = GetNewPiece();
			BoardPiece boardPiece = newObj.GetComponent<BoardPiece>(); 
			ActionCompleted();
			GameStateController.Instance.GeneratingExtraPiece(boardPiece, PuzzleGameBoard.Instance.GetCellAtPos(2, 2).pos);
			yield break;
			}
		GameObject pieceObj = GetNewPiece();
		BoardPiece piece = pieceObj.GetComponent<BoardPiece>();
		cell.SetPiece(piece, true);
		yield return new WaitForSeconds(0.4f);
		ActionCompleted();
		}
	
	GameObject GetNewPiece() {
		GameObject newObj = null;
		if (pieceType == BoardPiece.BaseType.Monster) {
			newObj = PieceTypeController.Instance.GetMonsterPiece(monsterType);
		} else {
			newObj = PieceTypeController.Instance.GetBasePiece(pieceType);
		}
		return newObj;
		}
	}
