/*
 * Supplies and recycles dungeon pieces through an ObjectPool on the same GameObject. It keeps two
 * pools: "Tower" holds pieces below GameConfig's BiggestTowerSize, built from PiecePrefab, and
 * "FullTower" holds pieces at or above it, built from DungeonTenPrefab. GetPiece draws from the
 * matching pool, or makes a fresh instance when that pool is empty, then resets the piece, stamps
 * its type and level and sets its sprite. DestroyPiece sends a piece back to the pool chosen by
 * the same level threshold. InitPool has to run first, because it fetches the ObjectPool component
 * the other methods use.
 */
using UnityEngine;

public class DungeonTypeContainer : PieceTypeContainer
{
	public GameObject DungeonTenPrefab;
	
	ObjectPool ObjectPool;
	
	// Use this for initialization
	public override void InitPool (int count)
	{
		// Pre-fills the pools with four small-tower objects and three full-tower objects, so early
		// requests reuse these instead of instantiating.
		ObjectPool = GetComponent<ObjectPool>();
		for(int n = 0; n < 4; n++)
		{
			ObjectPool.ReturnObject(GameObject.Instantiate(this.PiecePrefab) as GameObject, "Tower");
		}

		ObjectPool.ReturnObject(GameObject.Instantiate(this.DungeonTenPrefab) as GameObject, "FullTower");
		ObjectPool.ReturnObject(GameObject.Instantiate(this.DungeonTenPrefab) as GameObject, "FullTower");
		ObjectPool.ReturnObject(GameObject.Instantiate(this.DungeonTenPrefab) as GameObject, "FullTower");		
	}
	
	public override void DestroyPiece(BoardPiece Piece)
	{		
		// Level > BiggestTowerSize-1 is the same test as Level >= BiggestTowerSize, so this
		// threshold matches the one GetPiece uses to pick a pool.
		if(Piece.Level > GameConfig.Instance.BiggestTowerSize-1)
		{
			ObjectPool.ReturnObject(Piece.gameObject, "FullTower");		
		}
		else
		{	
		    ObjectPool.ReturnObject(Piece.gameObject, "Tower");		
		}
	}
	
	GameObject CreateNewPiece()
	{
		GameObject newPiece = ObjectPool.GetObject("Tower");
		if(newPiece == null)
		{
			newPiece = GameObject.Instantiate(this.PiecePrefab) as GameObject;		
		}
		
		return newPiece;
	}
	
	GameObject CreateNewTenPiece()
	{
		GameObject newPiece = ObjectPool.GetObject("FullTower");
		if(newPiece == null)
		{
			newPiece = GameObject.Instantiate(this.DungeonTenPrefab) as GameObject;		
		}
		return newPiece;
	}

	
	public override GameObject GetBasePiece()
	{
		return GetPiece(1);
	}
		
	public override GameObject GetPiece(int level)
	{
		GameObject newPiece = null;
		if(level < GameConfig.Instance.BiggestTowerSize)
		{
			newPiece = CreateNewPiece();
		}
		else
		{
			newPiece = CreateNewTenPiece();
		}
		// A pooled object may come back inactive and at an old position, so the piece is
		// reactivated and moved to its parent's origin.
		newPiece.SetActive(true);	
		newPiece.transform.localPosition = new Vector3();
		
		 BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
		 boardPiece.Type = BoardPiece.BaseType.Dungeon;
		 // Level has to be set before UpdateDungeonImage, which reads it to pick the sprite.
		 boardPiece.Level = level;
		 
		UpdateDungeonImage(newPiece);
		
		TowerPieceScript towerPiece = newPiece.GetComponent<TowerPieceScript>();
		towerPiece.UpdateGlayciaIce();
			
		return newPiece;
	}
	
	void UpdateDungeonImage(GameObject pieceObject)
	{
		BoardPiece boardPiece = pieceObject.GetComponent<BoardPiece>();
		Sprite sprite = KingdomGameResourceManager.Instance.DungeonPiece;
		if(boardPiece.Level < GameConfig.Instance.BiggestTowerSize)
		{
			// Levels below the maximum index TowerPieces by Level-1, so level 1 uses the first
			// sprite; the maximum and above keep DungeonPiece.
			sprite = KingdomGameResourceManager.Instance.TowerPieces[boardPiece.Level-1];
		}
		SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
		
	}
	
	public override void UpdatePieceImage(BoardPiece boardPiece)
	{
			Sprite sprite = KingdomGameResourceManager.Instance.DungeonPiece;
			if(boardPiece.Level < GameConfig.Instance.BiggestTowerSize)
			{
				sprite = KingdomGameResourceManager.Instance.TowerPieces[boardPiece.Level-1];
			}
			SpriteRenderer spriteRenderer = boardPiece.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = sprite;		
	}
		
	public override SinglePieceHelp GetPieceHelp(BoardPiece Piece)
	{
		SinglePieceHelp help = PieceHelpList[0];
	  	// Only a piece exactly at BiggestTowerSize gets the second help entry.
	  	if(Piece.Level == GameConfig.Instance.BiggestTowerSize)
		{
		    help = PieceHelpList[1];
		}
		return help;		
	}    				  	  
}
