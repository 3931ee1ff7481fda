/*
 * Drives the hero or friend piece. EnteringStructure records a village or tower to enter and sets
 * SendEndSwipeMessage. EndSwipe then, if the board has a free cell, blocks re-entry and runs the
 * entering coroutine. That coroutine walks the piece into the structure and sends HeroEntered to
 * it. For a village, it also waits until a random friend's resources are ready and reports the
 * event, then walks back to its own cell. Other methods play appear, move and attack effects.
 */
using UnityEngine;
using System.Collections;

public class HeroPieceScript : MonoBehaviour {
	private BoardPiece boardPiece;
	
	public GameObject MoveParticle;
	
	[HideInInspector]
	public HeroGameAsset HeroAsset;
	
	[HideInInspector]
	public string HeroName;	
	
	private BoardPiece enteringPiece;
	
	public bool IsHero() {
		if (boardPiece == null) {
			boardPiece = gameObject.GetComponent<BoardPiece>();
		}
		
		// Level 1 marks the hero itself; other levels are friends, matching GridCell's heroPos and
		// friendPos.
		return boardPiece.Level == 1;
	}
	
	
	public void DoAttackEffect(BoardPiece attackedPiece, int hitcount) {
		StartCoroutine(HitEffectCoroutine(attackedPiece, hitcount));
	}
	
	IEnumerator HitEffectCoroutine(BoardPiece piece, int hitcount) {

		// Sparks and the hit effect start 0.3 s after the attack begins.
		yield return new WaitForSeconds(0.3f);
		EffectsController.Instance.PlayDragonSparkEffect(piece);
		EffectsController.Instance.PlayDragonHitEffect(piece, hitcount);
	}
	
	private void EndSwipe() {
		if (enteringPiece != null) {
			// Do enter animation
			int freeCount = PuzzleGameBoard.Instance.GetBoardFreeCount();
			// With no free cell, the entry is dropped rather than delayed.
			if (freeCount > 0) {
				if (enteringPiece.Type == BoardPiece.BaseType.Village) {
					VillagePieceScript villageScript = enteringPiece.GetComponent<VillagePieceScript>();
					// Closing the village or tower before the walk starts prevents a second entry
					// into it.
					villageScript.HeroCanEnter = false;	
				} else if (enteringPiece.Type == BoardPiece.BaseType.Dungeon) {
					TowerPieceScript towerScript = enteringPiece.GetComponent<TowerPieceScript>();
					QuestActionController.Instance.SetTowerEnterable(towerScript, false);
				}
				StartCoroutine(HeroEnteringStructureCoroutine());	
			} else {
				enteringPiece = null;
			}

		}
		boardPiece.SendEndSwipeMessage = false;
	}
	
	
	public void EnteringStructure(BoardPiece piece) {
		if (boardPiece == null) {
			Debug.Log("blah");
			boardPiece = gameObject.GetComponent<BoardPiece>();
		}
		enteringPiece = piece;
		boardPiece.SendEndSwipeMessage = true;
	}
	

	
	public void GenerateMeFromNewVillage(GridCell sourceCell) {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		
		BoardPiece villagePiece = QuestActionController.Instance.VillageEnteredPiece;
		boardPiece.SetToPiecePosition(sourceCell.Piece);
		boardPiece.DoPieceMoveOnSpawnToCell();
	}
	
	public void GenerateMeOnBoardStart() {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		StartCoroutine(StartAppearCoroutine());
		
		
	}
	
	IEnumerator StartAppearCoroutine() {
		GameObject spell = ScrollEffectsController.Instance.StartSummonFriendScrollEffect(boardPiece);	
		ParticleEffectsHelpers helper = spell.GetComponent<ParticleEffectsHelpers>();
		float delay = helper.GetParticleDuration();
				
		// The spell object is kept for twice its particle duration before it is destroyed.
		yield return new WaitForSeconds(delay*2f); 
		GameObject.Destroy(spell);
	}
	
	void HeroMoving() {
		StartCoroutine(HeroMovingCoroutine());
	}
	
	IEnumerator HeroMovingCoroutine() {
		// The move particle appears a quarter of PieceMoveTime into the move, 30 below the piece's
		// local z.
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime/4f);
		GameObject effect = StartMoveParticle(boardPiece);
		ScrollEffectsController.Instance.PlayOnceOnlyEffect(effect);
		
		Vector3 mePos = transform.localPosition;
		Vector3 pos = effect.transform.localPosition;
		pos.z = mePos.z - 30f;
		effect.transform.localPosition = pos;		
		
		
	}
	
	public GameObject StartMoveParticle(BoardPiece piece) {
		GameObject pfx = GameObject.Instantiate(MoveParticle) as GameObject; 
		return ScrollEffectsController.Instance.StartOneEffect(pfx, piece);
	}
	
	IEnumerator HeroEnteringStructureCoroutine() {
		string friendName = null;
		if (enteringPiece.Type == BoardPiece.BaseType.Village) {
			// Picking the friend before the walk lets its resources load while the hero moves.
			friendName = HeroGameResourceManager.Instance.PrepareRandomFriend();
			Debug.Log("Village Enter Summon friend: " + friendName);
		}
		HeroGameResourceManager.Instance.PlayEnterBuildingSound();
		BoardPieceAnimator PieceAnimator = GetComponent<BoardPieceAnimator>();
		
		BoardPieceMover PieceMover = GetComponent<BoardPieceMover>();
		// Marking the mover active makes its MoveToPosition refuse new moves during the entry.
		PieceMover.IsActive = true;
		boardPiece.IsBusy++;
		
		Vector3 target = boardPiece.GetPieceCellPos(enteringPiece.Cell);
		target.z = target.z - 3f;
		float distance = Vector3.Distance(transform.position, target);
		// Walk time scales with distance: 1000 units takes 0.3 s. The target lies 3 below the
		// structure cell's z.
		float time = distance * 0.0003f;
		
		GameDefines.Direction directionToCell = boardPiece.GetFaceDirectionToCell(enteringPiece.Cell);		
		boardPiece.FaceDirection(directionToCell);
				
		PieceAnimator.AnimateWalk();
		iTween.MoveTo(gameObject, iTween.Hash( 
										  "position", target,
										  "islocal", true,
										  "time", time,
										  "easeType", "linear"));			
		
		yield return new WaitForSeconds(time);
		
		// The way back is measured from where the first walk ended.
		target = boardPiece.GetPieceCellPos(boardPiece.Cell);
		distance = Vector3.Distance(transform.position, target);
		time = distance * 0.0003f;
		
		boardPiece.FaceDirection(GameDefines.GetOppositeDirection(directionToCell));				
		enteringPiece.gameObject.SendMessage("HeroEntered");	
		
		if (enteringPiece.Type == BoardPiece.BaseType.Village) {	
			
			// Checked once per frame; the piece stays busy until the friend's resources report
			// ready.
			while (!HeroGameResourceManager.Instance.IsFriendResourcesReady(friendName)) {
				yield return null;
			}			
			HeroGameResourceManager.Instance.FriendWasActivated(friendName);			
			QuestActionController.Instance.HeroEnteredVillageEvent(enteringPiece, friendName);
		}
		
		iTween.MoveTo(gameObject, iTween.Hash(
										  "position", target,
										  "islocal", true,
										  "time", time,
										  "easeType", "linear"));
				
		yield return new WaitForSeconds(time);		
		
		PieceAnimator.AnimateIdle();
		
		boardPiece.IsBusy--;
		PieceMover.IsActive = false;
		// Cleared last, so a later EndSwipe finds no entry pending.
		enteringPiece = null;
	}
	
}
