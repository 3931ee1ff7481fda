/*
 * Double Rainbow selects every rock, then visits them one at a time in random order, replacing
 * half of them (rounded down) with level-1 trees and culling the rest for a gem each, before
 * signalling completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SparklezDoubleRainbowAbility : HeroAbility {

	#region implemented abstract members of HeroAbility
	public static bool CanClearPieces()
	{
		// if no rocks, no pieces
		int pieceCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Rock);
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

	#endregion

	private void SelectPieces()
	{
		BoardPieceList.Clear();
		List<GridCell> cells = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Rock);
		foreach (GridCell cel in cells) {
			BoardPieceList.Add(cel.Piece);
		}
	}

	private IEnumerator ZapRocksCoroutine()
	{
		List<string> rewardList = new List<string>();
		// One reward per rock: with 5 rocks treeCount is 2 and gemCount 3, giving tree, tree, gem,
		// gem, gem. The two trimming loops that follow leave this length unchanged, since the two
		// counts always add up to the list size.
		int treeCount = BoardPieceList.Count / 2;
		int gemCount = BoardPieceList.Count - treeCount;
		while (treeCount > 0) {
			rewardList.Add("tree");
			treeCount--;
		}
		while (gemCount > 0) {
			rewardList.Add("gem");
			gemCount--;
		}
		while (rewardList.Count > BoardPieceList.Count) {
			rewardList.RemoveAt(0);
		}
		while (rewardList.Count < BoardPieceList.Count) {
			rewardList.Add ("gem");
		}
		
		while (BoardPieceList.Count > 0) {
			// Both lists lose the same index each pass, so each rock keeps the reward at its
			// original position: the first half of the selection, in GetAllCellsOfType order,
			// becomes trees and the rest give gems; the random pick only sets the order of visits.
			int pieceIndex = Random.Range(0, BoardPieceList.Count);
			BoardPiece piece = BoardPieceList[pieceIndex];
			string reward = rewardList[pieceIndex];
			
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			PlayOneEffectSound();
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);

			GridCell cel = piece.Cell;
			// The gem branch awards before culling and waits 0.3 s more; the tree branch culls and
			// places a level-1 tree in the captured cell with no extra wait.
			if (reward == "gem")
			{
				yield return new WaitForSeconds(0.7f);
				PlayerBonusAwardController.Instance.GivePlayerGem(piece, 1);
				piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
				yield return new WaitForSeconds(0.3f);
			} else
			{
				yield return new WaitForSeconds(0.7f);
				piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
				PuzzleGameBoard.Instance.AddPieceTypeWithLevelAt(BoardPiece.BaseType.Tree, 1, cel.column, cel.row);
			}
			
			BoardPieceList.RemoveAt(pieceIndex);
			rewardList.RemoveAt(pieceIndex);
			yield return new WaitForSeconds(0.2f);
		}
		
		CompletedAbility();
	}
}
