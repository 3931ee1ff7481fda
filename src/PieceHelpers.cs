	/*
	 * Static checks on a BoardPiece's type, level and swipe count, used to tell heroes from
	 * friends, test whether a piece can be entered, and test whether a hero can still act.
	 */
	using UnityEngine;

public class PieceHelpers 
{
	public static bool IsHero(BoardPiece piece)
	{
		if(piece.Type != BoardPiece.BaseType.Hero)
		{
			return false;
		}
		if(piece.Level != 1)
		{
			return false;
		}
		return true;
	}
	
	public static bool IsFriend(BoardPiece piece)
	{
		if(piece.Type != BoardPiece.BaseType.Hero)
		{
			return false;
		}
		if(piece.Level != 2)
		{
			return false;
		}
		return true;
	}
	
	public static bool CanEnter(BoardPiece piece)
	{
		if(piece.Type == BoardPiece.BaseType.Dungeon)
		{
			TowerPieceScript dungeonPiece = piece.GetComponent<TowerPieceScript>();
			return dungeonPiece.HeroCanEnter;
		}
		if(piece.Type == BoardPiece.BaseType.Village)
		{
			VillagePieceScript villagePiece = piece.GetComponent<VillagePieceScript>();
			return villagePiece.HeroCanEnter;
		}
		return false;
	}

	public static bool CanAttack(BoardPiece piece)
	{
		// A Single piece may act until it has made one swipe action, and a Double piece until it
		// has made two. Any other AttackLevel returns false.
		if(piece.AttackLevel == BoardPiece.ActionLevelTypes.Single)
		{
			if(piece.SwipeAtionsMade < 1)
			{
				return true;
			}
		}
		else if(piece.AttackLevel == BoardPiece.ActionLevelTypes.Double)
		{
			if(piece.SwipeAtionsMade < 2)
			{
				return true;
			}
		}
		return false;
	}
}
