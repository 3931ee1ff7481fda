using UnityEngine;
using System.Collections;

public class TreePieceScript : MonoBehaviour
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
		// The effect is started before the tree is destroyed; it needs only the reference passed
		// here.
		StartCoroutine(StartTreeZapCoroutine());
		
		// remove the tree
		BoardPiece removePiece = boardPiece.Cell.RetrievePiece();
		removePiece.InstantDestroy();
	}
	
	
	IEnumerator StartTreeZapCoroutine()
	{
		GameObject spell = ScrollEffectsController.Instance.StartTreeRemoveEffect(boardPiece);
		
		ParticleEffectsHelpers pfxHelper = spell.GetComponent<ParticleEffectsHelpers>();
		float duration = pfxHelper.GetParticleDuration();

        // The two half waits together cover the full particle duration.
        yield return new WaitForSeconds(duration / 2.0f);

		yield return new WaitForSeconds(duration / 2.0f);
		
		Object.Destroy(spell);
	}
	
	// evolving call comes from the ForestGiant piece when it turns into a tree
	public void ChangeFromTreeGiant(BoardPiece oldPiece)
	{
		boardPiece = gameObject.GetComponent<BoardPiece>();
		
		boardPiece.SetInvisible();
		oldPiece.transform.SetParent(boardPiece.transform);
		
		StartCoroutine(TreeGiantDieCoroutine(oldPiece));
	}
	
	IEnumerator TreeGiantDieCoroutine(BoardPiece oldPiece)
	{
		boardPiece = gameObject.GetComponent<BoardPiece>();
		// Increments the busy count and blocks matching; both are undone after the animation.
		boardPiece.IsBusy++;
		boardPiece.NoMatchThisFrame = true;
		
		yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime / 3.0f);  // bit of a delay, so we still see the piece swapping
		
		oldPiece.JustDie(); // destroy him right away, since it looks like Ashy is coming from the tree
		
		GameObject armor = EffectsController.Instance.StartTreeGiantRockEffect(boardPiece);
		
		armor.transform.SetParent(boardPiece.transform);
		// The world position is reset and then overridden by the local offset, which puts the
		// effect 3 units in front of the tree.
		armor.transform.position = new Vector3(0,0,0);
		armor.transform.localPosition = new Vector3(0,0,-3);
		
		Animator animator = armor.GetComponent<Animator>();
		SkeletonBonesController bonesController = armor.GetComponent<SkeletonBonesController>();
		
		animator.speed = 1.5f;

		AnimationHelpers animatorHelper = armor.GetComponent<AnimationHelpers>();

		// The effect is given the tree's sprite so its last frame matches the piece that is
		// revealed.
		animatorHelper.UpdateSprite(boardPiece.PieceRenderer.sprite);

		while(!bonesController.IsFinished)
			yield return null;
		
		Object.Destroy(armor);		
        boardPiece.SetVisible();
		boardPiece.NoMatchThisFrame = false;
		boardPiece.IsBusy--;
	}
}
