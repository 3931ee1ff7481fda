/*
 * Board action that moves the hero piece to an empty cell the player touches. The coroutine plays
 * a departure effect over the hero's cell, hides the piece, moves it, plays the arrival effect and
 * shows it again. Completion comes about 2.1 s after the touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardTeleportAction : BoardAction {
	public AudioClip TeleportSound;
	public GameObject TeleportEffectPrefab;
	public GameObject TeleportDestEffectPrefab;

	bool IsActive;

	public override bool SetSelectionObjects() {
		// A null type list is passed to the marker builder, as in the add-piece and summon
		// actions.
		List<BoardPiece.BaseType> typeList = null;
		return SpellSelectorController.Instance.CreateSelectionObjects(typeList);
		}
	
	
	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY); 
		if (cell.Piece == null) {
			IsActive = true;
			SpellSelectorController.Instance.RemoveSelectionObjects();
			StartCoroutine (HeroTeleporterCoroutine(cell));
			}
		}
	
	IEnumerator HeroTeleporterCoroutine(GridCell destCel) {
		GridCell heroCell = PuzzleGameBoard.Instance.GetHeroCell();
		// The same piece reference is kept across the move, so SetVisible acts on the hero in its
		// new cell.
		BoardPiece boardpiece = heroCell.Piece;
		SoundManager.Instance.PlaySound(TeleportSound);
		GameObject effect = MonoBehaviour.Instantiate(TeleportEffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effect, heroCell, false);
		yield return new WaitForSeconds(0.4f);
		boardpiece.SetInvisible();
		yield return new WaitForSeconds(0.3f);
		BoardPiece heroPiece = heroCell.RetrievePiece();
		destCel.SetPiece(heroPiece, true);
		effect = MonoBehaviour.Instantiate(TeleportDestEffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effect, destCel, false);
		yield return new WaitForSeconds(0.4f);
		boardpiece.SetVisible();
		yield return new WaitForSeconds(1.0f);
		ActionCompleted();
		}
	}
