/*
 * Board action that, on any touch, turns one random monster, one random rock and one random tree
 * into rewards. The three pieces are chosen at touch time and stored in fields. The coroutine then
 * handles monster, rock and tree in that order, giving loot, a gem or a token, and playing the
 * effect and culling each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardGoldfingerAction : BoardAction {
	public GameObject EffectPrefab;
	public AudioClip EffectSound;

	BoardPiece treePiece;
	BoardPiece rockPiece;
	BoardPiece monsterPiece;

	bool IsActive;


	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		IsActive = true;
		List<BoardPiece> rocks = PuzzleGameBoard.Instance.GetAllPiecesOfType(BoardPiece.BaseType.Rock);
		List<BoardPiece> trees = PuzzleGameBoard.Instance.GetAllPiecesOfType(BoardPiece.BaseType.Tree);		
		List<BoardPiece> monsters = PuzzleGameBoard.Instance.GetAllPiecesOfType(BoardPiece.BaseType.Monster);
		treePiece = GetPieceFromList(trees);
		rockPiece = GetPieceFromList(rocks);
		monsterPiece = GetPieceFromList(monsters);

		StartCoroutine (GoldfingerPiecesCoroutine ());
		}

	/// <summary>
	/// Picks a uniformly random element, or returns null for an empty list so that reward is
	/// skipped.
	/// </summary>
	BoardPiece GetPieceFromList(List<BoardPiece> pieceList) {
		BoardPiece piece = null;
			if (pieceList.Count > 0) {
			int index = UnityEngine.Random.Range(0, pieceList.Count);
			piece = pieceList[index];
			}
		return piece;
		}

	/// <summary>
	/// The list always holds three types, so this returns true and no markers are built.
	/// </summary>
	public override bool SetSelectionObjects() {
		List<BoardPiece.BaseType> typeList = new List<BoardPiece.BaseType>();
		typeList.Add(BoardPiece.BaseType.Tree);
		typeList.Add(BoardPiece.BaseType.Rock);
		typeList.Add(BoardPiece.BaseType.Monster);
		return (typeList.Count > 0);
		}
	

	IEnumerator GoldfingerPiecesCoroutine() {
		// A type missing from the board is skipped along with its 1 s wait; with only rocks
		// present, completion comes after 1 s plus 0.7 s.
		if (monsterPiece != null) {
			GenerateLootCoins(monsterPiece, 30);
			OnePieceAction(monsterPiece);
			yield return new WaitForSeconds(1f);
			}
		if (rockPiece != null) {
			PlayerBonusAwardController.Instance.GivePlayerGem(rockPiece, 1);
			OnePieceAction(rockPiece);
			yield return new WaitForSeconds(1f);
			}
		if (treePiece != null) {
			PlayerBonusAwardController.Instance.GivePlayerToken(treePiece, 1, true);
			OnePieceAction(treePiece);
			yield return new WaitForSeconds(1f);
			}

		yield return new WaitForSeconds(0.7f);
		ActionCompleted();
		}


	void OnePieceAction(BoardPiece piece) {
		SoundManager.Instance.PlaySound(EffectSound);
		GameObject effectObject = MonoBehaviour.Instantiate(EffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effectObject, piece.Cell, false);
		piece.gameObject.SendMessage("PieceBeingCulled", SendMessageOptions.DontRequireReceiver);
		}
	
	

	
	}
