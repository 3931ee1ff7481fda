/*
 * Creates and recycles monster pieces, with one ObjectPool key per monster kind. GetMonsterString
 * turns a MonsterPieceScript.BaseType into that key, so GetMonster and DestroyPiece agree on where
 * a monster is stored, and GetMonsterType maps the same strings back. On a pool miss,
 * GetNewMonster instantiates the prefab field matching the kind. A static Instance exposes one
 * shared container. InitPool must run before GetMonster or DestroyPiece because it fetches the
 * pool, and the level-based GetPiece and GetBasePiece only log and return null.
 */
using UnityEngine;

public class MonsterTypeContainer : PieceTypeContainer
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static MonsterTypeContainer Instance { get; private set; }

	public GameObject DragonPrefab;
	public GameObject GoblinPrefab;
	public GameObject OrcPrefab;
	public GameObject ArmoredOrcPrefab;
	public GameObject SkeletonPrefab;
	public GameObject SlimePrefab;
	public GameObject StoneGiantPrefab;
	public GameObject ForestGiantPrefab;
	public GameObject UndeadMagePrefab;
	
	/// <summary>
	/// Assigned in InitPool, which builds no monsters up front, so the pool fills only as
	/// DestroyPiece returns pieces.
	/// </summary>
	private ObjectPool ObjectPool;
	
	private void Awake()
	{
		// if there's already an instance and it's not this, destroy this
		if( Instance != null && Instance != this )
		{
			Destroy( gameObject );
			return;
		}
			
		// set the instance to this
		Instance = this;
	}

	public override void InitPool(int count)
	{
		ObjectPool = GetComponent<ObjectPool>();
	}

	public override void DestroyPiece(BoardPiece Piece)
	{
		MonsterPieceScript monsterScript = Piece.gameObject.GetComponent<MonsterPieceScript>();
		// The key comes from the piece's own MonsterType. For example, a Goblin goes back under
		// "Goblin", where GetMonster(Goblin) looks for it next.
		string pieceType = GetMonsterString( monsterScript.MonsterType );
		ObjectPool.ReturnObject(Piece.gameObject, pieceType);
	}

	public override SinglePieceHelp GetPieceHelp(BoardPiece Piece)
	{
		MonsterPieceScript monsterScript = Piece.gameObject.GetComponent<MonsterPieceScript>();
		SinglePieceHelp pieceHelp = PieceHelpList[0];
		switch( monsterScript.MonsterType )
		{
			// Monster and Orc share help entry 0, and each other kind has its own entry from 1 to
			// 8. An unmatched kind logs and keeps entry 0.
			case MonsterPieceScript.BaseType.Monster:
				pieceHelp = PieceHelpList[0];
				break;
			case MonsterPieceScript.BaseType.Orc:
				pieceHelp = PieceHelpList[0];
				break;
			case MonsterPieceScript.BaseType.ArmoredOrc:
				pieceHelp = PieceHelpList[1];
				break;
			case MonsterPieceScript.BaseType.Dragon:
				pieceHelp = PieceHelpList[2];
				break;
			case MonsterPieceScript.BaseType.StoneGiant:
				pieceHelp = PieceHelpList[3];
				break;
			case MonsterPieceScript.BaseType.ForestGiant:
				pieceHelp = PieceHelpList[4];
				break;
			case MonsterPieceScript.BaseType.Slime:
				pieceHelp = PieceHelpList[5];
				break;
			case MonsterPieceScript.BaseType.Goblin:
				pieceHelp = PieceHelpList[6];
				break;
			case MonsterPieceScript.BaseType.Skeleton:
				pieceHelp = PieceHelpList[7];
				break;
			case MonsterPieceScript.BaseType.UndeadMage:
				pieceHelp = PieceHelpList[8];
				break;
			default:
				Debug.LogError("There was no help for " + monsterScript.MonsterType );
				break;
		}
		return pieceHelp;
	}

	public override GameObject GetBasePiece()
	{
		Debug.LogError("I don't think this is used anymore??");
		return null;
	}

	public override GameObject GetPiece(int level)
	{
		// Level is ignored; this forwards to GetBasePiece, so the result is null.
		return GetBasePiece();
	}

	public GameObject GetMonster( MonsterPieceScript.BaseType monsterType )
	{
		string pieceType = GetMonsterString( monsterType );
		// A pooled object is reused before anything new is instantiated. Either way the object is
		// activated and its local position zeroed before it is returned.
		GameObject gameObject = ObjectPool.GetObject(pieceType);
		if( gameObject == null )
		{
			gameObject = GetNewMonster( monsterType );
		}
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3();
		return gameObject;
	}

	private GameObject GetNewMonster( MonsterPieceScript.BaseType monsterType )
	{
		GameObject gameObject = null;
		switch( monsterType )
		{
			// The plain Monster kind uses PiecePrefab from the base container rather than one of
			// the prefab fields above.
			case MonsterPieceScript.BaseType.Monster:
				gameObject = GameObject.Instantiate(PiecePrefab);
				break;
			case MonsterPieceScript.BaseType.Orc:
				gameObject = GameObject.Instantiate(OrcPrefab);
				break;
			case MonsterPieceScript.BaseType.ArmoredOrc:
				gameObject = GameObject.Instantiate(ArmoredOrcPrefab);
				break;
			case MonsterPieceScript.BaseType.Dragon:
				gameObject = GameObject.Instantiate(DragonPrefab);
				break;
			case MonsterPieceScript.BaseType.StoneGiant:
				gameObject = GameObject.Instantiate(StoneGiantPrefab);
				break;
			case MonsterPieceScript.BaseType.ForestGiant:
				gameObject = GameObject.Instantiate(ForestGiantPrefab);
				break;
			case MonsterPieceScript.BaseType.Slime:
				gameObject = GameObject.Instantiate(SlimePrefab);
				break;
			case MonsterPieceScript.BaseType.Goblin:
				gameObject = GameObject.Instantiate(GoblinPrefab);
				break;
			case MonsterPieceScript.BaseType.Skeleton:
				gameObject = GameObject.Instantiate(SkeletonPrefab);
				break;
			case MonsterPieceScript.BaseType.UndeadMage:
				gameObject = GameObject.Instantiate(UndeadMagePrefab);
				break;
			default:
				// For an unmatched kind the result stays null.
				Debug.LogError("There was no piece prefab for " + monsterType );
				break;
		}
		return gameObject;
	}
	
	/// <summary>
	/// The returned strings serve both as pool keys and as the names GetMonsterType accepts, so
	/// both switches must change together. An unmatched type yields "NotKnown".
	/// </summary>
	public static string GetMonsterString( MonsterPieceScript.BaseType type )
	{
		string ret = "NotKnown";
		switch( type )
		{
			case MonsterPieceScript.BaseType.Monster:
				ret = "Monster";
				break;
			case MonsterPieceScript.BaseType.Orc:
				ret = "Orc";
				break;
			case MonsterPieceScript.BaseType.ArmoredOrc:
				ret = "ArmoredOrc";
				break;
			case MonsterPieceScript.BaseType.Dragon:
				ret = "Dragon";
				break;
			case MonsterPieceScript.BaseType.StoneGiant:
				ret = "StoneGiant";
				break;
			case MonsterPieceScript.BaseType.ForestGiant:
				ret = "ForestGiant";
				break;
			case MonsterPieceScript.BaseType.Slime:
				ret = "Slime";
				break;
			case MonsterPieceScript.BaseType.Goblin:
				ret = "Goblin";
				break;
			case MonsterPieceScript.BaseType.Skeleton:
				ret = "Skeleton";
				break;
			case MonsterPieceScript.BaseType.UndeadMage:
				ret = "UndeadMage";
				break;
			default:
				break;
		}
		return ret;
	}
	
	/// <summary>
	/// Reverses GetMonsterString. Matching is exact and case-sensitive, and any unrecognised
	/// string, including "NotKnown", yields Monster.
	/// </summary>
	public static MonsterPieceScript.BaseType GetMonsterType( string typeString )
	{
		MonsterPieceScript.BaseType ret = MonsterPieceScript.BaseType.Monster;
		switch( typeString )
		{
			case "Monster":
				ret = MonsterPieceScript.BaseType.Monster;
				break;
			case "Orc":
				ret = MonsterPieceScript.BaseType.Orc;
				break;
			case "ArmoredOrc":
				ret = MonsterPieceScript.BaseType.ArmoredOrc;
				break;
			case "Dragon":
				ret = MonsterPieceScript.BaseType.Dragon;
				break;
			case "StoneGiant":
				ret = MonsterPieceScript.BaseType.StoneGiant;
				break;
			case "ForestGiant":
				ret = MonsterPieceScript.BaseType.ForestGiant;
				break;
			case "Slime":
				ret = MonsterPieceScript.BaseType.Slime;
				break;
			case "Goblin":
				ret = MonsterPieceScript.BaseType.Goblin;
				break;
			case "Skeleton":
				ret = MonsterPieceScript.BaseType.Skeleton;
				break;
			case "UndeadMage":
				ret = MonsterPieceScript.BaseType.UndeadMage;
				break;
			default:
				break;
		}
		return ret;
	}
}
