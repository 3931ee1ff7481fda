/*
 * Board action that sweeps the touched row from left to right, culling monsters, rocks and trees.
 * The touch starts the projectile sound and a coroutine that places the row effect over the cell
 * at x 4 of that row, then visits each column at 0.2 s intervals. After a final 2 s the effect is
 * destroyed and completion is reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardHorizontalAction : BoardAction {
	public GameObject RowEffectPrefab;
	public GameObject CullEffectPrefab;
	public AudioClip ProjectileSound;
	public AudioClip CullSound;

	bool IsActive;

	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		IsActive = true;
		PlayRowEffect(CellY);
		StartCoroutine (RowCullCoroutine(CellY));
		}
	
	void PlayRowEffect(int row) {
		SoundManager.Instance.PlaySound(ProjectileSound);
		}

	IEnumerator RowCullCoroutine(int row) {
		GameObject projectile = MonoBehaviour.Instantiate(RowEffectPrefab) as GameObject;
		GridCell projectileCel = PuzzleGameBoard.Instance.GetCellAtPos(4, row);
		EffectsController.Instance.PlayEffectOverCell(projectile, projectileCel, true);
		// With CellsWide 5 the sweep takes 1.0 s, so completion comes about 3 s after the touch;
		// empty or skipped cells still take their 0.2 s.
		for (int x = 0 ; x < BoardConfig.Instance.CellsWide ; x++) {
			BombCell(x, row);
			yield return new WaitForSeconds(0.2f);
			}
		yield return new WaitForSeconds(2.0f);
		Destroy(projectile);
		ActionCompleted();
		Debug.Log("Horizontal was completed!");
		}

	public override bool SetSelectionObjects() {
		return true;
		}

	void BombCell(int X, int Y) {
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(X, Y); 
		if (cell == null || cell.Piece == null) {
			return;
			}
		BoardPiece piece = cell.Piece;
		if (piece.Type == BoardPiece.BaseType.Monster || piece.Type == BoardPiece.BaseType.Rock || piece.Type == BoardPiece.BaseType.Tree) {
			GameObject effect = MonoBehaviour.Instantiate(CullEffectPrefab) as GameObject;
			EffectsController.Instance.PlayEffectOverCell(effect, cell, true);
			SoundManager.Instance.PlaySound(CullSound);
			piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			} 
		}
	}
