/*
 * Drives a piece's Animator through two bool parameters, based on the action recorded during a
 * swipe. Walk and Attack only record the action, and an attack is never downgraded to a walk.
 * StartAction copies the recorded action to the parameters, and EndAction or the idle calls clear
 * both.
 */
using UnityEngine;

public class BoardPieceAnimator : MonoBehaviour 
{
	const string kMovingAnimParamName = "Moving";
	const string kAttackingAnimParamName = "Attacking";

	int movingAnimParamId;
	int attackingAnimParamId;

	Animator pieceAnimator;

	
	enum PieceAnimation
	{
		Idle,
		Walk,
		Attack
	}

	PieceAnimation Animation;

	// Use this for initialization
	void Start () {

		movingAnimParamId = Animator.StringToHash(kMovingAnimParamName);
		attackingAnimParamId = Animator.StringToHash(kAttackingAnimParamName);
		
		BoardPiece p = GetComponent<BoardPiece>();
		pieceAnimator = p.Animator;

		Animation = PieceAnimation.Idle;
	}

	public void StartAction()
	{
		// Pieces without an Animator skip parameter updates in StartAction and EndAction.
		if(pieceAnimator == null)
			return;

		// An Idle action leaves the parameters unchanged.
		if(Animation == PieceAnimation.Walk)
		{
			pieceAnimator.SetBool(movingAnimParamId, true);
			pieceAnimator.SetBool(attackingAnimParamId, false);
		}
		else if(Animation == PieceAnimation.Attack)
		{
			pieceAnimator.SetBool(movingAnimParamId, false);
			pieceAnimator.SetBool(attackingAnimParamId, true);
		}
	}	
	
	public void EndAction()
	{
		if(pieceAnimator == null)
			return;

		SetIdle();
	}

	public void Walk()
	{
		if(Animation != PieceAnimation.Attack)
		{
			Animation = PieceAnimation.Walk;
		}
	}

	public void Attack()
	{
		Animation = PieceAnimation.Attack;
	}

	void SetIdle()
	{
		Animation = PieceAnimation.Idle;
		pieceAnimator.SetBool(movingAnimParamId, false);
		pieceAnimator.SetBool(attackingAnimParamId, false);
	}

	public void AnimateWalk()
	{
		pieceAnimator.SetBool(movingAnimParamId, true);
		pieceAnimator.SetBool(attackingAnimParamId, false);
	}

	public void AnimateIdle()
	{
		SetIdle();
	}

	public void ClearAllAnimations()
	{
		SetIdle();
	}
}
