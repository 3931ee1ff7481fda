/*
 * Runs the rock piece's two visual sequences. When a cull removes the rock, it plays a removal
 * effect and clears the rock from its cell. When a stone giant turns into this rock, the rock is
 * hidden and the giant is parented under it. A coroutine then kills the giant, plays an armor
 * animation that uses the rock's sprite, and shows the rock again once the bones report they are
 * finished.
 */
using UnityEngine;
using System.Collections;

public class RockPieceScript : MonoBehaviour
{
	private BoardPiece boardPiece;

    // Use this for initialization
    void Start ()
    {
		boardPiece = gameObject.GetComponent<BoardPiece>();
    }

	// script event only coming from BoardPiece
	void PieceBeingCulled()
	{ 
		// StartCoroutine runs the coroutine up to its first yield at once, so the effect is
		// spawned at the piece and its timed destroy is scheduled before the piece is removed
		// below.
		StartCoroutine(StartRockZapCoroutine());
		
		// remove the stone
		BoardPiece removePiece = boardPiece.Cell.RetrievePiece();
		removePiece.InstantDestroy();
	}
	
	IEnumerator StartRockZapCoroutine()
	{
		GameObject spell = ScrollEffectsController.Instance.StartRockRemoveEffect(boardPiece);
		
		ParticleEffectsHelpers pfxHelper = spell.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();
		// The timed destroy removes the effect after its particle duration even if this coroutine
		// never reaches its last line.
		Object.Destroy(spell, duration);

        yield return new WaitForSeconds(duration / 2.0f);

		yield return new WaitForSeconds(duration / 2.0f);
		
		Object.Destroy(spell);
	}
	
	// evolving call comes from the StoneGiant piece when it turns into a rock
	public void ChangeFromStoneGiant(BoardPiece oldPiece)
	{
		// Fetched again here rather than relying on Start, so the reference is set even when this
		// runs before Start has.
		boardPiece = gameObject.GetComponent<BoardPiece>();
		
		boardPiece.SetInvisible();
		oldPiece.transform.SetParent(boardPiece.transform);
		
		StartCoroutine(StoneGiantDieCoroutine(oldPiece));
	}
	
	IEnumerator StoneGiantDieCoroutine(BoardPiece oldPiece)
	{
		boardPiece = gameObject.GetComponent<BoardPiece>();
		// IsBusy is a counter and NoMatchThisFrame is held true for the whole animation; both are
		// restored at the end, so any new exit path must undo them too.
		boardPiece.IsBusy++;
		boardPiece.NoMatchThisFrame = true;
		
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime / 3.0f);
		
		oldPiece.JustDie();
		
		GameObject armor = EffectsController.Instance.StartStoneGiantRockEffect(boardPiece);
		
		armor.transform.SetParent(boardPiece.transform);
		armor.transform.position = new Vector3(0,0,0);
		armor.transform.localPosition = new Vector3(0,0,-3);
		
		Animator animator = armor.GetComponent<Animator>();
		SkeletonBonesController bonesController = armor.GetComponent<SkeletonBonesController>();
		
		animator.speed = 1.5f;

		AnimationHelpers animatorHelper = armor.GetComponent<AnimationHelpers>();

		// The armor animation is given the rock's own sprite.
		animatorHelper.UpdateSprite(boardPiece.PieceRenderer.sprite);

		// Polls once per frame until the bones controller reports the animation is done.
		while(!bonesController.IsFinished)
			yield return null;

        Object.Destroy(armor);

        boardPiece.SetVisible();
		boardPiece.NoMatchThisFrame = false;
		boardPiece.IsBusy--;
	}
}
