/*
 * Culls each monster on the board that reports itself advanced or basic, advanced ones first, then
 * completes at once within the same call.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroAbilityZzap : HeroAbility
{
	private List<BoardPiece> AdvancedMonsters = new List<BoardPiece>();
	private List<BoardPiece> NormalMonsters = new List<BoardPiece>();

	public override void StartAbility()
	{
		SelectPieces();
		ZapPieces();
		CompletedAbility();
	}

	private void SelectPieces()
	{
		AdvancedMonsters.Clear();
		NormalMonsters.Clear();
		List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Monster);
		foreach (GridCell cel in cells) {
			MonsterPieceScript piece = cel.Piece.gameObject.GetComponent<MonsterPieceScript>();

			// The two checks are independent, so a monster that is both lands in both lists and
			// gets the cull message twice, while one that is neither is skipped.
			if (piece.IsAdvanced()) {
				AdvancedMonsters.Add(cel.Piece);
			}
			
			if (piece.IsBasic()) {
				NormalMonsters.Add(cel.Piece);
			}
		}
	}

	private void ZapPieces()
	{
		foreach (BoardPiece piece in AdvancedMonsters) {
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
		}
		
		foreach (BoardPiece piece in NormalMonsters) {
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
		}
	}
}
