// Stand-in for the Tacticsoft TableView plug-in: a table asks its data source for its rows (count,
// heights, cells) and keeps the cells as its children, each placed below the one before. With no
// screen every row counts as visible. Reloading hands the current cells back to the data source
// and keeps them, inactive, for GetReusableCell.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
  public interface ITableViewDataSource
  {
    int GetNumberOfRowsForTableView(TableView tableView);
    float GetHeightForRowInTableView(TableView tableView, int row);
    TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    void CellBeingRemovedFromTableView(TableViewCell cell);
  }

  public class TableViewCell : MonoBehaviour
  {
    public virtual string reuseIdentifier
    {
      get { return GetType().Name; }
    }
  }

  public class TableView : MonoBehaviour
  {
    ITableViewDataSource source;
    bool needsReload, scrollable = true;
    List<TableViewCell> visible = new List<TableViewCell>();
    List<TableViewCell> reusable = new List<TableViewCell>();

    public ITableViewDataSource dataSource
    {
      get { return source; }
      set
      {
        source = value;
        needsReload = true;
      }
    }

    void Update()
    {
      if (needsReload)
        ReloadData();
    }

    public void ReloadData()
    {
      needsReload = false;
      foreach (TableViewCell cell in visible)
        if (cell != null)
        {
          source.CellBeingRemovedFromTableView(cell);
          cell.gameObject.SetActive(false);
          reusable.Add(cell);
        }
      visible.Clear();
      int rows = source.GetNumberOfRowsForTableView(this);
      float top = 0f;
      for (int row = 0; row < rows; row++)
      {
        TableViewCell cell = source.GetCellForRowInTableView(this, row);
        cell.transform.SetParent(transform, false);
        RectTransform rect = cell.transform as RectTransform;
        if (rect != null)
          rect.anchoredPosition = new Vector2(0f, -top);
        top += source.GetHeightForRowInTableView(this, row);
        cell.gameObject.SetActive(true);
        visible.Add(cell);
      }
    }

    public TableViewCell GetReusableCell(string reuseIdentifier)
    {
      TableViewCell cell = reusable.Find(c => c != null && c.reuseIdentifier == reuseIdentifier);
      reusable.Remove(cell);
      return cell;
    }

    public void ScrollRectActive(bool active)
    {
      scrollable = active;
    }
  }
}
