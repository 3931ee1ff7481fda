using UnityEngine;

/// <summary>
/// The board's grid: its size in cells, and the cell size and first cell centre that
/// BoardConfigResizer works out from the board collider. Cells are indexed row by row from the top
/// left, so index = y * CellsWide + x.
/// </summary>
public class BoardConfig : MonoBehaviour
{
  public static BoardConfig Instance { get; private set; }

  public int CellsWide = 5;
  public int CellsHigh = 5;

  public float CellWidth { get; set; }
  public float CellHeight { get; set; }
  public float CellXStart { get; set; }
  public float CellYStart { get; set; }

  void Awake()
  {
    if (Instance != null && Instance != this)
    {
      Destroy(gameObject);
      return;
    }

    Instance = this;
  }

  public int GetGridIndex(int x, int y)
  {
    return y * CellsWide + x;
  }

  public int GetGridRowFromIndex(int index)
  {
    return index / CellsWide;
  }

  public int GetGridColumnFromIndex(int index)
  {
    return index % CellsWide;
  }

  public bool IsValidPos(int x, int y)
  {
    return x >= 0 && x < CellsWide && y >= 0 && y < CellsHigh;
  }
}
