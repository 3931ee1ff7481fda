/*
 * Peace and Prosperity converts every tree on the board into a level-1 village, visiting one
 * randomly chosen tree every 0.3 s with an effect and sound, then signals completion.
 * CanClearPieces and DoPieceSelection both succeed only when at least one tree is present.
 */
using UnityEngine;
using System.Collections;

public class SummerPeaceProsperityAbility : HeroAbility {
	
	#region implemented abstract members of HeroAbility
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
		StartCoroutine(MakeVillagesCoroutine());
	}
	
	#endregion
	
	private void SelectPieces()
	{
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(
			BoardPiece.BaseType.Tree);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
	}
	
	private IEnumerator MakeVillagesCoroutine()
	{
		while (BoardPieceList.Count > 0) {
			// Random.Range with int bounds excludes the upper bound, so the index is always valid;
			// removing it each pass ends the loop after one visit per tree.
			int pieceIndex = Random.Range(0, BoardPieceList.Count);
			BoardPiece piece = BoardPieceList[pieceIndex];
			
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			// The cell is read before the cull message so the village is added at the tree's
			// former column and row.
			GridCell cel = piece.Cell;
			PlayOneEffectSound();
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			PuzzleGameBoard.Instance.AddPieceTypeWithLevelAt(BoardPiece.BaseType.Village, 1, cel.column, cel.row);
			BoardPieceList.RemoveAt(pieceIndex);
			yield return new WaitForSeconds(0.3f);
		}
		
		CompletedAbility();
	}
}
