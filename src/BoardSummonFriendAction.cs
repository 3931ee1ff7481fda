/*
 * Board action that summons a friend piece into an empty cell the player touches.
 * SetSelectionObjects picks a random friend name and builds markers. The touch locks the action
 * and starts a coroutine that waits for that friend's resources and marks the friend activated. It
 * then plays the sound and effect, places the piece, counts the summon and plays the friend's join
 * sound before completing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardSummonFriendAction : BoardAction {
	public GameObject SummonFriendEffectPrefab;
	public AudioClip SummonFriendSound;

	bool IsActive;
	string friendName;


	public override bool SetSelectionObjects() {
		List<BoardPiece.BaseType> typeList = null;
		friendName = HeroGameResourceManager.Instance.PrepareRandomFriend();
		return SpellSelectorController.Instance.CreateSelectionObjects(typeList);
		}
	
	
	public override void BoardCellTouched(int CellX, int CellY) {
		if (IsActive) {
			return;
			}
		GridCell cell = PuzzleGameBoard.Instance.GetCellAtPos(CellX, CellY); 
		if (cell.Piece == null) {
			Debug.Log("Scroll Activate Summon friend: " + friendName);
			IsActive = true;
			SpellSelectorController.Instance.RemoveSelectionObjects();
			StartCoroutine (SummonFriendCoroutine(cell));
			Debug.Log("Board was touched!  : " + CellX + ", " + CellY);
			} 
		}
	
	IEnumerator SummonFriendCoroutine(GridCell cell) {
		// Yields one frame per check until resources for the name chosen in SetSelectionObjects
		// are ready, so that call must come first.
		while (HeroGameResourceManager.Instance.IsFriendResourcesReady(friendName) == false) {
			yield return null;
			}
		HeroGameResourceManager.Instance.FriendWasActivated(friendName);
		GridCell freeCel = PuzzleGameBoard.Instance.GetRandomFreeCell();
		// On a full board the piece goes to the game state as an extra piece at cell (2, 2), and
		// the sound, effect and stats count are skipped.
		if (freeCel == null) {
			GameObject newObj = PieceTypeController.Instance.GetFriendPiece(friendName);
			BoardPiece boardPiece = newObj.GetComponent<BoardPiece>(); 
			ActionCompleted();
			GameStateController.Instance.GeneratingExtraPiece(boardPiece, PuzzleGameBoard.Instance.GetCellAtPos(2, 2).pos);
			yield break;
			}
		SoundManager.Instance.PlaySound(SummonFriendSound);
		GameObject effect = MonoBehaviour.Instantiate(SummonFriendEffectPrefab) as GameObject;
		EffectsController.Instance.PlayEffectOverCell(effect, cell, false);
		yield return new WaitForSeconds(0.2f);
		GameObject friendObj = PieceTypeController.Instance.GetFriendPiece(friendName);
		BoardPiece friendPiece = friendObj.GetComponent<BoardPiece>();
		cell.SetPiece(friendPiece, true);
		GameStatsManager.Instance.FriendsSummoned.Value++;
		yield return new WaitForSeconds(0.4f);
		HeroGameResourceManager.Instance.PlayFriendJoinHeroSound(friendName);
		yield return new WaitForSeconds(1.6f);
		ActionCompleted();
		}

		
	}
