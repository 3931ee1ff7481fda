/*
 * Controls one game piece on the puzzle board: its kind and level, the grid cell it sits in, and
 * its movement, look changes and animation during a swipe. Awake attaches a mover, a changer and
 * an animator, and the swipe calls reach all three. StartSwipeAction arms them, the walk and
 * attack calls queue work, and EndSwipeAction settles them and ages the piece. RemovePieceAtEnd
 * defers removal through DieAfterMove, and Update finishes it once movement and change effects are
 * idle.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using DG.Tweening;

public class BoardPiece : MonoBehaviour {

	public enum BaseType
	{
		Rock,
		Tree,
		Monster,
		Hero,
		Dungeon,
		Village,
		Treasure,
		Scroll,
		Misc
	};
	
	public enum ActionLevelTypes
	{
		None,
		Single,
		Double
	};

	public bool SendEndSwipeMessage;

	public BaseType Type;
	/// <summary>
	/// Together with Type, this is what IsEqual compares. For heroes, Level 1 selects the cell's
	/// hero position and any other level selects the friend position.
	/// </summary>
	public int Level;

	public bool CanChangeDirection;
	/// <summary>
	/// FaceDirection leaves rotation at 0 when the requested direction equals this value, and flips
	/// the piece 180 degrees around Y for any other allowed direction.
	/// </summary>
	public GameDefines.Direction DefaultDirection = GameDefines.Direction.Right;

	public bool DestroyOnKingdomChange;
	/// <summary>
	/// When false, DestroyPiece still detaches and stops the piece, but does not reset it or pass
	/// it to PieceTypeController.
	/// </summary>
	public bool CanDestroyOnDelete = true;

	public ActionLevelTypes AttackLevel;

	[HideInInspector]
	public int SwipeAtionsMade;

	[HideInInspector]
	public bool IsMoving;

	[HideInInspector]
	public bool DieAfterMove;

	/// <summary>
	/// EndSwipeAction increments this, while Start and the reset branch of DestroyPiece set it to
	/// zero.
	/// </summary>
	[HideInInspector]
	public int TurnLifeCount;

	/// <summary>
	/// One-shot depth offset added to the next WalkToCell target, then cleared.
	/// </summary>
	[HideInInspector]
	public float MoveZOffset;

	[HideInInspector]
	public GridCell Cell;

	public bool PlayWalkAudio;

	public SpriteRenderer PieceRenderer;

	/// <summary>
	/// This is a counter so that work can nest. The spawn coroutine adds one on entry and removes
	/// one at its end, and PieceIsBusy reports busy while it is above zero.
	/// </summary>
	[HideInInspector]
	public int IsBusy;

	[HideInInspector]
	public bool IsDieing;

    [HideInInspector]
    public bool NoMatchThisFrame;

	[HideInInspector]
	public bool IsAnchored;
	

	public Animator Animator;

	
	private BoardPieceMover PieceMover;
	private BoardPieceChanger PieceChanger;
	private BoardPieceAnimator PieceAnimator;

	// Use this for initialization
	void Awake () {

		// Helpers are added in Awake so every later call on this piece finds them present.
		PieceMover = gameObject.AddComponent<BoardPieceMover>();

		PieceChanger = gameObject.AddComponent<BoardPieceChanger>();

		PieceAnimator = gameObject.AddComponent<BoardPieceAnimator>();

	}
	
	// Use this for initialization
	void Start () {
        TurnLifeCount = 0;
	}
	
	// Update is called once per frame
	void Update () {

		if(DieAfterMove)
		{
			// Deferred removal waits while the mover or changer is active or IsDieing is set, so a
			// running move or change can finish first.
			if(PieceChanger.IsActive || PieceMover.IsActive || IsDieing)
			{
				return;
			}
			
			DestroyPiece();

			DieAfterMove = false;
		}
		
	}

	public bool PieceIsBusy()
	{
		if(PieceMover.IsActive || PieceChanger.IsActive)
		{
			return true;
		}

		// Movement and change are done at this point, so the query resets the animator to idle as
		// a side effect before the counter decides the result.
		PieceAnimator.EndAction();

		return IsBusy > 0;
	}

	public void StartSwipeAction()
	{
		SwipeAtionsMade = 0;

		PieceMover.StartAction();
		PieceChanger.StartAction();
		PieceAnimator.StartAction();
		return;
	}

	public void EndSwipeAction()
	{

		PieceMover.EndAction();
		PieceChanger.EndAction();
		PieceAnimator.EndAction();

		TurnLifeCount++;

	}

	public void RemovePieceAtEnd()
	{
		DieAfterMove = true;
		
		if(Type == BaseType.Monster)
		{
			// The monster's scripts get a chance to react before the deferred destruction; pieces
			// without a receiver are unaffected.
			gameObject.SendMessage("AttackedByPlayer", SendMessageOptions.DontRequireReceiver);
		}
	}

	public GridCell RemovePieceFromCell()
	{
		GridCell pieceCell = Cell;
		// The cell is captured first, so the caller still gets the cell the piece came from after
		// it is emptied.
		pieceCell.RetrievePiece();
		return pieceCell;
	}

	public void SetPieceToCell(GridCell cell)
	{
		cell.InitPiece(this, false);
	}

	public void WalkToCell()
	{
		WalkToCell(Cell);
	}
	
	public void WalkToCell(GridCell cell)
	{
		if(PlayWalkAudio)
		{
			AudioClip audioClip = KingdomGameResourceManager.Instance.GetSwipeAudio();
			SwipeSoundManager.Instance.AddSwipeSound(audioClip, 0.1f);
		}

		Vector3 pos = GetPieceCellPos(cell);
		// Consumes the one-shot offset, which is reset below whether or not the mover accepted the
		// move.
		pos.z += MoveZOffset;
		
		bool didMove = PieceMover.MoveToPosition(pos, null);
		// Walk is requested only when a move actually started, and the animator ignores it if an
		// attack is already queued.
		if(didMove)
		{
			PieceAnimator.Walk();
		}

		MoveZOffset = 0.0f;
	}
	
	public void AttackToCell()
	{
		AttackToCell(Cell);
	}

	public void AttackToCell(GridCell cell)
	{
		AttackAnimate();

		Vector3 pos = GetPieceCellPos(cell);
		PieceMover.MoveToPosition(pos, null);
	}
	
	public void AttackAnimate()
	{
		if(Type == BaseType.Hero)
		{
			HeroPieceScript h = gameObject.GetComponent<HeroPieceScript>();
			if(h.HeroAsset == null)
			{
				Debug.Log("blah");
			}

			if( h.IsHero() ) 
			{
				h.HeroAsset.PlayAttackSound();
			}
			else
			{
				h.HeroAsset.PlayFriendAttackSound();
			}
		}
		
		PieceAnimator.Attack();
	}


    public void ChangeOut()
    {
        PieceChanger.ChangeRemove();

    }

    public void ChangeIn()
    {
        PieceChanger.ChangeBringOn();
    }

	public void SetInvisible()
	{
        PieceChanger.SetInvisible();
	}

	public void SetVisible()
	{
		PieceChanger.SetVisible();
	}

	public void SetToPiecePosition(BoardPiece piece)
	{
		gameObject.transform.localPosition = piece.gameObject.transform.localPosition;
	}

	public bool IsEqual(BoardPiece piece)
	{
		return IsEqual(piece.Type, piece.Level);
	}

	public bool IsEqual(BaseType type, int level)
	{
		if(type != Type)
		{
			return false;
		}
		
		// Level 0 acts as a wildcard: IsEqual(Rock, 0) matches a rock of any level, while
		// IsEqual(Rock, 2) needs Level 2.
		if(level == 0)
		{
			return true;
		}
		
		if(level != Level)
		{
			return false;
		}
		return true;
	}

	public void JustDie()
	{
		// Unlike RemovePieceAtEnd, this destroys the piece at once without waiting for movement to
		// finish.
		if(Cell != null)
		{
			Cell.ClearPiece();
		}
		Cell = null;
		DestroyPiece();
	}

	public void InstantDestroy()
	{
		// Skips the cell clearing, tween stopping and helper notification that DestroyPiece
		// performs.
		PieceTypeController.Instance.DestroyPiece(this);
	}

	public void FaceDirection(GameDefines.Direction direction)
	{
		float rot = 0.0f;

		if(CanChangeDirection == false || direction == GameDefines.Direction.Down || direction == 0)
		{
			return;
		}

		// With DefaultDirection Right, facing Left or Up gives 180 degrees and facing Right gives
		// 0.
		if(DefaultDirection != direction)
		{
			rot = 180.0f;
		}
		
		gameObject.transform.localRotation = Quaternion.Euler(0.0f, rot, 0.0f);
	}

	public GameDefines.Direction GetFaceDirectionToCell(GridCell cell)
	{
		// Columns are checked before rows, so a diagonal target resolves to Right or Left; the
		// piece's own cell falls through to Up.
		if(Cell.column < cell.column)
		{
			return GameDefines.Direction.Right;
		}
		if(Cell.column > cell.column)
		{
			return GameDefines.Direction.Left;
		}
		if(Cell.row < cell.row)
		{
			return GameDefines.Direction.Down;
		}
		return GameDefines.Direction.Up;
	}

	public Vector3 GetPieceCellPos(GridCell cell)
	{
		if(Type != BaseType.Hero)
		{
			return cell.pos;
		}
		
		if(Level == 1)
		{
			return cell.heroPos;
		}
		return cell.friendPos;
	}

	private void DestroyPiece()
	{
		// Listeners are notified before any cleanup, while the piece still holds its cell.
		gameObject.SendMessage("PieceDestroyed", SendMessageOptions.DontRequireReceiver);

		if(Cell != null)
		{
			Cell.ClearPiece();
		}
		Cell = null;

		iTween.Stop(gameObject);

		ParticleEffectsHelpers effects = GetComponentInChildren<ParticleEffectsHelpers>();
		if(effects != null)
		{
			Destroy(effects.gameObject);
		}

		StopAllCoroutines();

		PieceMover.PieceDestroyed();

		PieceChanger.PieceDestroyed();

		// Fields are reset and alpha is restored to 1 before handover, so the object carries no
		// leftover fade or turn state.
		if(CanDestroyOnDelete)
		{
			DieAfterMove = false;
			TurnLifeCount = 0;
			Cell = null;

			Color pc = PieceRenderer.color;
			pc.a = 1;
			PieceRenderer.color = pc;

			PieceTypeController.Instance.DestroyPiece(this);
		}
	}
	
	public void DoPieceMoveOnSpawnToCell()
	{
		StartCoroutine(SpawnPieceMoveCoroutine());
	}
	
	IEnumerator SpawnPieceMoveCoroutine()
	{
		IsBusy++;
		Vector3 target = GetPieceCellPos(Cell);

		// The final snap target sits 3 units lower in z than the tween destination.
		target.z = target.z - 3f;

		float distance = Vector3.Distance(transform.position, GetPieceCellPos(Cell));
		// Duration scales with distance: 500 units gives 0.1 seconds, so the loop below is skipped
		// after the first wait.
		float time = distance * 0.0002f;

		iTween.MoveTo(gameObject, iTween.Hash("position",GetPieceCellPos(Cell), "islocal", true, "time",time, "easeType", "easeInOutCubic"));

		yield return new WaitForSeconds(0.1f);

		time -= 0.1f;
		
		// Polls every 0.05 seconds so the wait can end early when the game state asks pieces to
		// snap.
		while(time > 0.0f)
		{
			yield return new WaitForSeconds(0.05f);
			time -= 0.05f;

			if( GameStateController.Instance.DoPiecesSnap() )
			{
				time = 0.0f;
			}
		}

		iTween.Stop(gameObject, "MoveTo");
		transform.localPosition = target;
		IsBusy--;
	}

	public void KingdomChanged()
	{
		PieceTypeController.Instance.UpdatePieceImage(this);
	}

	public void DoPieceMoveToOffBoard()
	{
		StartCoroutine(PieceMoveToOffBoardCoroutine());
	}
	
	IEnumerator PieceMoveToOffBoardCoroutine()
	{
	
		// Cell (2, 0) is the reference point; the target lies 90 units above it and 80 lower in z.
		GridCell cel = PuzzleGameBoard.Instance.GetCellAtPos(2, 0);
		Vector3 targetPos = cel.pos;
		targetPos.y += 90f;
		targetPos.z -= 80f;

		Vector3 sPos = transform.localPosition;
		// Matching z first keeps the tween moving only in x and y.
		sPos.z = targetPos.z;
		transform.localPosition = sPos;

		float distance = Vector3.Distance(transform.position, targetPos);
		// This uses twice the per-unit time of the spawn move, so 1000 units takes 0.4 seconds.
		float time = distance * 0.0004f;

		iTween.MoveTo(gameObject, iTween.Hash("position",targetPos, "islocal", true, "time",time, "easeType", "easeInOutCubic"));

		yield return new WaitForSeconds(time);
		

	}
}
