/*
 * Selects every monster piece on the board and clears them through the shared HeroAbility zap
 * coroutine, which visits them in random order; the per-piece action is empty.
 */
using UnityEngine;

public class BlaydeKnightForceAbility : HeroAbility
{
	public static bool CanClearPieces()
	{
		int pieceCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Monster);
		return pieceCount > 0;
	}

	public override bool DoPieceSelection()
	{
		SelectPieces();
		return BoardPieceList.Count > 0;
	}

	public override void StartAbility()
	{
		// DoPieceSelection must have filled BoardPieceList; if it is empty, the zap finishes at
		// once.
		ZapPiecesAndFinish(SingleObjectAction);
	}

	private void SingleObjectAction()
	{
	}

	private void SelectPieces()
	{
		//Find all the monster pieces
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells =
			PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Monster);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
	}
}
