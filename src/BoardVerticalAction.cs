/*
 * Board action that sweeps the touched column from the first row to the last, culling monsters,
 * rocks and trees. The touch starts the projectile sound and a coroutine that places the column
 * effect over the cell at y 4 of that column, then visits each row at 0.2 s intervals. After a
 * final 2 s the effect is destroyed and completion is reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardVerticalAction : BoardAction {
	public GameObject ColumnEffectPrefab;
	public GameObject CullEffectPrefab;
	public AudioClip ProjectileSound;
	public AudioClip CullSound;

	bool IsActive;

	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		IsActive = true;
		PlayColumnEffect(CellX);
		StartCoroutine (columnCullCoroutine(CellX));
		}
	
	/// <summary>
	/// The parameter receives the column index despite its name and is not used; only the sound
	/// plays.
	/// </summary>
	void PlayColumnEffect(int row) {
		SoundManager.Instance.PlaySound(ProjectileSound);
		}

	IEnumerator columnCullCoroutine(int column) {
		GameObject projectile = MonoBehaviour.Instantiate(ColumnEffectPrefab) as GameObject;
		GridCell projectileCel = PuzzleGameBoard.Instance.GetCellAtPos(column, 4);
		EffectsController.Instance.PlayEffectOverCell(projectile, projectileCel, true);
		// With CellsHigh 5 the sweep takes 1.0 s, so completion comes about 3 s after the touch.
		for (int y = 0 ; y < BoardConfig.Instance.CellsHigh ; y++) {
			BombCell(column, y);
			yield return new WaitForSeconds(0.2f);
			}
		yield return new WaitForSeconds(2.0f);
		Destroy(projectile);
		ActionCompleted();
		Debug.Log("Vertical was completed!");
		}

	public override bool SetSelectionObjects() {
		return true;
		}

	void BombCell(int X, int Y) {
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(X, Y); 
		// Missing or empty cells are passed over with no effect or sound.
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
