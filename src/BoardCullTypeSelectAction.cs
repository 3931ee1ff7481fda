/*
 * Board action where the player touches a tree, rock or monster, and every piece of that type is
 * culled by stone projectiles. After an opening sound and stone effect, one projectile launches
 * per piece in random order every 0.3 s. Each projectile's landing callback awards loot, culls its
 * piece and removes it from ActivePieces. Completion waits until that list is empty, so it comes
 * only after the last projectile has landed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardCullTypeSelectAction : BoardAction {
	public AudioClip PhilosophersStoneStartSound;

	bool IsActive;
	/// <summary>
	/// Pieces whose projectile is still flying; the coroutine adds to it and EndProjectileAction
	/// removes from it.
	/// </summary>
	List<BoardPiece> ActivePieces = new List<BoardPiece>();

	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY);
		if (cell.Piece != null) {
			BoardPiece piece = cell.Piece;
			// Touches on other piece types are ignored and leave the action waiting for another
			// touch.
			if (piece.Type == BoardPiece.BaseType.Monster || piece.Type == BoardPiece.BaseType.Tree || piece.Type == BoardPiece.BaseType.Rock) {
				IsActive = true;
				SpellSelectorController.Instance.RemoveSelectionObjects();
				CullObjects(piece.Type);
				}
			}
		}

	public override bool SetSelectionObjects() {
		List<BoardPiece.BaseType> typeList = new List<BoardPiece.BaseType>();
		typeList.Add(BoardPiece.BaseType.Tree);
		typeList.Add(BoardPiece.BaseType.Rock);
		typeList.Add(BoardPiece.BaseType.Monster);
		return SpellSelectorController.Instance.CreateSelectionObjects(typeList);
		}
	
	void CullObjects(BoardPiece.BaseType type) {
		StartCoroutine (CullObjectsCoroutine(type));
		}

	IEnumerator CullObjectsCoroutine(BoardPiece.BaseType type) {
		SoundManager.Instance.PlaySound(PhilosophersStoneStartSound);
		yield return new WaitForSeconds(0.5f);
		GameObject stoneEffect = EffectsController.Instance.StartStoneEffect();
		yield return new WaitForSeconds(0.5f);
		List<GridCell> celList = PuzzleGameBoard.Instance.GetAllCellsOfType(type);
		while (celList.Count > 0) {
			int index = UnityEngine.Random.Range(0, celList.Count);
			GridCell cel = celList[index];
			DoOneProjectile(cel.Piece);
			ActivePieces.Add(cel.Piece);
			celList.RemoveAt(index);
			yield return new WaitForSeconds(0.3f);
			}
		yield return new WaitForSeconds(0.4f);
		EffectsController.Instance.StartStoneEndEffect();
		yield return new WaitForSeconds(0.05f);
		Destroy(stoneEffect);
		// Checks once per frame until every launched projectile has called back.
		while (ActivePieces.Count > 0) {
			yield return null;
			}
		ActionCompleted();
		}

	void DoOneProjectile(BoardPiece piece) {
		GameObject projectile = EffectsController.Instance.StartStoneProjectileEffect();
		StoneProjectileController stoneController = projectile.GetComponent<StoneProjectileController>();
		stoneController.StartFly(piece, EndProjectileAction);	
		}

	void EndProjectileAction(BoardPiece piece) {
		GenerateLootCoins(piece, 30);
		piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
		ActivePieces.Remove(piece);
		}

	}
