/*
 * Carries out the board effects of a swipe between two grid cells: moving, attacking, collecting,
 * combining and changing pieces. Most facing comes from PuzzleBoardController.Instance's
 * SwipeDirection and SwipeOppositeDirection, so these helpers are meant to run while a swipe is
 * being resolved. CanCellsBeCombined first asks PieceCombineController whether the pair may
 * combine. ShiftAndCombineCells then tries the handlers in a fixed order and returns the first
 * result other than NoResult. CheckChangeCells works the same way for structure entry and monster
 * changes through PieceChangeController. Moves keep one order: RemovePieceFromCell on the old
 * cell, then SetPieceToCell or WalkToCell to the new one.
 */
using UnityEngine;
using System;

public class GameBoardHelpers 
{
	/// <summary>
	/// Moves the piece in startCell to endCell, and startCell must hold a piece. The piece leaves
	/// its old cell before it walks, and is then set on endCell.
	/// </summary>
	public static void MovePieceToCell(GridCell startCell, GridCell endCell, GameDefines.Direction moveDirection)
	{
		BoardPiece piece = startCell.Piece;
		piece.FaceDirection(moveDirection);
		
		piece.RemovePieceFromCell();
		piece.WalkToCell(endCell);
		
		piece.SetPieceToCell(endCell);
	}

	/// <summary>
	/// Attacks in moveDirection. When endCell is another cell, the piece moves there and attacks
	/// into it. When endCell is startCell, it only plays the attack animation in place. In both
	/// cases SwipeAtionsMade rises by exactly one.
	/// </summary>
	public static void AttackPieceToCell(GridCell startCell, GridCell endCell, GameDefines.Direction moveDirection)
	{
		BoardPiece piece = startCell.Piece;
		piece.FaceDirection(moveDirection);
		
		if (endCell != startCell)
		{
			piece.RemovePieceFromCell();
			piece.SetPieceToCell(endCell);
			piece.AttackToCell(endCell);
		}
		else
		{
			piece.AttackAnimate();
		}
		
		piece.SwipeAtionsMade++;
	}

	/// <summary>
	/// Attacks without leaving startCell: the piece turns, animates and counts one swipe action.
	/// </summary>
	public static void PiecePassiveAttack(GridCell startCell, GameDefines.Direction attackDirection)
	{
		BoardPiece piece = startCell.Piece;
		piece.FaceDirection(attackDirection);
		piece.AttackAnimate();
		piece.SwipeAtionsMade++;
	}
	
	/// <summary>
	/// Shifts the piece in startCell into an empty endCell. Returns false and leaves the piece
	/// where it is when it is anchored. Throws UnityException when startCell is empty or endCell is
	/// occupied.
	/// </summary>
	public static bool ShiftOneCell(GridCell startCell, GridCell endCell)
	{
		BoardPiece piece = startCell.Piece;
		if (piece == null)
		{
			throw new UnityException("Tried to shift a gem that is null");
		}
		
		if (endCell.Piece != null)
		{
			throw new UnityException("Tried to drop a gem to a cell with a gem");
		}

		if (piece.IsAnchored)
		{
			Debug.Log("This one is solid!");
			return false;
		}
		
		// Uses the controller's current SwipeDirection, not a direction passed in by the caller.
		MovePieceToCell(startCell, endCell, PuzzleBoardController.Instance.SwipeDirection);
		
			
		return true;
	}
	
	/// <summary>
	/// Direction matters: the result is true only when secondCell is the cell one step from
	/// firstCell in direction. Swapping the two cells therefore generally needs the opposite
	/// direction.
	/// </summary>
	public static bool AreCellsAdjacent(GridCell firstCell, GridCell secondCell, GameDefines.Direction direction)
	{
		GridCell firstNext = firstCell.GetNextCell(direction);
		return firstNext == secondCell;
	}

