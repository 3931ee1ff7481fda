/*
 * Decides whether two board pieces may combine and builds the resulting piece. Start fills two
 * rule tables of PieceCombineItem entries, a consume list and a merge list, partly depending on
 * GameConfig flags. CanBeCombined and GetCombinedPiece then check the same sources in the same
 * order: consume entries, merge entries, the built-in dungeon-with-dungeon rule, then
 * village-with-village. GetCombinedPiece obtains the new piece from PieceTypeController and
 * reports the outcome through one of three events. The class is a scene singleton reached through
 * Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceCombineController : MonoBehaviour 
{
	public static PieceCombineController Instance { get; private set; }
	
	/// <summary>
	/// sub1 and sub2 receive the two source pieces' levels, and cell receives the second piece's
	/// grid cell.
	/// </summary>
	public delegate void PiecesCombinedDelegate(int sub1, int sub2, BoardPiece endPiece, GridCell cell);
	public event PiecesCombinedDelegate piecesCombinedEvent;
	
	public delegate void PiecesMergedDelegate(int sub1, int sub2, BoardPiece Piece, GridCell cell);
	public event PiecesMergedDelegate piecesMergedEvent;	

	/// <summary>
	/// Raised in place of piecesCombinedEvent when a consume rule produces a Hero, with the first
	/// piece as source and the second as destination.
	/// </summary>
	public delegate void PiecesConsumedDelegate(BoardPiece sourcePiece, BoardPiece destPiece);
	public event PiecesConsumedDelegate pieceConsumedEvent;	

	public AudioClip MaxTowerMergeSound;	
	
	/// <summary>
	/// Entries are searched front to back and the first match wins, so the order of the Add calls
	/// in Start decides which rule applies when several could.
	/// </summary>
	List<PieceCombineItem> ConsumeList = new List<PieceCombineItem>();
	List<PieceCombineItem> MergeList = new List<PieceCombineItem>();	
	
	void Awake () 
	{
		// A second instance destroys its own GameObject and leaves Instance pointing at the
		// existing one.
		if(Instance != null && Instance != this)
		{
			Destroy (this.gameObject);
			return;
		}
		Instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The GameConfig flags are read once here, so changing ConsumeMonsters or ConsumeDungeons
		// later does not alter the table. Until Start has run, both lists are empty and only the
		// built-in dungeon and village rules can match.
		if(GameConfig.Instance.ConsumeMonsters)
		{
			// Each rule is added twice with its sources swapped, because matching compares the
			// second piece with Source1 and the first with Source2, never both orders. A hero of
			// level 1 or 2 that takes a monster keeps its own type and level.
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Monster,0,BoardPiece.BaseType.Hero,1));
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Monster,0,BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Hero,1));
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Monster,0,BoardPiece.BaseType.Hero,2));
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Monster,0,BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,2));
		}
		
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Treasure,0,BoardPiece.BaseType.Hero,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Treasure,0,BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Hero,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Treasure,0,BoardPiece.BaseType.Hero,2));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Treasure,0,BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,2));		
		
		if(GameConfig.Instance.ConsumeDungeons)
		{
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Dungeon,0,BoardPiece.BaseType.Hero,1));
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Dungeon,0,BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Hero,1));
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Dungeon,0,BoardPiece.BaseType.Hero,2));
			ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Dungeon,0,BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,2));			
		}

		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Scroll,0,BoardPiece.BaseType.Hero,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Scroll,0,BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Hero,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Scroll,0,BoardPiece.BaseType.Hero,2));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Scroll,0,BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,2));

		// The tree and rock entries, listed with levels 0 and 5, produce a level 1 village or a
		// level 1 dungeon.
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Tree,0,BoardPiece.BaseType.Tree,5,BoardPiece.BaseType.Village,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Tree,5,BoardPiece.BaseType.Tree,0,BoardPiece.BaseType.Village,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Rock,0,BoardPiece.BaseType.Rock,5,BoardPiece.BaseType.Dungeon,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Rock,5,BoardPiece.BaseType.Rock,0,BoardPiece.BaseType.Dungeon,1));		
	
		// The result level of a merge comes from GetMergeMax, not from the entry's CombineLevel.
		MergeList.Add(new PieceCombineItem(BoardPiece.BaseType.Tree,0,BoardPiece.BaseType.Tree,0,BoardPiece.BaseType.Tree,1));
		MergeList.Add(new PieceCombineItem(BoardPiece.BaseType.Rock,0,BoardPiece.BaseType.Rock,0,BoardPiece.BaseType.Rock,1));
		
		// Any pairing of a level 1 hero with a level 2 hero yields level 1, and two level 2 heroes
		// yield level 2. Two level 1 heroes have no entry.
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,1,BoardPiece.BaseType.Hero,1));
		ConsumeList.Add(new PieceCombineItem(BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,2,BoardPiece.BaseType.Hero,2));
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public bool CanBeCombined(BoardPiece piece1, BoardPiece piece2)
	{
		// Rejections come first: a missing piece, a piece flagged NoMatchThisFrame, a monster
		// whose CanBeChanged is true, or a hero that PieceHelpers.CanAttack says has used up its
		// swipe actions.
		if(piece1 == null|| piece2 == null)
		{
			return false;
		}

		if(piece1.NoMatchThisFrame || piece2.NoMatchThisFrame)
		{
			return false;
		}

		if(piece1.Type == BoardPiece.BaseType.Monster)
		{
			MonsterPieceScript monster = piece1.gameObject.GetComponent<MonsterPieceScript>();
			if(monster.CanBeChanged())
			{
			    return false;	
			}
		}

		if(piece2.Type == BoardPiece.BaseType.Monster)
		{
			MonsterPieceScript monster = piece2.gameObject.GetComponent<MonsterPieceScript>();
			if(monster.CanBeChanged())
			{
			    return false;	
			}
		}
		
		if(piece1.Type == BoardPiece.BaseType.Hero)  	
		{
			if(!PieceHelpers.CanAttack(piece1))
			{
				return false;
			}
		}

		if(piece2.Type == BoardPiece.BaseType.Hero)  	
		{
			if(!PieceHelpers.CanAttack(piece2))
			{
				return false;
			}
		}

		// piece2 is matched against Source1 and piece1 against Source2, the same pairing
		// GetCombinedPiece uses, so both methods settle on the same entry.
		foreach(PieceCombineItem item in ConsumeList)
		{
		 	if(piece2.IsEqual(item.Source1Type,item.Source1Level) && piece1.IsEqual(item.Source2Type,item.Source2Level))
		 	{
		 	  	return true;	
		 	}
		}

		foreach(PieceCombineItem item in MergeList)
		{
		 	if(piece2.IsEqual(item.Source1Type,item.Source1Level) && piece1.IsEqual(item.Source2Type,item.Source2Level))
		 	{
		 	  	return true;	
		 	}
		}
		
		// Two dungeons combine only if neither has made a swipe action and either both are below
		// BiggestTowerSize, or both are exactly at it and D10MatchD10 is set. Any other dungeon
		// pair returns false here and never reaches the village check.
		if(piece1.Type == BoardPiece.BaseType.Dungeon && piece2.Type == BoardPiece.BaseType.Dungeon)
		{
			if(piece1.SwipeAtionsMade == 0 && piece2.SwipeAtionsMade == 0)
			{	
				if(piece1.Level < GameConfig.Instance.BiggestTowerSize && piece2.Level < GameConfig.Instance.BiggestTowerSize)
				{
					return true;
				}
				else if(piece1.Level == GameConfig.Instance.BiggestTowerSize && piece2.Level == GameConfig.Instance.BiggestTowerSize)
				{
					return GameConfig.Instance.D10MatchD10;
				}
			}
			return false;
		}
		
		// Villages follow the same swipe rule. Below VillageSingleMatchMax any pair matches;
		// otherwise two villages match only when CanMatchSameVillageMax is set and their levels
		// are equal.
		if(piece1.Type == BoardPiece.BaseType.Village && piece2.Type == BoardPiece.BaseType.Village)
		{
			if(piece1.SwipeAtionsMade == 0 && piece2.SwipeAtionsMade == 0)
			{	
				if(piece1.Level < GameConfig.Instance.VillageSingleMatchMax && piece2.Level < GameConfig.Instance.VillageSingleMatchMax)
				{
		        	return true;
				}
				else if(GameConfig.Instance.CanMatchSameVillageMax && piece1.Level == piece2.Level)
				{
					return true;
				}
			}
		}	
		
		return false;
	}

	/// <summary>
	/// Returns the new piece, or null when no rule matches. It repeats only the type and level
	/// matching; the null, frame, monster, hero and swipe checks exist only in CanBeCombined.
	/// </summary>
	public GameObject GetCombinedPiece(BoardPiece piece1, BoardPiece piece2)
	{
		foreach(PieceCombineItem item in ConsumeList)
		{
		 	if(piece2.IsEqual(item.Source1Type,item.Source1Level) && piece1.IsEqual(item.Source2Type,item.Source2Level))
		 	{
			   	GameObject newPiece = PieceTypeController.Instance.GetPiece(item.CombineType, item.CombineLevel);
			    BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
				
				// A consume rule that yields a hero raises pieceConsumedEvent. Any other result,
				// such as a village from trees, raises piecesCombinedEvent with the new piece and
				// piece2's cell.
				if(boardPiece.Type ==  BoardPiece.BaseType.Hero)
				{
					RaisePieceConsumedEvent(piece1,piece2);
				}
				else
				{
					RaisePiecesCombinedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);					
				}
			    return newPiece;	
		 	}
		}

		foreach(PieceCombineItem item in MergeList)
		{
		 	if(piece2.IsEqual(item.Source1Type,item.Source1Level) && piece1.IsEqual(item.Source2Type,item.Source2Level))
		 	{
				// For example, levels 2 and 3 give 5 for a non-incremental type, or 4 when the
				// container for piece1's type has IncrementOnMatch set.
				int mergeMax = GetMergeMax(piece1.Type,piece1.Level,piece2.Level);
			   	GameObject newPiece = PieceTypeController.Instance.GetPiece(item.CombineType, mergeMax);
			    BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
				RaisePiecesMergedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);					
			    return newPiece;	
		 	}
		}
		
		
		
		if(piece1.Type == BoardPiece.BaseType.Dungeon && piece2.Type == BoardPiece.BaseType.Dungeon)
		{
			if(piece1.Level < GameConfig.Instance.BiggestTowerSize && piece2.Level < GameConfig.Instance.BiggestTowerSize)
			{
				// Levels add and are capped at BiggestTowerSize. With a maximum of 10, levels 6
				// and 7 give 13, so a level 10 piece is made; levels 3 and 4 give level 7.
				int newSub = piece1.Level + piece2.Level;
				if(newSub > GameConfig.Instance.BiggestTowerSize)
				{
					GameObject newPiece = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Dungeon, GameConfig.Instance.BiggestTowerSize);
					BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
					RaisePiecesMergedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);					
					return newPiece;				
				}
				else
				{
					GameObject newPiece = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Dungeon, newSub);
					BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
					RaisePiecesMergedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);
					return newPiece;
				}
			}
			if(piece1.Level == GameConfig.Instance.BiggestTowerSize && piece2.Level == GameConfig.Instance.BiggestTowerSize)
			{
				if(GameConfig.Instance.D10MatchD10)
				{
					// Enterability is read from both towers before it is cleared on them, then
					// carried to the new maximum tower if either tower could be entered. This
					// branch plays MaxTowerMergeSound and raises no event.
					TowerPieceScript piece1Tower = piece1.gameObject.GetComponent<TowerPieceScript>();
					TowerPieceScript piece2Tower = piece2.gameObject.GetComponent<TowerPieceScript>();
					bool heroWasEntering = piece1Tower.HeroCanEnter || piece2Tower.HeroCanEnter;
					QuestActionController.Instance.SetTowerEnterable(piece1Tower, false);
					QuestActionController.Instance.SetTowerEnterable(piece2Tower, false);
					
					GameObject newPiece = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Dungeon, GameConfig.Instance.BiggestTowerSize);
					TowerPieceScript boardPiece = newPiece.GetComponent<TowerPieceScript>();
					if(heroWasEntering)
					{
						QuestActionController.Instance.SetTowerEnterable(boardPiece, true);
					}
					SoundManager.Instance.PlaySound(MaxTowerMergeSound);
					return newPiece;
				}
			}			
		}
		
		if(piece1.Type == BoardPiece.BaseType.Village && piece2.Type == BoardPiece.BaseType.Village)
		{
			// Same capped sum as for dungeons, with VillageSingleMatchMax as the cap.
			if(piece1.Level < GameConfig.Instance.VillageSingleMatchMax && piece2.Level < GameConfig.Instance.VillageSingleMatchMax)
			{
				int newSub = piece1.Level + piece2.Level;
				if(newSub > GameConfig.Instance.VillageSingleMatchMax)
				{
					GameObject newPiece = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Village, GameConfig.Instance.VillageSingleMatchMax);
					BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
					RaisePiecesMergedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);					
					return newPiece;				
				}
				else
				{
					GameObject newPiece = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Village, newSub);
					BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
					RaisePiecesMergedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);
					return newPiece;
				}
			}
			// Reached only when the two villages are not both below VillageSingleMatchMax. Equal
			// levels are summed with no cap, so two level 5 villages give level 10.
			if(GameConfig.Instance.CanMatchSameVillageMax && piece1.Level == piece2.Level)
			{
				GameObject newPiece = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Village, piece1.Level + piece2.Level);
				BoardPiece boardPiece = newPiece.GetComponent<BoardPiece>();
				RaisePiecesMergedEvent(piece1.Level, piece2.Level, boardPiece, piece2.Cell);
				return newPiece;				
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the sum of the two levels, or the larger level plus one when the type's container
	/// has IncrementOnMatch set.
	/// </summary>
	int GetMergeMax(BoardPiece.BaseType Type, int piece1, int piece2)
	{
		int mergeMax = piece1 + piece2;
		if(PieceTypeController.Instance.IsIncrementalType(Type))
		{
			mergeMax = Mathf.Max(piece1, piece2) + 1;
		}
		return mergeMax;
	}
	
	
	/// <summary>
	/// Each Raise method checks for null first, because an event with no subscribers is null and
	/// invoking it would throw.
	/// </summary>
	void RaisePiecesCombinedEvent(int sub1, int sub2, BoardPiece endPiece, GridCell cell)
	{
		if(piecesCombinedEvent != null)
		{
			piecesCombinedEvent(sub1, sub2, endPiece, cell);
		}
	}
		
	void RaisePiecesMergedEvent(int sub1, int sub2, BoardPiece Piece, GridCell cell)
	{
		if(piecesMergedEvent != null)
		{
			piecesMergedEvent(sub1, sub2, Piece, cell);
		}
	}
	
	void RaisePieceConsumedEvent(BoardPiece sourcePiece, BoardPiece destPiece)
	{
		if(pieceConsumedEvent != null)
		{
			pieceConsumedEvent(sourcePiece, destPiece);
		}		
	}
}
