/*
 * Serializable recipe pairing two source pieces, each with a type and level, with the type and
 * level they combine into; the constructor copies all six values.
 */
using UnityEngine;

[System.Serializable]
public class PieceCombineItem
{
	public PieceCombineItem(BoardPiece.BaseType source1Type, int source1Level, BoardPiece.BaseType source2Type, int source2Level, BoardPiece.BaseType combineType, int combineLevel)
	{
		Source1Type = source1Type;
		Source1Level = source1Level;
		Source2Type = source2Type;
		Source2Level = source2Level;
		CombineType = combineType;
		CombineLevel = combineLevel;
	}
	
	
	public BoardPiece.BaseType Source1Type;
	public int Source1Level;
	public BoardPiece.BaseType Source2Type;
	public int Source2Level;
	public BoardPiece.BaseType CombineType;
	public int CombineLevel;
}
