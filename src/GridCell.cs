/*
 * One cell of the puzzle grid. It keeps its column, row and index and three positions, links to
 * its four neighbours found through PuzzleGameBoard, and holds the BoardPiece standing on it.
 * InitPiece and SetPiece link piece and cell both ways and refuse a second piece; ClearPiece and
 * RetrievePiece unlink them. CheckPieceIsCorrect tells whether the piece sits at the position its
 * type and level call for.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridCell  {


	public Vector3 pos;
	public Vector3 friendPos;
	public Vector3 heroPos;
	public int column;
	public int row;
	public int index;
	
	public BoardPiece Piece;
	
	[System.NonSerialized]
	public GridCell[] AdjacentCells;
	
	public GridCell() {
		// Six slots are made, but InitialiseAdjacentCells fills only slots 0 to 3 (up, right,
		// down, left); the others stay null, and the neighbour searches skip nulls.
		AdjacentCells = new GridCell[6];
	}
	
	public bool HasPiece() {
		return Piece != null;
	}
	
	public string PosString() {
		return "X:" + column + " Y:" + row;
	}
	
	
	public void Init(int column, int row, Vector3 pos, int index) {
		this.row = row;
		this.column = column;
		this.pos = pos;
		// The parameter is a copy, so lowering it leaves this.pos alone; with pos.z 10,
		// friendPos.z is 8 and heroPos.z is 6.
		pos.z -= 2f;
		this.friendPos = pos;
		pos.z -= 2f;
		this.heroPos = pos;

		this.index = index;
		Piece = null;
	}
	
	public void InitPiece(BoardPiece piece, bool setCelPos = true) {
		if (Piece != null) {
			// The message names the incoming piece's type, not the type of the one already in the
			// cell.
			throw new UnityException("Trying to init a Piece when one is already in the cell: " + piece.Type);
		} else {
			if (setCelPos) {
				SetPiecePosToCelPos(piece);
			}
			piece.Cell = this;
			Piece = piece;
		}
	}
	
	public void SetPiecePosToCelPos(BoardPiece piece) {
		// A Hero piece of level 1 stands at heroPos, Hero pieces of other levels at friendPos, and
		// every other type at pos.
		if (piece.Type == BoardPiece.BaseType.Hero) {
			if (piece.Level == 1) {
				piece.transform.localPosition = heroPos;
			} else {
				piece.transform.localPosition = friendPos;
			}
		} else {
            piece.transform.localPosition = pos;						
		}
	}
	public void InitialiseAdjacentCells()
	{
		// Must run only once every cell exists, since it looks cells up on the board; a neighbour
		// off the board is whatever GetCellAtPos returns there.
		AdjacentCells[0] = PuzzleGameBoard.Instance.GetCellAtPos(this.column, this.row-1);
		AdjacentCells[1] = PuzzleGameBoard.Instance.GetCellAtPos(this.column+1, this.row);
		AdjacentCells[2] = PuzzleGameBoard.Instance.GetCellAtPos(this.column, this.row+1);
		AdjacentCells[3] = PuzzleGameBoard.Instance.GetCellAtPos(this.column-1, this.row);
	}
	
	public GridCell GetNextCell(GameDefines.Direction direction)
	{
		GridCell returnCell = null;
		switch(direction)
		{
			case GameDefines.Direction.Left:
			returnCell = this.AdjacentCells[3];
			break;
			case GameDefines.Direction.Right:
			returnCell = this.AdjacentCells[1];
			break;
			case GameDefines.Direction.Up:
			returnCell = this.AdjacentCells[0];
			break;
			case GameDefines.Direction.Down:
			returnCell = this.AdjacentCells[2];
			break;
		}
		return returnCell;
	}
	
	public List<GridCell> GetFreeAdjacentCells()
	{
		List<GridCell> cellList = new List<GridCell>();
		for (int i=0;i<AdjacentCells.Length;i++)
		{
			if (AdjacentCells[i] != null && AdjacentCells[i].Piece == null)
			{
				cellList.Add(AdjacentCells[i]);
			}
		}
		return cellList;
	}
	
	public List<GridCell> GetOccupiedAdjacentCells()
	{
		List<GridCell> cellList = new List<GridCell>();
		for (int i=0;i<AdjacentCells.Length;i++)
		{
			if (AdjacentCells[i] != null && AdjacentCells[i].Piece != null)
			{
				cellList.Add(AdjacentCells[i]);
			}
		}
		return cellList;
	}		
	
	/// <summary>
	/// Unlike InitPiece, this leaves the piece's position alone unless asked to set it.
	/// </summary>
	public void SetPiece(BoardPiece piece, bool setCelPos = false) {
		InitPiece(piece, setCelPos);
	}
	
	public void ClearPiece() {
		// Throws when the cell is empty, since Piece is dereferenced.
		Piece.Cell = null;
		Piece = null;
	}
	
		
	public BoardPiece RetrievePiece() {
		Piece.Cell = null;
		BoardPiece piece = Piece;	
		Piece = null;
		return piece;
	}
	
	public bool CheckPieceIsCorrect() {
		if (this.Piece == null) {
			return true;
		}
		
		bool correct = false;
		if (Piece.Type == BoardPiece.BaseType.Hero) {
		
			if (this.Piece.Level == 1) {
				// Compares positions with Vector3 equality, so a piece still mid-tween toward its
				// spot counts as not correct.
				correct = this.Piece.transform.localPosition == this.heroPos;				
			} else {
				correct = this.Piece.transform.localPosition == this.friendPos;				
			}
		} else {
			correct = this.Piece.transform.localPosition == this.pos;							
		}

		return correct;	
	}
	
}
