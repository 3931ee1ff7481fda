/*
 * Summon Horde turns every rock on the board into a level-1 dungeon, one randomly chosen rock
 * every 0.3 s, then signals completion.
 */
using UnityEngine;
using System.Collections;

public class SkrullSummonHordeAbility : HeroAbility {

	/// <summary>
	/// Always false, so AbilityWillRemovePieces treats this ability as removing nothing.
	/// </summary>
	public static bool CanClearPieces()
	{
		return false;
	}

	public override bool DoPieceSelection()
	{
		SelectPieces();
		return BoardPieceList.Count > 0;
	}

	public override void StartAbility()
	{
		StartCoroutine(MakeTowersCoroutine());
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
	}

	private IEnumerator MakeTowersCoroutine()
	{
		while (BoardPieceList.Count > 0)
		{
			int pieceIndex = Random.Range(0, BoardPieceList.Count);
			BoardPiece piece = BoardPieceList[pieceIndex];
			
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			// The cell is captured before the cull message so the new dungeon goes into the column
			// and row the rock held.
			GridCell cel = piece.Cell;
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			PuzzleGameBoard.Instance.AddPieceTypeWithLevelAt(BoardPiece.BaseType.Dungeon, 1, cel.column, cel.row);
			BoardPieceList.RemoveAt(pieceIndex);
			yield return new WaitForSeconds(0.3f);
		}
		
		CompletedAbility();
	}
}
