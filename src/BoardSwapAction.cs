/*
 * Board action that swaps the pieces of two occupied cells chosen by two touches. MakeActive
 * clears the stored first cell. The first touch stores it and replaces its marker with a selected
 * highlight. A touch on a different occupied cell then locks the action and starts the swap
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardSwapAction : BoardAction {
	public GameObject EffectPrefab;
	public AudioClip SwapSound;

	GridCell firstCell;
	bool IsActive;

	public override void MakeActive() {
		firstCell = null;
		base.MakeActive();
		}
	
	public override void MakeInactive() {
		base.MakeInactive();
		}

	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY); 
		if (cell.Piece != null) {
			if (firstCell == null) {
				firstCell = cell;
				SpellSelectorController.Instance.RemoveCellSelector(cell);
				SpellSelectorController.Instance.SetCellSelected(cell);
				} else {
				// Touching the first cell again does nothing, so the first choice cannot be undone
				// here.
				if (cell != firstCell) {
					IsActive = true;
					StartCoroutine (DoTeleportAction(firstCell, cell));
					}
				}
			} 
		}

	public override bool SetSelectionObjects() {
		// Markers are built for all eight listed piece types.
		List<BoardPiece.BaseType> typeList = new List<BoardPiece.BaseType>();
		typeList.Add(BoardPiece.BaseType.Tree);
		typeList.Add(BoardPiece.BaseType.Rock);
		typeList.Add(BoardPiece.BaseType.Monster);
		typeList.Add(BoardPiece.BaseType.Dungeon);
		typeList.Add(BoardPiece.BaseType.Hero);
		typeList.Add(BoardPiece.BaseType.Misc);
		typeList.Add(BoardPiece.BaseType.Treasure);
		typeList.Add(BoardPiece.BaseType.Village);
		return SpellSelectorController.Instance.CreateSelectionObjects(typeList);
		}
	
	IEnumerator DoTeleportAction(GridCell cell1, GridCell cell2) {
		SpellSelectorController.Instance.RemoveSelectionObjects();
		SoundManager.Instance.PlaySound(SwapSound);
		GameObject effect = MonoBehaviour.Instantiate(EffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effect, cell1, false);
		effect = MonoBehaviour.Instantiate(EffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effect, cell2, false);
		yield return new WaitForSeconds(0.4f);
		// Both pieces are retrieved before either is placed back, so each cell is emptied before
		// it receives the other piece.
		BoardPiece firstPiece = cell1.RetrievePiece();
		BoardPiece piece = cell2.RetrievePiece();
		cell1.SetPiece(piece, true);
		cell2.SetPiece(firstPiece, true);
	
		yield return new WaitForSeconds(1.0f);
		ActionCompleted();
		}

		
	}
