/*
 * Supplies bone-pile and scorched-pile pieces through an ObjectPool keyed "Bone" and "Scorch".
 * InitPool prewarms three of each. GetMisc draws from the pool or instantiates on a miss, and
 * DestroyPiece returns a piece under the key matching its MiscPieceScript type. The generic
 * GetBasePiece and GetPiece are not supported here; they log and return null.
 */
using UnityEngine;

public class MiscPieceTypeContainer : PieceTypeContainer
{
	public GameObject BonePilePrefab;
	public GameObject ScorchedPilePrefab;
	
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
		
		// The count argument is ignored; the prewarm size is fixed at three per kind.
		for( int i = 0; i < 3; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(BonePilePrefab), "Bone");
		}
		for( int i = 0; i < 3; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(ScorchedPilePrefab), "Scorch");
		}
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		MiscPieceScript miscScript = Piece.gameObject.GetComponent<MiscPieceScript>();
		// A MiscType other than these two is not returned to any pool.
		if( miscScript.MiscType == MiscPieceScript.BaseType.BonePile )
		{
			ObjectPool.ReturnObject(Piece.gameObject, "Bone");
		}
		if( miscScript.MiscType == MiscPieceScript.BaseType.ScorchedPile )
		{
			ObjectPool.ReturnObject(Piece.gameObject, "Scorch");
		}
	}

	private GameObject CreateNewPiece( MiscPieceScript.BaseType type )
	{
		GameObject gameObject = null;
		// Only the two known kinds produce an object; any other type leaves the result null.
		if( type == MiscPieceScript.BaseType.BonePile )
		{
			gameObject = ObjectPool.GetObject("Bone");
			if( gameObject == null )
			{
				gameObject = GameObject.Instantiate(BonePilePrefab);
			}
		}
		if( type == MiscPieceScript.BaseType.ScorchedPile )
		{
			gameObject = ObjectPool.GetObject("Scorch");
			if( gameObject == null )
			{
				gameObject = GameObject.Instantiate(ScorchedPilePrefab);
			}
		}
		return gameObject;
	}

	public override GameObject GetBasePiece()
	{
		Debug.LogError("There should be no base piece of misc type");
		return null;
	}

	public override GameObject GetPiece(int level)
	{
		Debug.LogError("There should be no request for a piece with level of misc type");
		return null;
	}

	public GameObject GetMisc( MiscPieceScript.BaseType miscType )
	{
		GameObject gameObject = CreateNewPiece( miscType );
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		if( gameObject == null )
		{
			Debug.LogError("There was no piece prefab for " + miscType );
		}
		return gameObject;
	}

	public override SinglePieceHelp GetPieceHelp(BoardPiece Piece)
	{
		// Entry 0 serves bone piles and is also the fallback; entry 1 serves scorched piles.
		SinglePieceHelp pieceHelp = PieceHelpList[0];
		MiscPieceScript miscScript = Piece.gameObject.GetComponent<MiscPieceScript>();
		if( miscScript.MiscType == MiscPieceScript.BaseType.BonePile )
		{
			pieceHelp = PieceHelpList[0];
		}
		if( miscScript.MiscType == MiscPieceScript.BaseType.ScorchedPile )
		{
			pieceHelp = PieceHelpList[1];
		}
		return pieceHelp;
	}
}
