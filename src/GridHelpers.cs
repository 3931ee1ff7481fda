/*
 * Builds, for each swipe direction, the list of grid coordinates along one board edge, sized from
 * BoardConfig's width and height. GridCoord is a plain X/Y pair. The lists are filled in Start and
 * handed out by GetDirectionStarters.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridCoord
{
	public int X;
	public int Y;
	
	public GridCoord(int x, int y)
	{
		X = x;
		Y = y;
	}
}

public class GridHelpers : MonoBehaviour {

	public List<GridCoord> UpStarters = new List<GridCoord>();
	public List<GridCoord> RightStarters = new List<GridCoord>();
	public List<GridCoord> DownStarters = new List<GridCoord>();
	public List<GridCoord> LeftStarters = new List<GridCoord>();
	

    public static GridHelpers Instance
    {
        get;
        private set;
    }
    
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy( gameObject ); 
            return;
        }

        Instance = this;
    }
	
	// Use this for initialization
	void Start () {

		for(int i = 0; i < BoardConfig.Instance.CellsWide; i++)
		{
			// Up uses row CellsHigh - 1, Down row 0, Left column CellsWide - 1 and Right column 0;
			// on a board 5 wide and 6 high, Up gets (0,5) through (4,5).
			GridCoord coord = new GridCoord(i, (BoardConfig.Instance.CellsHigh - 1));
			UpStarters.Add( coord );
		}
		
		for(int i = 0; i < BoardConfig.Instance.CellsWide; i++)
		{
			GridCoord coord = new GridCoord(i, 0);
			DownStarters.Add( coord );
		}

		for(int i = 0; i < BoardConfig.Instance.CellsHigh; i++)
		{
			GridCoord coord = new GridCoord((BoardConfig.Instance.CellsWide - 1), i);
			LeftStarters.Add( coord );
		}

		for(int i = 0; i < BoardConfig.Instance.CellsHigh; i++)
		{
			GridCoord coord = new GridCoord(0, i);
			RightStarters.Add( coord );
		}
	}

	/// <summary>
	/// Returns the stored lists themselves, not copies, and null for any other direction.
	/// </summary>
	public List<GridCoord> GetDirectionStarters(GameDefines.Direction direction)
	{
		switch(direction)
		{
			case GameDefines.Direction.Up:
				return UpStarters;
			case GameDefines.Direction.Right:
				return RightStarters;
			case GameDefines.Direction.Down:
				return DownStarters;
			case GameDefines.Direction.Left:
				return LeftStarters;
		}
		
		return null;
	}


	
}
