/*
 * Turns a mouse release over the board's 2D box collider into grid cell coordinates and raises
 * boardCellTouchedEvent with them. One instance is kept as Instance. The collider starts disabled,
 * so OnMouseUp only fires after EnableBoxCollider(true), and releases are dropped while the menu
 * canvas is up.
 */
using UnityEngine;

public class BoardColliderController : MonoBehaviour
{
    public delegate void BoardColliderDelegate( int CellX, int CellY );
    public event BoardColliderDelegate boardCellTouchedEvent;

    public static BoardColliderController Instance { get; private set; }

    private BoxCollider2D BoxCollider;

    void Awake()
    {
        if( Instance != null && Instance != this )
        {
            Destroy( gameObject );
            return;
        }
        Instance = this;

        BoxCollider = GetComponent<BoxCollider2D>();
        BoxCollider.enabled = false;
    }

    public void EnableBoxCollider( bool enable )
    {
        BoxCollider.enabled = enable;
    }

	void OnMouseUp()
	{
        if( UIController.Instance.MenuCanvasStatus )
        {
            // ignore board clicks when the party canvas is up ...
            return;
        }

        Vector3 mousePos = Camera.main.ScreenToWorldPoint( Input.mousePosition );

        // if within our collider
        if( !BoxCollider.OverlapPoint( mousePos ) )
        {
            return;
        }

        // need local point ...        
        Vector2 pos = new Vector2();
        pos.x = mousePos.x - BoxCollider.bounds.min.x;
        pos.y = mousePos.y - BoxCollider.bounds.min.y;

        // Indices come from the offset from the collider's bottom-left corner; an offset of (2.5,
        // 1.2) with cells 1 wide and 1 high gives column 2, row 1.
        int cellX = (int)(pos.x / BoardConfig.Instance.CellWidth);
        int cellY = (int)(pos.y / BoardConfig.Instance.CellHeight);

        // flip cell y to align with grid
        cellY = (BoardConfig.Instance.CellsHigh - 1) - cellY;

        if( boardCellTouchedEvent != null )
        {
            boardCellTouchedEvent(cellX, cellY );
        }
	}
}