	/// <summary>
	/// Handles a hero striking a monster while neither piece moves, and both cells must hold
	/// pieces. The hero may be in either cell. It acts only when the monster's HitCount is at least
	/// 2 and PieceHelpers.CanAttack allows the hero. A monster with HitCount 1 therefore gives
	/// NoResult and nothing on the board changes.
	/// </summary>
	public static PuzzleGameBoard.InteractionType CanCellsInteract(GridCell sourceCell, GridCell targetCell)
	{
		BoardPiece sourcePiece = sourceCell.Piece;
		BoardPiece targetPiece = targetCell.Piece;
		
		if (sourcePiece.Type == BoardPiece.BaseType.Hero && targetPiece.Type == BoardPiece.BaseType.Monster)
		{
			MonsterPieceScript monster = targetPiece.gameObject.GetComponent<MonsterPieceScript>();
			if (monster.HitCount >= 2 && PieceHelpers.CanAttack(sourcePiece))
			{
				BoardPiece helpPiece = sourcePiece;
				BoardPiece monPiece = targetPiece;

				// The hero in the source cell faces along the swipe, and the monster faces back
				// toward it.
				helpPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
				helpPiece.AttackAnimate();
				helpPiece.SwipeAtionsMade++;
				monPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);
				monster.PlayerInteraction();
			
				HeroPieceScript heroScript = helpPiece.GetComponent<HeroPieceScript>();
				// HitCount is read here, after PlayerInteraction has already run on the monster.
				heroScript.DoAttackEffect(targetPiece, monster.HitCount);

				return PuzzleGameBoard.InteractionType.PiecesInteracted;
			}	
		}
		
