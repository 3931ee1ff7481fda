/*
 * Manages spell-target markers on the board. CreateSelectionObjects fills CellList with candidate
 * cells and spawns a rotating selector on each. SetCellSelected adds a pulsing marker for a chosen
 * cell, while RemoveCellSelector and RemoveSelectionObjects remove markers. CellList and
 * SelectorsActive are shared by these calls but are cleared separately, so emptying one leaves the
 * other unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellSelectorController : MonoBehaviour {
	public GameObject SpellSelectorPrefab;
	public GameObject SpellSelectedPrefab;
	
	private List<GridCell> CellList;
	private List<SpellSelectorScript> SelectorsActive;

	public static SpellSelectorController Instance { get; private set; }
	
	// Use this for initialization
	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		Instance = this;
		
		CellList = new List<GridCell>();
		SelectorsActive = new List<SpellSelectorScript>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void RemoveCellSelector(GridCell cell) {
		// Does nothing unless the cell is in CellList; if several selectors share the cell, only
		// the last one found is destroyed.
		if(CellList.Contains(cell)) {
			SpellSelectorScript remove = null;
			foreach(SpellSelectorScript sel in SelectorsActive) {
				if(cell == sel.Cell) {
					remove = sel;
				}
			}
			
			if(remove != null) {
				SelectorsActive.Remove(remove);
				Destroy(remove.gameObject);
			}
			
			CellList.Remove(cell);
		}
	}
	
	public void SetCellSelected(GridCell cell) {
		// The cell is added without a duplicate check, so selecting a cell twice leaves two
		// entries and two markers.
		CellList.Add(cell);
		
		GameObject spellSelected = (GameObject)Instantiate(SpellSelectedPrefab);
		spellSelected.transform.SetParent(gameObject.transform);
		Vector3 pos = cell.pos;
		// The marker sits 60 units below the cell's own z.
		spellSelected.transform.localPosition = new Vector3(pos.x, pos.y, pos.z-60);
		SpellSelectorScript selector = spellSelected.GetComponent<SpellSelectorScript>();
		selector.Cell = cell;
		SelectorsActive.Add(selector);
		selector.PlayPulse();
	}
	
	public void RemoveSelectionObjects() {
		foreach(SpellSelectorScript cellElem in SelectorsActive) {
			Destroy(cellElem.gameObject);
		}
		SelectorsActive.Clear();
	}
	
	public bool CreateSelectionObjects(List<BoardPiece.BaseType> typeList) {
		CellList.Clear();
		// A null typeList targets every free cell; otherwise only cells whose piece type is in the
		// list qualify.
		if(typeList == null) {
			return CreateForAllEmptyCells();
		}
		
		// Rows are scanned in the outer loop and columns in the inner one, so CellList is ordered
		// row by row.
		for(int high=0; high<BoardConfig.Instance.CellsHigh; high++) {
			for(int wide=0; wide<BoardConfig.Instance.CellsWide; wide++) {
				var cell = PuzzleGameBoard.Instance.GetCellAtPos(wide, high);
				if(cell.Piece != null) {
					if(typeList.Contains(cell.Piece.Type)) {
						CellList.Add(cell);
					}
				}
			}
		}
		
		CreateSelectors();
		
		// Returns false when no cell qualifies; selectors left from earlier calls are not removed
		// here.
		return (CellList.Count > 0);
	}
	
	private bool CreateForAllEmptyCells() {
		// CellList is replaced by the board's own list rather than filled.
		CellList = PuzzleGameBoard.Instance.GetAllFreeCells();
		CreateSelectors();
		return (CellList.Count > 0);
	}
	
	private void CreateSelectors() {
		// Markers are appended to SelectorsActive, so markers from an earlier call stay unless
		// RemoveSelectionObjects ran first.
		foreach(var piece in CellList) {
			GameObject spell = (GameObject)Instantiate(SpellSelectorPrefab);
			spell.transform.SetParent(gameObject.transform);
			Vector3 pos = piece.pos;
			spell.transform.localPosition = new Vector3(pos.x, pos.y, pos.z-60);
			SpellSelectorScript selector = spell.GetComponent<SpellSelectorScript>();
			selector.Cell = piece;
			SelectorsActive.Add(selector);
			selector.PlayRotate();
		}
	}
}
