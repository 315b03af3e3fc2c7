/*
 * Turns two cells into the rectangle of cells between them, whichever corners they are, by looking
 * up their row and column indexes in the grid.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Zwertstreutes Zeugs für den CalvitroDataGrid2.
    /// </summary>
    public static partial class CalvitroDataGrid2Helper
    {
        /// <summary>
        /// Erstellt einen Bereich von zwei Zellen.
        /// </summary>
        /// <param name="cell1"></param>
        /// <param name="cell2"></param>
        /// <returns></returns>
        public static CalvitroDataGrid2.Area CreateArea(this CalvitroDataGrid2.Cell cell1, CalvitroDataGrid2.Cell cell2)
        {
            int indexRow1 = cell1.Row.ParentCollection.DataGrid.Rows.IndexOf(cell1.Row);
            // Both cells are looked up in the grid of cell1, so they are expected to belong to the
            // same grid; for the same cell the second lookup is skipped.
            int indexRow2 = cell1 == cell2 ? indexRow1 : cell1.Row.ParentCollection.DataGrid.Rows.IndexOf(cell2.Row);
            int indexCol1 = cell1.Column.ParentCollection.DataGrid.Columns.IndexOf(cell1.Column);
            int indexCol2 = cell1 == cell2 ? indexCol1 : cell1.Column.ParentCollection.DataGrid.Columns.IndexOf(cell2.Column);
            var rowIndex = Math.Min(indexRow1, indexRow2);
            var columnIndex = Math.Min(indexCol1, indexCol2);
            // Example: cells at row 4, column 1 and row 2, column 3 give start row 2, column 1,
            // row count 1+4-2 = 3 and column count 1+3-1 = 3; both ends count, so one cell gives a
            // 1 by 1 area.
            return new CalvitroDataGrid2.Area(rowIndex, columnIndex, 1 + Math.Max(indexRow1, indexRow2) - rowIndex, 1 + Math.Max(indexCol1, indexCol2) - columnIndex);
        }
    }
}
