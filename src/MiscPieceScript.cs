/*
 * Runs the bone pile and scorched pile pieces. At each swipe end, a piece on a cell either shows
 * the sprite for its TurnLifeCount or dies once that count reaches the sprite list's length.
 * ChangeFromSkeleton replaces a skeleton with a bone pile, hiding the pile while the skeleton dies
 * and a bone effect plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiscPieceScript : MonoBehaviour {
	public enum BaseType {
		BonePile,
		ScorchedPile
	}
	public BaseType MiscType;
	
	[Header("The first needs to be duplicated")]
	public List<Sprite> BonePileSprites;
	
	private BoardPiece boardPiece;
	
	
	void Start () {
		boardPiece = gameObject.GetComponent<BoardPiece>();
	}
	
	private void EndSwipe() {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		
		// A piece not on a cell neither ages its sprite nor dies.
		if (boardPiece.Cell == null) {
			return;
		}
		
		switch (MiscType) {
			case BaseType.BonePile:
				DoBonePile();
				break;
			case BaseType.ScorchedPile:
				DoScorchedPile();
				break;
		}
	}
	

	void DoBonePile() {
		int maxsprite = BonePileSprites.Count;
		// With three sprites, counts 0 to 2 show sprites 0 to 2, and count 3 kills the pile.
		if (boardPiece.TurnLifeCount == maxsprite) {
			boardPiece.JustDie();
		} else{
			SpriteRenderer sprites = gameObject.GetComponent<SpriteRenderer>();	
			sprites.sprite = BonePileSprites[boardPiece.TurnLifeCount];
		}		
	}
	
	void DoScorchedPile() {
		// The scorched pile uses the same list's length as its lifetime but never changes its
		// sprite.
		int maxsprite = BonePileSprites.Count;
		if (boardPiece.TurnLifeCount == maxsprite) {
			boardPiece.JustDie();
		} 
	}
	

	public void ChangeFromSkeleton(BoardPiece oldPiece) {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		boardPiece.SetInvisible();
		oldPiece.transform.SetParent(boardPiece.transform);
		StartCoroutine(SkeletonDieCoroutine(oldPiece));
	}
	
	IEnumerator SkeletonDieCoroutine(BoardPiece oldPiece) {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		boardPiece.IsBusy++;
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime/3f);
		oldPiece.JustDie();
		
		GameObject armor = EffectsController.Instance.StartSkeletonBonePileEffect(boardPiece);
		armor.transform.SetParent(boardPiece.transform);
		armor.transform.position = new Vector3(0f, 0f, 0f);
		// The effect sits at the pile's origin, 3 below it on z, and plays at 1.5 times speed;
		// IsBusy stays raised until the effect reports finished.
		armor.transform.localPosition = new Vector3(0f, 0f, -3);
		Animator animator = armor.GetComponent<Animator>();
		SkeletonBonesController bonesController = armor.GetComponent<SkeletonBonesController>();
		animator.speed = 1.5f;
		while (!bonesController.IsFinished) {
			yield return null;
		}
		GameObject.Destroy(armor.gameObject);
		
		boardPiece.IsBusy--;
		boardPiece.SetVisible();
		
	}
}
