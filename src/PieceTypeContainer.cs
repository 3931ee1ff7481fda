/*
 * Base component for one piece type. It holds that type's inspector settings, which
 * PieceTypeController reads, and declares the pool and piece methods each type's container
 * overrides; the unoverridden defaults log an error and return null.
 */
using UnityEngine;

public class PieceTypeContainer : MonoBehaviour 
{
	public BoardPiece.BaseType Type;
	public int MaxSubAmount;
	public bool IncrementOnMatch;
	public bool IsMatchable = true;
	public GameObject PiecePrefab;
	public SinglePieceHelp[] PieceHelpList;
	
	public virtual void InitPool(int count)
	{
		Debug.LogError("Need to override InitPool");
	}
	
	public virtual GameObject GetBasePiece()
	{
		Debug.LogError("Need to override GetBasePiece");
		return null;
	}
	
	public virtual GameObject  GetPiece(int level)
	{
		Debug.LogError("Need to override GetPiece");
		return null;
	}
	
	public virtual void DestroyPiece(BoardPiece Piece)
	{
		Debug.LogError("Need to override ReturnPiece");
	}
	
	public virtual SinglePieceHelp GetPieceHelp(BoardPiece Piece)
	{
		// this assumes always need first one. override if need another
		return PieceHelpList[0];
	}
	
	/// <summary>
	/// The default does nothing, so a type without an override keeps its current sprite.
	/// </summary>
	public virtual void UpdatePieceImage(BoardPiece Piece)
	{
	}
}
