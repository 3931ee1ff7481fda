/*
 * Supplies village and castle pieces from the "Village" pool, prewarmed with four copies of
 * PiecePrefab regardless of count. The sprite depends on the level through GetSprite, and the help
 * entry switches once the level reaches 5.
 */
using UnityEngine;

public class VillageTypeContainer : PieceTypeContainer
{
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
		for( int i = 0; i < 4; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(PiecePrefab), "Village");
		}
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		ObjectPool.ReturnObject(Piece.gameObject, "Village");
	}

	private GameObject CreateNewPiece()
	{
		GameObject gameObject = ObjectPool.GetObject("Village");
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
		BoardPiece piece = gameObject.GetComponent<BoardPiece>();
		piece.Type = BoardPiece.BaseType.Village;
		piece.Level = level;
		UpdateVillageImage( gameObject );
		return gameObject;
	}

	private void UpdateVillageImage(GameObject pieceObject)
	{
		BoardPiece boardPiece = pieceObject.GetComponent<BoardPiece>();
		Sprite image = GetSprite(boardPiece.Level);
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = image;
	}

	public override void UpdatePieceImage(BoardPiece boardPiece)
	{
		Sprite image = GetSprite(boardPiece.Level);
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = image;
	}
	
	private Sprite GetSprite(int level)
	{
		// Levels 1 to 4 use VillagePieces[0] to [3], so the level must be at least 1. From 5 up a
		// castle is shown: 5, 10, 20 and 40 map to CastlePieces 0 to 3, and every other level,
		// such as 7 or 50, uses CastlePieces[4].
		if( level < 5 )
		{
			return KingdomGameResourceManager.Instance.VillagePieces[level-1];
		}
		else if( level == 5 )
		{
			return KingdomGameResourceManager.Instance.CastlePieces[0];
		}
		else if( level == 10 )
		{
			return KingdomGameResourceManager.Instance.CastlePieces[1];
		}
		else if( level == 20 )
		{
			return KingdomGameResourceManager.Instance.CastlePieces[2];
		}
		else if( level == 40 )
		{
			return KingdomGameResourceManager.Instance.CastlePieces[3];
		}
		else
		{
			return KingdomGameResourceManager.Instance.CastlePieces[4];
		}
	}
	
	public override SinglePieceHelp GetPieceHelp(BoardPiece Piece)
	{
		SinglePieceHelp pieceHelp = PieceHelpList[0];
		// Level 5 and above get entry 1, in step with the switch to castle sprites in GetSprite.
		if( Piece.Level >= 5 )
		{
			pieceHelp = PieceHelpList[1];
		}
		return pieceHelp;
	}
}
