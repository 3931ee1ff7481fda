/*
 * Builds and removes hero and friend board pieces. A piece is taken from the shared "Hero" pool
 * key when one is there. Otherwise it is built from a HeroGameAsset, looked up by name through
 * HeroGameResourceManager, which is then linked back onto the piece's HeroPieceScript. GetPiece
 * and GetBasePiece produce the player's own hero, GetFriendPiece produces a level-2 friend, and
 * DestroyPiece destroys both kinds outright instead of pooling them. InitPool must run before any
 * getter, since it fetches the ObjectPool component.
 */
using UnityEngine;

public class HeroTypeContainer : PieceTypeContainer
{
	private const string kHeroStringId = "Hero";

	/// <summary>
	/// Set only by InitPool, and every getter dereferences it.
	/// </summary>
	private ObjectPool ObjectPool;

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		// Level 1 is the level GetBasePiece gives the player's own hero. This check only logs;
		// removal below still goes ahead.
		if( Piece.Level == 1 )
		{
			Debug.LogError("Trying to kill the hero!");
		}
		HeroPieceScript heroScript = Piece.gameObject.GetComponent<HeroPieceScript>();
		// The friend is removed from HeroGameResourceManager by HeroName while the script is still
		// intact, before any object is destroyed.
		HeroGameResourceManager.Instance.RemoveFriendFromResources( heroScript.HeroName );
		
		// The asset object linked by GetHeroGameObject or GetFriendGameObject is destroyed first
		// and the reference cleared, then the piece itself. Nothing is handed back to the pool
		// here.
		GameObject.Destroy(heroScript.HeroAsset.gameObject);
		heroScript.HeroAsset = null;
		GameObject.Destroy( heroScript.gameObject );
	}

	public override GameObject GetBasePiece()
	{
		//Base piece is effectively the Hero itself
		return GetPiece(1);
	}

	public override GameObject GetPiece(int level)
	{
		GameObject gameObject = ObjectPool.GetObject(kHeroStringId);
		if( gameObject == null )
		{
			// On a pool miss the object is built for the player's current hero name, so the
			// requested level does not change which model is made.
			gameObject = GetHeroGameObject( HeroGameResourceManager.Instance.HeroName );
		}
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		BoardPiece piece = gameObject.GetComponent<BoardPiece>();
		piece.Type = BoardPiece.BaseType.Hero;
		piece.Level = level;
		return gameObject;
	}

	public GameObject GetFriendPiece( string friendName )
	{
		GameObject gameObject = ObjectPool.GetObject(kHeroStringId);
		// A "Shadoe" friend is built with the hero-object variant unless the player is already
		// playing Shadoe. Every other friend, and Shadoe when the player is Shadoe, uses the
		// friend-object variant.
		if( friendName == "Shadoe" && HeroGameResourceManager.Instance.HeroName != "Shadoe" )
		{
			if( gameObject == null )
			{
				gameObject = GetHeroGameObject( friendName );
			}
		}
		else
		{
			if( gameObject == null )
			{
				gameObject = GetFriendGameObject( friendName );
			}
		}

		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		BoardPiece piece = gameObject.GetComponent<BoardPiece>();
		piece.Type = BoardPiece.BaseType.Hero;
		// Friends are set to level 2, which keeps them apart from the level-1 player hero that
		// DestroyPiece warns about.
		piece.Level = 2;
		return gameObject;
	}

	public override SinglePieceHelp GetPieceHelp(BoardPiece Piece)
	{
		HeroPieceScript heroScript = Piece.GetComponent<HeroPieceScript>();
		string heroName = heroScript.HeroName;

		SinglePieceHelp pieceHelp = PieceHelpList[0];
		// Resolves the name to a HeroData entry and picks that hero's help. An entry matching no
		// case keeps entry 0, the same entry Blayde uses.
		switch( HeroData.Instance.GetEntryFromHeroName( heroName ) )
		{
			case HeroData.GameHeroes.Blayde:
				pieceHelp = PieceHelpList[0];
				break;
			case HeroData.GameHeroes.Ivee:
				pieceHelp = PieceHelpList[1];
				break;
			case HeroData.GameHeroes.Burnie:
				pieceHelp = PieceHelpList[3];
				break;
			case HeroData.GameHeroes.Quiva:
				pieceHelp = PieceHelpList[4];
				break;
			case HeroData.GameHeroes.Shadoe:
				pieceHelp = PieceHelpList[5];
				break;
			case HeroData.GameHeroes.Entaeyce:
				pieceHelp = PieceHelpList[6];
				break;
			case HeroData.GameHeroes.BearSark:
				pieceHelp = PieceHelpList[7];
				break;
			case HeroData.GameHeroes.Summer:
				pieceHelp = PieceHelpList[8];
				break;
			case HeroData.GameHeroes.Skrull:
				pieceHelp = PieceHelpList[9];
				break;
			case HeroData.GameHeroes.Sparklez:
				pieceHelp = PieceHelpList[10];
				break;
		}
		return pieceHelp;
	}

	private GameObject GetHeroGameObject( string heroName )
	{
		// Both builders follow the same steps. They fetch the asset object by name, create the
		// piece from it, then record the name and asset on HeroPieceScript so DestroyPiece and
		// GetPieceHelp can find them later.
		GameObject heroAssetGameObject = HeroGameResourceManager.Instance.GetHeroGameAsset( heroName );
		HeroGameAsset heroGameAsset = heroAssetGameObject.GetComponent<HeroGameAsset>();

		GameObject heroGameObject = heroGameAsset.GetNewHeroObject();
		HeroPieceScript heroPieceScript = heroGameObject.GetComponent<HeroPieceScript>();
		heroPieceScript.HeroName = heroName;
		heroPieceScript.HeroAsset = heroGameAsset;
		return heroGameObject;
	}

	private GameObject GetFriendGameObject( string friendName )
	{
		GameObject friendAssetGameObject = HeroGameResourceManager.Instance.GetHeroGameAsset( friendName );
		HeroGameAsset friendGameAsset = friendAssetGameObject.GetComponent<HeroGameAsset>();

		GameObject friendGameObject = friendGameAsset.GetNewFriendObject();
		HeroPieceScript heroPieceScript = friendGameObject.GetComponent<HeroPieceScript>();
		heroPieceScript.HeroName = friendName;
		heroPieceScript.HeroAsset = friendGameAsset;
		return friendGameObject;
	}
}
