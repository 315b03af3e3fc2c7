using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Calvitro.Gui.Wpf.Controls
{
  /// <summary>
  /// Extension helpers for CalvitroDataGrid2: copy-with-change borders, cell indices, merge-area
  /// geometry, scrolled positions, clipboard text and saved column widths.
  /// </summary>
  public static partial class CalvitroDataGrid2Helper
  {
    #region border

    /// <summary>
    /// Each With* method returns a new Border and leaves the original untouched; a null border
    /// stays null, so calls can be chained without checks.
    /// </summary>
    public static CalvitroDataGrid2.Border WithWeigth(this CalvitroDataGrid2.Border border, double weigth)
    {
      if (border == null)
        return null;
      return new CalvitroDataGrid2.Border(weigth, border.Brush, border.Distance);
    }

    public static CalvitroDataGrid2.Border WithBrush(this CalvitroDataGrid2.Border border, System.Windows.Media.Brush brush)
    {
      if (border == null)
        return null;
      return new CalvitroDataGrid2.Border(border.Weigth, brush, border.Distance);
    }

    public static CalvitroDataGrid2.Border WithDistance(this CalvitroDataGrid2.Border border, double distance)
    {
      if (border == null)
        return null;
      return new CalvitroDataGrid2.Border(border.Weigth, border.Brush, distance);
    }

    #endregion

    #region cell

    public static int ColumnIndex(this CalvitroDataGrid2.Cell cell)
    {
      return cell.DataGrid.Columns.IndexOf(cell.Column);
    }

    public static int RowIndex(this CalvitroDataGrid2.Cell cell)
    {
      return cell.DataGrid.Rows.IndexOf(cell.Row);
    }

    #endregion

    #region Merge-areas

    public static bool ContainsRow(this CalvitroDataGrid2.Area area, int rowIndex)
    {
      if (area == null)
        return false;
      // Areas are half-open: RowIndex 2 with Height 3 covers rows 2, 3 and 4 but not 5.
      return rowIndex >= area.RowIndex && rowIndex < area.RowIndex + area.Height;
    }

    public static bool ContainsColumn(this CalvitroDataGrid2.Area area, int columnIndex)
    {
      if (area == null)
        return false;
      return columnIndex >= area.ColumnIndex && columnIndex < area.ColumnIndex + area.Width;
    }

    public static System.Collections.Generic.IEnumerable<CalvitroDataGrid2.Row> Rows(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 grid)
    {
      if (area == null || grid == null)
        yield break;
      // No bounds check against grid.Rows here, so an area reaching past the last row throws on
      // access; Cells stops early instead.
      for (int row = area.RowIndex; row < area.RowIndex + area.Height; row++)
        yield return grid.Rows[row];
    }

    public static System.Collections.Generic.IEnumerable<CalvitroDataGrid2.Column> Columns(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 grid)
    {
      if (area == null || grid == null)
        yield break;
      for (int column = area.ColumnIndex; column < area.ColumnIndex + area.Width; column++)
        yield return grid.Columns[column];
    }

    /// <summary>
    /// A null area yields false, because both Contains* helpers treat null as empty.
    /// </summary>
    public static bool Contains(this CalvitroDataGrid2.Area area, int rowIndex, int columnIndex)
    {
      return area.ContainsRow(rowIndex) && area.ContainsColumn(columnIndex);
    }

    /// <summary>
    /// Yields each cell of the area once, clipped to the grid, and skips every cell covered by a
    /// merge area except that area's top-left cell.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<CalvitroDataGrid2.Cell> Cells(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 grid)
    {
      if (area == null || grid == null)
        yield break;
      for (int iRow = 0; iRow < area.Height; iRow++)
      {
        int rowIndex = iRow + area.RowIndex;
        // Rows past the end end the whole sequence, while columns past the end only end the
        // current row.
        if (rowIndex >= grid.Rows.Count)
          yield break;
        for (int iColumn = 0; iColumn < area.Width; iColumn++)
        {
          int columnIndex = iColumn + area.ColumnIndex;
          if (columnIndex >= grid.Columns.Count)
            break;
          bool isMergedCell = false;
          foreach (CalvitroDataGrid2.Area mergeArea in grid.MergeAreas)
          {
            if (mergeArea.Contains(rowIndex, columnIndex))
            {
              // Inside a merge area only the cell matching both its RowIndex and ColumnIndex
              // counts as not merged; for an area at (2,3), cell (2,4) and cell (3,3) are skipped.
              isMergedCell = rowIndex > mergeArea.RowIndex || columnIndex > mergeArea.ColumnIndex;
              if (isMergedCell)
                break; //not top-left cell, do not return it
            }
          }
          if (isMergedCell)
            continue;
          yield return grid.Cells[rowIndex, columnIndex];
        }
      }
    }

    public static CalvitroDataGrid2.Cell TopLeftCell(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 grid)
    {
      return grid.Cells[area.RowIndex, area.ColumnIndex];
    }

    #endregion

    #region Row/Column Size Position
    /// <summary>
    /// Position unscrolled
    /// </summary>
    /// <param name="column"></param>
    /// <returns></returns>
    public static double LeftUnscrolled(this CalvitroDataGrid2.Column column)
    {
      if (column == null)
        return double.NaN;
      return column.ParentCollection.DataGrid.m_rowColumnPositionHelper.GetPosition(column);
    }

    /// <summary>
    /// Position scrolled
    /// </summary>
    /// <param name="column"></param>
    /// <returns></returns>
    public static double LeftScrolled(this CalvitroDataGrid2.Column column)
    {
      if (column == null)
        return double.NaN;
      double left = column.LeftUnscrolled();
      // Fixed columns (index below FixedCount) do not scroll, so only the others are shifted by
      // the horizontal scroll offset.
      if (column.ParentCollection.IndexOf(column) >= column.ParentCollection.FixedCount)
        left -= column.ParentCollection.DataGrid.ScrollPos.X;
      return left;
    }

    public static double LeftUnscrolled(this CalvitroDataGrid2.Cell cell)
    {
      if (cell == null)
        return double.NaN;
      return cell.DataGrid.m_rowColumnPositionHelper.GetPosition(cell.Column);
    }

    public static double LeftScrolled(this CalvitroDataGrid2.Cell cell)
    {
      if (cell == null)
        return double.NaN;
      return cell.Column.LeftScrolled();
    }

    /// <summary>
    /// Position unscrolled
    /// </summary>
    /// <param name="row"></param>
    /// <returns></returns>
    public static double TopUnscrolled(this CalvitroDataGrid2.Row row)
    {
      if (row == null)
        return double.NaN;
      return row.ParentCollection.DataGrid.m_rowColumnPositionHelper.GetPosition(row);
    }

    /// <summary>
    /// Position scrolled
    /// </summary>
    /// <param name="row"></param>
    /// <returns></returns>
    public static double TopScrolled(this CalvitroDataGrid2.Row row)
    {
      if (row == null)
        return double.NaN;
      double top = row.TopUnscrolled();
      // Fixed rows stay in place; only rows at or after FixedCount move with the vertical scroll
      // offset.
      if (row.ParentCollection.IndexOf(row) >= row.ParentCollection.FixedCount)
        top -= row.ParentCollection.DataGrid.ScrollPos.Y;
      return top;
    }

    public static double TopUnscrolled(this CalvitroDataGrid2.Cell cell)
    {
      if (cell == null)
        return double.NaN;
      return cell.DataGrid.m_rowColumnPositionHelper.GetPosition(cell.Row);
    }

    public static double TopScrolled(this CalvitroDataGrid2.Cell cell)
    {
      if (cell == null)
        return double.NaN;
      return cell.Row.TopScrolled();
    }

    #endregion

    /// <summary>
    /// Builds tab-separated columns and CRLF-separated rows, skipping invisible rows and columns,
    /// and always ends with a CRLF even when nothing was added.
    /// </summary>
    public static string GetClipboardtext(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 grid)
    {
      if (area == null)
        return string.Empty;

      StringBuilder clipboardText = new StringBuilder();
      bool firstRow = true;
      foreach (var row in area.Rows(grid))
      {
        if (row.Visible == false) continue;

        int rowindex = grid.Rows.IndexOf(row);
        if (rowindex < 0)
          continue;    //hidden

        // The separator goes before every row but the first, so skipped rows leave no blank lines.
        if (!firstRow)
          clipboardText.Append("\r\n");
        else
          firstRow = false;

        bool first = true;
        foreach (var column in area.Columns(grid))
        {
          if (column.Visible == false) continue;

          int columnIndex = grid.Columns.IndexOf(column);
          if (columnIndex < 0)
            continue;    //hidden

          if (!first)
            clipboardText.Append('\t');
          else
            first = false;

          string txt = grid.Cells[rowindex, columnIndex].Text;

          clipboardText.Append(ClipboardHelper.ToClipboardString(txt));
        }
      }
      clipboardText.Append("\r\n");

      return clipboardText.ToString();
    }

    #region Columns-Width

    /// <summary>
    /// Reads the ';'-separated invariant-culture list written by GetColumnsWidthText, e.g.
    /// "120;80.5;40" sets the first three columns.
    /// </summary>
    public static void SetColoumnsWidthFromText(this CalvitroDataGrid2 dataGrid, string text)
    {
      if (string.IsNullOrEmpty(text))
        return;

      int colonnIndex = 0;
      foreach (string widthTxt in text.Split(';'))
      {
        double width;
        // Stops at the first unparsable entry or when the grid has fewer columns than entries;
        // earlier columns keep their new widths.
        if (colonnIndex >= dataGrid.Columns.Count || !double.TryParse(widthTxt, NumberStyles.Float, CultureInfo.InvariantCulture, out width))
          break;

        // Widths under 10 are raised to 10, so a saved 0 or negative value cannot hide a column.
        dataGrid.Columns[colonnIndex].Width = Math.Max(10.0, width);
        colonnIndex++;

        if (colonnIndex == dataGrid.Columns.Count)
          break;
      }
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal mark, so the text reads back the same under any
    /// locale.
    /// </summary>
    public static string GetColumnsWidthText(this CalvitroDataGrid2 datagrid)
    {
      StringBuilder widthsBuilder = new StringBuilder();
      foreach (var column in datagrid.Columns)
      {
        if (widthsBuilder.Length > 0)
          widthsBuilder.Append(';');
        widthsBuilder.Append(column.Width.ToString(CultureInfo.InvariantCulture));
      }
      return widthsBuilder.ToString();
    }

    #endregion
  }
}
