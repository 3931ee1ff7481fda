/*
 * Supplies chest pieces from the "Chest" pool, prewarmed with five instances of ChestPiecePrefab
 * regardless of count. Chests are obtained only through GetGoblinChestPiece or GetTreasure; the
 * generic getters log and return null. DestroyPiece returns a chest under the same key.
 */
using UnityEngine;

public class TreasureTypeContainer : PieceTypeContainer
{
	public GameObject ChestPiecePrefab;
	
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
		for( int i = 0; i < 5; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(ChestPiecePrefab), "Chest");
		}
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		ObjectPool.ReturnObject(Piece.gameObject, "Chest");
	}

	private GameObject CreateNewPiece()
	{
		GameObject gameObject = ObjectPool.GetObject("Chest");
		if( gameObject == null )
		{
			gameObject = GameObject.Instantiate(ChestPiecePrefab);
		}
		return gameObject;
	}

	public override GameObject GetBasePiece()
	{
		Debug.LogError("Need to use Treasure specific GetPiece methods");
		return null;
	}

	public override GameObject GetPiece(int level)
	{
		Debug.LogError("Need to use Treasure specific GetPiece methods");
		return null;
	}

	public GameObject GetGoblinChestPiece()
	{
		// Unlike the other containers, this sets no BoardPiece type or level.
		GameObject gameObject = CreateNewPiece();
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		return gameObject;
	}

	/// <summary>
	/// Only Chest is supplied, and it comes from the same chest prefab as goblin chests.
	/// </summary>
	public GameObject GetTreasure( TreasurePieceScript.BaseType treasureType )
	{
		GameObject gameObject = null;
		// Only the Chest kind creates an object; other kinds log an error.
		if( treasureType == TreasurePieceScript.BaseType.Chest )
		{
			gameObject = CreateNewPiece();
		}
		else
		{
			Debug.LogError("There was no piece prefab for " + treasureType );
		}
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		return gameObject;
	}
}
