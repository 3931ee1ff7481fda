/*
 * Sets the tower ice count to 4, then visits every dungeon piece in random order, 0.6 seconds
 * apart, playing an effect and calling UpdateGlayciaIce on its tower script. CanClearPieces
 * returns true whatever the board holds, but DoPieceSelection still returns false when no dungeon
 * pieces exist.
 */
using UnityEngine;
using System.Collections;

public class GlayciaIceAgeAbility : HeroAbility
{
	public static bool CanClearPieces()
	{
		return true;
	}

	public override bool DoPieceSelection()
	{
		SelectPieces();
		return BoardPieceList.Count > 0;
	}

	public override void StartAbility()
	{
		// Set before the coroutine starts, so it holds even when the list is empty and
		// CompletedAbility runs at once.
		BoardStatus.Instance.TowerMonsterIceCount = 4;
		StartCoroutine(AbilityEffectCoroutine());
	}

	private void SelectPieces()
	{
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells =
			PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Dungeon);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
	}

	private IEnumerator AbilityEffectCoroutine()
	{
		while (BoardPieceList.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, BoardPieceList.Count);
			BoardPiece piece = BoardPieceList[index];

			//Play the effect over the piece.
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			TowerPieceScript towerPiece = piece.GetComponent<TowerPieceScript>();
			towerPiece.UpdateGlayciaIce();
			//Remove it from the list.
			BoardPieceList.RemoveAt(index);

			//Wait a little time.
			yield return new WaitForSeconds(0.6f);
		}
		CompletedAbility();
	}
}