		// Mirror case: the hero sits in the target cell, so the two facing directions are swapped.
		if (sourcePiece.Type == BoardPiece.BaseType.Monster && targetPiece.Type == BoardPiece.BaseType.Hero)
		{
			MonsterPieceScript monster = sourcePiece.gameObject.GetComponent<MonsterPieceScript>();
			if (monster.HitCount >= 2 && PieceHelpers.CanAttack(targetPiece))
			{
			BoardPiece helpPiece = targetPiece;
			BoardPiece monPiece = sourcePiece;

			helpPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);
			helpPiece.AttackAnimate();
			helpPiece.SwipeAtionsMade++;
			monPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			monster.PlayerInteraction();
			
			HeroPieceScript heroScript = helpPiece.GetComponent<HeroPieceScript>();
			heroScript.DoAttackEffect(sourcePiece, monster.HitCount);

			return PuzzleGameBoard.InteractionType.PiecesInteracted;
			}
		}
		
		return PuzzleGameBoard.InteractionType.NoResult;
	}
	
	/// <summary>
	/// Returns NoResult without touching the board when PieceCombineController rejects the pair.
	/// Otherwise the shift-and-combine handlers decide the outcome.
	/// </summary>
	public static PuzzleGameBoard.InteractionType CanCellsBeCombined(GridCell startCell, GridCell endCell)
	{
		BoardPiece firstPiece = startCell.Piece;
		BoardPiece secondPiece = endCell.Piece;
		
		if (!PieceCombineController.Instance.CanBeCombined(firstPiece, secondPiece))
		{
			return PuzzleGameBoard.InteractionType.NoResult;
		}

		PuzzleGameBoard.InteractionType result = ShiftAndCombineCells(startCell, endCell);
		return result;
	}

	/// <summary>
	/// Order matters: hero-monster is tried first, then friends, then treasure, then same-kind
	/// elements. A pair that none of them claims reaches ShiftAndCombineRemainingPieces, which
	/// always combines. This method therefore never returns NoResult.
	/// </summary>
	private static PuzzleGameBoard.InteractionType ShiftAndCombineCells(GridCell startCell, GridCell endCell)
	{
		PuzzleGameBoard.InteractionType interactionType = ShiftAndCombineHeroAndMonster(startCell, endCell);
		if ( interactionType != PuzzleGameBoard.InteractionType.NoResult)
		{
			return interactionType;
		}

		interactionType = ShiftAndCombineHeroAndFriend(startCell, endCell);
		if (interactionType != PuzzleGameBoard.InteractionType.NoResult)
		{
			return interactionType;
		}
		
		interactionType = ShiftAndCombineHeroAndTreasure(startCell, endCell);
		if (interactionType != PuzzleGameBoard.InteractionType.NoResult)
		{
			return interactionType;
		}

		interactionType = ShiftAndCombineElements(startCell, endCell);
		if (interactionType != PuzzleGameBoard.InteractionType.NoResult)
		{
			return interactionType;
		}

		return ShiftAndCombineRemainingPieces(startCell, endCell);
	}

	/// <summary>
	/// A hero moving onto a monster takes endCell and the monster is removed, giving HeroAttack. A
	/// monster moving onto a hero walks into the hero's cell and is removed while the hero stays,
	/// giving HeroDefend. RaiseMonsterSlayEvent always receives the hero first.
	/// </summary>
	private static PuzzleGameBoard.InteractionType ShiftAndCombineHeroAndMonster(GridCell startCell, GridCell endCell)
	{
		BoardPiece firstPiece = startCell.Piece;
		BoardPiece secondPiece = endCell.Piece;

		if (firstPiece.Type == BoardPiece.BaseType.Hero && secondPiece.Type == BoardPiece.BaseType.Monster)
		{
			firstPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			secondPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);

			// The monster is cleared from endCell before the hero is set there.
			secondPiece.RemovePieceFromCell();
			secondPiece.RemovePieceAtEnd();
			secondPiece.WalkToCell(endCell);
			secondPiece.StartSwipeAction();
			
			firstPiece.RemovePieceFromCell();
			firstPiece.SetPieceToCell(endCell);
			firstPiece.AttackToCell(endCell);
			firstPiece.SwipeAtionsMade++;

			PuzzleGameBoard.Instance.RaiseMonsterSlayEvent(firstPiece, secondPiece);
			
			return PuzzleGameBoard.InteractionType.HeroAttack;
		}
		
		if (firstPiece.Type == BoardPiece.BaseType.Monster && secondPiece.Type == BoardPiece.BaseType.Hero)
		{
			firstPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			secondPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);

			firstPiece.RemovePieceFromCell();

			firstPiece.WalkToCell(endCell);
			firstPiece.RemovePieceAtEnd();
			firstPiece.StartSwipeAction();

			secondPiece.AttackToCell(endCell);
			secondPiece.SwipeAtionsMade++;

			PuzzleGameBoard.Instance.RaiseMonsterSlayEvent(secondPiece, firstPiece);

			return PuzzleGameBoard.InteractionType.HeroDefend;
		}

		return PuzzleGameBoard.InteractionType.NoResult;
	}
	
	/// <summary>
	/// The friend-and-friend test comes first, so a pair of two friends never reaches the hero
	/// cases. In that case the moving friend walks into the other friend's cell and is removed,
	/// giving HeroDefend. A hero moving onto a friend takes its cell, giving HeroAttack. A friend
	/// moving onto a hero is absorbed while the hero stays, giving HeroDefend. The join events
	/// receive the hero first.
	/// </summary>
	private static PuzzleGameBoard.InteractionType ShiftAndCombineHeroAndFriend(GridCell startCell, GridCell endCell)
	{
		BoardPiece firstPiece = startCell.Piece;
		BoardPiece secondPiece = endCell.Piece;

		if (PieceHelpers.IsFriend(firstPiece) && PieceHelpers.IsFriend(secondPiece))
		{
			firstPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			secondPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);

			firstPiece.RemovePieceFromCell();
			firstPiece.WalkToCell(endCell);
			firstPiece.RemovePieceAtEnd();
			firstPiece.StartSwipeAction();

			secondPiece.SwipeAtionsMade++;
			
			PuzzleGameBoard.Instance.RaiseFriendJoinedFriendEvent(firstPiece, secondPiece);

			return PuzzleGameBoard.InteractionType.HeroDefend;
		}
		
		if (PieceHelpers.IsHero(firstPiece) && PieceHelpers.IsFriend(secondPiece))
		{
			firstPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			secondPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);

			secondPiece.RemovePieceFromCell();
			secondPiece.RemovePieceAtEnd();
			secondPiece.WalkToCell(endCell);
			secondPiece.StartSwipeAction();

			firstPiece.RemovePieceFromCell();
			firstPiece.SetPieceToCell(endCell);
			firstPiece.WalkToCell(endCell);
			firstPiece.SwipeAtionsMade++;

			PuzzleGameBoard.Instance.RaiseFriendJoinedHeroEvent(firstPiece, secondPiece);

			return PuzzleGameBoard.InteractionType.HeroAttack;
		}

		if (PieceHelpers.IsHero(secondPiece) && PieceHelpers.IsFriend(firstPiece))
		{
			firstPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			secondPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);

			firstPiece.RemovePieceFromCell();
			firstPiece.WalkToCell(endCell);
			firstPiece.RemovePieceAtEnd();
			firstPiece.StartSwipeAction();

			secondPiece.SwipeAtionsMade++;
			
			PuzzleGameBoard.Instance.RaiseFriendJoinedHeroEvent(secondPiece, firstPiece);

			return PuzzleGameBoard.InteractionType.HeroDefend;
		}

		return PuzzleGameBoard.InteractionType.NoResult;
	}
	
	/// <summary>
	/// Treasure and Scroll are treated alike. A hero moving onto either one takes its cell and
	/// returns HeroAttack. An item moving onto a hero walks in and is removed while the hero keeps
	/// its cell, returning HeroDefend. RaiseItemCollectedEvent always receives the hero first.
	/// </summary>
	private static PuzzleGameBoard.InteractionType ShiftAndCombineHeroAndTreasure(GridCell startCell, GridCell endCell)
	{
		BoardPiece firstPiece = startCell.Piece;
		BoardPiece secondPiece = endCell.Piece;
		
		if (firstPiece.Type == BoardPiece.BaseType.Hero)
		{
			if (endCell.Piece.Type == BoardPiece.BaseType.Treasure || endCell.Piece.Type == BoardPiece.BaseType.Scroll)
			{
				Debug.Log("Hero moved over piece: " + endCell.Piece.Type);
				firstPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			
				secondPiece.RemovePieceFromCell();
				secondPiece.RemovePieceAtEnd();
				
				secondPiece.WalkToCell(endCell);
				secondPiece.StartSwipeAction();

				firstPiece.RemovePieceFromCell();
				firstPiece.SetPieceToCell(endCell);
				firstPiece.WalkToCell(endCell);
				firstPiece.SwipeAtionsMade++;
				
				PuzzleGameBoard.Instance.RaiseItemCollectedEvent(firstPiece, secondPiece);

				return PuzzleGameBoard.InteractionType.HeroAttack;
			}
			
		}
		if (firstPiece.Type == BoardPiece.BaseType.Treasure || firstPiece.Type == BoardPiece.BaseType.Scroll)
		{
			if (endCell.Piece.Type == BoardPiece.BaseType.Hero)
			{
				Debug.Log("Piece moved over hero: " + firstPiece.Type);
				secondPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);

				firstPiece.RemovePieceFromCell();
				firstPiece.WalkToCell(endCell);
				firstPiece.RemovePieceAtEnd();
				firstPiece.StartSwipeAction();
				
				secondPiece.WalkToCell(endCell);
				secondPiece.SwipeAtionsMade++;

				PuzzleGameBoard.Instance.RaiseItemCollectedEvent(secondPiece, firstPiece);

				return PuzzleGameBoard.InteractionType.HeroDefend;
			}
			
		}

		return PuzzleGameBoard.InteractionType.NoResult;
	}
	
	/// <summary>
	/// Only two pieces of the same kind, Rock with Rock or Tree with Tree, combine here; the new
	/// piece takes endCell.
	/// </summary>
	private static PuzzleGameBoard.InteractionType ShiftAndCombineElements(GridCell startCell, GridCell endCell)
	{
		BoardPiece firstPiece = startCell.Piece;
		BoardPiece secondPiece = endCell.Piece;

		if ((firstPiece.Type == BoardPiece.BaseType.Rock && endCell.Piece.Type == BoardPiece.BaseType.Rock) 
			|| (firstPiece.Type == BoardPiece.BaseType.Tree && endCell.Piece.Type == BoardPiece.BaseType.Tree))
		{
			// The combined piece comes from PieceCombineController and is reparented under the
			// board's piece container before either old piece moves.
			GameObject topPiece = PieceCombineController.Instance.GetCombinedPiece(firstPiece, secondPiece);
			BoardPiece combinePiece = topPiece.GetComponent<BoardPiece>();
			topPiece.transform.SetParent(PuzzleGameBoard.Instance.PieceContainer.transform);
			
			// The position of the higher-level piece seeds the combined piece, and on equal levels
			// secondPiece's position is used. Example: a level 2 Rock swiped onto a level 1 Rock
			// takes this branch. The new piece starts at the first rock's position and then walks
			// to endCell.
			if (firstPiece.Level > secondPiece.Level)
			{
				// The values 5, 3 and -3 give the three pieces distinct MoveZOffset values while
				// they walk.
				secondPiece.MoveZOffset = 5f;
				secondPiece.RemovePieceFromCell();
				secondPiece.WalkToCell(endCell);
				secondPiece.RemovePieceAtEnd();
			
				secondPiece.ChangeOut ();
				secondPiece.StartSwipeAction();

				firstPiece.MoveZOffset = 3f;
				firstPiece.RemovePieceFromCell();
				firstPiece.WalkToCell(endCell);
				firstPiece.ChangeOut ();
				firstPiece.RemovePieceAtEnd();
				
				firstPiece.StartSwipeAction();
				
				combinePiece.MoveZOffset = -3f;
				combinePiece.SetPieceToCell(endCell);
				combinePiece.SetToPiecePosition(firstPiece);

				combinePiece.WalkToCell(endCell);
				combinePiece.ChangeIn();
			}
			else
			{
				firstPiece.MoveZOffset = 5f;
				firstPiece.RemovePieceFromCell();
				firstPiece.WalkToCell(endCell);
				firstPiece.RemovePieceAtEnd();
				
				firstPiece.StartSwipeAction();

				secondPiece.MoveZOffset = 3f;
				secondPiece.RemovePieceFromCell();
				secondPiece.WalkToCell(endCell);
				secondPiece.ChangeOut ();
				secondPiece.RemovePieceAtEnd();
				
				secondPiece.StartSwipeAction();
				
				combinePiece.MoveZOffset = -3f;
				combinePiece.SetPieceToCell(endCell);
				combinePiece.SetToPiecePosition(secondPiece);
				
				combinePiece.WalkToCell(endCell);
				combinePiece.ChangeIn();
			}
			
			return PuzzleGameBoard.InteractionType.PiecesCombined;
		}
		
		return PuzzleGameBoard.InteractionType.NoResult;
	}
	
	/// <summary>
	/// Fallback for any pair that PieceCombineController accepted and no earlier handler claimed.
	/// It always combines and returns PiecesCombined. As in ShiftAndCombineElements, the
	/// higher-level piece's position seeds the new piece, and secondPiece wins ties. No MoveZOffset
	/// values are set here.
	/// </summary>
	private static PuzzleGameBoard.InteractionType ShiftAndCombineRemainingPieces(GridCell startCell, GridCell endCell)
	{
		BoardPiece firstPiece = startCell.Piece;
		BoardPiece secondPiece = endCell.Piece;
	
		GameObject topPiece = PieceCombineController.Instance.GetCombinedPiece(startCell.Piece, endCell.Piece);
		BoardPiece combinePiece = topPiece.GetComponent<BoardPiece>();
		topPiece.transform.SetParent(PuzzleGameBoard.Instance.PieceContainer.transform);
			
		if (firstPiece.Level > secondPiece.Level)
		{
			// When the first piece is higher, secondPiece is removed in place without walking, and
			// only the first piece moves toward endCell.
			secondPiece.RemovePieceFromCell();
			secondPiece.RemovePieceAtEnd();
			secondPiece.ChangeOut ();
			secondPiece.StartSwipeAction();

			firstPiece.RemovePieceFromCell();
			firstPiece.WalkToCell(endCell);
			firstPiece.ChangeOut ();
			firstPiece.RemovePieceAtEnd();
				
			firstPiece.StartSwipeAction();
				
			combinePiece.SetPieceToCell(endCell);
			combinePiece.SetToPiecePosition(firstPiece);

			combinePiece.WalkToCell(endCell);
			combinePiece.ChangeIn();
		}
		else
		{
			firstPiece.RemovePieceFromCell();
			firstPiece.WalkToCell(endCell);
			firstPiece.RemovePieceAtEnd();
				
			firstPiece.StartSwipeAction();

			secondPiece.RemovePieceFromCell();
			secondPiece.WalkToCell(endCell);
			secondPiece.ChangeOut ();
			secondPiece.RemovePieceAtEnd();
				
			secondPiece.StartSwipeAction();
				
			combinePiece.SetPieceToCell(endCell);
			combinePiece.SetToPiecePosition(secondPiece);
				
			combinePiece.WalkToCell(endCell);
			combinePiece.ChangeIn();
		}
			
		return PuzzleGameBoard.InteractionType.PiecesCombined;
	}

	/// <summary>
	/// Checks structure entry in both cell orders first. It then checks a monster change with
	/// sourceCel as the hero side, then again with the cells swapped. The first match returns
	/// PiecesInteracted, and NoResult means nothing matched. The GameObject returned by
	/// CheckPiecesForChange is used as the replacement piece as given.
	/// </summary>
	public static PuzzleGameBoard.InteractionType CheckChangeCells(GridCell sourceCel, GridCell targetCel)
	{
		if (PieceChangeController.Instance.CheckHeroEnterStructure(sourceCel, targetCel))
		{
			return PuzzleGameBoard.InteractionType.PiecesInteracted;
		}
		
		if (PieceChangeController.Instance.CheckHeroEnterStructure(targetCel, sourceCel))
		{
			return PuzzleGameBoard.InteractionType.PiecesInteracted;
		}
		
		GameObject prefabPiece = PieceChangeController.Instance.CheckPiecesForChange(sourceCel, targetCel);
		if (prefabPiece != null)
		{
			BoardPiece changePiece = prefabPiece.GetComponent<BoardPiece>();

			// In this block sourceCel is taken as the hero side and targetCel as the monster side.
			// The MonsterPieceScript is read from targetCel's piece.
			BoardPiece heroPiece = sourceCel.Piece;
			BoardPiece monsterPiece = targetCel.Piece;
			
			MonsterPieceScript monster = monsterPiece.gameObject.GetComponent<MonsterPieceScript>();
			
			// The attack and facing happen only when the pair really is a hero and a monster; the
			// change below runs either way.
			if (heroPiece.Type == BoardPiece.BaseType.Hero && monsterPiece.Type == BoardPiece.BaseType.Monster)
			{
				heroPiece.SwipeAtionsMade++;
				
				heroPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
				heroPiece.AttackAnimate();

				monsterPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);
				changePiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);
			}

			// A changeable monster hands over to changePiece, which takes its cell and position.
			// The switch then runs the conversion on the new piece. ArmoredOrc raises no
			// MonsterWasChanged event, and monster types outside the four cases get no conversion
			// call.
			if (monster.CanBeChanged())
			{
				monsterPiece.RemovePieceFromCell();
				
				changePiece.SetPieceToCell(targetCel);
				changePiece.SetToPiecePosition(monsterPiece);
				changePiece.WalkToCell();

				switch (monster.MonsterType)
				{
					case MonsterPieceScript.BaseType.ArmoredOrc:
						MonsterPieceScript armoredOrc = changePiece.gameObject.GetComponent<MonsterPieceScript>();
						armoredOrc.ChangeFromArmoredOrc(monsterPiece);
						break;
					
					case MonsterPieceScript.BaseType.Skeleton:
						MiscPieceScript skeleton = changePiece.gameObject.GetComponent<MiscPieceScript>();
						skeleton.ChangeFromSkeleton(monsterPiece);
						GameEventsManager.Instance.MonsterWasChanged(heroPiece, monsterPiece, changePiece);
						break;
					
					case MonsterPieceScript.BaseType.StoneGiant:
						RockPieceScript rock = changePiece.gameObject.GetComponent<RockPieceScript>();
						rock.ChangeFromStoneGiant(monsterPiece);
						GameEventsManager.Instance.MonsterWasChanged(heroPiece, monsterPiece, changePiece);
						break;
					
					case MonsterPieceScript.BaseType.ForestGiant:
						TreePieceScript tree = changePiece.gameObject.GetComponent<TreePieceScript>();
						tree.ChangeFromTreeGiant(monsterPiece);
						GameEventsManager.Instance.MonsterWasChanged(heroPiece, monsterPiece, changePiece);
						break;
				}
			}
			else
			{
				// Otherwise the monster fades out and is removed, and changePiece fades in at
				// targetCel.
				monsterPiece.RemovePieceFromCell();
				monsterPiece.RemovePieceAtEnd();

				monsterPiece.ChangeOut();
				monsterPiece.StartSwipeAction();
				changePiece.SetPieceToCell(targetCel);
				changePiece.SetToPiecePosition(monsterPiece);
				changePiece.WalkToCell(targetCel);
				changePiece.ChangeIn();
			}
			
			return PuzzleGameBoard.InteractionType.PiecesInteracted;
		}

		// Same change check with the roles swapped: targetCel is the hero side and sourceCel holds
		// the monster. The facings are therefore reversed, and changePiece takes sourceCel.
		prefabPiece = PieceChangeController.Instance.CheckPiecesForChange(targetCel, sourceCel);
		if (prefabPiece != null)
		{
			BoardPiece changePiece = prefabPiece.GetComponent<BoardPiece>();

			BoardPiece heroPiece = targetCel.Piece;
			BoardPiece monsterPiece = sourceCel.Piece;

			MonsterPieceScript monster = monsterPiece.gameObject.GetComponent<MonsterPieceScript>();
			
			if (heroPiece.Type == BoardPiece.BaseType.Hero && monsterPiece.Type == BoardPiece.BaseType.Monster)
			{
				heroPiece.SwipeAtionsMade++;
				
				heroPiece.FaceDirection(PuzzleBoardController.Instance.SwipeOppositeDirection);
				heroPiece.AttackAnimate();
				
				changePiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
				monsterPiece.FaceDirection(PuzzleBoardController.Instance.SwipeDirection);
			}
			
			if (monster.CanBeChanged())
			{
				monsterPiece.RemovePieceFromCell();
				changePiece.SetPieceToCell(sourceCel);
				changePiece.SetToPiecePosition(monsterPiece);
				
				switch (monster.MonsterType)
				{
					case MonsterPieceScript.BaseType.ArmoredOrc:
						MonsterPieceScript armoredOrc = changePiece.gameObject.GetComponent<MonsterPieceScript>();
						armoredOrc.ChangeFromArmoredOrc(monsterPiece);
						break;
					
					case MonsterPieceScript.BaseType.Skeleton:
						MiscPieceScript skeleton = changePiece.gameObject.GetComponent<MiscPieceScript>();
						skeleton.ChangeFromSkeleton(monsterPiece);
						GameEventsManager.Instance.MonsterWasChanged(heroPiece, monsterPiece, changePiece);
						break;
					
					case MonsterPieceScript.BaseType.StoneGiant:
						RockPieceScript rock = changePiece.gameObject.GetComponent<RockPieceScript>();
						rock.ChangeFromStoneGiant(monsterPiece);
						GameEventsManager.Instance.MonsterWasChanged(heroPiece, monsterPiece, changePiece);
						break;
                    
					case MonsterPieceScript.BaseType.ForestGiant:
						TreePieceScript tree = changePiece.gameObject.GetComponent<TreePieceScript>();
						tree.ChangeFromTreeGiant(monsterPiece);
						GameEventsManager.Instance.MonsterWasChanged(heroPiece, monsterPiece, changePiece);
						break;
				}
			}
			else
			{
				monsterPiece.RemovePieceFromCell();
				monsterPiece.RemovePieceAtEnd();

				monsterPiece.ChangeOut();
				monsterPiece.StartSwipeAction();

				changePiece.SetPieceToCell(sourceCel);
				changePiece.SetToPiecePosition(monsterPiece);
				changePiece.WalkToCell(sourceCel);
				changePiece.ChangeIn();
			}
			
			return PuzzleGameBoard.InteractionType.PiecesInteracted;
		}

		return PuzzleGameBoard.InteractionType.NoResult;
	}
}
