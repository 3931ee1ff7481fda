/*
 * Selects every tree piece on the board and clears them through the shared HeroAbility zap
 * coroutine, with an empty per-piece action.
 */
using UnityEngine;

public class BurnieForestFireAbility : HeroAbility
{
	public static bool CanClearPieces()
	{
		int pieceCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Tree);
		return pieceCount > 0;
	}

	public override bool DoPieceSelection()
	{
		SelectPieces();
		return BoardPieceList.Count > 0;
	}

	public override void StartAbility()
	{
		// Relies on DoPieceSelection having filled BoardPieceList beforehand.
		ZapPiecesAndFinish(SingleObjectAction);
	}

	private void SingleObjectAction()
	{
	}

	private void SelectPieces()
	{
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Tree);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
	}
}
