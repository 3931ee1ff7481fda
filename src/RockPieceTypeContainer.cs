/*
 * Supplies rock pieces from the "Rock" pool, prewarmed with count copies of PiecePrefab. GetPiece
 * sets the type and level and picks the sprite for that level from KingdomGameResourceManager.
 * UpdatePieceImage refreshes the sprite after a level change.
 */
using UnityEngine;

public class RockPieceTypeContainer : PieceTypeContainer
{
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
		for( int i = 0; i < count; i++ )
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(PiecePrefab), "Rock");
		}
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		ObjectPool.ReturnObject(Piece.gameObject, "Rock");
	}

	private GameObject CreateNewPiece()
	{
		GameObject gameObject = ObjectPool.GetObject("Rock");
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

	/// <summary>
	/// Level must be at least 1, since the sprite index is Level-1; level 1 reads RockPieces[0].
	/// </summary>
	public override GameObject GetPiece(int level)
	{
		GameObject gameObject = CreateNewPiece();
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		BoardPiece piece = gameObject.GetComponent<BoardPiece>();
		piece.Type = BoardPiece.BaseType.Rock;
		piece.Level = level;
		// Sets the sprite from RockPieces for the level just assigned.
		UpdateTreeImage( gameObject );
		return gameObject;
	}

	private void UpdateTreeImage(GameObject pieceObject)
	{
		BoardPiece boardPiece = pieceObject.GetComponent<BoardPiece>();
		Sprite image = KingdomGameResourceManager.Instance.RockPieces[boardPiece.Level-1];
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = image;
	}

	public override void UpdatePieceImage(BoardPiece boardPiece)
	{
		Sprite image = KingdomGameResourceManager.Instance.RockPieces[boardPiece.Level-1];
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = image;
	}
}
