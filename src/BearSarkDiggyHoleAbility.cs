/*
 * Runs a hero ability that picks up to five tree pieces at random and visits them one by one, 0.6
 * seconds apart, in random order. For each tree it plays a sound and an effect, splits that
 * piece's loot into coin effects, sends PieceBeingCulled, and places a level-1 rock at the tree's
 * column and row. DoPieceSelection must run first to fill BoardPieceList. When the list is empty
 * the coroutine calls CompletedAbility, which fires the callback given to the base StartAbility.
 */
using UnityEngine;
using System.Collections;

public class BearSarkDiggyHoleAbility : HeroAbility
{

	/// <summary>
	/// Coin amounts indexed by the culled piece's Level, so a level-2 tree awards AwardedLoot[2].
	/// </summary>
	public System.Collections.Generic.List<int> AwardedLoot;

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
		StartCoroutine(ZapRocksCoroutine());
	}

	private void SelectPieces()
	{
		BoardPieceList.Clear();
		System.Collections.Generic.List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Tree);
		foreach (GridCell cell in cells)
		{
			BoardPieceList.Add(cell.Piece);
		}
		// Trims the selection by removing random entries until at most five remain; with three
		// trees nothing is removed.
		int maxRocks = 5;
		while (BoardPieceList.Count > maxRocks)
		{
			int randcell = UnityEngine.Random.Range(0, BoardPieceList.Count);
			BoardPieceList.RemoveAt(randcell);
		}
	}

	private IEnumerator ZapRocksCoroutine()
	{
		while (BoardPieceList.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, BoardPieceList.Count);
			BoardPiece piece = BoardPieceList[index];

			//Play the effect over the piece.
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			PlayOneEffectSound();
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			// The cell is read before PieceBeingCulled is sent, and the rock is placed at this
			// saved column and row.
			GridCell cel = piece.Cell;
			//Award a bunch of coins
			GenerateLootCoins(piece, AwardedLoot[piece.Level]);
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			PuzzleGameBoard.Instance.AddPieceTypeWithLevelAt(BoardPiece.BaseType.Rock, 1, cel.column, cel.row);
			//Remove it from the list.
			BoardPieceList.RemoveAt(index);

			//Wait a little time.
			yield return new WaitForSeconds(0.6f);
		}

		CompletedAbility();
	}

	private void GenerateLootCoins(BoardPiece piece, int loot)
	{
		// Pays out in coins of 6 plus one coin for any remainder: loot 14 gives two coins of 6 and
		// one of 2, and loot 0 spawns nothing.
		int portions = loot / 6;
		for (; portions != 0; portions--)
		{
			DoOneLootCoin(6, piece);
			loot -= 6;
		}
		if (loot > 0)
		{
			DoOneLootCoin(loot, piece);
		}
	}

	private void DoOneLootCoin(int loot, BoardPiece piece)
	{
		GameObject loot_c = EffectsController.Instance.StartLootEffect(piece, null);
		LootCoinController controller = loot_c.GetComponent<LootCoinController>();
		controller.LootAddToDisplay = loot;
		controller.StartLoot();
	}
}
