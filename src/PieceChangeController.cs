/*
 * Decides what happens when a hero is swiped onto another piece, through a single board-wide
 * instance. CanPiecesBeChanged reports whether a hero can change a monster. CheckPiecesForChange
 * either spends the matching loot item or returns a replacement object: a rock, a tree, a plain
 * orc or a bone pile. CheckHeroEnterStructure lets a hero enter a village or dungeon when neither
 * piece has acted yet, and marks both as used. PieceChangeItem describes one change for
 * subscribers of pieceChangedEvent.
 */
using UnityEngine;

/// <summary>
/// Record of one change: the type and level of the piece before it, the piece it ended as, and its
/// cell.
/// </summary>
public class PieceChangeItem
{
	public PieceChangeItem(BoardPiece.BaseType sourceType, int sourceLevel, BoardPiece endPiece, GridCell cell)
	{
		SourceType = sourceType;
		SourceLevel = sourceLevel;
		EndPiece = endPiece;
		Cell = cell;
	}

	public BoardPiece.BaseType SourceType;
	public int SourceLevel;
	public BoardPiece EndPiece;
	public GridCell Cell;
}

public class PieceChangeController : MonoBehaviour {

	public delegate void PiecesChangeDelegate(PieceChangeItem Item);

	/// <summary>
	/// Fired only through RaisePiecesChange, which skips the call when no handler is attached.
	/// </summary>
	public event PiecesChangeDelegate pieceChangedEvent;

    public static PieceChangeController Instance
	{
		get;
		private set;
	}

