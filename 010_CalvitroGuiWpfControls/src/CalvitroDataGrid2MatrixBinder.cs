/*
 * Fills a CalvitroDataGrid2 as a cross table of two item sequences. Execute clears the grid, adds
 * a header column and a header row, adds one column per column item and one row per row item, and
 * asks the createCellBinder callback for a binder for each data cell. It remembers the grid it
 * filled, so a change event from a row or column sequence that implements IEnumerableWithEvents
 * runs Execute again on that grid. Every cell binder is kept and disposed on each rebuild and on
 * Dispose, which also removes the change handlers.
 */
using System;
using System.Collections.Generic;
using Calvitro.Collections;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Fills a grid from a matrix: one header row with the column items, one header column with
    /// the row items, and one bound cell per row and column item. Row and column Tags hold the
    /// items. Rows or columns that report their changes rebuild the grid.
    /// </summary>
    public class CalvitroDataGrid2MatrixBinder<R, C> : IDisposable
    {
        /// <summary>
        /// The sequences are enumerated again on every Execute, so changes to their content appear
        /// at the next rebuild.
        /// </summary>
        public class MatrixItems
        {
            public MatrixItems(IEnumerable<R> rows, IEnumerable<C> columns)
            {
                Rows = rows;
                Columns = columns;
            }

            public IEnumerable<R> Rows { get; }

            public IEnumerable<C> Columns { get; }
        }

        private readonly Func<R, C, IDatabinder> m_createCellBinder;
        private readonly Func<R, string> m_rowHeaderText;
        private readonly Func<C, string> m_columnHeaderText;
        /// <summary>
        /// Binders returned by the callback are owned here until the next rebuild or Dispose, which
        /// disposes them.
        /// </summary>
        private readonly List<IDatabinder> m_cellBinders = new List<IDatabinder>();
        /// <summary>
        /// Stays null until Execute is first called; until then change events do nothing.
        /// </summary>
        private CalvitroDataGrid2 m_dataGrid;

        public CalvitroDataGrid2MatrixBinder(IEnumerable<R> rows, IEnumerable<C> columns, Func<R, C, IDatabinder> createCellBinder, Func<R, string> rowHeaderText = null, Func<C, string> columnHeaderText = null)
        {
            Matrix = new MatrixItems(rows, columns);
            m_createCellBinder = createCellBinder;
            // Default header text is the item's ToString, or null for a null item.
            m_rowHeaderText = rowHeaderText ?? (r => r?.ToString());
            m_columnHeaderText = columnHeaderText ?? (c => c?.ToString());
            // Only sequences implementing IEnumerableWithEvents trigger rebuilds; a plain list
            // changed later needs Execute to be called again.
            if (rows is IEnumerableWithEvents<R> rowsWithEvents)
            {
                rowsWithEvents.AfterChanged += Rows_AfterChanged;
            }
            if (columns is IEnumerableWithEvents<C> columnsWithEvents)
            {
                columnsWithEvents.AfterChanged += Columns_AfterChanged;
            }
        }

        public MatrixItems Matrix { get; }

        /// <summary>
        /// Number of header columns in front of the data columns.
        /// </summary>
        public int RowHeaderCount
        {
            // Must stay 1 to match the single header column Execute adds; the cell loop starts at
            // this column index.
            get { return 1; }
        }

        /// <summary>
        /// Number of header rows above the data rows.
        /// </summary>
        public int ColumnHeaderCount
        {
            get { return 1; }
        }

        private void Rows_AfterChanged(IEnumerableWithEvents<R> sender, IEnumerable<R> items, ListChange action)
        {
            Rebuild();
        }

        private void Columns_AfterChanged(IEnumerableWithEvents<C> sender, IEnumerable<C> items, ListChange action)
        {
            Rebuild();
        }

        /// <summary>
        /// Any kind of change rebuilds the whole grid rather than updating single rows or columns.
        /// </summary>
        private void Rebuild()
        {
            if (m_dataGrid != null)
            {
                Execute(m_dataGrid);
            }
        }

        public void Execute(CalvitroDataGrid2 dataGrid)
        {
            m_dataGrid = dataGrid;
            // Old binders are disposed before the grid is cleared, so none stays attached to
            // removed cells.
            DisposeCellBinders();
            m_dataGrid.Columns.Clear();
            m_dataGrid.Rows.Clear();
            m_dataGrid.MergeAreas.Clear();

            var formatScheme = new CalvitroDataGrid2.FormatScheme();
            var headerRow = m_dataGrid.Rows.Add();
            // The header column is added before the item columns, so it has index 0 and item
            // columns start at 1.
            var headerColumn = m_dataGrid.Columns.Add();
            foreach (C columnItem in Matrix.Columns)
            {
                var column = m_dataGrid.Columns.Add();
                column.Tag = columnItem;
                m_dataGrid.Cells[headerRow, column].Text = m_columnHeaderText(columnItem);
            }
            // The header row gets the same look as in a collection binder through its
            // InitializeHeaderRow.
            CalvitroDataGrid2CollectionBinder.InitializeHeaderRow(headerRow, formatScheme);

            foreach (R rowItem in Matrix.Rows)
            {
                var row = m_dataGrid.Rows.Add();
                row.Tag = rowItem;
                var headerCell = m_dataGrid.Cells[row, headerColumn];
                headerCell.Text = m_rowHeaderText(rowItem);
                headerCell.Format.Background = formatScheme.ReadOnlyBackground;
                headerCell.Format.ReadOnly = true;
                // Visits only item columns and reads the column item back from Tag; with two
                // column items it visits indexes 1 and 2.
                for (int i = RowHeaderCount; i < m_dataGrid.Columns.Count; i++)
                {
                    var column = m_dataGrid.Columns[i];
                    // A null callback or a null result leaves the cell unbound and nothing to
                    // dispose.
                    IDatabinder binder = m_createCellBinder?.Invoke(rowItem, (C)column.Tag);
                    if (binder != null)
                    {
                        m_cellBinders.Add(binder);
                        m_dataGrid.Cells[row, column].Databinder = binder;
                    }
                }
            }
            // The chained assignment gives both the fixed row count and
            // AllowUserToResizeColumnsUntilRows the value of ColumnHeaderCount, so the header row
            // stays fixed.
            m_dataGrid.AllowUserToResizeColumnsUntilRows = m_dataGrid.Rows.FixedCount = ColumnHeaderCount;
            m_dataGrid.AllowUserToResizeRowsUntilColumns = m_dataGrid.Columns.FixedCount = RowHeaderCount;
        }

        private void DisposeCellBinders()
        {
            foreach (IDatabinder binder in m_cellBinders)
            {
                binder.Dispose();
            }
            m_cellBinders.Clear();
        }

        /// <summary>
        /// Unhooks through Matrix, the same sequences subscribed in the constructor; the grid
        /// content stays, only the grid reference is dropped so later events do nothing.
        /// </summary>
        public void Dispose()
        {
            if (Matrix.Rows is IEnumerableWithEvents<R> rowsWithEvents)
            {
                rowsWithEvents.AfterChanged -= Rows_AfterChanged;
            }
            if (Matrix.Columns is IEnumerableWithEvents<C> columnsWithEvents)
            {
                columnsWithEvents.AfterChanged -= Columns_AfterChanged;
            }
            DisposeCellBinders();
            m_dataGrid = null;
        }
    }
}
