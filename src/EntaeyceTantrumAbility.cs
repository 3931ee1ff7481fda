/*
 * Gathers every rock and tree piece, drops one or two of them at random, and clears the rest with
 * the shared zap coroutine.
 */
using UnityEngine;

public class EntaeyceTantrumAbility : HeroAbility
{
	public static bool CanClearPieces()
	{
		int pieceCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Rock);
		pieceCount += PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Tree);
		return pieceCount > 0;
	}

	public override bool DoPieceSelection()
	{
		SelectPieces();
		return BoardPieceList.Count > 0;
	}

	public override void StartAbility()
	{
		ZapPiecesAndFinish();
	}

	private void SelectPieces()
	{
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Rock);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
		System.Collections.Generic.List<GridCell> cells2 = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Tree);
		foreach (GridCell cell in cells2)
		{
			BoardPieceList.Add(cell.Piece);
		}
		// An empty board returns early so Random.Range is never called on an empty list.
		if (BoardPieceList.Count == 0)
			return;
		// Three or more pieces lose two, fewer lose one: 5 leaves 3, 2 leaves 1, and 1 leaves 0,
		// so DoPieceSelection then returns false.
		int maxRocks = BoardPieceList.Count > 2 ? 2 : 1;
		while (maxRocks > 0)
		{
			int randcell = UnityEngine.Random.Range(0, BoardPieceList.Count);
			BoardPieceList.RemoveAt(randcell);
			maxRocks--;
		}
	}
}
