/*
 * Each frame, in the editor and in play, derives BoardConfig's cell size and first-cell centre
 * from the collider size and the cell counts.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoardConfigResizer : MonoBehaviour 
{
	public BoardConfig BoardConfig;

	void Start () 
	{
	}

	void Update () 
	{
        BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

        if( boxCollider == null || BoardConfig == null )
        {
            return;
        }

        // Zero counts would divide by zero below.
        if( BoardConfig.CellsHigh == 0 || BoardConfig.CellsWide == 0 )
        {
            return;
        }

        BoardConfig.CellWidth = boxCollider.size.x / (float)BoardConfig.CellsWide;
        BoardConfig.CellHeight = boxCollider.size.y / (float)BoardConfig.CellsHigh;

        // The start is the centre of the top-left cell relative to the collider centre; a 6x4
        // collider with 3x2 cells gives cells 2x2 and a start of (-2, 1).
        BoardConfig.CellXStart = -boxCollider.size.x * 0.5f + ( BoardConfig.CellWidth * 0.5f );
        BoardConfig.CellYStart = boxCollider.size.y * 0.5f - ( BoardConfig.CellHeight * 0.5f );
	}
}