	void Awake()
	{
		// A duplicate instance destroys its object and leaves Instance as it is.
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

    /// <summary>
    /// True when a hero meets a monster whose CanBeChanged is true, or any monster when
    /// GameConfig.ConsumeMonsters is false. Empty cells and other pairings give false.
    /// </summary>
    public bool CanPiecesBeChanged(GridCell sourceCell, GridCell targetCell)
    {
        if (sourceCell.Piece == null || targetCell.Piece == null)
            return false;

        if (sourceCell.Piece.Type == BoardPiece.BaseType.Hero && targetCell.Piece.Type == BoardPiece.BaseType.Monster)
        {
            MonsterPieceScript monsterPiece = targetCell.Piece.gameObject.GetComponent<MonsterPieceScript>();
            
            if (monsterPiece.CanBeChanged())
            {
                return true;            
            }
        }
        
        if (GameConfig.Instance.ConsumeMonsters == false && sourceCell.Piece.Type == BoardPiece.BaseType.Hero && targetCell.Piece.Type == BoardPiece.BaseType.Monster)
        {
            return true;            
        }


        return false;
    }


	public bool CheckHeroEnterStructure(GridCell sourceCell, GridCell targetCell)
	{
		if (sourceCell.Piece == null || targetCell.Piece == null)
			return false;
		
		// Entry needs a hero moving onto an enterable village with both SwipeAtionsMade counters
		// at zero. Both counters go up, so a repeat call with either piece fails this check.
		if (sourceCell.Piece.Type == BoardPiece.BaseType.Hero && targetCell.Piece.Type == BoardPiece.BaseType.Village && PieceHelpers.CanEnter(targetCell.Piece)  && sourceCell.Piece.SwipeAtionsMade == 0 && targetCell.Piece.SwipeAtionsMade == 0)
		{
			GameEventsManager.Instance.ThisSwipeEvents.Add(GameEventsManager.eSwipeEvents.EnterBuilding);
			HeroPieceScript heroScript = sourceCell.Piece.GetComponent<HeroPieceScript>();
			heroScript.EnteringStructure(targetCell.Piece);
			sourceCell.Piece.SwipeAtionsMade += 1;
			targetCell.Piece.SwipeAtionsMade += 1;
			
			PuzzleGameBoard.Instance.RaiseHeroTriedToEnterStructure(sourceCell.Piece, targetCell.Piece);
			
			return true;
		}

		// Dungeons use the same checks, event and counter bookkeeping as villages.
		if (sourceCell.Piece.Type == BoardPiece.BaseType.Hero && targetCell.Piece.Type == BoardPiece.BaseType.Dungeon && PieceHelpers.CanEnter(targetCell.Piece) && sourceCell.Piece.SwipeAtionsMade == 0 && targetCell.Piece.SwipeAtionsMade == 0)
		{
			HeroPieceScript heroScript = sourceCell.Piece.GetComponent<HeroPieceScript>();
			GameEventsManager.Instance.ThisSwipeEvents.Add(GameEventsManager.eSwipeEvents.EnterBuilding);
			heroScript.EnteringStructure(targetCell.Piece);
			sourceCell.Piece.SwipeAtionsMade += 1;
			targetCell.Piece.SwipeAtionsMade += 1;
			
			PuzzleGameBoard.Instance.RaiseHeroTriedToEnterStructure(sourceCell.Piece, targetCell.Piece);
			
			return true;
		}


		return false;
	}

    /// <summary>
    /// Returns the object that should replace the monster, or null when nothing changes. Null comes
    /// from an empty cell, a hero that cannot attack, another monster type, or an owned loot item,
    /// which is activated at the target cell instead. For example, a stone giant without "loot_13"
    /// yields a level-1 rock.
    /// </summary>
    public GameObject CheckPiecesForChange(GridCell sourceCell, GridCell targetCell)
    {
        if (sourceCell.Piece == null || targetCell.Piece == null)
            return null;

		MonsterPieceScript monsterPiece;
		GameObject newMonsterObj;

		if (sourceCell.Piece.Type == BoardPiece.BaseType.Hero && targetCell.Piece.Type == BoardPiece.BaseType.Monster && PieceHelpers.CanAttack(sourceCell.Piece))
        {
			monsterPiece = targetCell.Piece.gameObject.GetComponent<MonsterPieceScript>();

			if (monsterPiece.MonsterType == MonsterPieceScript.BaseType.StoneGiant)
			{				
				if (LootData.Instance.HasLootItem("loot_13"))
				{
					EffectsController.Instance.PlayContainerEffectOverCell("BigChoppa", targetCell);
					LootData.Instance.LootItemActivated("loot_13", targetCell.column, targetCell.row);
					return null;
				}
				else
				{
					newMonsterObj = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Rock, 1);			
					return newMonsterObj;
				}
			}

			if (monsterPiece.MonsterType == MonsterPieceScript.BaseType.ForestGiant)
			{				
				if (LootData.Instance.HasLootItem("loot_04"))
				{
					EffectsController.Instance.PlayContainerEffectOverCell("BigChoppa", targetCell);
					LootData.Instance.LootItemActivated("loot_04", targetCell.column, targetCell.row);
					return null;
				}
				else
				{
					newMonsterObj = PieceTypeController.Instance.GetPiece(BoardPiece.BaseType.Tree, 1);
					return newMonsterObj;
				}
			}
			
			if (monsterPiece.MonsterType == MonsterPieceScript.BaseType.ArmoredOrc)
			{				
				if (LootData.Instance.HasLootItem("loot_03"))
				{
					EffectsController.Instance.PlayContainerEffectOverCell("BigChoppa", targetCell);
					LootData.Instance.LootItemActivated("loot_03", targetCell.column, targetCell.row);
					return null;
				}
				else
				{
					newMonsterObj = PieceTypeController.Instance.GetMonsterPiece(MonsterPieceScript.BaseType.Orc);			
					return newMonsterObj;
				}
			}
			
			if (monsterPiece.MonsterType == MonsterPieceScript.BaseType.Skeleton)
			{				
				// The skeleton's item is activated without the container effect the other three
				// play.
				if (LootData.Instance.HasLootItem("loot_07"))
				{
					LootData.Instance.LootItemActivated("loot_07", targetCell.column, targetCell.row);
					return null;
				}
				else
				{
					newMonsterObj = PieceTypeController.Instance.GetMiscPiece(MiscPieceScript.BaseType.BonePile);
					return newMonsterObj;
				}
			}
						
		}

        return null;
    }

	private void RaisePiecesChange(PieceChangeItem Item)
	{
		if (pieceChangedEvent != null)
			pieceChangedEvent(Item);
	}

}
