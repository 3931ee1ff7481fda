/*
 * Crushing Vines targets rocks: CanClearPieces reports whether any exist, DoPieceSelection fills
 * BoardPieceList and reports whether it is non-empty, and StartAbility passes the selection to
 * ZapPiecesAndFinish.
 */
using UnityEngine;

public class IveeCrushingVinesAbility : HeroAbility {

	public static bool CanClearPieces()
	{
		int rockCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Rock);

		return rockCount > 0;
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
		int countHighLevelRocks = 0;
		System.Collections.Generic.List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(
		                                                                BoardPiece.BaseType.Rock);
		foreach (GridCell cell in cells)
		{
			if (cell.Piece.Level > 3) {
				countHighLevelRocks++;
			}
		}
		
		// if there are any rocks level 4 or greater, don't convert the lowest level one below 4
		while (cells.Count > 3 && countHighLevelRocks > 0)
		{
			int pieceIndex = -1;
			pieceIndex = cells.FindIndex(e => e.Piece.Level == 5);
			if (pieceIndex == -1)
			{
				pieceIndex = cells.FindIndex(e => e.Piece.Level == 4);
			}
			if (pieceIndex == -1)
			{
				countHighLevelRocks = 0;
				break;
			} else
			{
				cells.RemoveAt(pieceIndex);
				countHighLevelRocks--;
			}
		}
		
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
	}
}
