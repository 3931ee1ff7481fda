/*
 * Board action that, when a dungeon or village piece is touched, merges all pieces of that type
 * into one new piece placed in the cell of the highest-level one.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardMergeAction : BoardAction {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	public override void BoardCellTouched(int CellX, int CellY) {
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY); 
		if (cell.Piece != null) {
			if (cell.Piece.Type == BoardPiece.BaseType.Dungeon || cell.Piece.Type == BoardPiece.BaseType.Village) {
				MergePieces(cell.Piece.Type);
				ActionCompleted();
				}
			} 


		}

	void MergePieces(BoardPiece.BaseType type) {
		List<GridCell> cellList = PuzzleGameBoard.Instance.GetAllCellsOfType(type);
		int highest = 0;
		GridCell highCell = null;
		// The strict comparison keeps the first of tied pieces. If no level is above 0, highCell
		// stays null and nothing merges.
		foreach (GridCell cell in cellList) {
			if (cell.Piece.Level > highest) {
				highest = cell.Piece.Level;
				highCell = cell;
				}
			}
		if (highCell == null) {
			return;
			}
		foreach (GridCell cell in cellList) {
			if (cell != highCell) {
				BoardPiece piece = cell.RetrievePiece();
				Destroy(piece.gameObject);
				// Each other piece adds one level: levels 2, 3 and 1 give 3 + 2 = 5.
				highest++;
				}
			}
		BoardPiece hPiece = highCell.RetrievePiece();
		Destroy(hPiece.gameObject);
		GameObject newObj = PieceTypeController.Instance.GetPiece(type, highest);
		PuzzleGameBoard.Instance.SetCellPiece(highCell, newObj, true);
		}
	}
