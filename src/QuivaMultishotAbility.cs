/*
 * Multishot gathers rocks, trees and monsters, in that order, into BoardPieceList and passes them
 * to ZapPiecesAndFinish.
 */
using UnityEngine;

public class QuivaMultishotAbility : HeroAbility {

	public static bool CanClearPieces()
	{
		int pieceCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Rock);
		pieceCount += PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Tree);
		pieceCount += PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Monster);
		
		return pieceCount > 0;
	}

	public override bool DoPieceSelection()
	{
		SelectPieces();
		return BoardPieceList.Count > 0;
	}

	public override void StartAbility()
	{
		ZapPiecesAndFinish(null);
	}

	private void SelectPieces()
	{
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(
			BoardPiece.BaseType.Rock);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
		
		cells = PuzzleGameBoard.Instance.GetAllCellsOfType(
			BoardPiece.BaseType.Tree);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}

		cells = PuzzleGameBoard.Instance.GetAllCellsOfType(
			BoardPiece.BaseType.Monster);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
		
		// Caps the selection at nine by removing random entries; with 14 candidates, five random
		// removals leave nine, so which types remain is random rather than set by the gathering
		// order.
		while (BoardPieceList.Count > 9)
		{
			int pieceIndex = Random.Range(0, BoardPieceList.Count);
			BoardPieceList.RemoveAt(pieceIndex);
		}
	}
}
