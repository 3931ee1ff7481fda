/*
 * Board action that culls the single touched piece when its type matches the configured type, then
 * completes at once without a coroutine. Touches on empty cells or on other types are ignored and
 * leave the action waiting.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardCullOneAction : BoardAction {
	public BoardPiece.BaseType pieceType;
	public bool bonusLoot;
	public GameObject EffectPrefab;
	public AudioClip EffectSound;

	public override void BoardCellTouched(int CellX, int CellY) {
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY); 
		if (cell.Piece != null && cell.Piece.Type == pieceType) {
			SoundManager.Instance.PlaySound(EffectSound);
			StartEffect(cell.Piece);
			CullPieces(cell);
			ActionCompleted();
			} 
		}

	public override bool SetSelectionObjects() {
		List<BoardPiece.BaseType> typeList = new List<BoardPiece.BaseType>();
		typeList.Add(pieceType);
		return SpellSelectorController.Instance.CreateSelectionObjects(typeList);
		}
	
	
	void StartEffect(BoardPiece piece) {
		if (EffectPrefab == null || piece == null) {
			return;
			}
		GameObject effectObject = MonoBehaviour.Instantiate(EffectPrefab) as GameObject;
		ScrollEffectsController.Instance.StartOneEffect(effectObject, piece);
	}

	void CullPieces(GridCell cell) {
		// Only monster pieces receive a cull message; for any other type an error is logged and
		// nothing is sent, while the caller still reports completion.
		if (cell.Piece == null || cell.Piece.Type != BoardPiece.BaseType.Monster) {
			Debug.LogError("Tried to one cull a non-monsters");
			return;
			}
		// bonusLoot decides which of the two messages the piece receives.
		if (bonusLoot) {
			cell.Piece.gameObject.SendMessage("PieceBeingCulledWithBonusLoot", SendMessageOptions.DontRequireReceiver);
			} else {
			cell.Piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
