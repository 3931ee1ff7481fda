/*
 * Supplies tree pieces from the "Tree" pool, prewarmed with count copies of PiecePrefab. GetPiece
 * sets the type and level and picks the matching sprite from
 * KingdomGameResourceManager.TreePieces. UpdatePieceImage refreshes the sprite after a level
 * change.
 */
using UnityEngine;

public class TreePieceTypeContainer : PieceTypeContainer
{
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
		for( int i = 0; i < count; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(PiecePrefab), "Tree");
		}
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		ObjectPool.ReturnObject(Piece.gameObject, "Tree");
	}

	private GameObject CreateNewPiece()
	{
		GameObject gameObject = ObjectPool.GetObject("Tree");
		if( gameObject == null )
		{
			gameObject = GameObject.Instantiate(PiecePrefab);
		}
		return gameObject;
	}

	public override GameObject GetBasePiece()
	{
		return GetPiece(1);
	}

	public override GameObject GetPiece(int level)
	{
		GameObject gameObject = CreateNewPiece();
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		// When LootData reports "loot_08", a level-1 request becomes level 3, so base trees spawn
		// at level 3. Other levels pass through unchanged.
		if( (LootData.Instance.HasLootItem( "loot_08" ) == true) && (level == 1) )
		{
			level = 3;
		}
		BoardPiece piece = gameObject.GetComponent<BoardPiece>();
		piece.Type = BoardPiece.BaseType.Tree;
		piece.Level = level;
		UpdateTreeImage( gameObject );
		return gameObject;
	}

	private void UpdateTreeImage(GameObject pieceObject)
	{
		BoardPiece boardPiece = pieceObject.GetComponent<BoardPiece>();
		// The index is Level-1, so the level must be at least 1. After the loot bump, level 3
		// reads TreePieces[2].
		Sprite image = KingdomGameResourceManager.Instance.TreePieces[boardPiece.Level-1];
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = image;
	}

	public override void UpdatePieceImage(BoardPiece boardPiece)
	{
		Sprite image = KingdomGameResourceManager.Instance.TreePieces[boardPiece.Level-1];
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = image;
	}
}
