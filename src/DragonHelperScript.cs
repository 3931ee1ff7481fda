/*
 * Animates the dragon piece on the board. A hit plays a hit animation and sound and shrinks the
 * dragon; when the board offers a cell away from the hero, the dragon moves its cell and slides
 * there. Generating it from a tower plays a spawn effect on the tower and flies it to a point
 * above the board and back to its own cell. After that, it asks for the next kingdom to load. Each
 * coroutine raises BoardPiece.IsBusy at its start and lowers it at its end.
 */
using UnityEngine;
using System.Collections;

public class DragonHelperScript : MonoBehaviour {
	public GameObject	SpawnParticle;
	public AudioClip	SpawnSound;
	
	public AudioClip 	HitFirstSound;
	public AudioClip 	HitSecondSound;
	
	private MonsterPieceScript	monsterScript;
	private BoardPiece	boardPiece;
	
	private Animator 	pieceAnimator;
	private BoardPieceAnimator boardPieceAnimator;
	
	void Awake () {
		monsterScript = GetComponent<MonsterPieceScript>();
		boardPiece = GetComponent<BoardPiece>();
	}

	void Start() {

		pieceAnimator = boardPiece.Animator;
		boardPieceAnimator = GetComponent<BoardPieceAnimator>();
	}
	
	public void DragonWasHitWithZapulate() {
		// The effect receives the hit count before it is lowered.
		EffectsController.Instance.PlayDragonHitEffect(boardPiece, monsterScript.HitCount);
		monsterScript.HitCount--;
		StartCoroutine(DragonRelocateCoroutine());
	}
	
	public void DragonWasHit() {
		StartCoroutine(DragonRelocateCoroutine());
	}
	
	IEnumerator DragonRelocateCoroutine() {
		boardPiece.IsBusy++;
		boardPieceAnimator.ClearAllAnimations();
		pieceAnimator.Play("hit");
		SoundManager.Instance.PlaySound(HitFirstSound);
		
		// Shrinks to 0.7 over 0.3 s; the 0.7 s wait below lets the hit animation play out before
		// the move.
		Vector3 scale = new Vector3(0.7f, 0.7f, 1.0f);			
		iTween.ScaleTo(gameObject, iTween.Hash(
										  "scale", scale,
										  "islocal", true,
										  "time", 0.3f,
										  "easeType", "easeInOutCubic"));	

		
		yield return new WaitForSeconds(0.7f);
		
		pieceAnimator.Play("dazed");
		Vector3 target = boardPiece.GetPieceCellPos(boardPiece.Cell);
		float distance = Vector3.Distance(transform.position, target);
		// When no cell away from the hero is found, the dragon stays where it is and only the 0.5
		// s shrink runs.
		float time = 0.5f;
		
		GridCell newCell = PuzzleGameBoard.Instance.GetCellAwayFromHero();
		
		if (newCell != null) {
			
			target = boardPiece.GetPieceCellPos(newCell);
			distance = Vector3.Distance(transform.position, target);
			
			// Travel time scales with distance: 1000 units takes 0.4 s.
			time = distance * 0.0004f;
			
			// The cell bookkeeping changes before the slide starts, so the board already sees the
			// dragon at its new cell.
			boardPiece.RemovePieceFromCell();		
			boardPiece.SetPieceToCell(newCell);
			iTween.MoveTo(gameObject, iTween.Hash(
											  "position", target,
											  "islocal", true,
											  "time", time,
											  "easeType", "linear"));			
		} 
		
		scale = new Vector3(0.5f, 0.5f, 1.0f);					
		iTween.ScaleTo(gameObject, iTween.Hash(
										  "scale", scale,
										  "islocal", true,
										  "time", time,
										  "easeType", "linear"));	
		
		
		// The extra 0.1 s lets both tweens finish before they are stopped and the scale is set to
		// exactly 0.5.
		yield return new WaitForSeconds(time + 0.1f);
		
		
		iTween.Stop(gameObject);
		
		gameObject.transform.localScale = scale;
		
		boardPiece.IsBusy--;
		
	}
	
	public void DragonWasKilled() {

	}

	public void GenerateFromTower(GridCell sourceCel) {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		BoardPiece sourceTowerPiece = sourceCel.Piece;
		
		// Do particle for the tower
		GameObject startEffect = StartSpawnParticle(sourceCel.Piece);
		
		// Put the particle on top of the piece
		if (startEffect != null) {
			ScrollEffectsController.Instance.PlayOnceOnlyEffect(startEffect);
			
			Vector3 mePos = transform.localPosition;
			Vector3 pos = startEffect.transform.localPosition;
			// The effect sits 30 below the dragon's own local z.
			pos.z = mePos.z - 30f;
			startEffect.transform.localPosition = pos;		
		}
		monsterScript.ResetMonsterLevel(); 
		// Starts the dragon at the tower piece's position so the spawn flight begins there.
		boardPiece.SetToPiecePosition(sourceTowerPiece);
		StartCoroutine(SpawnPieceMoveCoroutine());
		
	}
	
	public GameObject StartSpawnParticle(BoardPiece piece) {
		if (SpawnParticle == null) {
			return null;
		}
		// Returns null when no spawn prefab is set, and the caller then skips placing the effect.
		GameObject pfx = GameObject.Instantiate(SpawnParticle) as GameObject;
		return ScrollEffectsController.Instance.StartOneEffect(pfx, piece);
	}
	
	IEnumerator SpawnPieceMoveCoroutine() {
		boardPiece.IsBusy++;
		// Flies to (0, 96, -500) over 1 s while growing to 1.4 over 1.2 s; the sound plays at 0.3
		// s and both tweens are stopped at 1.7 s.
		Vector3 midPos = new Vector3(0f, 96f, -500f);
		Vector3 scale = new Vector3(1.4f, 1.4f, 1.0f);
		
		
		iTween.MoveTo(gameObject, iTween.Hash("position", midPos,
											  "islocal", true,
											  "time", 1f,
											  "easeType", "easeInOutCubic"));	
	
		iTween.ScaleTo(gameObject, iTween.Hash(
										  "scale", scale,
										  "islocal", true,
										  "time", 1.2f,
										  "easeType", "easeOutBack"));	

		yield return new WaitForSeconds(0.3f);
		SoundManager.Instance.PlaySound(SpawnSound);
		yield return new WaitForSeconds(1.4f);
		
		iTween.Stop(gameObject);

		scale = new Vector3(0.5f, 0.5f, 1.0f);
		
		Vector3 targetPos = boardPiece.GetPieceCellPos(boardPiece.Cell);
		// Lands 3 below its cell's z; after the 0.8 s tween, the final position and the 0.5 scale
		// are set outright.
		targetPos.z = targetPos.z - 3f;
		
		iTween.MoveTo(gameObject, iTween.Hash("position", targetPos,
											  "islocal", true,
											  "time", 0.8f,
											  "easeType", "easeInOutCubic"));	

		iTween.ScaleTo(gameObject, iTween.Hash(
											"scale", scale,
										  "islocal", true,
										  "time", 0.8f,
										  "easeType", "easeInOutCubic"));			
		
		yield return new WaitForSeconds(0.8f);
		
		iTween.Stop(gameObject);
		
		this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
		this.gameObject.transform.localPosition = targetPos;
		
		// Loading the next kingdom comes last, once the dragon has reached its cell.
		GameDefines.GameWorlds nextKingdom = StoryController.Instance.GetNextKingdom();
		KingdomGameResourceManager.Instance.LoadNextKingdom(nextKingdom);
		
		boardPiece.IsBusy--;
	}
	
	
}
