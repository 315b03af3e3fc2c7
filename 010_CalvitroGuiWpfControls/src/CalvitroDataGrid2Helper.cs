using Parser3.QueryObjectParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Zwertstreutes Zeugs für den CalvitroDataGrid2.
    /// </summary>
    public static partial class CalvitroDataGrid2Helper
    {
        /// <summary>
        /// Gibt die Entfernung von der Zelle bis oben innerhalb eines CalvitroDataGrid2Cells abzüglich Scrolling der Zeilen.
        /// </summary>
        /// <param name="cell"></param>
        public static double TopScrolled(this CalvitroDataGrid2.Cell cell)
        {
            // The row's top in panel coordinates with the vertical scroll applied. This holds for
            // fixed rows too, which are not scrolled when drawn.
            return cell.Row.ParentCollection.DataGrid.m_rowColumnPositionHelper.GetPosition(cell.Row) - cell.Row.ParentCollection.DataGrid.ScrollV.Value;
        }
        /// <summary>
        /// Gibt die Entfernung von der Zelle links innerhalb eines CalvitroDataGrid2Cells abzüglich Scrolling der Spalten.
        /// </summary>
        /// <param name="cell"></param>
        public static double LeftScrolled(this CalvitroDataGrid2.Cell cell)
        {
            // The column's left in panel coordinates with the horizontal scroll applied, fixed
            // columns included.
            return cell.Column.ParentCollection.DataGrid.m_rowColumnPositionHelper.GetPosition(cell.Column) - cell.Column.ParentCollection.DataGrid.ScrollH.Value;
        }

        /// <summary>
        /// Erstellt einen Bereich von zwei Zellen.
        /// </summary>
        /// <param name="cell1"></param>
        /// <param name="cell2"></param>
        /// <returns></returns>
        public static CalvitroDataGrid2.Area CreateArea(this CalvitroDataGrid2.Cell cell1, CalvitroDataGrid2.Cell cell2)
        {
            int indexRow1 = cell1.Row.ParentCollection.DataGrid.Rows.IndexOf(cell1.Row);
            int indexRow2 = cell1 == cell2 ? indexRow1 : cell1.Row.ParentCollection.DataGrid.Rows.IndexOf(cell2.Row);
            int indexCol1 = cell1.Column.ParentCollection.DataGrid.Columns.IndexOf(cell1.Column);
            int indexCol2 = cell1 == cell2 ? indexCol1 : cell1.Column.ParentCollection.DataGrid.Columns.IndexOf(cell2.Column);
            var rowIndex = Math.Min(indexRow1, indexRow2);
            var columnIndex = Math.Min(indexCol1, indexCol2);
            return new CalvitroDataGrid2.Area(rowIndex, columnIndex, 1 + Math.Max(indexRow1, indexRow2) - rowIndex, 1 + Math.Max(indexCol1, indexCol2) - columnIndex);
        }


        /// <summary>
        /// Speziallfall von mehr als einer Cellen in der AreaCollection. Kopiert die einzelepn Cellinhalte tabulatorgetrennt in den ItemClipboard.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="dataGrid"></param>
        public static string GetClipboardtext(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 dataGrid)
        {
            StringBuilder sb = new StringBuilder(32);
            bool first = true;
            for (int i = 0, columnIndex = area.ColumnIndex; i < area.Width; i++, columnIndex++)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append((char)9);
                }
                // A null Tag adds nothing, leaving an empty header field.
                sb.Append(dataGrid.Columns[columnIndex].Tag);
            }

            for (int i = 0, rowIndex = area.RowIndex; i < area.Height; i++, rowIndex++)
            {
                sb.AppendLine();
                first = true;
                for (int j = 0, columnIndex = area.ColumnIndex; j < area.Width; j++, columnIndex++)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append((char)9);
                    }
                    // Indexing by position throws if the area reaches past the grid.
                    string cellText = dataGrid.Cells[rowIndex, columnIndex].Text;
                    sb.Append(cellText);
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Gibt die Zeilen zurück aus denen der Bereich besteht.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="dataGrid"></param>
        /// <returns></returns>
        public static IEnumerable<CalvitroDataGrid2.Row> Rows(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 dataGrid)
        {
            int row = area.RowIndex;
            for (int i = 0; i < area.Height; i++, row++)
            {
                yield return dataGrid.Rows[row];
            }
        }

        /// <summary>
        /// Gibt die Spalten zurück aus denen der Bereich besteht.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="dataGrid"></param>
        /// <returns></returns>
        public static IEnumerable<CalvitroDataGrid2.Column> Columns(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 dataGrid)
        {
            int columns = area.ColumnIndex;
            for (int i = 0; i < area.Width; i++, columns++)
            {
                yield return dataGrid.Columns[columns];
            }
        }

        /// <summary>
        /// Gibt die Zellen zurück aus denen der Bereich besteht.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="dataGrid"></param>
        /// <returns></returns>
        public static IEnumerable<CalvitroDataGrid2.Cell> Cells(this CalvitroDataGrid2.Area area, CalvitroDataGrid2 dataGrid)
        {
            int row = area.RowIndex;
            for (int i = 0; i < area.Height; i++, row++)
            {
                int columns = area.ColumnIndex;
                for (int j = 0; j < area.Width; j++, columns++)
                {
                    var cell = dataGrid.Cells[row, columns];
                    yield return cell;
                }
            }
        }
    }
}
