/*
 * A WPF grid control that lays out rows, columns and cells itself and draws each visible cell as
 * its own lightweight element. It also handles selection, merged areas, resizing, keyboard
 * navigation, copy and paste. The row and column collections raise change events that three
 * listeners handle in turn: the grid shifts the selection and the active cell, the position cache
 * drops stale offsets, and the cell cache disposes the cells of removed rows or columns. An inner
 * panel sizes the scroll bars from the total row and column sizes, then walks the visible rows and
 * columns, resolves merged areas and places each cell's control with a clip under fixed rows and
 * columns. Mouse and key input from the panel goes to a small state machine, and formats flow down
 * as shared getter callbacks from grid to rows and columns to cells.
 */
using Calvitro.Collections;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gui.Wpf.Controls.DatabindingFormats;
using Calvitro.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// The control's content is a two-by-two WPF grid that holds the cell panel and both scroll
    /// bars. Rows, columns, cells, merge areas and the selection are all owned by one instance, and
    /// each keeps a fixed reference back to it.
    /// </summary>
    public class CalvitroDataGrid2 : ContentControl, IDisposable
    {
        /// <summary>
        /// Wirt der Disposed-Event getriggert.
        /// </summary>
        public event Action<CalvitroDataGrid2> Disposed;
        /// <summary>
        /// Raised when the selection's areas really change. The handler is chained from
        /// GridSelection in the constructor, and GridSelection stays silent when the new area list
        /// equals the old one position by position.
        /// </summary>
        public event Action<CalvitroDataGrid2> SelectionChanged;
        /// <summary>
        /// Raised from the ActiveCell setter only when the new value is a different reference,
        /// after both the old cell and the new cell have been asked to redraw.
        /// </summary>
        public event Action<CalvitroDataGrid2> ActiveCellChanged;
        public delegate void CellMouseEventHandler(CalvitroDataGrid2 dataGrid, Cell cell, MouseEventArgs mouseArgs);
        /// <summary>
        /// Raised on left button release when the pointer is over the same cell that got the press
        /// in the Selection or Edit state. A press with Shift held, or one that started a resize
        /// drag, never produces it.
        /// </summary>
        public event CellMouseEventHandler CellClicked;

        /// <summary>
        /// Delegate für die Ermittlung der nächsten aktiven Zelle per Taste.
        /// </summary>
        public delegate Cell GetNextCellByKeyCallback(CalvitroDataGrid2 sender, Cell activeCell, KeyEventArgs keyArgs);

        /// <summary>
        /// Callback, das für eine Zelle ein eigenes Control erstellen kann.
        /// </summary>
        public Func<Cell, UIElement> CreateCellCustomControlCallback;

        /// <summary>
        /// Die Anzahl der Zeilen, die für den Nutzer veränderbar sind, beginned ab der letzen Zelle.
        /// </summary>
        [DefaultValue(0)]
        public int AllowUserToResizeRowsUntilColumns
        {
            get
            {
                return m_allowUserToResizeRowsUntilColumns;
            }
            set
            {
                m_allowUserToResizeRowsUntilColumns = value;
            }
        }
        /// <summary>
        /// Row resizing is offered only over cells whose column index is below this value, counted
        /// from column 0. The default 0 turns row resizing off; 1 allows it over the first column
        /// only.
        /// </summary>
        private int m_allowUserToResizeRowsUntilColumns = 0;

        /// <summary>
        /// Die Anzahl der Spalten, die für den Nutzer veränderbar sind, beginned ab der letzen Zelle.
        /// </summary>
        [DefaultValue(1)]
        public int AllowUserToResizeColumnsUntilRows
        {
            get
            {
                return m_allowUserToResizeColumnsUntilRows;
            }
            set
            {
                m_allowUserToResizeColumnsUntilRows = value;
            }
        }
        /// <summary>
        /// Column resizing is offered only over cells whose row index is below this value, counted
        /// from row 0. With the default 1, column edges can be dragged in the first row only.
        /// </summary>
        private int m_allowUserToResizeColumnsUntilRows = 1;

        /// <summary>
        /// Exposes the horizontal scroll bar. Its Maximum is the content width minus the panel
        /// width, set in every measure pass. The bar coerces any Value written outside 0..Maximum
        /// into that range.
        /// </summary>
        public ScrollBar ScrollH
        {
            get
            {
                return m_hScroll;
            }
        }

        /// <summary>
        /// Vertical counterpart of ScrollH; its range is the content height minus the panel height.
        /// </summary>
        public ScrollBar ScrollV
        {
            get
            {
                return this.m_vScroll;
            }
        }

        /// <summary>
        /// How close, in device-independent units, the pointer must be to a column or row edge for
        /// the hover test in the state machine to offer resizing. With the default 2, a pointer two
        /// units inside either edge still counts.
        /// </summary>
        [DefaultValue(2.0)]
        public double  ResizeRowColumnDistance
        {
            get
            {
                return m_resizeRowColumnDistance;
            }
            set
            {
                m_resizeRowColumnDistance = value;
            }
        }

        private double m_resizeRowColumnDistance = 2;

        /// <summary>
        /// Consulted first on every key press in the Selection and Edit states while Shift is up
        /// and a cell is active. A non-null result becomes the active cell and the whole selection,
        /// and the key is marked handled.
        /// </summary>
        private GetNextCellByKeyCallback m_getNextCellCallback;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        /// <summary>
        /// Callback für die Ermittlung der nächsten aktiven Zelle. 
        /// Eine true bei der EventHandledArgs.Handled zurück gebenen und dafür sorgen, dass das ActiveCell gesetzt wird.
        /// </summary>
        public GetNextCellByKeyCallback GetNextCellCallback
        {
            get
            {
                return m_getNextCellCallback;
            }
            set
            {
                m_getNextCellCallback = value;
            }
        }
        /// <summary>
        /// Holds a Cell object rather than indices, so it keeps referring to the same row and
        /// column when others are inserted or sorted around it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Cell ActiveCell
        {
            get
            {
                return m_activeCell;
            }
            set
            {
                // Reference comparison. Assigning the same cell again neither redraws nor raises
                // ActiveCellChanged.
                if(m_activeCell != value)
                {
                    // Redraw helper. When a row marker callback is set, the whole row of the
                    // current active cell is invalidated, because every cell in that row may draw
                    // the marker lines. Otherwise only the one cell is invalidated, since its
                    // white outline depends on being active.
                    Action refreshCell = () => 
                    {
                        if (this.m_activeCell != null)
                        {
                            if(this.MarkerSelectedRowCallback != null)
                            {
                                // Reading ContentControl creates the control for any cell that has
                                // none yet, so this loop creates controls for the whole row.
                                foreach (Cell cell in this.m_activeCell.Row.Cells)
                                {
                                    if (cell.ContentControl != null)
                                    {
                                        cell.ContentControl.InvalidateVisual();
                                    }
                                }
                            }
                            else if (this.m_activeCell.ContentControl != null)
                            {
                                this.m_activeCell.ContentControl.InvalidateVisual();
                            }
                        }
                    };
                    // Called once before and once after the assignment, so the old cell loses its
                    // outline or row markers and the new one gains them. Skipping the first call
                    // would leave the old highlight on screen.
                    refreshCell();
                    this.m_activeCell = value;
                    refreshCell();
                    OnActiveCellChanged();
                }
            }
        }
        private Cell m_activeCell;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ColumnCollection Columns 
        { 
            get 
            { 
                return m_columns; 
            } 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public RowCollection Rows 
        { 
            get 
            { 
                return m_rows; 
            } 
        }
        /// <summary>
        /// Returns the grid-wide cell cache. Indexing it creates and stores a Cell the first time a
        /// row-column pair is used, so enumerating it creates one cell object for every pair.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CellCollection Cells
        {
            get
            {
                return m_cells;
            }
        }

        /// <summary>
        /// Merged blocks are plain index rectangles. Inserting or removing rows or columns through
        /// the collections shifts, grows, shrinks or drops them. Adding an area here does not check
        /// for overlap, and hit tests use the first area found.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public MergeAreaCollection MergeAreas 
        { 
            get 
            { 
                return m_mergeAreas; 
            } 
        }

        /// <summary>
        /// Gibt an ob mehrere Zellen markiert werden dürfen.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public GridSelection Selection
        {
            // Selection areas are index rectangles that the grid's change handler keeps in step
            // with row and column changes. The active cell is stored separately from them.
            get
            {
                return m_selection;
            }
        }

        /// <summary>
        /// Erstellt das Grid mit Scrollbars und Panel.
        /// </summary>
        public CalvitroDataGrid2()
        {
            // Column 0 and row 0 take all remaining space for the cell panel. The second column
            // and row are auto-sized, so the vertical scroll bar sits at the right and the
            // horizontal one at the bottom, and each takes no space once SetScrollBar collapses
            // it.
            Grid contentControl = new Grid();
            contentControl.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
            contentControl.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength() });
            contentControl.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
            contentControl.RowDefinitions.Add(new RowDefinition() { Height = new GridLength() });

            // The grid's handlers are attached here, before anything else subscribes. Delegates
            // run in subscription order, so on every row or column change the grid's handler runs
            // before the position cache and the cell cache, which subscribe later in this
            // constructor.
            this.m_rows = new RowCollection(this);
            this.m_rows.AfterChanged += Rows_AfterChanged;
            this.m_columns = new ColumnCollection(this);
            this.m_columns.AfterChanged += Columns_AfterChanged;

            // Selection changes are forwarded as the grid's own parameterless event. The panel
            // created below subscribes separately to redraw cells and update the editor.
            this.m_selection = new GridSelection(this);
            this.m_selection.SelectionChanged += (selection, removed, added) => 
            {
                this.SelectionChanged?.Invoke(this);
            };
            // The state machine only stores the grid reference here. It reaches the panel and the
            // scroll bars later through the grid, so creating it before them is enough.
            m_stateMachine = new StateMachine(this);
            // Both scroll bars start hidden. The panel's measure pass sets their range and
            // visibility from the total row and column sizes.
            m_hScroll = new ScrollBar()
            {
                Orientation = Orientation.Horizontal,
                Visibility = Visibility.Hidden
            };
            contentControl.Children.Add(m_hScroll);
            Grid.SetRow(this.m_hScroll, 1);

            m_vScroll = new ScrollBar()
            {
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Hidden
            };
            contentControl.Children.Add(this.m_vScroll);
            Grid.SetColumn(this.m_vScroll, 1);

            // The panel is created before the position helper because the helper's event handlers
            // call into the panel to request measure and arrange. The panel has no row or column
            // set, so it lands in the star-sized cell at row 0, column 0.
            this.Content = contentControl;
            m_gridPanel = new GridPanel(this);
            contentControl.Children.Add(m_gridPanel);
            m_rowColumnPositionHelper = new RowColumnPositionHelper(this);

            // The cell cache subscribes last, so it disposes the cells of removed rows and columns
            // after the grid and the position helper have handled the same event. The grid-wide
            // format is built over it. Setting the borders here reaches no cell yet because there
            // are no rows, but every row and column created later copies these callbacks through
            // LinkTo.
            this.m_cells = new CellCollectionAll(this);
            m_format = new FormatHolder(m_cells);
            m_format.BorderBottom = Border.Default;
            m_format.BorderRight = Border.Default;

            // A scroll change only rearranges the panel. Measure is not needed, because the scroll
            // position does not change total sizes.
            this.m_hScroll.ValueChanged += ScrollBar_ValueChanged;
            this.m_vScroll.ValueChanged += ScrollBar_ValueChanged;
            this.m_mergeAreas = new MergeAreaCollection();
            contentControl.Background = new SolidColorBrush(Color.FromRgb(30, 30, 30));
        }

        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_gridPanel.InvalidateArrange();
        }

        /// <summary>
        /// Disposes every cached cell, which releases and disposes their data binders, then raises
        /// Disposed. The cell cache also detaches from the row and column events, so later removals
        /// no longer dispose cells.
        /// </summary>
        public void Dispose()
        {
            this.m_cells.Dispose();
            this.Disposed?.Invoke(this);
        }

        /// <summary>
        /// Callback das bei Änderung der aktiven Zelle ausgelöst.
        /// </summary>
        private void OnActiveCellChanged()
        {
            this.ActiveCellChanged?.Invoke(this);
        }

        /// <summary>
        /// Nach Änderung der Spalten, muss alles Neu berechnet werden und es muss neu gezeichnet werden.
        /// Verändert Merge-Areas und Selection-Areas.
        /// </summary>
        void Columns_AfterChanged(RowColumnCollection<Column> sender, IEnumerable<Tuple<Column, int>> columns, ListChange action)
        {
            // Column changes map areas along the column axis: the index is ColumnIndex, the size
            // is Width, and each rebuilt area keeps its row part. Measure is invalidated
            // afterwards because the total width, and so the horizontal scroll range, may have
            // changed.
            RowsColumns_AfterChanged<Column>(sender, columns, action, (area) => area.ColumnIndex, (area) => area.Width, (area, start, size) => new Area(area.RowIndex, start, area.Height, size));
            m_gridPanel.InvalidateMeasure();
        }

        /// <summary>
        /// Nach Änderung der Rows, muss alles Neu berechnet werden und es muss neu gezeichnet werden.
        /// Verändert Merge-Areas und Selection-Areas.
        /// </summary>
        private void Rows_AfterChanged(RowColumnCollection<Row> sender, IEnumerable<Tuple<Row, int>> rows, ListChange action)
        {
            // Row changes map areas along the row axis: the index is RowIndex, the size is Height,
            // and each rebuilt area keeps its column part. Measure is invalidated because the
            // total height and the vertical scroll range may have changed.
            RowsColumns_AfterChanged<Row>(sender, rows, action, (area) => area.RowIndex, (area) => area.Height, (area, start, size) => new Area(start, area.ColumnIndex, size, area.Width));
            m_gridPanel.InvalidateMeasure();
        }

        /// <summary>
        /// Shared handler that keeps the selection and the active cell on the same data after row
        /// or column inserts and removals. It works on a copy of the selection areas and on a
        /// one-by-one area for the active cell. For each changed index it shifts or resizes them
        /// along one axis through the three accessor delegates, and writes both back only if
        /// something moved. The collection has already changed when this runs, so indices read from
        /// cells describe the new layout.
        /// </summary>
        private void RowsColumns_AfterChanged<T>(RowColumnCollection<T> collection, IEnumerable<Tuple<T, int>> items, ListChange action, 
            Func<Area,int> getAreaIndex, Func<Area,int> getAreaSize, Func<Area, int,int,Area> createAreaResized) where T : IRowColumn<T>
        {
            // Stays at -1,-1 when there is no active cell. It is then only used in the removal
            // arithmetic and never written back.
            Area activeCellArea = new Area(-1, -1, 1, 1);
            // A copy, so areas can be edited freely; the live selection is replaced in one Set
            // call at the end, which raises at most one change event.
            List<Area> selectionLocal = new List<Area>(this.Selection.Areas);
            Cell activeCell = this.ActiveCell;
            if (activeCell != null)
            {
                // These are post-change indices. A row or column that was just removed is no
                // longer in the collection, so its index here is -1.
                int activeRow = activeCell.RowIndex();
                int activeColumn = activeCell.ColumnIndex();

                activeCellArea = new Area(activeRow, activeColumn, 1, 1);

                // For removals, the active cell's indices must be expressed in the layout from
                // before the removal, so the shared shifting loop below can treat them like the
                // selection areas.
                if (action == ListChange.Remove)
                {
                    // If the active cell's own row or column was removed, its -1 index is replaced
                    // by the index it had. Example: an active cell in removed row 4 gets row index
                    // 4. The removal loop keeps that index with size 0, and if a write-back
                    // happens, the final clamp maps it to the row now at index 4 or to the last
                    // row.
                    foreach (var item in items)
                    {
                        {
                            Column column = item.Item1 as Column;
                            if (column != null && activeCell.Column == column)
                            {
                                activeCellArea = new Area(activeCellArea.RowIndex, item.Item2, 1, 1);
                                break;
                            }
                        }
                        {
                            Row row = item.Item1 as Row;
                            if (row != null && activeCell.Row == row)
                            {
                                activeCellArea = new Area(item.Item2, activeCellArea.ColumnIndex, 1, 1);
                                break;
                            }
                        }
                    }
                    // Each other removed item before the active cell shifted it down by one, and
                    // adding that one back restores the pre-removal index. Example: rows 0 to 5
                    // with the active cell in row 4 and row 1 removed: the cell now reports 3,
                    // this loop makes it 4, and the removal loop below brings it back to 3.
                    foreach (var item in items)
                    {
                        {
                            Column column = item.Item1 as Column;
                            if (column != null && activeCell.Column != column && item.Item2 < activeCellArea.ColumnIndex)
                            {
                                activeCellArea = new Area(activeCellArea.RowIndex, activeCellArea.ColumnIndex + 1, 1, 1);
                            }
                        }
                        {
                            Row row = item.Item1 as Row;
                            if (row != null && activeCell.Row != row && item.Item2 < activeCellArea.RowIndex)
                            {
                                activeCellArea = new Area(activeCellArea.RowIndex + 1, activeCellArea.ColumnIndex, 1, 1);
                            }
                        }
                    }
                }
            }
            // Tracks whether any selection area or the active cell index was altered; only then
            // are the selection and the active cell written back.
            bool setSelectionOrActiveCellChanged = false;
            if (action == ListChange.Insert)
            {
                // Each inserted index pushes areas that start at or after it down by one and
                // widens areas that straddle it. Example: a selection of rows 2 to 4 (index 2,
                // height 3) moves to index 3 when a row is inserted at 2, and grows to height 4
                // when a row is inserted at 3 or 4.
                foreach (var item in items)
                {
                    for (int i = selectionLocal.Count - 1; i >= 0; i--)
                    {
                        var area = selectionLocal[i];
                        int areaIndex = getAreaIndex(area);
                        int areaSize = getAreaSize(area);

                        if (areaIndex >= item.Item2)
                        {
                            selectionLocal[i] = createAreaResized(area, areaIndex + 1, areaSize);
                            setSelectionOrActiveCellChanged = true;
                        }
                        else if (areaIndex + areaSize > item.Item2)
                        {
                            selectionLocal[i] = createAreaResized(area, areaIndex, areaSize + 1);
                            setSelectionOrActiveCellChanged = true;
                        }
                    }
                }
            }
            // Removals are applied one item at a time, in the order the collection reported them.
            // The collection's Clear reports indices from highest to lowest, so each later index
            // is still valid after the earlier ones have been applied.
            if (action == ListChange.Remove)
            {
                foreach (var item in items)
                {
                    // The active cell area moves up when a row or column before it is removed. If
                    // its own index is removed, its size drops to 0 and the index is left pointing
                    // at the position that now follows.
                    int activeCellIndex = getAreaIndex(activeCellArea);
                    int activeCellSize = getAreaSize(activeCellArea);
                    if (activeCellIndex > item.Item2)
                    {
                        activeCellArea = createAreaResized(activeCellArea, activeCellIndex - 1, activeCellSize);
                        setSelectionOrActiveCellChanged = true;
                    }
                    else if (activeCellIndex + activeCellSize > item.Item2)
                    {
                        activeCellArea = createAreaResized(activeCellArea, activeCellIndex, 0);
                    }
                    // Runs backwards so that RemoveAt does not shift entries not yet visited. An
                    // area after the removed index moves up by one; an area covering it shrinks by
                    // one and is dropped at size 0. Example: rows 3 to 5 lose row 4 and become
                    // rows 3 to 4, while a single-row area on the removed row disappears.
                    for (int i = selectionLocal.Count - 1; i >= 0; i--)
                    {
                        var area = selectionLocal[i];
                        int areaIndex = getAreaIndex(area);
                        int areaSize = getAreaSize(area);

                        if (areaIndex > item.Item2)
                        {
                            selectionLocal[i] = createAreaResized(area, areaIndex - 1, areaSize);
                            setSelectionOrActiveCellChanged = true;
                        }
                        else if (areaIndex + areaSize > item.Item2)
                        {
                            int size = areaSize - 1;
                            if (size > 0)
                            {
                                selectionLocal[i] = createAreaResized(area, areaIndex, size);
                            }
                            else
                            {
                                selectionLocal.RemoveAt(i);
                            }
                            setSelectionOrActiveCellChanged = true;
                        }
                    }
                }
            }
            if (setSelectionOrActiveCellChanged)
            {
                // The active cell is reassigned from the adjusted indices, clamped into 0..Count-1
                // on both axes, so it lands on an existing cell even after its own row or column
                // was removed. The setter raises ActiveCellChanged only if this yields a different
                // cell.
                if (activeCell != null && this.m_rows.Count > 0 && this.m_columns.Count > 0)
                {
                    this.ActiveCell = this.Cells[this.Rows[Math.Min(this.Rows.Count - 1, Math.Max(0, activeCellArea.RowIndex))], this.Columns[Math.Min(this.Columns.Count - 1, Math.Max(0, activeCellArea.ColumnIndex))]];                                    
                }
                // Replaces the selection in one batch. GridSelection compares the new areas with
                // the previous ones and raises SelectionChanged only on a real difference.
                this.Selection.Set(selectionLocal);
            }
        }


        /// <summary>
        /// Zeichnen Zelle manuell
        /// </summary>
        /// <param name="cell"></param>
        public void Invalidate(Cell cell)
        {
            // Forces the cell's content control to render again, and creates that control first if
            // the cell had none. The cached text drawing is not marked stale here, so new data
            // shows through the binder's update event, which marks the content dirty.
            if (cell != null && cell.ContentControl != null)
            {
                cell.ContentControl.InvalidateVisual();
            }
        }

        private void OnCellClicked(Cell cell, MouseEventArgs  mouseArgs)
        {
            this.CellClicked?.Invoke(this, cell, mouseArgs);
        }

        /// <summary>
        /// Scrolls each axis by the smallest amount that brings the cell fully into the region not
        /// covered by fixed rows or columns. A cell in a fixed column does not move the horizontal
        /// bar, and one in a fixed row does not move the vertical bar. Results are clamped to the
        /// scroll range, so a cell larger than the view may stay partly hidden.
        /// </summary>
        public void ScrollIntoView(Cell cell)
        {
            var panelSize = m_gridPanel.RenderSize;

            if(cell.ColumnIndex() >= this.Columns.FixedCount)
            {
                // Left edge of the cell in panel coordinates. moveableLeft is where the scrolling
                // region starts, the left edge of the first non-fixed column, so a cell partly
                // under the fixed columns counts as hidden.
                double cellLeftReal = this.m_rowColumnPositionHelper.GetPosition(cell.Column) - this.m_hScroll.Value;
                double moveableLeft = 0;
                if (this.Columns.FixedCount > 0)
                {
                    moveableLeft = m_rowColumnPositionHelper.GetPosition(this.Columns[Math.Min(this.Columns.Count - 1, this.Columns.FixedCount)]);
                }
                double newScrollPos = this.m_hScroll.Value;
                // Example: fixed columns end at 200, the scroll value is 250 and the cell is at
                // unscrolled 400, giving 150; the bar moves back by 50 to 200, so the cell starts
                // exactly at the fixed edge. A cell at 500 with width 100 in a 300-wide panel
                // spans 250 to 350, so the bar moves forward by 50 to 300 instead.
                if (cellLeftReal < moveableLeft)
                {
                    newScrollPos = Math.Max(0, Math.Min(this.m_hScroll.Maximum, newScrollPos - (moveableLeft - cellLeftReal)));
                }
                else if (cellLeftReal + cell.Column.Width > panelSize.Width)
                {
                    newScrollPos = Math.Max(0, Math.Min(this.m_hScroll.Maximum, newScrollPos + (cellLeftReal + cell.Column.Width) - panelSize.Width));
                }
                // The value is written only when it differs, which avoids a ValueChanged event and
                // the rearrange it triggers.
                if(newScrollPos != this.m_hScroll.Value)
                {
                    this.m_hScroll.Value = newScrollPos;
                }
            }
            // Vertical version of the same logic, using row tops, the fixed rows' end and the
            // panel height.
            if (cell.RowIndex() >= this.Rows.FixedCount)
            {
                double cellTopReal = this.m_rowColumnPositionHelper.GetPosition(cell.Row) - this.m_vScroll.Value;
                double moveableTop = 0;
                if (this.Rows.FixedCount > 0)
                {
                    moveableTop = this.m_rowColumnPositionHelper.GetPosition(this.Rows[Math.Min(this.Rows.Count - 1, this.Rows.FixedCount)]);
                }
                double newScrollPos = this.m_vScroll.Value;
                if (cellTopReal < moveableTop)
                {
                    newScrollPos = Math.Max(0, Math.Min(this.m_vScroll.Maximum, newScrollPos - (moveableTop - cellTopReal)));
                }
                else if (cellTopReal + cell.Row.Height > panelSize.Height)
                {
                    newScrollPos = Math.Max(0, Math.Min(this.m_vScroll.Maximum, newScrollPos + (cellTopReal + cell.Row.Height) - panelSize.Height));
                }
                if (newScrollPos != this.m_vScroll.Value)
                {
                    this.m_vScroll.Value = newScrollPos;
                }
            }
        }

        /// <summary>
        /// Scrollposition, beim Setzen auf den gültigen Bereich begrenzt.
        /// </summary>
        public Point ScrollPosition
        {
            get
            {
                return new Point(m_hScroll.Value, m_vScroll.Value);
            }
            set
            {
                // Clamps each coordinate into 0..Maximum of its bar. Example: with Maximum 700, a
                // request of 900 lands at 700 and a request of -5 lands at 0.
                m_hScroll.Value = Math.Max(0, Math.Min(m_hScroll.Maximum, value.X));
                m_vScroll.Value = Math.Max(0, Math.Min(m_vScroll.Maximum, value.Y));
            }
        }

        /// <summary>
        /// Dictionary für Column und Row helper.
        /// O(2*n) wird in O(1) umgewandelt
        /// </summary>
        internal readonly RowColumnPositionHelper m_rowColumnPositionHelper;
        /// <summary>
        /// Das Format das global angewendet wird.
        /// </summary>
        private readonly FormatHolder m_format;
        /// <summary>
        /// Column und row helper class damit nicht immer alles neu gerechnet werden muss.
        /// </summary>
        internal class RowColumnPositionHelper
        {
            private CalvitroDataGrid2 m_dataGrid;

            /// <summary>
            /// Returns the unscrolled top of a row, which is the sum of the heights of the visible
            /// rows before it. Cached results are reused. On a miss, the method walks back to the
            /// nearest row with a cached top, or to row 0, then walks forward again, caching every
            /// row it passed. Row 0 and rows not in the collection return 0 and are never cached.
            /// </summary>
            public double GetPosition(Row row)
            {
                double position;
                // On a miss, TryGetValue leaves position at 0, and the backward walk starts adding
                // to that value.
                if (m_rowPositionDict.TryGetValue(row, out position) == false)
                {
                    int selfIndex = m_dataGrid.Rows.IndexOf(row);
                    if (selfIndex <= 0)
                    {
                        position = 0;
                    }
                    else
                    {
                        Stack<Row> stack = new Stack<Row>();
                        // Heights added while pushing rows are discarded when the base is found.
                        // Example: heights 20, 30 and 25 for rows 0 to 2, a request for row 3 and
                        // an empty cache: rows 2 and 1 are pushed, and at row 0 the position
                        // resets to 0 and adds 20. Popping then caches row 1 at 20 and row 2 at
                        // 50, and row 3 is cached and returned at 75.
                        for (int i = selfIndex-1; i >= 0; i--)
                        {
                            var item = m_dataGrid.Rows[i];
                            bool isDone = false;
                            // Row 0 is the base, with top 0; its own height is added below before
                            // the loop ends.
                            if (i == 0)
                            {
                                position = 0;
                                isDone = true;
                            }
                            else
                            {
                                // A cached row ends the walk. Its cached top becomes the base and
                                // its height is added, giving the top of the next row down.
                                if (m_rowPositionDict.TryGetValue(item, out double value) == false)
                                {
                                    stack.Push(item);
                                }
                                else
                                {
                                    position = value;
                                    isDone = true;
                                }
                            }
                            // Hidden rows are left out of the sum, so a hidden row shares its top
                            // with the next visible one.
                            if (item.Visible)
                            {
                                position += item.Height;
                            }
                            if (isDone)
                            {
                                break;
                            }
                        }
                        // Unwinds from top to bottom, caching each row's top before adding its
                        // height, so later lookups for these rows are dictionary hits.
                        while (stack.Count > 0)
                        {
                            var item = stack.Pop();
                            m_rowPositionDict.Add(item, position);
                            if (item.Visible)
                            {
                                position += item.Height;
                            }
                        }
                        m_rowPositionDict.Add(row, position);
                    }
                }
                return position;
            }

            /// <summary>
            /// Column counterpart of the row lookup. The left edge is the summed width of the
            /// visible columns before the column; it is cached the same way and invalidated by the
            /// column handlers below.
            /// </summary>
            public double GetPosition(Column column)
            {
                double position;
                if (m_columnPositionDict.TryGetValue(column, out position) == false)
                {
                    int selfIndex = m_dataGrid.Columns.IndexOf(column);
                    if (selfIndex <= 0)
                    {
                        position = 0;
                    }
                    else
                    {
                        Stack<Column> stack = new Stack<Column>();
                        for (int i = selfIndex - 1; i >= 0; i--)
                        {
                            var item = m_dataGrid.Columns[i];
                            bool isDone = false;
                            if (i == 0)
                            {
                                position = 0;
                                isDone = true;
                            }
                            else
                            {
                                if (m_columnPositionDict.TryGetValue(item, out double value) == false)
                                {
                                    stack.Push(item);
                                }
                                else
                                {
                                    position = value;
                                    isDone = true;
                                }
                            }
                            if (item.Visible)
                            {
                                position += item.Width;
                            }
                            if (isDone)
                            {
                                break;
                            }
                        }
                        while (stack.Count > 0)
                        {
                            var item = stack.Pop();
                            m_columnPositionDict.Add(item, position);
                            if (item.Visible)
                            {
                                position += item.Width;
                            }
                        }
                        m_columnPositionDict.Add(column, position);
                    }
                }
                return position;
            }
            private Dictionary<Row, double> m_rowPositionDict = new Dictionary<Row, double>();
            private Dictionary<Column, double> m_columnPositionDict = new Dictionary<Column, double>();
            /// <summary>
            /// Cache invalidation is driven only by these four events. FixedCount and the scroll
            /// values do not affect the cached offsets, which are unscrolled and independent of
            /// fixed counts.
            /// </summary>
            public RowColumnPositionHelper(CalvitroDataGrid2 dataGrid)
            {
                m_dataGrid = dataGrid;
                m_dataGrid.Rows.AfterChanged += Rows_AfterChanged;
                m_dataGrid.Rows.HeightChanged += Rows_HeightChanged;
                m_dataGrid.Columns.AfterChanged += Columns_AfterChanged;
                m_dataGrid.Columns.WidthChanged += Columns_WidthChanged;
            }

            /// <summary>
            /// A height or visibility change moves every row below the changed one, so their cached
            /// tops are dropped; the changed row's own top stays valid. Example: a change to row 2
            /// of 10 drops rows 3 to 9.
            /// </summary>
            private void Rows_HeightChanged(Row row)
            {
                int index = m_dataGrid.Rows.IndexOf(row);
                for (int i = index+1; i < m_dataGrid.Rows.Count; i++)
                {
                    m_rowPositionDict.Remove(m_dataGrid.Rows[i]);
                }
                // Arrange repositions the cell controls; measure recomputes the total sizes and
                // the scroll ranges.
                m_dataGrid.m_gridPanel.InvalidateArrange();
                m_dataGrid.m_gridPanel.InvalidateMeasure();
            }

            /// <summary>
            /// For inserts and removals, every cached top from the lowest affected index to the end
            /// is dropped, plus the listed items themselves. minIndex starts at Count - 1, so an
            /// empty item list, as raised by Sort, drops only the last row. After Clear, Count is 0
            /// and minIndex is -1, so only the listed items are removed.
            /// </summary>
            private void Rows_AfterChanged(object sender, IEnumerable<Tuple<Row, int>> rowIndices, ListChange action)
            {
                int minIndex =  m_dataGrid.Rows.Count -1;
                foreach(var item in rowIndices)
                {
                    minIndex = Math.Min(minIndex, item.Item2);
                    m_rowPositionDict.Remove(item.Item1);
                }
                if(minIndex >= 0)
                {
                    for (int i = minIndex; i < m_dataGrid.Rows.Count; i++)
                    {
                        m_rowPositionDict.Remove(m_dataGrid.Rows[i]);
                    }
                }
                m_dataGrid.m_gridPanel.InvalidateArrange();
                m_dataGrid.m_gridPanel.InvalidateMeasure();
            }

            /// <summary>
            /// Used after sorting, where every index can change at once.
            /// </summary>
            public void ClearRowCache()
            {
                m_rowPositionDict.Clear();
            }

            /// <summary>
            /// Column counterpart of the height handler: the lefts of all columns after the changed
            /// one are dropped.
            /// </summary>
            private void Columns_WidthChanged(Column column)
            {
                int index = m_dataGrid.Columns.IndexOf(column);
                for (int i = index + 1; i < m_dataGrid.Columns.Count; i++)
                {
                    m_columnPositionDict.Remove(m_dataGrid.Columns[i]);
                }
                m_dataGrid.m_gridPanel.InvalidateArrange();
                m_dataGrid.m_gridPanel.InvalidateMeasure();
            }

            /// <summary>
            /// Column counterpart of the row change handler, with the same minIndex rule.
            /// </summary>
            private void Columns_AfterChanged(object sender, IEnumerable<Tuple<Column, int>> columnIndices, ListChange action)
            {
                int minIndex = m_dataGrid.Columns.Count - 1;
                foreach (var item in columnIndices)
                {
                    minIndex = Math.Min(minIndex, item.Item2);
                    m_columnPositionDict.Remove(item.Item1);
                }
                if (minIndex >= 0)
                {
                    for (int i = minIndex; i < m_dataGrid.Columns.Count; i++)
                    {
                        m_columnPositionDict.Remove(m_dataGrid.Columns[i]);
                    }
                }
                m_dataGrid.m_gridPanel.InvalidateArrange();
                m_dataGrid.m_gridPanel.InvalidateMeasure();
            }

            public void ClearColumnCache()
            {
                m_columnPositionDict.Clear();
            }
        }


        /// <summary>
        /// Die ColumnCollection
        /// </summary>
        public class ColumnCollection : RowColumnCollection<Column>
        {
            /// <summary>
            /// Typed public face of the base class's protected delegate. Each collection exposes it
            /// under its own type, and for rows the size event is named HeightChanged.
            /// </summary>
            public event Action<RowColumnCollection<Column>, IEnumerable<Tuple<Column, int>>, ListChange> AfterChanged
            {
                add
                {
                    m_afterChanged += value;
                }
                remove
                {
                    m_afterChanged -= value;
                }
            }

            /// <summary>
            /// Raised when a column's width or visibility changes, since a visibility toggle also
            /// fires the column's SizeChanged.
            /// </summary>
            public event Action<Column> WidthChanged
            {
                add
                {
                    m_sizeChanged += value;
                }
                remove
                {
                    m_sizeChanged -= value;
                }
            }

            /// <summary>
            /// The factory lambda reads dataGrid.Columns when a column is added, not now, so it
            /// sees this collection once the grid has stored it. The three area delegates tell the
            /// base class to shift merge areas along the column axis.
            /// </summary>
            public ColumnCollection(CalvitroDataGrid2 dataGrid) : base(dataGrid, () => new Column(dataGrid.Columns), 
                (area) => area.ColumnIndex, 
                (area) => area.Width, 
                (area, index, size) => new Area(area.RowIndex, index, area.Height, size))
            {
            }
        }
        /// <summary>
        /// Alle Spalten
        /// </summary>
        private readonly ColumnCollection m_columns;
        /// <summary>
        /// Alle Zeilen
        /// </summary>
        private readonly RowCollection m_rows;

        /// <summary>
        /// Die RowCollection.
        /// </summary>
        public class RowCollection : RowColumnCollection<Row>
        {
            /// <summary>
            /// Row version of the change event; the grid, the position helper and the cell cache
            /// subscribe to it, in that order.
            /// </summary>
            public event Action<RowColumnCollection<Row>, IEnumerable<Tuple<Row, int>>, ListChange> AfterChanged 
            {
                add
                {
                    m_afterChanged += value;
                }
                remove
                {
                    m_afterChanged -= value;
                }
            }

            /// <summary>
            /// Raised when a row's height or visibility changes.
            /// </summary>
            public event Action<Row> HeightChanged 
            {
                add
                {
                    m_sizeChanged += value;
                }
                remove
                {
                    m_sizeChanged -= value;
                }
            }

            /// <summary>
            /// Row version: the factory reads dataGrid.Rows lazily, and the area delegates work on
            /// RowIndex and Height.
            /// </summary>
            public RowCollection(CalvitroDataGrid2 dataGrid) : base(dataGrid, ()=>new Row(dataGrid.Rows), 
                (area)=>area.RowIndex, 
                (area)=>area.Height, 
                (area, index, size)=> new Area(index, area.ColumnIndex, size, area.Width))
            {
            }
        }

        /// <summary>
        /// Die Collection für Column und Row
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class RowColumnCollection<T> : IEnumerableCount<T>
             where T : IRowColumn<T>
        {
            /// <summary>
            /// Items are pairs of element and index: the new index for inserts, and the index the
            /// element had for removals.
            /// </summary>
            protected Action<RowColumnCollection<T>, IEnumerable<Tuple<T, int>>, ListChange> m_afterChanged;
            /// <summary>
            /// Raised for each element size change. The collection clears its total-size cache
            /// before forwarding the event.
            /// </summary>
            protected Action<T> m_sizeChanged;

            /// <summary>
            /// The list order defines row and column indices. Selection and merge areas refer to
            /// positions in this list, not to elements.
            /// </summary>
            private readonly List<T> m_innerCollection = new List<T>();
            private readonly Func<T> m_factoryCallback;
            private readonly CalvitroDataGrid2 m_dataGrid;

            private readonly Func<Area, int> m_getAreaIndex;
            private readonly Func<Area, int> m_getAreaSize;
            private readonly Func<Area, int, int, Area> m_createAreaResized;

            internal RowColumnCollection(CalvitroDataGrid2 dataGrid, Func<T> factoryCallback, Func<Area, int> getAreaIndex, Func<Area, int> getAreaSize, Func<Area, int, int, Area> createAreaResized)
            {
                m_dataGrid = dataGrid;
                m_factoryCallback = factoryCallback;
                m_getAreaIndex = getAreaIndex;
                m_getAreaSize = getAreaSize;
                m_createAreaResized = createAreaResized;
            }

            /// <summary>
            /// Linear search by reference; returns -1 for an element that is not in this
            /// collection.
            /// </summary>
            public int IndexOf(T item)
            {
                return this.m_innerCollection.IndexOf(item);
            }

            /// <summary>
            /// Fügt eine neue Spalte/Zeile hinzu.
            /// </summary>
            /// <returns></returns>
            public T Add()
            {
                // Appends through the factory, hooks the element's size event, clears the
                // total-size cache and reports one insert at the old Count. Unlike Insert, Add
                // does not shift merge areas.
                var item = this.m_factoryCallback();
                item.SizeChanged += ItemSizeChanged;
                int index = m_innerCollection.Count;
                this.m_innerCollection.Add(item);
                this.m_sizeCache = null;
                this.m_afterChanged?.Invoke(this, new Tuple<T, int>[] { new Tuple<T, int>(item, index) }, ListChange.Insert);
                return item;
            }

            /// <summary>
            /// Appends count elements and reports them in a single insert event with ascending
            /// indices, so each listener runs once. A count of zero or less does nothing.
            /// </summary>
            public void Add(int count)
            {
                if(count <= 0)
                {
                    return;
                }
                var args = new Tuple<T, int>[count];
                for (int i = 0; i < count; i++)
                {
                    var item = this.m_factoryCallback();
                    item.SizeChanged += ItemSizeChanged;
                    int index = m_innerCollection.Count;
                    this.m_innerCollection.Add(item);
                    args[i] = new Tuple<T, int>(item, index);
                }
                this.m_sizeCache = null;
                this.m_afterChanged?.Invoke(this, args, ListChange.Insert);
            }
            /// <summary>
            /// Fügt eine neue Spalte/Zeile hinzu vor den index.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public T Insert(int index)
            {
                // Merge areas are adjusted before the element is inserted and the event is raised.
                // An area starting at or after the index moves one further; an area spanning it
                // grows by one. Example: merged rows 3 to 5 become rows 3 to 6 after Insert(4),
                // and rows 4 to 6 after Insert(3). The index must lie within 0..Count.
                var item = this.m_factoryCallback();
                item.SizeChanged += ItemSizeChanged;
                //nach dem einfügen eines neus Zeile/Spalte vergrößern sich die Bereiche
                for (int i = m_dataGrid.m_mergeAreas.Count - 1; i >= 0; i--)
                {
                    var area = m_dataGrid.m_mergeAreas[i];
                    int areaIndex = m_getAreaIndex(area);
                    int areaSize = m_getAreaSize(area);

                    if (areaIndex >= index)
                    {
                        m_dataGrid.m_mergeAreas[i] = m_createAreaResized(area, areaIndex + 1, areaSize);
                    }
                    else if (areaIndex + areaSize > index)
                    {
                        m_dataGrid.m_mergeAreas[i] = m_createAreaResized(area, areaIndex, areaSize + 1);
                    }
                }
                this.m_innerCollection.Insert(index, item);
                this.m_sizeCache = null;
                this.m_afterChanged?.Invoke(this, new Tuple<T, int>[] { new Tuple<T, int>(item, index) }, ListChange.Insert);
                return item;
            }

            /// <summary>
            /// Size and visibility changes alter the sum, so the cache is cleared before listeners
            /// such as the position helper run.
            /// </summary>
            private void ItemSizeChanged(T item)
            {
                this.m_sizeCache = null;
                OnSizeChanged(item);
            }
            private void OnSizeChanged(T row)
            {
                m_sizeChanged?.Invoke(row);
            }

            /// <summary>
            /// Löscht alle Spalten/Zeilen
            /// </summary>
            public void Clear()
            {
                // Listeners get one remove event listing all elements, ordered from the highest
                // index down so each index stays valid while handlers apply the removals one by
                // one. Example: three rows are reported as (row2, 2), (row1, 1), (row0, 0). The
                // argument array is built only when someone listens.
                if(this.m_innerCollection.Count > 0)
                {
                    Tuple<T, int>[] args = null;
                    if (m_afterChanged != null)
                    {
                        args = new Tuple<T, int>[this.m_innerCollection.Count];
                        for (int i = 0; i < this.m_innerCollection.Count; i++)
                        {
                            args[(this.m_innerCollection.Count - 1) - i] = new Tuple<T, int>(this.m_innerCollection[i], i);
                        }
                    }
                    // Size handlers are detached so that removed elements no longer reach this
                    // collection.
                    foreach (var item in this.m_innerCollection)
                    {
                        item.SizeChanged -= ItemSizeChanged;
                    }
                    this.m_innerCollection.Clear();
                    this.m_sizeCache = null;
                    this.m_afterChanged?.Invoke(this, args, ListChange.Remove);
                }
            }

            public bool Contains(T item)
            {
                return this.m_innerCollection.Contains(item);
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                this.m_innerCollection.CopyTo(array, arrayIndex);
            }


            /// <summary>
            /// Throws for an index outside the list; otherwise the same as Remove on that element.
            /// </summary>
            public void RemoveAt(int index)
            {
                this.Remove(this.m_innerCollection[index]);
            }

            /// <summary>
            /// Anzahl der Spalten/Zeilen
            /// </summary>
            public int Count
            {
                get
                {
                    return this.m_innerCollection.Count; 
                }
            }

            /// <summary>
            /// Gibt eine Spalte/Zeile zurück.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public T this[int index]
            {
                get
                {
                    return this.m_innerCollection[index];
                }
            }

            /// <summary>
            /// Löscht eine Spalte/Zeile
            /// </summary>
            /// <param name="item"></param>
            public bool Remove(T item)
            {
                // The index is taken before removal, so merge areas and listeners learn where the
                // element was. An element not in the list returns false and raises nothing.
                int index = m_innerCollection.IndexOf(item);
                if (index >= 0 && this.m_innerCollection.Remove(item))
                {
                    item.SizeChanged -= ItemSizeChanged;
                    this.m_sizeCache = null;
                    // Merge areas after the index move up, and areas covering it shrink by one and
                    // are removed at size 0. Example: merged columns 2 to 4 lose column 3 and
                    // become 2 to 3, while a one-column area on column 3 is deleted.
                    for (int i = m_dataGrid.m_mergeAreas.Count - 1; i >= 0; i--)
                    {
                        var area = m_dataGrid.m_mergeAreas[i];
                        int areaIndex = m_getAreaIndex(area);
                        int areaSize = m_getAreaSize(area);

                        if (areaIndex > index)
                        {
                            m_dataGrid.m_mergeAreas[i] = m_createAreaResized(area, areaIndex - 1, areaSize);
                        }
                        else if (areaIndex + areaSize > index)
                        {
                            int size = areaSize - 1;
                            if (size > 0)
                            {
                                m_dataGrid.m_mergeAreas[i] = m_createAreaResized(area, areaIndex, size);
                            }
                            else
                            {
                                m_dataGrid.m_mergeAreas.RemoveAt(i);
                            }
                        }
                    }
                    this.m_afterChanged?.Invoke(this, new Tuple<T, int>[] { new Tuple<T, int>(item, index) }, ListChange.Remove);
                    return true;                    
                }
                return false;
            }

            public IEnumerator<T> GetEnumerator()
            {
                return ((IEnumerable<T>)m_innerCollection).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable)m_innerCollection).GetEnumerator();
            }


            /// <summary>
            /// Null means stale. The cache is cleared on every add, insert, removal, clear and
            /// element size or visibility change. Sorting keeps it, because the sum does not depend
            /// on order.
            /// </summary>
            private double? m_sizeCache;
            /// <summary>
            /// Sum of the sizes of visible elements; the panel uses it to size the scroll bars.
            /// Example: widths 100, 80 (hidden) and 50 give 150.
            /// </summary>
            public double TotalSize
            {
                get
                {
                    if(this.m_sizeCache == null)
                    {
                        double res = 0;
                        foreach (var item in this.m_innerCollection)
                        {
                            if (item.Visible)
                            {
                                res += item.Size;
                            }
                        }
                        this.m_sizeCache = res;
                    }
                    return this.m_sizeCache.Value;
                }
            }


            /// <summary>
            /// Sortiert die Zeilen/Spalten nach einem Comparator.
            /// ACHTUNG: Eine ungleicher Fall ist für den User am Ende des Grids zu sehen. Solange es nur 1 Spalte mit Sortierung gibt ist alles wie erwartet.
            /// </summary>
            /// <param name="comparer"></param>
            public void Sort(IComparer<T> comparer)
            {
                this.Sort(comparer.Compare);
            }

            /// <summary>
            /// Sortiert die Zeilen/Spalten nach einem Comparator.
            /// ACHTUNG: Eine ungleicher Fall ist für den User am Ende des Grids zu sehen. Solange es nur 1 Spalte mit Sortierung gibt ist alles wie erwartet.
            /// </summary>
            /// <param name="comparison"></param>
            public void Sort(Comparison<T> comparison)
            {
                // List.Sort is not stable, so elements that compare equal may change their
                // relative order between sorts.
                this.m_innerCollection.Sort(comparison);
                // Clears the position cache of the axis this collection holds.
                if (this is ColumnCollection)
                {
                    m_dataGrid.m_rowColumnPositionHelper.ClearColumnCache();
                }
                else
                {
                    m_dataGrid.m_rowColumnPositionHelper.ClearRowCache();
                }
                // Listeners get an insert event with no items. The grid's handler then changes
                // nothing, but the position helper invalidates the panel so the new order is
                // drawn. Selection and merge areas are index-based and are not remapped, while the
                // active cell, held as a Cell, moves with its row.
                this.m_afterChanged?.Invoke(this, Enumerable.Empty<Tuple<T, int>>(), ListChange.Insert);
            }


            public CalvitroDataGrid2 DataGrid 
            { 
                get 
                { 
                    return m_dataGrid; 
                } 
            }

            private int m_fixedCount = 0;
            public int FixedCount
            {
                get
                {
                    return m_fixedCount;
                }
                set
                {
                    // Negative values become 0. The first FixedCount elements stay in place while
                    // the rest scroll. The value may exceed Count, in which case every element is
                    // treated as fixed.
                    if(value < 0)
                    {
                        value = 0;
                    }
                    if (value != m_fixedCount)
                    {
                        m_fixedCount = value;
                        m_dataGrid.InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary für Zellen, ohne ist die Performance bei drüberfahren mit der Maus sehr schlecht, weil die Zellen immer neu erstelllt werden.
        /// </summary>
        private readonly CellCollectionAll m_cells;

        /// <summary>
        /// Das Format das global angewendet wird.
        /// </summary>
        internal FormatHolder FormatInternal { get { return m_format; } }
        /// <summary>
        /// Das Format das global angewendet wird.
        /// </summary>
        public ICellFormat Format { get { return m_format; } }

        /// <summary>
        /// Alle Bereiche die verbunden sind
        /// </summary>
        private readonly MergeAreaCollection m_mergeAreas;
        /// <summary>
        /// Alle markierten Bereiche
        /// </summary>
        private readonly GridSelection m_selection;
        /// <summary>
        /// Die Zustands Maschine. FÜr Eingabe per Maus und Eingabe.
        /// </summary>
        private readonly StateMachine m_stateMachine;

        /// <summary>
        /// Vertikale Scrollbar
        /// </summary>
        private readonly ScrollBar m_vScroll;
        /// <summary>
        /// Horizontale Scrollbar
        /// </summary>
        private readonly ScrollBar m_hScroll;
        private readonly GridPanel m_gridPanel;

        /// <summary>
        /// Index einer Zeile/Spalte mit ihrer Position im Panel.
        /// </summary>
        private class IndexPosition
        {
            /// <summary>
            /// Index is the position in the row or column collection. Position is the scrolled
            /// offset in panel coordinates, which can be negative or lie under the fixed rows or
            /// columns.
            /// </summary>
            public readonly int Index;
            public readonly double Position;

            public IndexPosition(int index, double position)
            {
                Index = index;
                Position = position;
            }
        }


        /// <summary>
        /// Panel in dem alles gezeichnet wird und reagiert wird.
        /// </summary>
        private class GridPanel : Panel
        {
            private readonly CalvitroDataGrid2 m_grid;

            /// <summary>
            /// The single editor control shared by all cells. While it is Visible it replaces the
            /// active cell's content in arrange, and its text box receives typing and focus.
            /// </summary>
            internal readonly PropertyControl m_propertyControl;

            public GridPanel(CalvitroDataGrid2 grid)
            {
                this.m_grid = grid;
                this.m_propertyControl = new PropertyControl();
                this.m_propertyControl.BorderBrush = System.Windows.Media.Brushes.White;
                this.m_propertyControl.BorderThickness = new Thickness(1);
                // ClipToBounds keeps cells that extend past the panel from drawing over the scroll
                // bars. The transparent background makes empty space hit-testable, so mouse events
                // arrive even between cells.
                this.ClipToBounds = true;
                this.Background = System.Windows.Media.Brushes.Transparent;
                // Subscribes after the grid's forwarding handler, so the editor update runs after
                // the grid's own SelectionChanged listeners.
                grid.m_selection.SelectionChanged += OnSelectionChanged;
                // Focusable, so that Keyboard.Focus works and key events reach this panel's
                // handlers.
                this.Focusable = true;
            }

            /// <summary>
            /// Claims the whole available size and uses measure only to update the scroll bars.
            /// Children are never measured here; ArrangeOverride only arranges them.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                SetScrollBars(constraint);
                return constraint;
            }

            private void SetScrollBars(Size constraint)
            {
                double height = this.m_grid.Rows.TotalSize;
                double width = this.m_grid.Columns.TotalSize;
                SetScrollBar(this.m_grid.m_hScroll, width, constraint.Width);
                SetScrollBar(this.m_grid.m_vScroll, height, constraint.Height);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                // Mouse.GetPosition(this) gives panel coordinates, the space that hit tests, edge
                // checks and auto-scroll all work in.
                this.m_grid.m_stateMachine.OnMouseMove(e, Mouse.GetPosition(this));
                base.OnMouseMove(e);
            }

            protected override void OnMouseLeave(MouseEventArgs e)
            {
                this.m_grid.m_stateMachine.OnMouseLeave(e, Mouse.GetPosition(this));
                base.OnMouseLeave(e);
            }


            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                // Takes keyboard focus first, so later key events reach this panel's preview
                // handlers.
                Keyboard.Focus(this);
                this.m_grid.m_stateMachine.OnMouseLeftButtonDown(e, Mouse.GetPosition(this));
                base.OnMouseDown(e);
            }

            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
            {
                this.m_grid.m_stateMachine.OnMouseLeftButtonUp(e, Mouse.GetPosition(this));
                base.OnMouseLeftButtonUp(e);
            }

            protected override void OnMouseWheel(MouseWheelEventArgs e)
            {
                // One standard wheel notch is 120, so each notch moves by SmallChange, which is 30
                // units once a bar has range. Vertical scrolling wins whenever it has range; the
                // horizontal bar is used only when there is no vertical range. Example: a Delta of
                // -240 moves the vertical bar down by 60, and the bar coerces the result into its
                // range.
                if (e.Delta != 0)
                {
                    if (this.m_grid.m_vScroll.Maximum > 0)
                    {
                        this.m_grid.m_vScroll.Value -= this.m_grid.m_vScroll.SmallChange * ((double)e.Delta / 120);
                        e.Handled = true;
                    }
                    else if (this.m_grid.m_hScroll.Maximum > 0)
                    {
                        this.m_grid.m_hScroll.Value -= this.m_grid.m_hScroll.SmallChange * ((double)e.Delta / 120);
                        e.Handled = true;
                    }
                }
                base.OnMouseWheel(e);
            }

            protected override void OnPreviewKeyDown(KeyEventArgs e)
            {
                // Preview events tunnel through this panel before they reach the editor's text
                // box, so the state machine sees keys first; when it sets Handled, the text box
                // does not get them.
                this.m_grid.m_stateMachine.OnPreviewKeyDown(e);
                base.OnPreviewKeyDown(e);
            }

            protected override void OnPreviewTextInput(TextCompositionEventArgs e)
            {
                this.m_grid.m_stateMachine.OnPreviewTextInput(e);
                base.OnPreviewTextInput(e);
            }

            /// <summary>
            /// Gibt die Zelle an dem point an.
            /// </summary>
            /// <param name="point"></param>
            /// <returns></returns>
            internal Cell GetCellAt(Point point)
            {
                // Returns null over empty space beyond the last row or column. A point inside a
                // merged area maps to the area's top-left cell, so a click anywhere in a merged
                // block hits the same cell.
                IndexPosition rowPos = GetRowPositionAt(point.Y);
                if (rowPos != null)
                {
                    IndexPosition columnPos = GetColumnPositionAt(point.X);
                    if (columnPos != null)
                    {
                        //wenn die Zelle in einem Merge-Bereich liegt, muss ich den Index auf den Anfang des Bereichs umrechnen
                        foreach (Area mergeArea in m_grid.m_mergeAreas)
                        {
                            if (mergeArea.ContainsRow(rowPos.Index) && mergeArea.ContainsColumn(columnPos.Index))
                            {
                                return m_grid.Cells[mergeArea.RowIndex, mergeArea.ColumnIndex];
                            }
                        }
                        return m_grid.Cells[rowPos.Index, columnPos.Index];
                    }
                }
                return null;
            }

            /// <summary>
            /// Gibt alle Zeilen an die am angegebenen Y-Wert stehen.
            /// Nimmt in Betracht, dass es auch einfach Leerraum geben kann.
            /// </summary>
            /// <param name="y"></param>
            /// <returns></returns>
            internal IndexPosition GetRowPositionAt(double y)
            {
                // Positions come in index order with the fixed rows first, so where a scrolled row
                // slides under a fixed row, the fixed one is found first. Both edges are
                // inclusive, so a point exactly on the line between two rows belongs to the upper
                // one.
                foreach(var rowPosition in GetRowColumnPositions(this.m_grid.Rows, this.m_grid.m_vScroll.Value, this.ActualHeight, null))
                {
                    if(rowPosition.Position <= y && rowPosition.Position + m_grid.Rows[rowPosition.Index].Height >= y)
                    {
                        return rowPosition;
                    }
                }
                return null;
            }

            /// <summary>
            /// Gibt alle Spalten an die am angegebenen X-Wert stehen.
            /// Nimmt in Betracht, dass es auch einfach Leerraum geben kann.
            /// </summary>
            /// <param name="x"></param>
            /// <returns></returns>
            internal IndexPosition GetColumnPositionAt(double x)
            {
                // Column version of the row lookup, with the same order and inclusive edges.
                foreach(var colPosition in GetRowColumnPositions(this.m_grid.Columns, this.m_grid.m_hScroll.Value, this.ActualWidth, null))
                {
                    if(colPosition.Position <= x && colPosition.Position + m_grid.Columns[colPosition.Index].Width >= x)
                    {
                        return colPosition;
                    }
                }
                return null;
            }

            /// <summary>
            /// Cache der GlyphTypefaces.
            /// </summary>
            private readonly Dictionary<TypefaceKey, GlyphTypeface> m_typeFaceCacheDict = new Dictionary<TypefaceKey, GlyphTypeface>();

            /// <summary>
            /// Value key for the glyph typeface cache. Two keys are equal when name, style and
            /// weight match, so each combination is resolved once per panel.
            /// </summary>
            private class TypefaceKey
            {
                public readonly string FontName;
                public readonly FontStyle Style;
                public readonly FontWeight Weight;

                public TypefaceKey(string fontName, System.Windows.FontStyle style, FontWeight weigth)
                {
                    this.FontName = fontName;
                    Style = style;
                    Weight = weigth;
                }

                public override bool Equals(object obj)
                {
                    return (obj is TypefaceKey) && EqualityHelper.ItemsEquals(GetEqualityItems(), ((TypefaceKey)obj).GetEqualityItems());
                }

                public override int GetHashCode()
                {
                    return HashHelper.CombineHashcodesInOrder(GetEqualityItems());
                }

                private IEnumerable GetEqualityItems()
                {
                    yield return this.FontName;
                    yield return this.Style;
                    yield return this.Weight;
                }
            }

            /// <summary>
            /// The stretch is always Normal. A font with no glyph typeface for the combination
            /// throws NotSupportedException, which propagates out of the cell's content building.
            /// </summary>
            internal GlyphTypeface GetTypeface(string fontName, FontStyle style, FontWeight weigth)
            {
                return this.m_typeFaceCacheDict.GetOrCreateAndAddThreadsafe(new TypefaceKey(fontName, style, weigth), () =>
                {
                    Typeface typeface = new Typeface(new FontFamily(fontName), style, weigth, FontStretches.Normal);
                    GlyphTypeface glyphTypeface;
                    if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                    {
                        return glyphTypeface;
                    }
                    throw new NotSupportedException("GlyphTypeface");
                });
            }

            /// <summary>
            /// A cell or merged block to place. The top-left corner comes from the row and column
            /// entries in panel coordinates; the size is what the control is arranged with, and for
            /// a merged block it spans all of the block's rows and columns.
            /// </summary>
            private class CellPosition
            {
                public readonly IndexPosition Row;
                public readonly IndexPosition Column;
                public readonly Size Size;

                public CellPosition(IndexPosition row, IndexPosition column, Size size)
                {
                    Row = row;
                    Column = column;
                    Size = size;
                }
            }

            /// <summary>
            /// Reentrancy guard: if ArrangeOverride is entered again while a pass is running, the
            /// nested call returns the bounds at once instead of rebuilding the children. The flag
            /// is cleared at the end of the pass.
            /// </summary>
            private bool m_internalSet;
            protected override Size ArrangeOverride(Size arrangeBounds)
            {
                if (m_internalSet)
                {
                    return arrangeBounds;
                }
                m_internalSet = true;
                // Focus is sampled before the children are rebuilt, because removing the focused
                // editor or cell from the visual tree loses keyboard focus; it is restored after
                // the loop.
                bool focused = this.IsFocused || this.m_propertyControl.m_textBox.IsFocused || this.m_propertyControl.IsFocused || this.m_grid.IsFocused;

                double fixedRowSize = 0;
                // ToArray runs both enumerations to completion. That is what invokes the callbacks
                // reporting the fixed rows' and columns' total sizes, which the clipping below
                // uses.
                IEnumerable<IndexPosition> rowsPositions = GetRowColumnPositions(this.m_grid.Rows, this.m_grid.m_vScroll.Value, arrangeBounds.Height, (fixedSize) => fixedRowSize = fixedSize).ToArray();
                double fixedColumnSize = 0;
                IEnumerable<IndexPosition> columnsPositions = GetRowColumnPositions(this.m_grid.Columns, this.m_grid.m_hScroll.Value, arrangeBounds.Width, (fixedSize) => fixedColumnSize = fixedSize).ToArray();
                // Children still present from the last pass. Each one placed again is taken out of
                // this list, and whatever remains afterwards is removed, so only cells in view
                // stay in the panel.
                List<UIElement> oldChildren = new List<UIElement>(this.Children.Cast<UIElement>());
                bool isPropertyControl = false;
                foreach (var cellPosition in CellPositions(rowsPositions, columnsPositions))
                {
                    Size size = cellPosition.Size;
                    Row row = this.m_grid.Rows[cellPosition.Row.Index];
                    double top = cellPosition.Row.Position;
                    double clipTop = 0;
                    // A scrolled row whose top lies under the fixed rows is clipped from the top.
                    // Example: fixed rows end at 40 and a row is placed at 30, so clipTop is 10
                    // and the row's first 10 units are not drawn.
                    if (cellPosition.Row.Index >= this.m_grid.Rows.FixedCount && top < fixedRowSize)
                    {
                        clipTop = fixedRowSize - top;
                    }
                    Column column = this.m_grid.Columns[cellPosition.Column.Index];
                    double left = cellPosition.Column.Position;
                    double clipLeft = 0;
                    // Same rule horizontally: a scrolled column starting left of the fixed
                    // columns' end is clipped by the overlap.
                    if (cellPosition.Column.Index >= this.m_grid.Columns.FixedCount && left < fixedColumnSize)
                    {
                        clipLeft = fixedColumnSize - left;
                    }
                    Cell cell = this.m_grid.Cells[row, column];
                    UIElement child = cell.ContentControl;
                    // While visible, the editor takes the active cell's place, arranged one unit
                    // larger in each direction.
                    if (cell == this.m_grid.ActiveCell && this.m_propertyControl.Visibility == Visibility.Visible)
                    {
                        child = this.m_propertyControl;
                        size = new Size(size.Width + 1, size.Height + 1);
                        isPropertyControl = true;
                    }
                    if (child != null)
                    {
                        // Reused children keep their slot in Children, so the drawing order
                        // follows the order in which cells first appeared in the panel.
                        if (oldChildren.Contains(child))
                        {
                            oldChildren.Remove(child);
                        }
                        else
                        {
                            this.Children.Add(child);
                        }

                        RectangleGeometry rectangle = null;
                        // The clip starts half a unit before the visible part and is two units
                        // larger than the cell, so lines drawn on or just beyond the cell edge are
                        // not cut off.
                        rectangle = new RectangleGeometry(new Rect(clipLeft - 0.5, clipTop - 0.5, size.Width + 2, size.Height + 2));
                        // The clip is replaced and the child redrawn only when the rectangle
                        // differs, which avoids re-rendering every cell on each arrange.
                        if (ClipEquals(child.Clip, rectangle) == false)
                        {
                            child.Clip = rectangle;
                            child.InvalidateVisual();
                        }
                        // Children are arranged without a measure pass, so each content control
                        // renders at exactly the cell size.
                        child.Arrange(new Rect(left, top, size.Width, size.Height));
                    }
                }
                foreach (var oldChild in oldChildren)
                {
                    this.Children.Remove(oldChild);
                }
                // Restores focus: to the panel when no editor is placed, otherwise to the editor's
                // text box, so typing continues in the editor after it has been placed.
                if (focused)
                {
                    if (isPropertyControl == false)
                    {
                        Keyboard.Focus(this);
                    }
                    else
                    {
                        Keyboard.Focus(this.m_propertyControl.m_textBox);
                    }
                }
                m_internalSet = false;
                return arrangeBounds;
            }

            /// <summary>
            /// Two null clips are equal, a clip that is not a rectangle never matches, and
            /// rectangles compare by exact coordinates.
            /// </summary>
            private static bool ClipEquals(Geometry clip1, RectangleGeometry clip2)
            {
                var rect1 = clip1 as RectangleGeometry;
                if(clip1 == null && clip2 == null)
                {
                    return true;
                }
                if (rect1 == null || clip2 == null)
                {
                    return false;
                }
                return rect1.Rect.X == clip2.Rect.X && rect1.Rect.Y == clip2.Rect.Y && rect1.Rect.Width == clip2.Rect.Width && rect1.Rect.Height == clip2.Rect.Height;
            }

            protected override void OnRender(DrawingContext dc)
            {
                base.OnRender(dc);
            }


            /// <summary>
            /// Berechnet die Positionen der zu zeichnenden Zellen anhand der aktuellen Scrollposition.
            /// </summary>
            /// <param name="rowsPositions"></param>
            /// <param name="columnsPositions"></param>
            private IEnumerable<CellPosition> CellPositions(IEnumerable<IndexPosition> rowsPositions, IEnumerable<IndexPosition> columnsPositions)
            {
                // Merge areas touching the view are sorted into two groups. Over areas have their
                // top row, or in the second pass their left column, outside the visible list while
                // still covering visible rows and columns; they are emitted by their own geometry,
                // so a block scrolled partly out of view still draws. Inside areas have a visible
                // top row and are emitted when the walk reaches their top-left cell. Areas that
                // touch no visible row and column stay in areas and are ignored.
                List<Area> areas = new List<Area>(m_grid.m_mergeAreas);
                List<Area> overAreas = new List<Area>();
                List<Area> insideAreas = new List<Area>();
                if (areas.Count > 0)
                {
                    foreach (var rowPosition in rowsPositions)
                    {
                        for (int i = areas.Count - 1; i >= 0; i--)
                        {
                            var area = areas[i];
                            // An area becomes an over area when its top row is not among the
                            // visible rows but this visible row lies inside it and it reaches a
                            // visible column. Otherwise, an area containing this row and a visible
                            // column becomes an inside area.
                            if (rowsPositions.Any(item => item.Index == area.RowIndex) == false && area.ContainsRow(rowPosition.Index) && columnsPositions.Any(item => area.ContainsColumn(item.Index)))
                            {
                                overAreas.Add(area);
                                areas.RemoveAt(i);
                            }
                            else if (area.ContainsRow(rowPosition.Index) && columnsPositions.Any(item => area.ContainsColumn(item.Index)))
                            {
                                insideAreas.Add(area);
                                areas.RemoveAt(i);
                            }
                        }
                    }
                }
                // Remaining areas are checked by column: an area whose left column is not visible,
                // but which reaches a visible column and a visible row, is also drawn as an over
                // area.
                if (areas.Count > 0)
                {
                    foreach (var columnPosition in columnsPositions)
                    {
                        for (int i = areas.Count - 1; i >= 0; i--)
                        {
                            var area = areas[i];
                            if (columnsPositions.Any(item => item.Index == area.ColumnIndex) == false && area.ContainsColumn(columnPosition.Index) && rowsPositions.Any(item => area.ContainsRow(item.Index)))
                            {
                                overAreas.Add(area);
                                areas.RemoveAt(i);
                            }
                        }
                    }
                }
                // Sorted by top row, then by left column, so they can be merged with the ascending
                // row walk below.
                overAreas.Sort((x, y) =>
                {
                    int result = x.RowIndex - y.RowIndex;
                    if(result != 0)
                    {
                        return result;
                    }
                    return x.ColumnIndex - y.ColumnIndex;
                });
                // Merge walk. Before each visible row, over areas with a smaller top row are
                // emitted; over areas whose top row is this row come first within it. Then each
                // visible column yields a plain cell, unless the cell lies in an over area, or in
                // an inside area, whose top-left cell yields the whole block instead.
                using (var rowsPosEnumerator = rowsPositions.GetEnumerator())
                {
                    bool rowsNext = rowsPosEnumerator.MoveNext();
                    using (var overAreasEnumerator = overAreas.GetEnumerator())
                    {
                        bool areasNext = overAreasEnumerator.MoveNext();
                        while (rowsNext || areasNext)
                        {
                            // An over area whose top row lies above the current row, or any over
                            // area left once the rows are exhausted, is emitted now.
                            if (areasNext && (rowsNext == false || overAreasEnumerator.Current.RowIndex < rowsPosEnumerator.Current.Index))
                            {
                                CellPosition areaCell = GetAreaCell(overAreasEnumerator.Current);
                                if (areaCell != null)
                                {
                                    yield return areaCell;
                                }
                                areasNext = overAreasEnumerator.MoveNext();
                            }
                            else if (rowsNext)
                            {
                                int rowIndex = rowsPosEnumerator.Current.Index;
                                double rowTop = rowsPosEnumerator.Current.Position;
                                Row row = m_grid.Rows[rowIndex];
                                using (var columnsEnumerator = columnsPositions.GetEnumerator())
                                {
                                    bool columnsNext = columnsEnumerator.MoveNext();
                                    // True only for over areas found by the column pass, whose top
                                    // row is visible; they are emitted at the start of that row.
                                    bool isOverArea = areasNext && (overAreasEnumerator.Current.RowIndex == rowIndex);
                                    while (isOverArea || columnsNext)
                                    {
                                        if (isOverArea)
                                        {
                                            CellPosition areaCell = GetAreaCell(overAreasEnumerator.Current);
                                            if (areaCell != null)
                                            {
                                                yield return areaCell;
                                            }
                                            areasNext = overAreasEnumerator.MoveNext();
                                        }
                                        else
                                        {
                                            int columnIndex = columnsEnumerator.Current.Index;
                                            double columnLeft = columnsEnumerator.Current.Position;
                                            columnsNext = columnsEnumerator.MoveNext();
                                            // Cells covered by any over area are skipped, because
                                            // that area was or will be placed as one block.
                                            bool isInArea = overAreas.Any(item => item.ContainsRow(rowIndex) && item.ContainsColumn(columnIndex));
                                            if (isInArea == false)
                                            {
                                                foreach (var insideArea in insideAreas)
                                                {
                                                    if (insideArea.ContainsRow(rowIndex) && insideArea.ContainsColumn(columnIndex))
                                                    {
                                                        isInArea = true;
                                                        // Only the top-left cell of an inside area emits it;
                                                        // the block's other cells are skipped.
                                                        if (insideArea.ColumnIndex == columnIndex && insideArea.RowIndex == rowIndex)
                                                        {
                                                            CellPosition areaCell = GetAreaCell(insideArea);
                                                            if (areaCell != null)
                                                            {
                                                                yield return areaCell;
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                                if (isInArea == false && row.Visible && row.Height > 0)
                                                {
                                                    Column column = m_grid.Columns[columnIndex];
                                                    if (column.Visible && column.Width > 0)
                                                    {
                                                        // Plain cell: its size is the column width and row
                                                        // height, and its position comes from the walk.
                                                        yield return new CellPosition(new IndexPosition(rowIndex, rowTop), new IndexPosition(columnIndex, columnLeft), new Size(column.Width, row.Height));
                                                    }
                                                }
                                            }
                                        }
                                        isOverArea = areasNext && (overAreasEnumerator.Current.RowIndex == rowIndex);
                                    }
                                }
                                rowsNext = rowsPosEnumerator.MoveNext();
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Computes a block's scrolled rectangle from its first and last row and column; each
            /// edge is shifted by the scroll value only when that edge's row or column is not
            /// fixed. Example: columns 2 to 4 at unscrolled 200, 300 and 400, each 100 wide, with
            /// scroll 50: left 150, right 450, width 300. Parts beyond the last column or row are
            /// cut off, and a block with no width or height left returns null.
            /// </summary>
            private CellPosition GetAreaCell(Area area)
            {
                double left = m_grid.m_rowColumnPositionHelper.GetPosition(m_grid.Columns[area.ColumnIndex]);
                if (area.ColumnIndex >= m_grid.Columns.FixedCount)
                {
                    left -= m_grid.m_hScroll.Value;
                }
                double width = 0;
                int endColumn = Math.Min(m_grid.Columns.Count, area.ColumnIndex + area.Width) - 1;
                if (endColumn >= area.ColumnIndex)
                {
                    Column colEnd = m_grid.Columns[endColumn];
                    double widthEnd = m_grid.m_rowColumnPositionHelper.GetPosition(colEnd) + colEnd.Width;
                    // A block whose first column is fixed and whose last is not shrinks as the
                    // view scrolls, because only its right edge moves.
                    if (endColumn >= m_grid.Columns.FixedCount)
                    {
                        widthEnd -= m_grid.m_hScroll.Value;
                    }
                    width = widthEnd - left;
                }
                double top = m_grid.m_rowColumnPositionHelper.GetPosition(m_grid.Rows[area.RowIndex]);
                if (area.RowIndex >= m_grid.Rows.FixedCount)
                {
                    top -= m_grid.m_vScroll.Value;
                }
                double height = 0;
                int endRow = Math.Min(m_grid.Rows.Count, area.RowIndex + area.Height) - 1;
                if (endRow >= area.RowIndex)
                {
                    Row colEnd = m_grid.Rows[endRow];
                    double heightEnd = m_grid.m_rowColumnPositionHelper.GetPosition(colEnd) + colEnd.Height;
                    if (endRow >= m_grid.Rows.FixedCount)
                    {
                        heightEnd -= m_grid.m_vScroll.Value;
                    }
                    height = heightEnd - top;
                }
                if (width > 0 && height > 0)
                {
                    return new CellPosition(new IndexPosition(area.RowIndex, top), new IndexPosition(area.ColumnIndex, left), new Size(width, height));
                }
                return null;
            }

            /// <summary>
            /// Walks the whole collection and yields, in index order, every visible element with a
            /// positive size that shows at least partly in the viewport. Fixed elements keep their
            /// unscrolled position and add to the fixed size. Others are shifted by the scroll
            /// value and dropped when they lie entirely under the fixed ones or start beyond the
            /// viewport. The fixed size is reported through setFixedSize only after a full
            /// enumeration.
            /// </summary>
            private static IEnumerable<IndexPosition> GetRowColumnPositions<T>(RowColumnCollection<T> collection, double scrollValue, double arrangeBoundsSize, Action<double> setFixedSize) where T : IRowColumn<T>
            {
                int index = 0;
                double beginTotal = 0;
                double fixedSize = 0;
                foreach (var item in collection)
                {
                    double itemSize = item.Size;
                    if (item.Visible && itemSize > 0)
                    {
                        double position = beginTotal;
                        bool isFixed = false;
                        if (index >= collection.FixedCount)
                        {
                            position -= scrollValue;
                        }
                        else
                        {
                            fixedSize += itemSize;
                            isFixed = true;
                        }
                        // Example: fixed rows total 40 and the scroll value is 100. A row at
                        // unscrolled 120 with height 30 is placed at 20 and yielded, because 50
                        // exceeds 40. A row at 100 with height 30 would end at 30 and is skipped.
                        if (isFixed || position + itemSize > fixedSize)
                        {
                            if (position < arrangeBoundsSize)
                            {
                                yield return new IndexPosition(index, position);
                            }
                        }
                        // Only visible elements advance the running offset, matching the position
                        // cache, while index counts every element.
                        beginTotal += itemSize;
                    }
                    index++;
                }
                setFixedSize?.Invoke(fixedSize);
            }

            /// <summary>
            /// The range is the overflow. With content 1000 and viewport 300, the bar gets Maximum
            /// 700, a viewport and page step of 300 and a small step of 30. Content that fits
            /// collapses the bar and sets Maximum 0, which pulls Value back to 0 and so scrolls the
            /// view to the start.
            /// </summary>
            private static void SetScrollBar(ScrollBar scrollBar, double size, double constraintSize)
            {
                if (size > constraintSize)
                {
                    scrollBar.Maximum = size - constraintSize;
                    scrollBar.ViewportSize = constraintSize;
                    scrollBar.LargeChange = constraintSize;
                    scrollBar.SmallChange = 30;
                    scrollBar.Visibility = Visibility.Visible;
                }
                else
                {
                    scrollBar.Maximum = 0;
                    scrollBar.Visibility = Visibility.Collapsed;
                }
            }

            /// <summary>
            /// Aktualisiert das Eingabecontrol und zeichnet die betroffenen Zellen neu.
            /// </summary>
            private void OnSelectionChanged(GridSelection selection, IEnumerable<Area> removed, IEnumerable<Area> added)
            {
                // Every cell of both the dropped and the new areas is redrawn, because their
                // selection tint changes; cells in neither list keep their drawing.
                UpdatePropertyControl();
                foreach (var area in removed.Concat(added))
                {
                    foreach(var cell in area.Cells(m_grid))
                    {
                        if (cell.ContentControl != null)
                        {
                            cell.ContentControl.InvalidateVisual();
                        }
                    }
                }
            }

            /// <summary>
            /// Decides whether the editor can be shown for the whole selection. Cells with a
            /// read-only format, or in a hidden or zero-size row or column, are ignored. Every
            /// other selected cell must have a writable data binder, and all binders must report
            /// the same value type, or no editor is shown. A single binder is bound directly;
            /// several are combined through Databinder.MultiCombineCommands.
            /// </summary>
            private void UpdatePropertyControl()
            {
                var databinder = new List<IDatabinder>();
                foreach (var cell in m_grid.m_selection.Cells)
                {
                    if (cell.Format.ReadOnly == false && cell.Row.Visible && cell.Row.Height > 0 && cell.Column.Visible && cell.Column.Width > 0 )
                    {
                        if (cell.Databinder != null && cell.Databinder.IsReadOnly == false)
                        {
                            // Example: two cells whose binders report one value type and a third
                            // with another type: the list is cleared and the editor is hidden.
                            if (databinder.Count > 0 && databinder[0].GetValueType() != cell.Databinder.GetValueType())
                            {
                                databinder.Clear();
                                break;
                            }
                            else
                            {
                                databinder.Add(cell.Databinder);
                            }
                        }
                        else
                        {
                            databinder.Clear();
                            break;
                        }
                    }
                }
                // No editor: it is hidden, and the panel is rearranged only if the editor is
                // currently a child, so the active cell's own control takes its place again.
                if (databinder.Count == 0 || this.m_grid.ActiveCell == null)
                {
                    this.m_propertyControl.Visibility = Visibility.Hidden;
                    if (this.Children.Contains(this.m_propertyControl))
                    {
                        InvalidateArrange();
                        return;
                    }
                }
                else
                {
                    if (databinder.Count == 1)
                    {
                        this.m_propertyControl.ResetData();
                        PropertyControlBinder.BindTo(m_propertyControl, databinder[0], false);
                    }
                    else
                    {
                        this.m_propertyControl.ResetData();
                        PropertyControlBinder.BindTo(m_propertyControl, Databinder.MultiCombineCommands(databinder, false), true);
                    }
                    // Visibility is switched on only while the editor is not yet in the panel; the
                    // next arrange then puts it in the active cell's place.
                    if (this.Children.Contains(this.m_propertyControl) == false)
                    {
                        this.m_propertyControl.Visibility = Visibility.Visible;
                    }
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Verwaltet die State Machine
        /// </summary>
        private class StateMachine
        {
            /// <summary>
            /// Selection is the normal state. ResizeRow and ResizeColumn last while the left button
            /// drags an edge. Edit is entered when typing starts in a freshly shown editor. In
            /// Edit, mouse moves only reset the cursor, and key presses skip copy and paste.
            /// </summary>
            public enum States
            {
                Selection,
                ResizeRow,
                ResizeColumn,
                Edit
            }

            private CalvitroDataGrid2 m_dataGrid;
            /// <summary>
            /// Set by the hover test in OnMouseMove while no button is down; a following press
            /// starts resizing this column.
            /// </summary>
            private Column m_resizeColumn;
            /// <summary>
            /// Width at press time. During the drag, the width is this value plus the horizontal
            /// distance from m_mouseDownPos, so rounding errors do not add up.
            /// </summary>
            private double m_resizeColumnWidthBegin;
            private Row m_resizeRow;
            private double m_resizeRowHeightBegin;
            /// <summary>
            /// Location of the last press, used as the drag origin for resizing and for the drag
            /// threshold before edge auto-scroll.
            /// </summary>
            private Point? m_mouseDownPos;
            /// <summary>
            /// The area that Shift-clicks, drags and Shift-arrows rewrite. It is removed from the
            /// selection by value and replaced, so areas added with Ctrl stay.
            /// </summary>
            private Area m_shiftSelectArea;
            /// <summary>
            /// The moving end of a range. Shift-arrow navigation starts from here rather than from
            /// the active cell, which stays the anchor.
            /// </summary>
            private Cell m_selectionCell;
            /// <summary>
            /// One-shot timer that repeats edge auto-scroll while the pointer rests near a panel
            /// edge; created on first use.
            /// </summary>
            private Timer m_randScrollTimer;
            private Point m_randScrollPos;
            /// <summary>
            /// Cell under a press made without Shift; a release over the same cell raises
            /// CellClicked.
            /// </summary>
            private Cell m_pushedCell;
            private States m_state;

            public States GetState()
            {
                return this.m_state;
            }

            public StateMachine(CalvitroDataGrid2 dataGrid)
            {
                m_dataGrid = dataGrid;
            }

            /// <summary>
            /// A press on an edge found by the last hover test starts resizing; any other press
            /// selects.
            /// </summary>
            public void OnMouseLeftButtonDown(MouseButtonEventArgs e, Point location)
            {
                switch (this.m_state)
                {
                    case States.Selection:
                        {
                            this.m_mouseDownPos = location;
                            if (m_resizeColumn != null)
                            {
                                this.m_state = States.ResizeColumn;
                                m_resizeColumnWidthBegin = m_resizeColumn.Width;
                            }
                            else if (m_resizeRow != null)
                            {
                                this.m_state = States.ResizeRow;
                                m_resizeRowHeightBegin = m_resizeRow.Height;
                            }
                            else
                            {
                                // Falls through to the Edit handling, so a selecting press behaves
                                // the same in both states.
                                goto case States.Edit;
                            }
                        }
                        break;
                    case States.Edit:
                        {
                            var newActiveCell = m_dataGrid.m_gridPanel.GetCellAt(location);
                            if (newActiveCell != null)
                            {
                                m_selectionCell = newActiveCell;
                                List<Area> markedCells;
                                // With Ctrl or Shift held, the existing areas are kept. Ctrl makes
                                // the clicked cell the new range anchor, and removing the anchor
                                // area first means it is replaced rather than added twice. Without
                                // modifiers, the selection restarts from the clicked cell alone.
                                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    markedCells = new List<Area>(m_dataGrid.Selection.Areas);
                                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                                    {
                                        m_shiftSelectArea = CreateArea(newActiveCell, newActiveCell);
                                    }
                                    markedCells.Remove(m_shiftSelectArea);
                                }
                                else
                                {
                                    m_shiftSelectArea = CreateArea(newActiveCell, newActiveCell);
                                    markedCells = new List<Area>(1);
                                }
                                // Shift spans a rectangle from the unchanged active cell to the
                                // clicked one. Example: an active cell at row 2, column 1 and a
                                // Shift-click at row 5, column 3 give an area at 2,1 with height 4
                                // and width 3. Without an active cell, Shift adds nothing.
                                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    if(m_dataGrid.ActiveCell != null)
                                    {
                                        m_shiftSelectArea = CreateArea(m_dataGrid.ActiveCell, newActiveCell);
                                        markedCells.Add(m_shiftSelectArea);
                                    }
                                }
                                else
                                {
                                    // Without Shift, the clicked cell becomes active and is
                                    // remembered for the click test on release.
                                    m_pushedCell = newActiveCell;
                                    m_dataGrid.ActiveCell = newActiveCell;
                                    markedCells.Add(m_shiftSelectArea);
                                }
                                m_dataGrid.Selection.Set(markedCells);
                                // Brings a cell that is only partly in view fully into view.
                                m_dataGrid.ScrollIntoView(newActiveCell);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// In the Selection state, a drag with an active cell extends the range, and a move
            /// with no button pressed looks for a resize edge and sets the cursor. In the resize
            /// states, dragging sets the new size, and a move with the button up ends resizing.
            /// </summary>
            public void OnMouseMove(MouseEventArgs e, Point location)
            {
                switch (this.m_state)
                {
                    case States.Selection:
                        {
                            // Resize targets are recomputed on every move, so a press starts
                            // resizing only if the last move found an edge.
                            m_resizeColumn = null;
                            m_resizeRow = null;
                            var cell = m_dataGrid.m_gridPanel.GetCellAt(location);
                            if(e.LeftButton == MouseButtonState.Pressed && m_dataGrid.ActiveCell != null)
                            {
                                if (cell != null)
                                {
                                    m_selectionCell = cell;
                                    List<Area> cells = new List<Area>(this.m_dataGrid.Selection.Areas);
                                    if(m_shiftSelectArea != null)
                                    {
                                        cells.Remove(m_shiftSelectArea);
                                    }
                                    // The range always runs from the active cell to the cell under
                                    // the pointer. The previous range area is swapped out, so
                                    // areas added with Ctrl remain.
                                    var newShiftSelectArea = CreateArea(m_dataGrid.ActiveCell, cell);
                                    m_shiftSelectArea = newShiftSelectArea;
                                    cells.Add(newShiftSelectArea);

                                    m_dataGrid.Selection.Set(cells);
                                    m_dataGrid.ScrollIntoView(cell);
                                }
                                if(m_mouseDownPos != null)
                                {
                                    // Edge auto-scroll starts only once the pointer has moved past
                                    // the system drag distance from the press, so a plain click
                                    // near an edge does not scroll.
                                    if(Math.Abs(m_mouseDownPos.Value.X - location.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(m_mouseDownPos.Value.Y - location.Y) > SystemParameters.MinimumVerticalDragDistance)
                                    {
                                        Scrollen(location);
                                    }
                                }
                                break;
                            }
                            if (e.LeftButton == MouseButtonState.Released)
                            {
                                if (m_dataGrid.m_allowUserToResizeColumnsUntilRows > 0 || m_dataGrid.m_allowUserToResizeRowsUntilColumns > 0)
                                {
                                    if (cell != null)
                                    {
                                        int cellRowIndex = m_dataGrid.Rows.IndexOf(cell.Row);
                                        int cellColumnIndex = m_dataGrid.Columns.IndexOf(cell.Column);
                                        // Column edges are offered only in rows below
                                        // AllowUserToResizeColumnsUntilRows, which by default
                                        // means row 0 only.
                                        if (m_dataGrid.m_allowUserToResizeColumnsUntilRows > cellRowIndex && cellRowIndex >= 0)
                                        {
                                            m_resizeColumn = null;
                                            // diff is the pointer's distance from the cell's
                                            // scrolled left edge. Near the left edge the previous
                                            // column is resized, except in column 0. Example with
                                            // distance 2: for a cell at 300 with width 100, a
                                            // pointer at 302 targets the previous column and a
                                            // pointer at 398 targets this one.
                                            double diff = location.X - cell.LeftScrolled();
                                            if(diff <= m_dataGrid.m_resizeRowColumnDistance && cellColumnIndex > 0)
                                            {
                                                m_resizeColumn = m_dataGrid.Columns[cellColumnIndex - 1];
                                            }
                                            else
                                            {
                                                Column column = cell.Column;
                                                // For a merged block the hit cell is the top-left
                                                // one, so diff is reduced by the distance from the
                                                // block's first column to its last, and the right
                                                // edge tested is the last column's. Example: merged
                                                // columns at 300, 400 and 500, each 100 wide, and
                                                // the pointer at 598: diff 298 minus 200 is 98, so
                                                // the last column is targeted.
                                                Area mergeArea = m_dataGrid.MergeAreas.GetArea(cellRowIndex, cellColumnIndex);
                                                if (mergeArea != null)
                                                {
                                                    Column mergeColEnd = column = m_dataGrid.Columns[mergeArea.ColumnIndex + mergeArea.Width - 1];
                                                    diff -= m_dataGrid.m_rowColumnPositionHelper.GetPosition(mergeColEnd) - m_dataGrid.m_rowColumnPositionHelper.GetPosition(cell.Column);
                                                }
                                                if (column.Width - diff <= m_dataGrid.m_resizeRowColumnDistance)
                                                {
                                                    m_resizeColumn = column;
                                                }
                                            }
                                            if (m_resizeColumn != null)
                                            {
                                                // This break leaves the switch, so the arrow cursor
                                                // below is not applied.
                                                m_dataGrid.Cursor = Cursors.SizeWE;
                                                break;
                                            }
                                        }
                                        // Row edges follow the same rules, but only in columns
                                        // below AllowUserToResizeRowsUntilColumns, which defaults
                                        // to 0 and so turns them off.
                                        if (m_dataGrid.m_allowUserToResizeRowsUntilColumns > cellColumnIndex && cellColumnIndex >= 0)
                                        {
                                            double diff = location.Y - cell.TopScrolled();
                                            m_resizeRow = null;
                                            if (diff <= m_dataGrid.m_resizeRowColumnDistance && cellRowIndex > 0)
                                            {
                                                m_resizeRow = m_dataGrid.Rows[cellRowIndex - 1];
                                            }
                                            else
                                            {
                                                Row row = cell.Row;
                                                Area mergeArea = m_dataGrid.MergeAreas.GetArea(cellRowIndex, cellColumnIndex);
                                                if(mergeArea != null)
                                                {
                                                    Row mergeColEnd = row = m_dataGrid.Rows[mergeArea.RowIndex + mergeArea.Height-1];
                                                    diff -= m_dataGrid.m_rowColumnPositionHelper.GetPosition(mergeColEnd) - m_dataGrid.m_rowColumnPositionHelper.GetPosition(cell.Row);
                                                }
                                                if (row.Height - diff <= m_dataGrid.m_resizeRowColumnDistance)
                                                {
                                                    m_resizeRow = row;
                                                }
                                            }
                                            if (m_resizeRow != null)
                                            {
                                                m_dataGrid.Cursor = Cursors.SizeNS;
                                                break;
                                            }
                                        }
                                    }
                                }                                
                                // Reached when no edge was found or resizing is not allowed at
                                // this cell.
                                m_dataGrid.Cursor = Cursors.Arrow;
                            }
                            break;
                        }
                    case States.ResizeColumn:
                        {
                            if(e.LeftButton == MouseButtonState.Pressed && m_mouseDownPos != null)
                            {
                                // The width is the start width plus the horizontal drag distance,
                                // and the Width setter clamps negatives to 0. Example: start width
                                // 100 and a press at x 400 give 130 with the pointer at 430, and 0
                                // at 250.
                                m_resizeColumn.Width = m_resizeColumnWidthBegin + (location.X - m_mouseDownPos.Value.X);
                            }
                            else
                            {
                                // The button is up during the drag, so resizing ends on this move
                                // and the hover test resumes with the next one.
                                m_resizeColumn = null;
                                this.m_state = States.Selection;
                            }
                            break;
                        }
                    case States.ResizeRow:
                        {
                            if (e.LeftButton == MouseButtonState.Pressed && m_mouseDownPos != null)
                            {
                                // Same for rows: the start height plus the vertical drag distance,
                                // with negatives clamped to 0 by the Height setter.
                                m_resizeRow.Height = m_resizeRowHeightBegin + (location.Y - m_mouseDownPos.Value.Y);
                            }
                            else
                            {
                                m_resizeRow = null;
                                this.m_state = States.Selection;
                            }
                            break;
                        }
                    default:
                        {
                            m_dataGrid.Cursor = Cursors.Arrow;
                            break;
                        }
                }
            }

            /// <summary>
            /// Stops edge auto-scroll when the pointer leaves the panel; the selection keeps its
            /// last extent.
            /// </summary>
            public void OnMouseLeave(MouseEventArgs e, Point location)
            {
                if (m_randScrollTimer != null)
                {
                    this.m_randScrollTimer.Stop();
                }
            }

            public void OnMouseLeftButtonUp(MouseEventArgs e, Point location)
            {
                switch (this.m_state)
                {
                    case States.Edit:
                    case States.Selection:
                        // Only a press that set m_pushedCell can produce a click, so Shift presses
                        // and resize drags do not.
                        if (m_pushedCell != null)
                        {
                            if(this.m_randScrollTimer != null)
                            {
                                this.m_randScrollTimer.Stop();
                            }
                            Cell cell = m_dataGrid.m_gridPanel.GetCellAt(location);
                            // Compared by reference. The cache returns the same Cell object for a
                            // row-column pair, and merged blocks map to their top-left cell, so a
                            // release anywhere in the pressed block counts as a click.
                            bool cellChanged = cell != m_pushedCell;
                            m_pushedCell = null;
                            if(cellChanged == false)
                            {
                                m_dataGrid.OnCellClicked(cell, e);
                            }
                        }
                        break;
                    case States.ResizeColumn:
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            m_resizeColumn = null;
                            this.m_state = States.Selection;
                        }
                        break;
                    case States.ResizeRow:
                        {
                            if (e.LeftButton == MouseButtonState.Pressed)
                            {
                                m_resizeRow = null;
                                this.m_state = States.Selection;
                            }
                            break;
                        }
                }
            }

            /// <summary>
            /// Handles copy and paste in the Selection state. For keys left unhandled in Selection
            /// and Edit, it then tries navigation: the custom callback first, then Tab cycling
            /// inside a multi-cell selection, then arrow and Tab movement. Setting Handled keeps
            /// the key away from the editor's text box, which sees the key after this panel.
            /// </summary>
            public void OnPreviewKeyDown(KeyEventArgs e)
            {
                States state = this.m_state;
                switch (state)
                {
                    case States.Selection:
                        {
                            if (e.Key == Key.C)
                            {
                                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                                {
                                    if (m_dataGrid.Selection.Areas.Count > 0)
                                    {
                                        // Copy needs exactly one area. A single cell while the
                                        // editor is visible is left unhandled, so the editor's
                                        // text box can copy its own text or selection.
                                        if (m_dataGrid.Selection.Areas.Count == 1)
                                        {
                                            Area area = m_dataGrid.Selection.Areas[0];
                                            if (area.Height == 1 && area.Width == 1 && m_dataGrid.m_gridPanel.m_propertyControl.Visibility == Visibility.Visible)
                                            {
                                                return;
                                            }
                                            // Writes tab-separated rows of the area's visible
                                            // cells through GetClipboardtext.
                                            Clipboard.SetText(area.GetClipboardtext(m_dataGrid));
                                        }
                                        else
                                        {
                                            CalvitroMessageBox.Show("kopieren ist nur möglich, wenn die Auswahl aus einem Block besteht");
                                        }
                                        // Marked handled even when the copy was refused, so the
                                        // key goes no further.
                                        e.Handled = true;
                                        break;
                                    }
                                }
                            }
                            if (e.Key == Key.V)
                            {
                                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                                {
                                    if (m_dataGrid.ActiveCell != null)
                                    {
                                        var clipboardtext = Clipboard.GetText();
                                        if (string.IsNullOrEmpty(clipboardtext) == false)
                                        {
                                            var errors = new List<string>();

                                            // The paste origin is the top-left corner of
                                            // everything selected: the smallest row and column
                                            // index among the active cell and all selected rows
                                            // and columns.
                                            int indexRow = m_dataGrid.Rows.IndexOf(m_dataGrid.ActiveCell.Row);
                                            int indexColumn = m_dataGrid.Columns.IndexOf(m_dataGrid.ActiveCell.Column);

                                            foreach (var column in m_dataGrid.Selection.Columns)
                                            {
                                                int idx = m_dataGrid.Columns.IndexOf(column);
                                                if (idx >= 0)
                                                {
                                                    indexColumn = Math.Min(indexColumn, idx);
                                                }
                                            }
                                            foreach (var row in m_dataGrid.Selection.Rows)
                                            {
                                                int idx = m_dataGrid.Rows.IndexOf(row);
                                                if (idx >= 0)
                                                {
                                                    indexRow = Math.Min(indexRow, idx);
                                                }
                                            }

                                            // Counts distinct selected cells. The count decides
                                            // between filling the selection with one value and
                                            // writing a block.
                                            int selectionScaler = 0;
                                            foreach (var cell in m_dataGrid.Selection.Cells)
                                            {
                                                selectionScaler++;
                                            }

                                            // Rows of cell texts. A single value while the editor
                                            // is visible is left for the text box to paste.
                                            var cellTexts = ClipboardHelper.CellTextArrayFromClipboardtext(clipboardtext);
                                            if(cellTexts.Length == 1 && cellTexts[0].Length == 1 && m_dataGrid.m_gridPanel.m_propertyControl.Visibility == Visibility.Visible)
                                            {
                                                return;
                                            }
                                            // Skips cells without a writable binder, with a
                                            // read-only format, or whose text already equals the
                                            // new value. Conversion errors are collected once per
                                            // distinct message and shown together after the paste,
                                            // so one bad value does not stop the other cells.
                                            Action<Cell, string> applyText = (cell, cellText) =>
                                            {
                                                if (cell.Databinder != null && cell.Databinder.IsReadOnly == false && cell.Format.ReadOnly == false && cell.Text != cellText)
                                                {
                                                    try
                                                    {
                                                        cell.Databinder.SetFromString(cellText);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        if (errors.Contains(ex.Message) == false)
                                                        {
                                                            errors.Add(ex.Message);
                                                        }
                                                    }
                                                }
                                            };

                                            // Optional service that is asked to add a row or
                                            // column when pasted data runs past the grid. Without
                                            // it, or when it adds nothing, that line of the paste
                                            // stops at the edge.
                                            IAppendRowColumnService appendRowColumnService = m_dataGrid.ServiceRegistry.GetService<IAppendRowColumnService>();

                                            // True when rowIndex exists, possibly after one
                                            // append. The count is checked again after appending,
                                            // because success is judged by the rows that now
                                            // exist.
                                            Func<int, bool> appendRow = (rowIndex) =>
                                            {
                                                if (rowIndex >= m_dataGrid.Rows.Count)
                                                {
                                                    if (appendRowColumnService == null || !appendRowColumnService.AppendRow(m_dataGrid) || rowIndex >= m_dataGrid.Rows.Count)
                                                    {
                                                        return false;
                                                    }
                                                }
                                                return true;
                                            };
                                            Func<int, bool> appendColumn = (columnIndex) =>
                                            {
                                                if (columnIndex >= m_dataGrid.Columns.Count)
                                                {
                                                    if (appendRowColumnService == null || !appendRowColumnService.AppendColumn(m_dataGrid) || columnIndex >= m_dataGrid.Columns.Count)
                                                    {
                                                        return false;
                                                    }
                                                }
                                                return true;
                                            };

                                            // One value and a multi-cell selection: every selected
                                            // cell gets that value.
                                            if (cellTexts.Length == 1 && cellTexts[0].Length == 1 && selectionScaler > 1)
                                            {
                                                //Auswahl wird einfach mit der Textformation gefüllt
                                                var cellText = cellTexts[0][0];
                                                foreach (var cell in m_dataGrid.Selection.Cells)
                                                {
                                                    applyText(cell, cellText);
                                                }
                                            }
                                            else if (cellTexts.Length == 1 && cellTexts[0].Length > 1 && m_dataGrid.Selection.Rows.Count > 1 && m_dataGrid.Selection.Columns.Count == 1)
                                            { //Werte werden von einer auf mehrere Zeilen angewendet, wenn sonnst nichts in den Zeilens tehen sind die Werte mit denen der ersten Angeglichen
                                                // One row of values and a selection of several rows
                                                // in one column: the values go into each selected
                                                // row, from the origin column rightwards. Example:
                                                // values a, b and c with rows 4 to 6 selected write
                                                // a, b and c into columns origin, origin+1 and
                                                // origin+2 of all three rows.
                                                var cellText = cellTexts[0];
                                                foreach (var row in m_dataGrid.Selection.Rows)
                                                {
                                                    int colIndex = indexColumn;
                                                    foreach (var cellTx in cellText)
                                                    {
                                                        if (appendColumn(colIndex) == false)
                                                        {
                                                            break;
                                                        }
                                                        var col = m_dataGrid.Columns[colIndex];
                                                        var cell = m_dataGrid.Cells[row, col];
                                                        applyText(cell, cellTx);
                                                        colIndex++;
                                                    }
                                                }
                                            }
                                            else if (cellTexts.Length > 1 && m_dataGrid.Selection.Rows.Count == 1 && m_dataGrid.Selection.Columns.Count > 1 && cellTexts.All(item => item.Length == 1))
                                            { 
                                                //Werte werden von einer auf mehrere Spalten angewendet, wenn sonnst nichts in den Spaltens tehen sind die Werte mit denen der ersten Angeglichen
                                                foreach (var column in m_dataGrid.Selection.Columns)
                                                {
                                                    // One column of values and a selection of several
                                                    // columns in one row: each selected column gets the
                                                    // values downwards from the origin row.
                                                    int rowIndex = indexRow;
                                                    foreach (var cell in cellTexts)
                                                    {
                                                        var cellText = cell[0];
                                                        if (appendRow(rowIndex) == false)
                                                        {
                                                            break;
                                                        }
                                                        var row = m_dataGrid.Rows[rowIndex];
                                                        var cellTarget = m_dataGrid.Cells[row, column];
                                                        applyText(cellTarget, cellText);
                                                        rowIndex++;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Otherwise the clipboard block is written from the
                                                // origin. With at most one selected cell, every
                                                // target gets its value; with more, only the active
                                                // cell and selected targets are written, so the
                                                // selection masks the block. Example: two rows a,b
                                                // and c,d pasted at origin 2,1 put a and b into 2,1
                                                // and 2,2, and c and d into 3,1 and 3,2.
                                                int rowIndex = indexRow;
                                                foreach (var cellText in cellTexts)
                                                {
                                                    if (appendRow(rowIndex) == false)
                                                    {
                                                        break;
                                                    }
                                                    int colIndex = indexColumn;
                                                    foreach (var cell in cellText)
                                                    {
                                                        if (appendColumn(colIndex) == false)
                                                        {
                                                            break;
                                                        }
                                                        var row = m_dataGrid.Rows[rowIndex];
                                                        var col = m_dataGrid.Columns[colIndex];
                                                        var cellTarget = m_dataGrid.Cells[row, col];
                                                        //jede Selection Zelle bekommt einen Wert, bei einer Zelle wird nur ActiveCell beschrieben
                                                        if (selectionScaler < 2 || cellTarget == m_dataGrid.ActiveCell || m_dataGrid.Selection.Contains(cellTarget))
                                                        {
                                                            applyText(cellTarget, cell);
                                                        }

                                                        colIndex++;
                                                    }
                                                    rowIndex++;
                                                }
                                            }
                                            
                                            // Shows the one message when all errors share a text,
                                            // otherwise one line per distinct message.
                                            if (errors.Count > 0)
                                            {
                                                string error;
                                                if (errors.Count == 1)
                                                {
                                                    error = errors[0];
                                                }
                                                else
                                                {
                                                    var errorBuilder = new StringBuilder();
                                                    foreach (var err in errors)
                                                    {
                                                        errorBuilder.AppendLine(err);
                                                    }
                                                    error = errorBuilder.ToString();
                                                }
                                                CalvitroMessageBox.Show(error);
                                            }
                                            // Handled after any attempted paste, including one
                                            // where every cell was skipped.
                                            e.Handled = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Keys not consumed by copy or paste continue to navigation.
                            goto case States.Edit;
                        }
                    case States.Edit:
                        {
                            // The callback is consulted only without Shift. It can return the next
                            // cell, which then becomes active and the only selection, or mark the
                            // key handled itself to stop further processing.
                            if (Keyboard.IsKeyDown(Key.LeftShift) == false && Keyboard.IsKeyDown(Key.RightShift) == false && m_dataGrid.ActiveCell != null && m_dataGrid.GetNextCellCallback != null)
                            {
                                Cell nextActiveCell = m_dataGrid.GetNextCellCallback(m_dataGrid, m_dataGrid.ActiveCell, e);
                                if (nextActiveCell != null)
                                {
                                    m_dataGrid.ActiveCell = nextActiveCell;
                                    m_dataGrid.Selection.Set(nextActiveCell);
                                    m_dataGrid.ScrollIntoView(nextActiveCell);
                                    e.Handled = true;
                                }
                                if (e.Handled)
                                {
                                    break;
                                }
                            }
                            // Tab inside a multi-cell selection moves only the active cell through
                            // the selected cells, wrapping at the ends; Shift+Tab goes backwards.
                            // This is skipped when the key comes from an editor whose dropdown is
                            // open. Example: with three cells and the second active, Tab activates
                            // the third, and Tab again the first.
                            if (e.Key == Key.Tab)
                            {
                                var propertyControl = e.Source as PropertyControl;
                                if (propertyControl == null || propertyControl.IsDropdownOpen == false)
                                {
                                    List<Cell> cells = new List<Cell>(m_dataGrid.Selection.Cells);
                                    if (cells.Count > 1)
                                    {
                                        e.Handled = true;
                                        int index = 0;
                                        if (m_dataGrid.ActiveCell != null)
                                        {
                                            // IndexOf is -1 when the active cell is outside the
                                            // selection. Tab then starts at the first cell, and
                                            // Shift+Tab lands on the second-to-last.
                                            index = cells.IndexOf(m_dataGrid.ActiveCell);
                                        }
                                        int dec = 1;
                                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                        {
                                            dec = -1;
                                        }
                                        m_dataGrid.ActiveCell = cells[(index + dec + cells.Count) % cells.Count];
                                        break;
                                    }
                                }
                            }

                            // Arrow keys, and Tab when no dropdown is open, move between visible
                            // cells.
                            if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Down || (e.Key == Key.Tab && ((e.Source as PropertyControl)?.IsDropdownOpen ?? false) == false))
                            {
                                if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Down)
                                {
                                    var propertyControl = m_dataGrid.m_gridPanel.m_propertyControl;
                                    // While the editor's text box has focus and its text is not
                                    // wholly selected, arrows stay with the text box to move the
                                    // caret. Example: after typing, the caret sits in unselected
                                    // text, so Left edits; with all text selected, or with empty
                                    // text, Left moves to the neighbouring cell.
                                    if (propertyControl.Visibility == Visibility.Visible && propertyControl.m_textBox.IsFocused && propertyControl.m_textBox.Text.Length != propertyControl.m_textBox.SelectionLength)
                                    {
                                        break;
                                    }
                                }
                                Cell cell;
                                // Shift+arrow moves the far end of the range, kept in
                                // m_selectionCell, while the active cell stays as the anchor;
                                // every other key moves from the active cell.
                                if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && e.Key != Key.Tab)
                                {
                                    cell = this.m_selectionCell;
                                }
                                else
                                {
                                    cell = m_dataGrid.ActiveCell;
                                }
                                if (cell != null)
                                {
                                    FocusNavigationDirection direct;
                                    switch (e.Key)
                                    {
                                        case Key.Left:
                                            direct = FocusNavigationDirection.Left;
                                            break;
                                        case Key.Right:
                                            direct = FocusNavigationDirection.Right;
                                            break;
                                        case Key.Up:
                                            direct = FocusNavigationDirection.Up;
                                            break;
                                        case Key.Down:
                                            direct = FocusNavigationDirection.Down;
                                            break;
                                        case Key.Tab:
                                            direct = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
                                            break;
                                        default:
                                            throw new Exception("unerwartete Taste");
                                    }
                                    // Null at the grid's border. Nothing changes then, but the key
                                    // is still handled.
                                    Cell nextCell = FindNextVisibleCell(cell, direct);
                                    if (nextCell != null)
                                    {
                                        // A target inside a merged block becomes the block's
                                        // top-left cell, whose control draws the block.
                                        Area mergeArea = m_dataGrid.MergeAreas.GetArea(nextCell.RowIndex(), nextCell.ColumnIndex());
                                        if (mergeArea != null)
                                        {
                                            nextCell = mergeArea.TopLeftCell(m_dataGrid);
                                        }
                                        m_selectionCell = nextCell;
                                        if (cell != nextCell)
                                        {
                                            // Shift range: the old range area is swapped for a
                                            // rectangle from the active cell to the new end.
                                            if (e.Key != Key.Tab && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                                            {
                                                List<Area> areas = new List<Area>(m_dataGrid.Selection.Areas);
                                                areas.Remove(m_shiftSelectArea);
                                                var newSelectionArea = CreateArea(m_dataGrid.ActiveCell, nextCell);
                                                areas.Add(newSelectionArea);
                                                m_shiftSelectArea = newSelectionArea;
                                                m_dataGrid.Selection.Set(areas);
                                                m_dataGrid.ScrollIntoView(nextCell);
                                            }
                                            else
                                            {
                                                // Plain move: the target becomes active and the only
                                                // selection, and its area becomes the new range
                                                // anchor.
                                                m_dataGrid.ActiveCell = nextCell;
                                                m_dataGrid.Selection.Set(nextCell);
                                                m_shiftSelectArea = m_dataGrid.Selection.Areas[0];
                                                m_dataGrid.ScrollIntoView(nextCell);
                                            }
                                        }
                                    }
                                    // Handled whenever a start cell existed, so arrows at the
                                    // grid's edge do not move focus out of the grid.
                                    e.Handled = true;
                                    break;
                                }
                            }
                            break;
                        }
                }
            }



            /// <summary>
            /// Findet die nächste Zelle aus einer gegebenene Richtung
            /// </summary>
            /// <param name="cell"></param>
            /// <param name="direction"></param>
            /// <returns></returns>
            private Cell FindNextVisibleCell(Cell cell, FocusNavigationDirection direction)
            {                
                // Works on local indices that the move lambdas below capture and change. Each
                // lambda returns false when it would leave the grid, and the loop keeps moving
                // until it reaches a visible cell of positive size or no move is left.
                int columnIndex = cell.ColumnIndex();
                int rowIndex = cell.RowIndex();

                Func<bool> moveToFirst;
                Func<bool> moveToLast = null;
                Func<bool> moveNext;
                Func<bool> movePrevious;
                // Up: one row back. Inside a merged block it jumps to the block's top row; at row
                // 0 no jump is needed.
                Func<bool> movePreviousLine = () =>
                {
                    rowIndex--;
                    if (rowIndex >= 0)
                    {
                        if(rowIndex > 0)
                        {
                            Area mergeArea;
                            if ((mergeArea = m_dataGrid.MergeAreas.GetArea(rowIndex, columnIndex)) != null)
                            {
                                rowIndex = mergeArea.RowIndex;
                            }
                        }
                        return true;
                    }
                    return false;
                };
                // Down: skips the rest of a merged block that covers the current cell by jumping
                // to the row after its last row, otherwise goes one row further. Example: at row 2
                // in a block covering rows 2 to 4, the next row is 5.
                Func<bool> moveNextLine = () =>
                {
                    if (rowIndex < m_dataGrid.Rows.Count - 1)
                    {
                        Area mergeArea;
                        if ((mergeArea = m_dataGrid.MergeAreas.GetArea(rowIndex, columnIndex)) != null)
                        {
                            rowIndex = mergeArea.RowIndex + mergeArea.Height;
                            return rowIndex < m_dataGrid.Rows.Count;
                        }
                    }
                    else
                    {
                        return false;
                    }
                    rowIndex++;
                    return rowIndex < m_dataGrid.Rows.Count;
                };
                // Left: one column back, then to the first column of a merged block it lands in.
                movePrevious = () =>
                {
                    columnIndex--;
                    if (columnIndex >= 0)
                    {
                        if (columnIndex > 0)
                        {
                            Area mergeArea;
                            if ((mergeArea = m_dataGrid.MergeAreas.GetArea(rowIndex, columnIndex)) != null)
                            {
                                columnIndex = mergeArea.ColumnIndex;
                            }
                        }
                        return true;
                    }
                    return false;
                };
                // Right: jumps past a merged block covering the current cell, otherwise goes one
                // column further; at the last column it fails.
                moveNext = () =>
                {
                    if (columnIndex < m_dataGrid.Columns.Count - 1)
                    {
                        Area mergeArea;
                        if ((mergeArea = m_dataGrid.MergeAreas.GetArea(rowIndex, columnIndex)) != null)
                        {
                            columnIndex = mergeArea.ColumnIndex + mergeArea.Width;
                            return columnIndex < m_dataGrid.Columns.Count;
                        }
                    }
                    else
                    {
                        return false;
                    }
                    columnIndex++;
                    return columnIndex < m_dataGrid.Columns.Count;
                };
                switch (direction)
                {
                    // Tab moves right and wraps to column 0 of the next row. Example: in a 3 by 3
                    // grid, Tab at row 0, column 2 gives row 1, column 0; at row 2, column 2 there
                    // is nowhere to go and the result is null.
                    case FocusNavigationDirection.Next:
                        {
                            moveToLast = () =>
                            {
                                columnIndex = 0;
                                return moveNextLine();
                            };
                            moveToFirst = moveNext;
                            break;
                        }
                    // Shift+Tab moves left and wraps to the last column of the previous row.
                    case FocusNavigationDirection.Previous:
                        {
                            moveToLast = () =>
                            {
                                columnIndex = m_dataGrid.Columns.Count - 1;
                                return movePreviousLine();
                            };
                            moveToFirst = movePrevious;
                            break;
                        }
                    // Arrow directions do not wrap; moveToLast stays null for them.
                    case FocusNavigationDirection.Right:
                        {
                            moveToFirst = moveNext;
                            break;
                        }
                    case FocusNavigationDirection.Left:
                        {
                            moveToFirst = movePrevious;
                            break;
                        }
                    case FocusNavigationDirection.Up:
                        {
                            moveToFirst = movePreviousLine;
                            break;
                        }
                    case FocusNavigationDirection.Down:
                        {
                            moveToFirst = moveNextLine;
                            break;
                        }
                    default:
                        {
                            throw new Exception("unknown FocusNavigationDirection");
                        }
                }

                // The wrap runs only when the plain move fails. Each candidate is checked for
                // visibility and positive size, and hidden rows or columns are stepped over by
                // moving again.
                while (moveToFirst() || (moveToLast != null && moveToLast()))
                {
                    var row = m_dataGrid.Rows[rowIndex];
                    if (row.Visible && row.Height > 0)
                    {
                        var col = m_dataGrid.Columns[columnIndex];
                        if (col.Visible && col.Width > 0)
                        {
                            return m_dataGrid.Cells[rowIndex, columnIndex];
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// The first typed character while the editor is visible, but not yet placed in the
            /// panel, switches to Edit and is written into the editor's text box directly,
            /// replacing any selected text at the caret. Example: text 12 with its second character
            /// selected and input x gives 1x, with the caret after x. Whitespace-only input is
            /// ignored here, and once the editor is a child of the panel, input is left to the text
            /// box.
            /// </summary>
            public void OnPreviewTextInput(TextCompositionEventArgs e)
            {
                if (string.IsNullOrWhiteSpace(e.Text) == false && m_dataGrid.ActiveCell != null)
                {
                    if (m_dataGrid.m_gridPanel.m_propertyControl.Visibility == Visibility.Visible && m_dataGrid.m_gridPanel.Children.Contains(m_dataGrid.m_gridPanel.m_propertyControl) == false)
                    {
                        m_state = StateMachine.States.Edit;
                        TextBox inPanel = m_dataGrid.m_gridPanel.m_propertyControl.m_textBox;
                        if (string.IsNullOrEmpty(inPanel.Text) == false)
                        {
                            int caretIndex = inPanel.SelectionStart;
                            int selectionlength = inPanel.SelectionLength;
                            inPanel.Text = inPanel.Text.Substring(0, caretIndex) + e.Text + inPanel.Text.Substring(caretIndex + selectionlength);
                            inPanel.SelectionLength = 0;
                            inPanel.SelectionStart = caretIndex + e.Text.Length;
                        }
                        else
                        {
                            inPanel.Text = e.Text;
                        }
                        m_dataGrid.ScrollIntoView(m_dataGrid.ActiveCell);
                        e.Handled = true;
                        return;
                    }                                   
                }
            }

            /// <summary>
            /// Berechnet die Scrollgeschwindigkeit bei Bereichauswahl
            /// </summary>
            /// <param name="rand"></param>
            /// <param name="abstandMouse"></param>
            /// <param name="ticks"></param>
            /// <returns></returns>
            private double GetScrollOffset(double rand, double abstandMouse, long ticks)
            {
                // Speed grows with the square of how deep the pointer is in the edge band and
                // linearly with elapsed time: (band − distance)² / band² × 10 × ticks / 100000,
                // with callers passing a distance of at least 0. At the very edge this is 10 units
                // per 10 ms. Example: band 50, distance 25 and 20 ms (200000 ticks) give
                // 25·25·10·2/2500 = 5.
                return (rand - Math.Abs(abstandMouse)) * (rand - abstandMouse) * 10 * (ticks / 100000.0) / rand / rand;
            }

            /// <summary>
            /// Time of the previous auto-scroll step. The gap since then scales the step, so the
            /// scrolling speed does not depend on how often mouse moves or timer ticks arrive.
            /// </summary>
            private DateTime m_lastScrollTime = DateTime.UtcNow;

            /// <summary>
            /// Scrollt bei Bereichsauswahl.
            /// </summary>
            /// <param name="mousePos"></param>
            private void Scrollen(Point mousePos)
            {
                if(this.m_randScrollTimer != null)
                {
                    // Stops any pending tick, so only one timer chain runs.
                    m_randScrollTimer.Stop();
                }
                Size size = m_dataGrid.m_gridPanel.RenderSize;
                // The edge band is 15 percent of the panel size, but at most 50. Example: a
                // 200-wide panel gives a band of 30.
                double randSizeX = Math.Min(50, size.Width * 0.15);
                double randSizeY = Math.Min(50, size.Height * 0.15);
                double height = size.Height;
                double width = size.Width;
                DateTime timeNow = DateTime.UtcNow;
                // Elapsed time is capped at 5,000,000 ticks, half a second, so the first step
                // after a pause cannot jump far.
                long ticks = Math.Min((timeNow - m_lastScrollTime).Ticks, 5000000);
                m_lastScrollTime = timeNow;
                double scrollPosX = m_dataGrid.m_hScroll.Value;
                bool somethingChanged = false;
                // The left band counts only when the bar is not already at the start. A pointer
                // left of the panel gets distance 0, the fastest speed.
                if (scrollPosX > 0 && mousePos.X < randSizeX)
                {
                    m_dataGrid.m_hScroll.Value = Math.Max(0, Math.Min(m_dataGrid.m_hScroll.Maximum, scrollPosX - GetScrollOffset(randSizeX, Math.Max(mousePos.X, 0), ticks)));
                    somethingChanged = true;
                }
                else if (scrollPosX < m_dataGrid.m_hScroll.Maximum && mousePos.X > width-randSizeX)
                {
                    m_dataGrid.m_hScroll.Value = Math.Max(0, Math.Min(m_dataGrid.m_hScroll.Maximum, scrollPosX + GetScrollOffset(randSizeX, Math.Max(width - mousePos.X, 0), ticks)));
                    somethingChanged = true;
                }
                double scrollPosY = m_dataGrid.m_vScroll.Value;
                if(scrollPosY > 0 && mousePos.Y < randSizeY)
                {
                    m_dataGrid.m_vScroll.Value = Math.Max(0, Math.Min(m_dataGrid.m_vScroll.Maximum, scrollPosY - GetScrollOffset(randSizeY, Math.Max(mousePos.Y, 0), ticks)));
                    somethingChanged = true;
                }
                else if(scrollPosY < m_dataGrid.m_vScroll.Maximum && mousePos.Y > height - randSizeY)
                {
                    m_dataGrid.m_vScroll.Value = Math.Max(0, Math.Min(m_dataGrid.m_vScroll.Maximum, scrollPosY + GetScrollOffset(randSizeY, Math.Max(height - mousePos.Y, 0), ticks)));
                    somethingChanged = true;
                }
                // While a step changes something, a one-shot 20 ms timer repeats the step with the
                // last pointer position, so scrolling continues while the mouse rests in the band.
                // The chain ends when a step changes nothing; OnMouseLeave, and the button-up
                // handler after a press that set m_pushedCell, also stop it.
                if (somethingChanged)
                {
                    if (this.m_randScrollTimer == null)
                    {
                        m_randScrollTimer = new Timer();
                        m_randScrollTimer.Interval = 20;
                        m_randScrollTimer.AutoReset = false;
                        m_randScrollTimer.Elapsed += RandScrollTimer_Tick;
                    }
                    m_randScrollPos = mousePos;
                    m_randScrollTimer.Start();
                }
            }

            /// <summary>
            /// System.Timers.Timer fires on a pool thread, so the step is marshalled to the grid's
            /// dispatcher before it touches the scroll bars. Only scrolling repeats; the selection
            /// range catches up on the next mouse move.
            /// </summary>
            private void RandScrollTimer_Tick(object sender, ElapsedEventArgs e)
            {
                m_dataGrid.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.Scrollen(m_randScrollPos);
                }));
            }

            /// <summary>
            /// Normalised rectangle spanning both cells: the top-left corner comes from the smaller
            /// indices, and each size is one more than the index difference. Example: cells at 5,3
            /// and 2,1 give RowIndex 2, ColumnIndex 1, Height 4 and Width 3.
            /// </summary>
            private Area CreateArea(Cell cell1, Cell cell2)
            {
                int indexRow1 = m_dataGrid.Rows.IndexOf(cell1.Row);
                int indexRow2 = cell1 == cell2 ? indexRow1 : m_dataGrid.Rows.IndexOf(cell2.Row);
                int indexCol1 = m_dataGrid.Columns.IndexOf(cell1.Column);
                int indexCol2 = cell1 == cell2 ? indexCol1 : m_dataGrid.Columns.IndexOf(cell2.Column);
                var rowIndex = Math.Min(indexRow1, indexRow2);
                var columnIndex = Math.Min(indexCol1, indexCol2);
                return new Area(rowIndex, columnIndex, 1 + Math.Max(indexRow1, indexRow2) - rowIndex, 1 + Math.Max(indexCol1, indexCol2) - columnIndex);
            }
        }

        /// <summary>
        /// Darstellung von Zeile oder Spalte
        /// </summary>
        public class Column : IRowColumn<Column>
        {
            private readonly ColumnCollection m_parentCollection;
            private readonly CellCollection m_cells;
            /// <summary>
            /// New columns start 100 units wide and visible.
            /// </summary>
            private double m_width = 100;
            private bool m_visible = true;
            private readonly FormatHolder m_format;
            private object m_tag;

            public event Action<Column> SizeChanged;

            /// <summary>
            /// Erstellt ein neues Objekt
            /// </summary>
            internal Column(ColumnCollection parentCollection)
            {
                // Building the column creates a Cell for every existing row through the grid
                // cache, and each new cell's format is overwritten with its row's format
                // callbacks. The column's own format is then seeded with the grid-wide callbacks,
                // so a new column inherits grid formatting while its cells inherit row formatting.
                m_parentCollection = parentCollection;
                m_cells = new CellCollectionColumn(this);
                foreach(var item in m_cells)
                {
                    item.Row.FormatInternal.LinkTo(item.FormatInternal);
                }
                m_format = new FormatHolder(m_cells);
                m_parentCollection.DataGrid.FormatInternal.LinkTo(m_format);
            }

            public ColumnCollection ParentCollection 
            { 
                get 
                { 
                    return m_parentCollection; 
                }
            }
            public CellCollection Cells
            {
                get
                {
                    return m_cells;
                }
            }

            /// <summary>
            /// Breite der Spalte
            /// </summary>
            public double Width 
            {
                get
                {
                    return m_width;
                }
                set
                {
                    // Negative widths clamp to 0, and an unchanged value raises nothing. A change
                    // raises SizeChanged, which resets the total width and the cached lefts of
                    // later columns.
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (m_width != value)
                    {
                        m_width = value;
                        OnWidthChanged();                        
                    }
                }
            }

            /// <summary>
            /// Muss für das Neuzeichnen neu gerechnet werden.
            /// </summary>
            private void OnWidthChanged()
            {
                SizeChanged?.Invoke(this);
            }

            /// <summary>
            /// Gibt an ob die Spalte angezeigt wird, wird es nicht angezeigt hat die Breite 0
            /// </summary>
            public bool Visible
            {
                get
                {
                    return m_visible;
                }
                set
                {
                    // Toggling also raises SizeChanged, because hidden columns are left out of
                    // sums and positions. Hiding the active cell's column clears ActiveCell.
                    if(m_visible != value)
                    {
                        m_visible = value;
                        OnWidthChanged();
                        //Nach außen geben, der der Aufrufer entscheiden darf ob er max eine Zeile muss, oder auf null setzen muss.
                        if(m_visible == false && m_parentCollection.DataGrid.ActiveCell != null && m_parentCollection.DataGrid.ActiveCell.Column == this)
                        {
                            m_parentCollection.DataGrid.ActiveCell = null;
                        }
                    }
                }
            }

            /// <summary>
            /// The raw width, returned even when the column is hidden; callers check Visible
            /// themselves.
            /// </summary>
            double IRowColumn<Column>.Size { get { return m_width; } }

            internal FormatHolder FormatInternal { get { return m_format; } }
            public ICellFormat Format { get { return m_format; } }
            /// <summary>
            /// Anwenderbojekt für Spalten
            /// </summary>
            public object Tag 
            {
                get
                {
                    return m_tag;
                }
                set
                {
                    m_tag = value;
                }
            }
        }

        /// <summary>
        /// Bereich der wird gemarkt oder verschmolzen
        /// </summary>
        public class Area
        {
            /// <summary>
            /// Immutable index rectangle. RowIndex and ColumnIndex give the top-left corner, and
            /// Height and Width are counts. Every change creates a new Area.
            /// </summary>
            private readonly int m_rowIndex;
            private readonly int m_height;
            private readonly int m_columnIndex;
            private readonly int m_width;

            public int RowIndex { get { return m_rowIndex; } }
            public int Height { get { return m_height; } }
            public int ColumnIndex { get { return m_columnIndex; } }
            public int Width { get { return m_width; } }
            /// <summary>
            /// The parameter order is row, column, height, width. An area at 2,1 with height 4 and
            /// width 3 covers rows 2 to 5 and columns 1 to 3.
            /// </summary>
            public Area(int rowIndex, int columnIndex, int height, int width)
            {
                this.m_columnIndex = columnIndex;
                this.m_rowIndex = rowIndex;
                this.m_width = width;
                this.m_height = height;
            }

            /// <summary>
            /// Value equality, so List.Remove and Contains match areas by coordinates. The
            /// selection code relies on this when it swaps range areas.
            /// </summary>
            public override bool Equals(object obj)
            {
                Area area = obj as Area;
                return area != null && m_rowIndex == area.m_rowIndex && m_columnIndex == area.m_columnIndex && m_height == area.m_height && m_width == area.m_width;
            }

            public override int GetHashCode()
            {
                return m_rowIndex ^ (m_columnIndex << 12) ^ (m_width << 24) ^ (m_height << 28);
            }
        }

        /// <summary>
        /// Collection an Areas.
        /// </summary>
        public class MergeAreaCollection : IEnumerableCount<Area>
        {
            /// <summary>
            /// The internal constructor means only this assembly creates the collection; the grid
            /// owns one instance.
            /// </summary>
            internal MergeAreaCollection()
            {
            }

            /// <summary>
            /// Anzahl
            /// </summary>
            public int Count
            {
                get
                {
                    return m_innerCollection.Count;
                }
            }

            /// <summary>
            /// Gibt den Index eines Bereichs zurück.
            /// </summary>
            /// <param name="item"></param>
            /// <returns></returns>
            public int IndexOf(Area item)
            {
                return this.m_innerCollection.IndexOf(item);
            }

            /// <summary>
            /// Gibt an ob der Bereich vorkommt.
            /// </summary>
            /// <param name="item"></param>
            /// <returns></returns>
            public bool Contains(Area item)
            {
                return m_innerCollection.Contains(item);
            }

            /// <summary>
            /// Greift auf Bereich zu
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public Area this[int index]
            {
                get
                {
                    return m_innerCollection[index];
                }
                // The row and column collections use this setter to replace shifted areas in
                // place.
                set
                {
                    m_innerCollection[index] = value;
                }
            }

            /// <summary>
            /// Fügt neuen Bereich hinzu.
            /// </summary>
            /// <param name="indexRowStart"></param>
            /// <param name="indexColumnStart"></param>
            /// <param name="height"></param>
            /// <param name="width"></param>
            public Area Add(int indexRowStart, int indexColumnStart, int height, int width)
            {
                // No overlap check. Where areas overlap, GetArea and hit tests use whichever area
                // comes first.
                Area area = new Area(indexRowStart, indexColumnStart, height, width);
                m_innerCollection.Add(area);
                return area;
            }

            /// <summary>
            /// Löscht alle Bereiche
            /// </summary>
            public void Clear()
            {
                m_innerCollection.Clear();
            }

            /// <summary>
            /// Entfernt einen Bereich.
            /// </summary>
            /// <param name="item"></param>
            /// <returns></returns>
            public bool Remove(Area item)
            {
                return this.m_innerCollection.Remove(item);
            }

            /// <summary>
            /// Entfernt einen Bereich an angegebener Stelle.
            /// </summary>
            /// <param name="index"></param>
            public void RemoveAt(int index)
            {
                m_innerCollection.RemoveAt(index);
            }

            public IEnumerator<Area> GetEnumerator()
            {
                return ((IEnumerable<Area>)m_innerCollection).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable)m_innerCollection).GetEnumerator();
            }


            private List<Area> m_innerCollection = new List<Area>();

            /// <summary>
            /// Gibt den Bereich zurück der die angegebenen Positionen enthält.
            /// </summary>
            /// <param name="rowIndex"></param>
            /// <param name="columnIndex"></param>
            /// <returns></returns>
            public Area GetArea(int rowIndex, int columnIndex)
            {
                // Linear scan that returns the first area containing the cell, or null. Example:
                // an area at 2,1 with height 2 and width 2 is returned for 3,2 but not for 4,2.
                foreach (var area in this.m_innerCollection)
                {
                    if (area.Contains(rowIndex, columnIndex))
                    {
                        return area;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Darstellung von Zeile oder Spalte
        /// </summary>
        public class Row : IRowColumn<Row>
        {
            private readonly RowCollection m_parentCollection;
            private readonly CellCollection m_cells;
            private double m_height;
            private bool m_visible = true;
            private readonly FormatHolder m_format;
            private object m_tag;

            public event Action<Row> SizeChanged;

            /// <summary>
            /// Mirrors the column case. The row's format is seeded from the grid, and a Cell is
            /// created for every existing column, with its format overwritten by that column's
            /// callbacks.
            /// </summary>
            internal Row(RowCollection parentCollection)
            {
                m_parentCollection = parentCollection;
                m_cells = new CellCollectionRow(this);
                m_format = new FormatHolder(m_cells);
                m_parentCollection.DataGrid.FormatInternal.LinkTo(m_format);
                // Default height is the font size times 1.666666666, about 20 for the default size
                // 12. It is set once here, and later font changes leave it as it is.
                m_height = m_format.FontSize * 1.666666666;
                foreach (var item in m_cells)
                {
                    item.Column.FormatInternal.LinkTo(item.FormatInternal);
                }
            }



            public RowCollection ParentCollection 
            { 
                get 
                { 
                    return m_parentCollection; 
                }    
            }
            public CellCollection Cells
            {
                get
                {
                    return m_cells;
                }
            }


            /// <summary>
            /// Höhe der Zeile
            /// </summary>
            public double Height
            {
                get
                {
                    return m_height;
                }
                set
                {
                    // Negative heights clamp to 0, and an unchanged value raises nothing. A change
                    // resets the total height and the cached tops of later rows through
                    // SizeChanged.
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (m_height != value)
                    {
                        m_height = value;
                        OnHeightChanged();
                    }
                }
            }

            private void OnHeightChanged()
            {
                SizeChanged?.Invoke(this);
            }

            /// <summary>
            /// Gibt an ob die Spalte angezeigt wird, wird es nicht angezeigt hat die Höhe 0
            /// </summary>
            public bool Visible
            {
                get
                {
                    return m_visible;
                }
                set
                {
                    // Toggling also raises SizeChanged, since hidden rows are left out of sums and
                    // positions. Hiding the active cell's row clears ActiveCell.
                    if (m_visible != value)
                    {
                        m_visible = value;
                        OnHeightChanged();
                        //Nach außen geben, der der Aufrufer entscheiden darf ob er max eine Zeile muss, oder auf null setzen muss.
                        if (m_visible == false && m_parentCollection.DataGrid.ActiveCell != null && m_parentCollection.DataGrid.ActiveCell.Row == this)
                        {
                            m_parentCollection.DataGrid.ActiveCell = null;
                        }
                    }
                }
            }

            internal FormatHolder FormatInternal { get { return m_format; } }
            public ICellFormat Format { get { return m_format; } }
            /// <summary>
            /// Anwenderbojekt für Zeilen
            /// </summary>
            public object Tag
            {
                get
                {
                    return m_tag;
                }
                set
                {
                    m_tag = value;
                }
            }

            double IRowColumn<Row>.Size { get { return m_height; } }
        }

        /// <summary>
        /// Ein Zelle des Grids
        /// </summary>
        public class Cell
        {            
            private readonly Row m_row;
            private readonly Column m_column;
            /// <summary>
            /// Every cell has its own format holder with no child cells. Its getters are callbacks
            /// copied from a row, a column or the grid, or set directly on the cell.
            /// </summary>
            private readonly FormatHolder m_format = new FormatHolder(null);
            private readonly CalvitroDataGrid2 m_dataGrid;
            /// <summary>
            /// Das Control, das die Zelle representiert.
            /// </summary>
            private UIElement m_contentControl;

            private IDatabinder m_databinder;
            private object m_tag;

            public CalvitroDataGrid2 DataGrid 
            { 
                get 
                { 
                    return m_dataGrid; 
                } 
            }
            public Row Row 
            { 
                get 
                { 
                    return m_row; 
                } 
            }
            public Column Column 
            { 
                get 
                { 
                    return m_column; 
                } 
            }

            /// <summary>
            /// The cell owns its binder. Replacing it unsubscribes and disposes the old one, and a
            /// new binder's ValueUpdated marks the content control for a redraw. Assigning the same
            /// binder again does nothing.
            /// </summary>
            public IDatabinder Databinder
            {
                get
                {
                    return m_databinder;
                }
                set
                {
                    if(m_databinder != value)
                    {
                        if(m_databinder != null)
                        {
                            m_databinder.ValueUpdated -= Databinder_ValueUpdated;
                            m_databinder.Dispose();
                        }
                        m_databinder = value;
                        if (m_databinder != null)
                        {
                            m_databinder.ValueUpdated += Databinder_ValueUpdated;
                        }
                        // Forces a redraw for the new binder's current value.
                        Databinder_ValueUpdated(RefreshProperties.None);
                    }
                }
            }

            
            /// <summary>
            /// Default Constructor
            /// </summary>
            internal Cell(Row row, Column column)
            {
                // The grid comes from the row, so the row and the column must belong to the same
                // grid.
                m_dataGrid = row.ParentCollection.DataGrid;
                m_row = row;
                m_column = column;
            }

            /// <summary>
            /// Called by the cell cache when the cell's row or column is removed or the grid is
            /// disposed. It releases the binder but leaves the content control in place.
            /// </summary>
            internal void Dispose()
            {
                if(m_databinder != null)
                {
                    this.m_databinder.ValueUpdated -= Databinder_ValueUpdated;
                    this.m_databinder.Dispose();
                    this.m_databinder = null;
                }
            }
            public UIElement ContentControl
            {
                get
                {
                    // Created lazily on first read. The grid's CreateCellCustomControlCallback may
                    // supply an element, which is stored as it is; otherwise the default
                    // text-drawing control is used.
                    if (m_contentControl == null)
                    {                        
                        this.m_contentControl = m_dataGrid.CreateCellCustomControlCallback?.Invoke(this);
                        if(this.m_contentControl == null)
                        {
                            this.m_contentControl = new CellContentControDataBinding(this);
                        }
                    }
                    return m_contentControl;
                }
                set
                {
                    if(m_contentControl != value)
                    {
                        // Elements that are not cell content controls are wrapped, so the cell's
                        // background and borders are drawn behind them.
                        if(value != null && (value is CellContentControlBase) == false)
                        {
                            value = new CellContentControlCustomContent(this, value);
                        }
                        m_contentControl = value;
                        // Invalidates the grid control's arrange; the panel places the new control
                        // when it next arranges.
                        this.m_dataGrid.InvalidateArrange();
                    }
                }
            }

            /// <summary>
            /// Formats as row index, colon, column index, with -1 for a row or column no longer in
            /// the grid; for example 3:2.
            /// </summary>
            public override string ToString()
            {
                int rowIndex = -1;
                int colIndex = -1;
                if(m_dataGrid != null && m_row != null)
                {
                    rowIndex =m_dataGrid.Rows.IndexOf(this.m_row);
                }
                if (m_dataGrid != null && m_column != null)
                {
                    colIndex = m_dataGrid.Columns.IndexOf(this.m_column);
                }
                return string.Format("{0}:{1}", rowIndex, colIndex);
            }
            private void Databinder_ValueUpdated(RefreshProperties obj)
            {
                // Only default or wrapped content controls are refreshed here; they rebuild their
                // cached drawing on the next render.
                var cellControl = m_contentControl as CellContentControlBase;
                if(cellControl != null)
                {
                    cellControl.InvalidateContent();
                }
            }

            internal FormatHolder FormatInternal { get { return m_format; } }
            public ICellFormat Format { get { return m_format; } }
            /// <summary>
            /// Anwenderbojekt für Zellen
            /// </summary>
            public object Tag 
            {
                get
                {
                    return m_tag;
                }
                set
                {
                    m_tag = value;
                }
            }
            /// <summary>
            /// Asks the binder to refresh its value; any resulting ValueUpdated redraws the cell.
            /// </summary>
            public void Invalidate()
            {
                m_databinder?.Refresh();
            }
            /// <summary>
            /// The getter formats the binder's value through the binder and returns empty text when
            /// there is none. The setter creates a plain text binder on first use and parses the
            /// string through the binder, so exceptions from SetFromString reach the caller.
            /// </summary>
            public string Text
            {
                get
                {
                    if (m_databinder == null)
                    {
                        return string.Empty;
                    }
                    return m_databinder.ConvertToString(m_databinder.GetValue());
                }                
                set
                {
                    if (m_databinder == null)
                    {
                        m_databinder = new DataBinderText();
                        m_databinder.ValueUpdated += Databinder_ValueUpdated;
                    }
                    m_databinder.SetFromString(value);
                }
            }
        }

        /// <summary>
        /// Die einzellne Zelle des Grids
        /// </summary>
        private class CellContentControlBase : FrameworkElement
        {
            public readonly Cell m_cell;
            private RenderData m_renderData;
            private Size m_lastRenderSize;
            /// <summary>
            /// Starts true, so the first render builds the drawing. Afterwards the content is
            /// rebuilt only when data updates or a size change mark it dirty, and plain redraws
            /// reuse m_drawingContent.
            /// </summary>
            private bool m_isDirty = true;
            private Drawing m_drawingContent;

            public CellContentControlBase(Cell cell)
            {
                this.m_cell = cell;
                this.SnapsToDevicePixels = true;
            }

            /// <summary>
            /// Draw order: background, borders, the cached content drawing, a semi-transparent
            /// selection tint, the active cell's white outline and, when the row marker callback
            /// agrees, gold lines along the active row. Selection and active state are read on
            /// every render, so a plain InvalidateVisual is enough to update them.
            /// </summary>
            protected override void OnRender(DrawingContext context)
            {
                Size renderSize = this.RenderSize;
                // The clip set by the panel hides the part of the cell under fixed rows or
                // columns.
                if(Clip != null)
                {
                    context.PushClip(Clip);
                }
                if (m_isDirty)
                {
                    m_lastRenderSize = renderSize;
                    var dg = new DrawingGroup();
                    {
                        m_renderData = CreateContent(dg, renderSize);
                    }
                    this.m_drawingContent = dg;
                    m_isDirty = false;
                }
                if(m_renderData != null)
                {
                    if(m_renderData.Background != null)
                    {
                        context.DrawRectangle(m_renderData.Background, null, new Rect(0, 0, renderSize.Width, renderSize.Height));
                    }
                    Border border;
                    border = m_renderData.BorderLeft;
                    if (border != null)
                    {
                        // Each border line is offset by half its weight plus its distance, so the
                        // whole stroke lies inside the cell. Example: weight 0.5 and distance 0 on
                        // a 100-wide cell put the right border at x 99.75.
                        context.DrawLine(new Pen(border.Brush, border.Weigth), new Point(border.Distance + border.Weigth * 0.5, 0), new Point(border.Distance + border.Weigth * 0.5, renderSize.Height));
                    }
                    border = m_renderData.BorderTop;
                    if (border != null)
                    {
                        context.DrawLine(new Pen(border.Brush, border.Weigth), new Point(0, border.Distance + border.Weigth * 0.5), new Point(renderSize.Width, border.Distance + border.Weigth * 0.5));
                    }
                    border = m_renderData.BorderRight;
                    if (border != null)
                    {
                        context.DrawLine(new Pen(border.Brush, border.Weigth), new Point(renderSize.Width - border.Distance - border.Weigth * 0.5, 0), new Point(renderSize.Width - border.Distance - border.Weigth * 0.5, renderSize.Height));
                    }
                    border = m_renderData.BorderBottom;
                    if (border != null)
                    {
                        context.DrawLine(new Pen(border.Brush, border.Weigth), new Point(0, renderSize.Height - border.Distance - border.Weigth * 0.5), new Point(renderSize.Width, renderSize.Height - border.Distance - border.Weigth * 0.5));
                    }
                }
                if (this.m_drawingContent != null)
                {
                    context.DrawDrawing(this.m_drawingContent);
                }
                if(this.m_cell.DataGrid.Selection.Contains(this.m_cell))
                {
                    context.DrawRectangle(new SolidColorBrush(Color.FromArgb(128, 126, 126, 255)), null, new Rect(renderSize));
                }
                if(this.m_cell.DataGrid.ActiveCell == this.m_cell)
                {
                    context.DrawRectangle(null, new Pen(Brushes.White, 2), new Rect(renderSize));
                }
                // This draws for every cell in the active row, which is why the ActiveCell setter
                // redraws the whole row when the callback is set.
                if(this.m_cell.DataGrid.ActiveCell?.Row == this.m_cell.Row)
                {
                    if (this.m_cell.DataGrid.MarkerSelectedRowCallback?.Invoke(m_cell.Row) == true)
                    {
                        var pen = new Pen(Brushes.Gold, 0.5);
                        context.DrawLine(pen, new Point(0, 0), new Point(renderSize.Width, 0));
                        context.DrawLine(pen, new Point(0, renderSize.Height), new Point(renderSize.Width, renderSize.Height));
                    }
                }
            }
            /// <summary>
            /// Results of the last content build, reused by every render until the next rebuild.
            /// </summary>
            protected class RenderData
            {
                public readonly Brush Background;
                public readonly Border BorderLeft;
                public readonly Border BorderTop;
                public readonly Border BorderRight;
                public readonly Border BorderBottom;
                public readonly string ToolTip;

                public RenderData(Brush background, Border borderLeft, Border borderTop, Border borderRight, Border borderBottom, string toolTip)
                {
                    this.Background = background;
                    this.BorderLeft = borderLeft;
                    this.BorderTop = borderTop;
                    this.BorderRight = borderRight;
                    this.BorderBottom = borderBottom;
                    this.ToolTip = toolTip;
                }
            }
            /// <summary>
            /// Base content resolves the background and the four borders. The data format's
            /// background, when the binder offers one, wins over the cell format. Borders with no
            /// brush or no positive weight are dropped, so Border.None draws nothing, and a
            /// zero-size cell gets no background or borders.
            /// </summary>
            protected virtual RenderData CreateContent(DrawingGroup group, Size renderSize)
            {
                string toolTip = null;
                Brush background = null;
                Border borderLeft = null;
                Border borderTop = null;
                Border borderRight = null;
                Border borderBottom = null;

                if (renderSize.Width > 0 && renderSize.Height > 0)
                {
                    IDatabindingFormat dataFormat = this.m_cell.Databinder?.ServiceRegistry.GetService<IDatabindingFormat>();
                    background = this.m_cell.Format.Background;
                    if (dataFormat?.Background != null)
                    {
                        background = dataFormat.Background;
                    }
                    Func<Border, Border> createBorder = (border) =>
                    {
                        if (border == null || border.Brush == null || border.Weigth <= 0)
                        {
                            return null;
                        }
                        return border;
                    };
                    borderLeft = createBorder(this.m_cell.Format.BorderLeft);
                    borderTop = createBorder(this.m_cell.Format.BorderTop);
                    borderRight = createBorder(this.m_cell.Format.BorderRight);
                    borderBottom = createBorder(this.m_cell.Format.BorderBottom);
                }
                return new RenderData(background, borderLeft, borderTop, borderRight, borderBottom, toolTip);
            }

            /// <summary>
            /// Marks the cached drawing stale and requests one render; repeated calls before that
            /// render do nothing more.
            /// </summary>
            public void InvalidateContent()
            {
                if(this.m_isDirty == false)
                {
                    m_isDirty = true;
                    InvalidateVisual();
                }
            }

            /// <summary>
            /// A zero-size cell keeps its old drawing. A new size marks the drawing stale, because
            /// text wrapping, alignment and shrinking depend on it.
            /// </summary>
            protected override void OnRenderSizeChanged(SizeChangedInfo info)
            {
                if(info.NewSize.Height <= 0 || info.NewSize.Width <= 0)
                {
                    return;
                }
                if(m_lastRenderSize.Width != info.NewSize.Width || m_lastRenderSize.Height != info.NewSize.Height)
                {
                    if(m_isDirty == false)
                    {
                        m_isDirty = true;
                        InvalidateVisual();
                    }
                }
                base.OnRenderSizeChanged(info);
            }   
        }

        /// <summary>
        /// Zelle, die ein eigenes Control als Inhalt anzeigt.
        /// </summary>
        private class CellContentControlCustomContent : CellContentControlBase
        {
            private readonly UIElement m_content;

            /// <summary>
            /// Adds the element as the only visual child, so it renders on top of this control's
            /// own background and borders.
            /// </summary>
            public CellContentControlCustomContent(Cell cell, UIElement content) : base(cell)
            {
                m_content = content;
                this.AddVisualChild(content);
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                return base.MeasureOverride(availableSize);
            }

            /// <summary>
            /// The hosted element is measured and arranged to the full cell size on every arrange.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                m_content.Measure(finalSize);
                m_content.Arrange(new Rect(finalSize));
                return base.ArrangeOverride(finalSize);
            }

            protected override int VisualChildrenCount
            {
                get
                {
                    return 1;
                }
            }

            protected override Visual GetVisualChild(int index)
            {
                if (index == 0)
                {
                    return m_content;
                }
                return base.GetVisualChild(index);
            }
        }


        /// <summary>
        /// Die einzelnen Zelle des Grids
        /// </summary>
        private class CellContentControDataBinding : CellContentControlBase
        {
            
            public CellContentControDataBinding(Cell cell) : base(cell)
            {
            }

            

            /// <summary>
            /// A line of text as glyph indices with per-glyph advance widths for a font size of 1,
            /// so the same line can be measured at any size by multiplying.
            /// </summary>
            private class TextLine
            {
                public readonly string Text;
                public readonly IList<ushort> GlyphIndexes;
                public readonly IList<double> AdvanceUnitSizeWidths;
                public readonly double TotalUnitSizeWidth;

                public TextLine(string text, GlyphTypeface typeface)
                {
                    this.Text = text;
                    GlyphIndexes = new List<ushort>(text.Length);
                    AdvanceUnitSizeWidths = new List<double>(text.Length);
                    foreach(var chr in text)
                    {
                        ushort glyphIndex;
                        // Characters the font has no glyph for are dropped, so the glyph list can
                        // be shorter than the text.
                        if(typeface.CharacterToGlyphMap.TryGetValue(chr, out glyphIndex))
                        {
                            GlyphIndexes.Add(glyphIndex);
                            var advUnits = typeface.AdvanceWidths[glyphIndex];
                            AdvanceUnitSizeWidths.Add(advUnits);
                            TotalUnitSizeWidth += advUnits;
                        }
                    }
                }

                /// <summary>
                /// Copies glyphs start to start+length-1 from an existing line; Text stays null on
                /// the copy.
                /// </summary>
                public TextLine(TextLine line, int start, int length)
                {
                    GlyphIndexes = new List<ushort>(length);
                    AdvanceUnitSizeWidths = new List<double>(length);
                    for(int i = start; i < start+length; i++)
                    {
                        GlyphIndexes.Add(line.GlyphIndexes[i]);
                        var advUnits = line.AdvanceUnitSizeWidths[i];
                        AdvanceUnitSizeWidths.Add(advUnits);
                        TotalUnitSizeWidth += advUnits;
                    }
                }

                /// <summary>
                /// Example: unit widths 0.5 and 0.6 at size 12 give advances of 6 and 7.2.
                /// </summary>
                public IList<double> AdvanceWidths(double fontSize)
                {
                    double[] result = new double[AdvanceUnitSizeWidths.Count];
                    for(int i = 0; i < AdvanceUnitSizeWidths.Count; i++)
                    {
                        result[i] = AdvanceUnitSizeWidths[i] * fontSize;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Width of the widest line at the given size.
            /// </summary>
            private static double CalculateTextWidth(IEnumerable<TextLine> lines, double fontSize)
            {
                double textWidth = 0;
                foreach (var line in lines)
                {
                    textWidth = Math.Max(textWidth, line.TotalUnitSizeWidth);
                }
                textWidth *= fontSize;
                return textWidth;
            }

            /// <summary>
            /// Lines that fit are kept. Longer lines are cut at the positions the splitter yields:
            /// widths are summed from the line start to each candidate, ignoring whitespace just
            /// before it, and when the sum exceeds space the line is cut at the previous candidate.
            /// A single piece wider than space is cut at the candidate that overflows and may stay
            /// too wide. The remainder always becomes the last line.
            /// </summary>
            private List<TextLine> WrapText(List<TextLine> textLines, double fontSize, TextTrimming trimming, double space)
            {
                var wrappedTextLines = new List<TextLine>();
                foreach (var textLine in textLines)
                {
                    if (textLine.TotalUnitSizeWidth * fontSize <= space)
                    {
                        wrappedTextLines.Add(textLine);
                    }
                    else
                    {
                        //Text muss geändert werden. 
                        int start = 0;
                        int lastEnd = 0;
                        int lastWhitespaceCount = 0;

                        foreach (var splitPos in trimming == TextTrimming.WordEllipsis ? SplitPositionsWord(textLine.Text) : SplitPositionsCharacter(textLine.Text))
                        {
                            int splitPosition = splitPos.Item1;
                            int splitWhitespaceCount = splitPos.Item2;

                            double actualSize = 0;
                            for (int i = start; i < splitPosition - splitWhitespaceCount; i++)
                            {
                                actualSize += textLine.AdvanceUnitSizeWidths[i];
                            }
                            actualSize *= fontSize;

                            // Example with character splitting: six characters of 5 units each and
                            // space 12. Candidates 1 and 2 fit (5 and 10). At 3 the width is 15,
                            // so ab is cut and the next line starts at 2. The same happens at 5,
                            // giving ab, cd and the remainder ef.
                            if (actualSize > space)
                            {
                                if (lastEnd - lastWhitespaceCount > start)
                                {
                                    wrappedTextLines.Add(new TextLine(textLine, start, lastEnd - lastWhitespaceCount - start));
                                    start = lastEnd;
                                }
                                else
                                {
                                    if (splitPosition - splitWhitespaceCount > start)
                                    {
                                        wrappedTextLines.Add(new TextLine(textLine, start, splitPosition - splitWhitespaceCount - start));
                                    }
                                    start = splitPosition;
                                }
                            }
                            lastEnd = splitPosition;
                            lastWhitespaceCount = splitWhitespaceCount;
                        }
                        if (textLine.Text.Length > start)
                        {
                            wrappedTextLines.Add(new TextLine(textLine, start, textLine.Text.Length - start));
                        }
                    }
                }
                return wrappedTextLines;
            }


            /// <summary>
            /// Yields a break before every non-whitespace character after the first, with the
            /// number of whitespace characters just before it, which WrapText leaves out of the
            /// measured width. The end of the text is not yielded; WrapText appends the remainder
            /// itself. Example: a, b, two spaces and c yield (1,0) and (4,2).
            /// </summary>
            private static IEnumerable<Tuple<int,int>> SplitPositionsCharacter(IEnumerable<char> text)
            {
                int whiteSpaceCount = 0;
                int index = 0;
                foreach (var chr in text)
                {
                    bool isSpaceChar = char.IsWhiteSpace(chr);
                    if (index > 0 && !isSpaceChar)
                    {
                        yield return new Tuple<int, int>(index, whiteSpaceCount);
                        whiteSpaceCount = 0;
                    }
                    if (isSpaceChar)
                    {
                        whiteSpaceCount++;
                    }
                    index++;
                }
            }
            /// <summary>
            /// Breaks before a word character that follows a non-word character, and before every
            /// punctuation character that is not whitespace, so punctuation can start a line. The
            /// end of the text is always yielded last, with its trailing whitespace count. Example:
            /// ab cd yields (3,1) and (5,0); a-b yields (1,0), (2,0) and (3,0).
            /// </summary>
            private static IEnumerable<Tuple<int, int>> SplitPositionsWord(IEnumerable<char> text)
            {
                bool lastIsWord = true;
                int whiteSpaceCount = 0;
                int index = 0;
                foreach (var chr in text)
                {
                    bool isWordChar = IsWordChar(chr);
                    bool isSpaceChar = char.IsWhiteSpace(chr);
                    if (index > 0)
                    {
                        if (isWordChar && lastIsWord == false || isWordChar == false && isSpaceChar == false)
                        {
                            yield return new Tuple<int, int>(index, whiteSpaceCount);
                            whiteSpaceCount = 0;
                        }
                    }
                    if (isWordChar == false && isSpaceChar)
                    {
                        whiteSpaceCount++;
                    }
                    else
                    {
                        whiteSpaceCount = 0;
                    }
                    lastIsWord = isWordChar;
                    index++;
                }
                yield return new Tuple<int, int>(index, whiteSpaceCount);
            }

            /// <summary>
            /// Letters and digits, plus quotes, underscore, currency and section signs and
            /// brackets, count as word characters, so text is not broken next to them.
            /// </summary>
            private static bool IsWordChar(char c)
            {
                switch (c)
                {
                    case '"':
                    case '\'':
                    case '_':
                    case '€':
                    case '$':
                    case '§':
                    case '(':
                    case ')':
                    case '[':
                    case ']':
                        return true;
                }

                return char.IsLetterOrDigit(c);
            }


            /// <summary>
            /// Builds the cell's drawing: an optional value drawing on the left, the text, and a
            /// validation icon at the right edge, all clipped to the cell. The text is split into
            /// lines, wrapped or shrunk to the available width, then placed by the cell's
            /// horizontal and vertical alignment.
            /// </summary>
            protected override RenderData CreateContent(DrawingGroup group, Size renderSize)
            {
                var data = base.CreateContent(group, renderSize);
                var toolTip = data.ToolTip;
                if (renderSize.Width > 0 && renderSize.Height > 0)
                {
                    IDatabindingFormat dataFormat = this.m_cell.Databinder?.ServiceRegistry.GetService<IDatabindingFormat>();
                    // group.Append adds to the base's drawing group; everything drawn in this
                    // block stays cached until the content is marked dirty.
                    using (DrawingContext context = group.Append())
                    {
                        string text = this.m_cell.Text;
                        double fontSize = this.m_cell.Format.FontSize;

                        context.PushClip(new RectangleGeometry(new Rect(renderSize)));
                        Brush textColor = this.m_cell.Format.Foreground;
                        if (dataFormat?.Foreground != null)
                        {
                            textColor = dataFormat.Foreground;
                        }
                        var fontStyle = this.m_cell.Format.FontStyle;
                        var fontweight = this.m_cell.Format.FontWeight;

                        if (this.m_cell.Databinder != null)
                        {
                            // Empty text with a binder shows the binder's placeholder text in
                            // gray.
                            if (fontSize > 0 && string.IsNullOrWhiteSpace(text))
                            {
                                text = this.m_cell.Databinder.GetEmptyValueText();
                                textColor = Brushes.Gray;
                            }
                        }

                        // Lazy, so cells without text never resolve a typeface. The lambda reads
                        // fontStyle and fontweight when first evaluated, after the italic and bold
                        // overrides below, so those overrides reach the typeface.
                        Lazy<GlyphTypeface> typefaceLazy = new Lazy<GlyphTypeface>(() => this.m_cell.DataGrid.m_gridPanel.GetTypeface(m_cell.Format.FontName, fontStyle, fontweight));
                        double textWidth = 0;
                        double textHeight = 0;
                        List<TextLine> textLines = null;
                        if (string.IsNullOrWhiteSpace(text) == false && fontSize > 0 && textColor != null)
                        {
                            int firstLine = text.IndexOf('\n');
                            bool showMutlilineText = this.m_cell.Format.ShowMultilineText;
                            // With multiline display off, only the text before the first newline
                            // is kept, followed by three dots; a newline at position 0 does not
                            // trigger this.
                            if (firstLine > 0 && showMutlilineText == false)
                            {
                                text = text.Substring(0, firstLine) + "...";
                            }
                            if (dataFormat?.Italic == true)
                            {
                                fontStyle = FontStyles.Italic;
                            }
                            if (dataFormat?.Bold == true)
                            {
                                fontweight = FontWeights.Bold;
                            }

                            textLines = new List<TextLine>();
                            StringBuilder lineBuilder = new StringBuilder(text.Length);

                            Action newLine = () =>
                            {
                                if (lineBuilder.Length > 0)
                                {
                                    TextLine textLine = new TextLine(lineBuilder.ToString(), typefaceLazy.Value);
                                    textLines.Add(textLine);
                                    textWidth = Math.Max(textWidth, textLine.TotalUnitSizeWidth);
                                    lineBuilder.Clear();
                                }
                            };
                            // Both CR and LF end a line, and other control characters below 32 are
                            // dropped. Empty lines are not kept, so CR LF pairs and blank lines
                            // collapse.
                            for (int i = 0; i < text.Length; i++)
                            {
                                var chr = text[i];
                                if (chr == '\n' || chr == '\r')
                                {
                                    newLine();
                                }
                                else if (chr >= 32)
                                {
                                    lineBuilder.Append(chr);
                                }
                            }
                            newLine();
                            
                            // Height is the line count times the font's line height at size 1
                            // times fontSize. Example: 2 lines, a line height of 1.33 and size 12
                            // give about 32.
                            textHeight = textLines.Count * typefaceLazy.Value.Height * fontSize;
                            textWidth *= fontSize;
                        }

                        double valueDrawingSize = 0;
                        Drawing valueDrawing = null;
                        double validationDrawingWidth = 0;
                        double validationDrawingHeight = 0;
                        double validationScaler = 1;
                        Drawing validationDrawing = null;
                        if (this.m_cell.Databinder != null)
                        {
                            var dataFormatValueDrawing = this.m_cell.Databinder.ServiceRegistry.GetService<IDatabindingServiceDrawValue>();
                            if (dataFormatValueDrawing != null)
                            {
                                // The value drawing is a square no larger than MaxPaintValueSize
                                // or the cell height. Example: a maximum of 20 in an 18-high cell
                                // gives 18. A null drawing frees its space again.
                                valueDrawingSize = Math.Min(this.m_cell.Format.MaxPaintValueSize, renderSize.Height);
                                if (valueDrawingSize > 0)
                                {
                                    valueDrawing = dataFormatValueDrawing.DrawValue(this.m_cell.Databinder.GetValue(), new Size(valueDrawingSize, valueDrawingSize));
                                    if (valueDrawing == null)
                                    {
                                        valueDrawingSize = 0;
                                    }
                                }
                                
                            }
                            var validationService = this.m_cell.Databinder.ServiceRegistry.GetService<IDatabindingServiceValidation>();
                            if(validationService != null)
                            {
                                var validation = validationService.Validate();
                                if(validation != null)
                                {
                                    validationDrawing = validation.State.GetValidationDrawing();
                                    if(validationDrawing != null)
                                    {
                                        var bounds = validationDrawing.Bounds;
                                        // The validation icon is scaled to fit an 18 by 18 box,
                                        // keeping its aspect ratio. Example: bounds of 36 by 24
                                        // give scale 0.5 and an 18 by 12 icon. The validation
                                        // message becomes the tooltip.
                                        validationScaler = Math.Min(18 / bounds.Width, 18 / bounds.Height);
                                        validationDrawingWidth = bounds.Width * validationScaler;
                                        validationDrawingHeight = bounds.Height * validationScaler;
                                        toolTip = validation.Message;
                                    }
                                }
                            }
                        }
                        
                        // Horizontal room for the text: the cell width less the 2-unit margin,
                        // less the value drawing and its 2-unit gap.
                        double space = renderSize.Width - 2;
                        if (valueDrawing != null)
                        {
                            space -= valueDrawingSize + 2;
                        }
                        if (validationDrawing != null)
                        {
                            space -= valueDrawingSize;
                        }
                        if (space > 0 && textLines != null)
                        {
                            const double minimumZoom = 0.45;
                            TextTrimming trimming = this.m_cell.Format.Trimming;
                            bool shrink = this.m_cell.Format.ShrinkToFit;

                            // Too wide with trimming set: the lines are wrapped instead of cut,
                            // and the text height grows with the new line count.
                            if (textWidth > space && trimming != TextTrimming.None)
                            {
                                var trimmed = WrapText(textLines, fontSize, trimming, space);

                                textHeight = trimmed.Count * typefaceLazy.Value.Height * fontSize;
                                textWidth = CalculateTextWidth(trimmed, fontSize);

                                // Shrink to fit after wrapping: start from the zoom that fits both
                                // dimensions, re-wrap at that size, compute the zoom that fits the
                                // re-wrapped lines, and keep it if larger. This repeats only while
                                // a larger zoom also produced fewer lines; the result is then
                                // clamped to at least 0.45.
                                if (shrink)
                                {
                                    if (textHeight > renderSize.Height || textWidth > space)
                                    {
                                        double zoom = Math.Min(1, Math.Min(renderSize.Height / textHeight, space / textWidth));
                                        double bestFit = zoom;
                                        while (true)
                                        {
                                            bool loop = false;
                                            var zoomTrimmer = WrapText(textLines, fontSize * zoom, trimming, space);
                                            zoom = Math.Min(1, Math.Min(renderSize.Height / (trimmed.Count * typefaceLazy.Value.Height * fontSize * zoom), space / CalculateTextWidth(zoomTrimmer, fontSize * zoom)) * zoom);
                                            if (zoom > bestFit)
                                            {
                                                loop = zoomTrimmer.Count < trimmed.Count;

                                                bestFit = zoom;
                                                trimmed = zoomTrimmer;
                                            }
                                            if (loop == false)
                                            {
                                                break;
                                            }
                                        }
                                        zoom = Math.Max(minimumZoom, bestFit);
                                        fontSize *= zoom;
                                        textHeight = trimmed.Count * typefaceLazy.Value.Height * fontSize;
                                        textWidth = CalculateTextWidth(trimmed, fontSize);
                                    }
                                }
                                textLines = trimmed;
                            }
                            else if (shrink)
                            {
                                //nur die Höhe reicht nicht, weil die Zeilen nicht umbrechen.
                                if (textWidth > space || textHeight > renderSize.Height)
                                {
                                    // Shrinking without wrapping scales the whole block by the
                                    // limiting ratio, kept between 0.45 and 1. Example: text 100
                                    // wide in 60 units of space gives 0.6, so size 12 becomes 7.2.
                                    // A ratio of 0.3 is raised to 0.45, and the clip cuts off the
                                    // rest.
                                    double zoom = Math.Max(minimumZoom, Math.Min(1, Math.Min(renderSize.Height / textHeight, space / textWidth)));
                                    if (zoom != 1)
                                    {
                                        fontSize *= zoom;
                                        textHeight *= zoom;
                                        textWidth *= zoom;
                                    }
                                }                                
                            }
                        }

                        const double margin = 2;
                        double xEnd = margin + textWidth;
                        if (valueDrawing != null)
                        {
                            xEnd += valueDrawingSize + 2;
                        }

                        // Height of the tallest part, limited to the cell height; used for top and
                        // bottom alignment.
                        double renderHeight = Math.Min(renderSize.Height, Math.Max(Math.Max(textHeight, valueDrawingSize), validationDrawingHeight));

                        double xStart = margin;
                        // Horizontal alignment of the value drawing and text together. Example:
                        // cell width 100 and content ending at 42: centred content starts at 29
                        // and right-aligned content at 58. Any start left of the margin is moved
                        // to 2.
                        switch (this.m_cell.Format.Alignment)
                        {
                            case AlignmentX.Center:
                                xStart = (renderSize.Width - xEnd) * 0.5;
                                break;
                            case AlignmentX.Right:
                                xStart = renderSize.Width - xEnd;
                                break;
                        }

                        double yCenter = renderSize.Height * 0.5;
                        // Vertical centre line shared by all three parts: the middle of the cell,
                        // or half the content height from the top or bottom edge.
                        switch (this.m_cell.Format.LineAlignment)
                        {
                            case AlignmentY.Top:
                                yCenter = renderHeight * 0.5;
                                break;
                            case AlignmentY.Bottom:
                                yCenter = renderSize.Height - renderHeight * 0.5;
                                break;
                        }

                        if(xStart < margin)
                        {
                            xStart = margin;
                        }

                        if(valueDrawing != null)
                        {
                            // The value drawing is centred on yCenter, and the text starts after
                            // it plus a 2-unit gap.
                            context.PushTransform(new TranslateTransform(xStart, Math.Max(0, yCenter - valueDrawingSize * 0.5)));
                            context.DrawDrawing(valueDrawing);
                            context.Pop();
                            xStart += valueDrawingSize + 2;
                        }

                        if (space > 0 && textLines != null)
                        {
                            double yStart = Math.Max(0, yCenter - textHeight * 0.5);
                            // Guidelines at the text start and at each baseline let the glyphs
                            // snap to device pixels.
                            GuidelineSet guidelines = new GuidelineSet();
                            guidelines.GuidelinesX.Add(xStart);
                            context.PushGuidelineSet(guidelines);
                            foreach(var textLine in textLines)
                            {
                                // Each line is placed at its baseline, the line top plus the font
                                // baseline at this size, and lines are spaced by the font's line
                                // height.
                                var position = new Point(xStart, yStart + typefaceLazy.Value.Baseline * fontSize);
                                guidelines.GuidelinesY.Add(position.Y);
                                var run = new GlyphRun(typefaceLazy.Value, 0, false, fontSize, textLine.GlyphIndexes, position, textLine.AdvanceWidths(fontSize), null, null, null, null, null, null);
                                context.DrawGlyphRun(textColor, run);
                                yStart += run.GlyphTypeface.Height * fontSize;
                            }
                            context.Pop();
                        }

                        if (validationDrawing != null)
                        {
                            var transGroup = new TransformGroup();
                            transGroup.Children.Add(new ScaleTransform(validationScaler, validationScaler));
                            // Scale first, then move to the right edge, centred on yCenter; a
                            // TransformGroup applies its children in order.
                            transGroup.Children.Add(new TranslateTransform(renderSize.Width - validationDrawingWidth, Math.Max(0, yCenter - validationDrawingHeight * 0.5)));
                            context.PushTransform(transGroup);
                            context.DrawDrawing(validationDrawing);
                            context.Pop();
                        }
                    }
                }
                // Returns the base background and borders with the validation tooltip added.
                return new RenderData(data.Background, data.BorderLeft, data.BorderTop, data.BorderRight, data.BorderBottom, toolTip);
            }
        }       

        /// <summary>
        /// Delegate für Event
        /// </summary>
        public delegate void ColumnCollectionAfterChangedEventHandler(ColumnCollection sender, IEnumerable<Tuple<Column, int>> columnIndices, ListChange action);

        /// <summary>
        /// Diese Klasse stellt ein Ausgewählten Bereich von Zeilen bzw Spalten dar.
        /// </summary>
        public class GridSelection
        {
            private readonly CalvitroDataGrid2 m_dataGrid;
            /// <summary>
            /// Rows touched by any area, in order of first appearance through the areas rather than
            /// sorted by index, rebuilt lazily after each reported change. Example: areas over rows
            /// 5 to 6 and then 2 to 3 give 5, 6, 2, 3.
            /// </summary>
            private IEnumerableCount<Row> m_rowCollectionCache;
            /// <summary>
            /// Ermittelt die selektierten Zeilen.
            /// </summary>
            public IEnumerableCount<Row> Rows
            {
                get
                {
                    if (m_rowCollectionCache == null)
                    {
                        var result = new ListEnumerableCount<Row>();
                        m_rowCollectionCache = result;
                        foreach (var selectionArea in this.m_areas)
                        {
                            foreach (var row in selectionArea.Rows(m_dataGrid))
                            {
                                if (result.Contains(row) == false)
                                {
                                    result.Add(row);
                                }
                            }
                        }
                    }
                    return m_rowCollectionCache;
                }
            }

            /// <summary>
            /// Columns touched by any area, with the same lazy rebuild and first-appearance order.
            /// </summary>
            private IEnumerableCount<Column> m_columnCollectionCache;
            /// <summary>
            /// Ermittelt die selektierten Spalten.
            /// </summary>
            public IEnumerableCount<Column> Columns
            {
                get
                {
                    if (m_columnCollectionCache == null)
                    {
                        var result = new ListEnumerableCount<Column>();
                        m_columnCollectionCache = result;
                        foreach (var selectionArea in this.m_areas)
                        {
                            foreach (var column in selectionArea.Columns(m_dataGrid))
                            {
                                if (result.Contains(column) == false)
                                {
                                    result.Add(column);
                                }
                            }
                        }
                    }
                    return m_columnCollectionCache;
                }
            }

            /// <summary>
            /// Counter, damit beim ändert mehrere Bereiche nicht ständing Events angestoßen werden dürfen.
            /// </summary>
            private int m_updateZähler;
            /// <summary>
            /// ist bei ändern ein Event angestoßen worden muss nach den änderungen ein Event kommen.
            /// </summary>
            private bool m_sendChanged;

            /// <summary>
            /// Alle Bereiche die gerade selektiert sind.
            /// </summary>
            private readonly ListWithEvents<Area> m_areas = new ListWithEvents<Area>();
            /// <summary>
            /// Die Bereiche, die vor der letzten Änderung selektiert waren.
            /// </summary>
            private readonly List<Area> m_areasBeforeChanged = new List<Area>();

            /// <summary>
            /// Area list changes trigger the selection check directly unless a batch from
            /// GetUpdateService is open; in that case one check runs when the batch closes.
            /// </summary>
            internal GridSelection(CalvitroDataGrid2 dataGrid)
            {
                m_dataGrid = dataGrid;
                m_areas.AfterChanged += Areas_AfterChanged;
            }

            private void Areas_AfterChanged(IEnumerableWithEvents<Area> sender, IEnumerable<Area> items, ListChange action)
            {
                if (this.m_updateZähler == 0)
                {
                    this.OnSelectionChanged();
                }
                else
                {
                    this.m_sendChanged = true;
                }
            }

            internal event SelectionChangedEventHandler SelectionChanged;

            /// <summary>
            /// Loop mit dem ändern.
            /// </summary>
            private void OnSelectionChanged()
            {
                // Row and column caches are dropped on every reported change, even when no event
                // follows.
                m_rowCollectionCache = null;
                m_columnCollectionCache = null;
                // The snapshot of previous areas advances only when a listener exists; the grid
                // and its panel subscribe when they are constructed.
                if (this.SelectionChanged != null)
                {
                    // The same areas in the same order mean no event, and a reordering alone
                    // counts as a change. Example: previous [A] and new [A, B] give no removed
                    // areas and B added.
                    bool equal = this.m_areas.Count == this.m_areasBeforeChanged.Count;
                    if (equal)
                    {
                        for (int i = 0; i < this.m_areas.Count; i++)
                        {
                            var itemNew = this.m_areas[i];
                            var itemOld = this.m_areasBeforeChanged[i];
                            if(itemNew != itemOld)
                            {
                                if (itemNew.RowIndex != itemOld.RowIndex || itemNew.ColumnIndex != itemOld.ColumnIndex || itemNew.Height != itemOld.Height || itemNew.Width != itemOld.Width)
                                {
                                    equal = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (equal == false)
                    {
                        // Removed and added areas are computed by value; areas present in both
                        // lists are in neither.
                        var removed = this.m_areasBeforeChanged.Where(item => this.m_areas.Contains(item) == false).ToArray();
                        var added = this.m_areas.Where(item => this.m_areasBeforeChanged.Contains(item) == false).ToArray();
                        this.m_areasBeforeChanged.Clear();
                        this.m_areasBeforeChanged.AddRange(this.m_areas);
                        this.SelectionChanged(this, removed, added);
                    }
                }
            }

            /// <summary>
            /// Nestable batch. Each open service raises the counter, and the pending check runs
            /// when the last one is disposed, so each service must be disposed exactly once.
            /// </summary>
            internal IDisposable GetUpdateService()
            {
                return new UpdateService(this);
            }

            private class UpdateService : IDisposable
            {
                private GridSelection m_selection;

                public void Dispose()
                {
                    this.m_selection.m_updateZähler--;
                    if(this.m_selection.m_updateZähler == 0)
                    {
                        if (this.m_selection.m_sendChanged)
                        {
                            this.m_selection.m_sendChanged = false;
                            this.m_selection.OnSelectionChanged();
                        }
                    }
                }

                public UpdateService(GridSelection selection)
                {
                    m_selection = selection;
                    this.m_selection.m_updateZähler++;
                }
            }

            /// <summary>
            /// Entfernt alle bestehenden Bereiche und setzt einen neune als Auswahl.
            /// </summary>
            /// <param name="cell"></param>
            public void Set(Cell cell)
            {
                // Clear and add form one batch, so listeners see a single change from the old
                // selection to the new one, never an empty selection in between.
                using (GetUpdateService())
                {
                    m_areas.Clear();
                    Add(cell);
                }
            }

            /// <summary>
            /// Entfernt alle bestehenden Bereiche und setzt einen neune als Auswahl.
            /// </summary>
            /// <param name="cells"></param>
            public void Set(IEnumerable<Cell> cells)
            {
                using (GetUpdateService())
                {
                    m_areas.Clear();
                    foreach(var cell in cells)
                    {
                        Add(cell);
                    }
                }
            }

            /// <summary>
            /// "Selektiert" eine neue Zelle.
            /// </summary>
            /// <param name="cell"></param>
            public void Add(Cell cell)
            {
                int rowIndex = m_dataGrid.m_rows.IndexOf(cell.Row);
                if (rowIndex >= 0)
                {
                    int columnIndex = m_dataGrid.m_columns.IndexOf(cell.Column);
                    if (columnIndex >= 0)
                    {
                        m_areas.Add(new Area(rowIndex, columnIndex, 1, 1));
                    }
                }
            }

            /// <summary>
            /// "Selektiert" alle Zellen der Collection.
            /// </summary>
            /// <param name="cells"></param>
            public void Add(IEnumerable<Cell> cells)
            {
                using (GetUpdateService())
                {
                    foreach (var cell in cells)
                    {
                        Add(cell);
                    }
                }
            }


            /// <summary>
            /// Entfernt alle bestehenden Bereiche und setzt einen neune als Auswahl.
            /// </summary>
            /// <param name="area"></param>
            public void Set(Area area)
            {
                using (GetUpdateService())
                {
                    m_areas.Clear();
                    Add(area);
                }
            }

            /// <summary>
            /// "Selektiert" einen neuen Bereich.
            /// </summary>
            /// <param name="area"></param>
            /// <returns></returns>
            public void Add(Area area)
            {
                m_areas.Add(area);
            }

            /// <summary>
            /// Entfernt alle bestehenden Bereiche und setzt einen neune als Auswahl.
            /// </summary>
            /// <param name="areas"></param>
            public void Set(IEnumerable<Area> areas)
            {
                using (GetUpdateService())
                {
                    m_areas.Clear();
                    this.Add(areas);
                }
            }

            /// <summary>
            /// "Selektiert" alle Bereiche.
            /// </summary>
            /// <param name="areas"></param>
            public void Add(IEnumerable<Area> areas)
            {
                m_areas.AddRange(areas);
            }

            /// <summary>
            /// Löscht alle Auswahlen.
            /// </summary>
            public void Clear()
            {
                m_areas.Clear();
            }

            /// <summary>
            /// Gibt die gerade selektierten Bereiche zurück.
            /// </summary>
            public IEnumerableCount<Area> Areas
            {
                get
                {
                    return m_areas;
                }
            }

            /// <summary>
            /// Gibt einen IEnumerable<Cell> mit allen selektierten Elementen zurück.
            /// </summary>
            public IEnumerable<Cell> Cells
            {
                get
                {
                    HashSet<Cell> dispatchedCells = new HashSet<Cell>();
                    foreach (var selectionArea in this.m_areas)
                    {
                        foreach (var cell in selectionArea.Cells(m_dataGrid))
                        {
                            if (dispatchedCells.Contains(cell) == false)
                            {
                                dispatchedCells.Add(cell);
                                yield return cell;
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Prüft ob die angegebene Zelle sich in einen markierten Bereich liegt.
            /// </summary>
            /// <param name="cell">Zelle</param>
            /// <returns></returns>
            public bool Contains(Cell cell)
            {
                if(cell == null)
                {
                    return false;
                }

                var rowIndex = m_dataGrid.Rows.IndexOf(cell.Row);
                var columnIndex = m_dataGrid.Columns.IndexOf(cell.Column);
                if (rowIndex < 0 || columnIndex < 0)
                {
                    return false;
                }
                foreach (var area in m_areas)
                {
                    if (area.Contains(rowIndex, columnIndex))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Delegate für Events der Auswahl.
        /// </summary>
        /// <param name="selection">Aktuelle Auswahl</param>
        /// <param name="removed">Entfernte Bereiche aus der Auswahl</param>
        /// <param name="added">Hinzugefügte Bereiche</param>
        public delegate void SelectionChangedEventHandler(GridSelection selection, IEnumerable<Area> removed, IEnumerable<Area> added);
        

        /// <summary>
        /// Diverse Borderformatierungen
        /// </summary>
        public class Border
        {
            private readonly double m_weigth;
            private readonly Brush m_brush;
            private readonly double m_distance;
            public static readonly Border Default = new Border(0.5, System.Windows.Media.Brushes.LightGray); 
            public static readonly Border None = new Border(0, null);
            public static readonly double ThickWeigth = 1;
            
            public double Weigth { get { return m_weigth; } }
            public Brush Brush { get { return m_brush; } }
            public double Distance { get { return m_distance; } }

            public Border(double weight, Brush brush, double distance = 0)
            {
                m_weigth = weight;
                m_brush = brush;
                m_distance = distance;
            }
        }


        /// <summary>
        /// Delegate für callback der Markierung von ganzen Zeilen.
        /// Wenn true wird die Ganze Zeile markiert
        /// </summary>
        /// <param name="row">Die Zeile der aktiven Zelle.</param>
        /// <returns>Zeile markieren.</returns>
        public delegate bool MarkerSelectedRowEventHandler(Row row);
        public MarkerSelectedRowEventHandler MarkerSelectedRowCallback;

        /// <summary>
        /// Aktuelle Scrollposition
        /// </summary>
        public Point ScrollPos
        {
            get
            {
                return new Point(m_hScroll.Value, m_vScroll.Value);
            }
        }

        /// <summary>
        /// Formatierungscontainer
        /// </summary>
        public class FormatScheme
        {
            public FormatScheme()
            {

            }
            private Brush m_headerBackground =  new SolidColorBrush(Color.FromRgb(63, 63, 70));
            public Brush HeaderBackground 
            { 
                get 
                {
                    return m_headerBackground;
                } 
                set 
                { 
                    m_headerBackground = value; 
                } 
            }
            private Brush m_headerForeground = new SolidColorBrush(Color.FromRgb(206, 206, 206));
            public Brush HeaderForeground 
            {
                get 
                {
                    return m_headerForeground;
                } 
                set 
                { 
                    m_headerForeground = value; 
                } 
            }
            private Brush m_readOnlyBackground = new SolidColorBrush(Color.FromRgb(51, 51, 55));
            public Brush ReadOnlyBackground 
            { 
                get 
                {
                    return m_readOnlyBackground;
                } 
                set 
                { 
                    m_readOnlyBackground = value; 
                } 
            }
            private Brush m_readOnlyForeground = new SolidColorBrush(Color.FromRgb(206, 206, 206));
            public Brush ReadOnlyForeground 
            { 
                get 
                { 
                    return m_readOnlyForeground; 
                } 
                set 
                { 
                    m_readOnlyForeground = value; 
                } 
            }
            private Border m_borderThin = Border.Default;
            public Border BorderThin 
            { 
                get 
                {
                    return m_borderThin;
                } 
                set 
                { 
                    m_borderThin = value; 
                } 
            }
            private Border m_borderThick = new Border(Border.ThickWeigth, Border.Default.Brush);
            public Border BorderThick 
            {
                get
                {
                    return m_borderThick;
                }
                set 
                { 
                    m_borderThick = value; 
                } 
            }
        }
        /// <summary>
        /// Mögliche Datagridformatierungen
        /// </summary>
        public class Font
        {
            private readonly FontFamily m_fontFamily;
            private readonly FontStyle m_fontStyle;
            private readonly double m_fontSize;
            private readonly FontWeight m_fontWeight;
            
            public FontFamily FontFamily { get { return m_fontFamily; } }
            public FontStyle FontStyle { get { return m_fontStyle; } }
            public double FontSize { get { return m_fontSize; } }
            public FontWeight FontWeight { get { return m_fontWeight; } }

            public Font(FontFamily family, FontStyle style, double size, FontWeight weight)
            {
                m_fontFamily = family;
                m_fontStyle = style;
                m_fontSize = size;
                m_fontWeight = weight;
            }
        }


        public readonly IServiceRegistry ServiceRegistry = Gui.Wpf.Controls.ServiceRegistry.Create();

        /// <summary>
        /// Die aktuell formatierung dieser Collection, von der später angepaßt werden muss.
        /// </summary>
        internal class FormatHolder : ICellFormat
        {
            private readonly IEnumerable<Cell> m_cells;
            private Func<AlignmentX> m_alignment;
            public FormatHolder(IEnumerable<Cell> cells)
            {
                this.m_cells = cells;
            }internal void SetAlignment(Func<AlignmentX> callback)
            {
                this.m_alignment = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetAlignment(this.m_alignment);
                    }
                }
            }

            public AlignmentX Alignment
            {
                get
                {
                    if (this.m_alignment == null)
                    {
                        return AlignmentX.Left;
                    }
                    return this.m_alignment();
                }
                set
                {
                    SetAlignment(() => value);
                }
            }
            private Func<Brush> m_background;
            internal void SetBackground(Func<Brush> callback)
            {
                this.m_background = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetBackground(this.m_background);
                    }
                }
            }

            public Brush Background
            {
                get
                {
                    if (m_background == null)
                    {
                        return null;
                    }
                    return m_background();
                }
                set
                {
                    SetBackground(() => value);
                }
            }
            private Func<Border> m_borderBottom;
            internal void SetBorderBottom(Func<Border> callback)
            {
                this.m_borderBottom = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetBorderBottom(this.m_borderBottom);
                    }
                }
            }
            public Border BorderBottom
            {
                get
                {
                    if (m_borderBottom == null)
                    {
                        return null;
                    }
                    return m_borderBottom();
                }
                set
                {
                    SetBorderBottom(() => value);
                }
            }
            private Func<Border> m_borderLeft;
            internal void SetBorderLeft(Func<Border> callback)
            {
                this.m_borderLeft = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetBorderLeft(this.m_borderLeft);
                    }
                }
            }
            public Border BorderLeft 
            { 
                get
                {
                    if (m_borderLeft == null)
                    {
                        return null;
                    }
                    return m_borderLeft();
                }
                set
                {
                    SetBorderLeft(() => value);
                }
            }
            private Func<Border> m_borderRight;
            internal void SetBorderRight(Func<Border> callback)
            {
                this.m_borderRight = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetBorderRight(this.m_borderRight);
                    }
                }
            }
            public Border BorderRight
            {
                get
                {
                    if (m_borderRight == null)
                    {
                        return null;
                    }
                    return m_borderRight();
                }
                set
                {
                    SetBorderRight(() => value);
                }
            }
            private Func<Border> m_borderTop;
            internal void SetBorderTop(Func<Border> callback)
            {
                this.m_borderTop = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetBorderTop(this.m_borderTop);
                    }
                }
            }
            public Border BorderTop
            {
                get
                {
                    if (m_borderTop == null)
                    {
                        return null;
                    }
                    return m_borderTop();
                }
                set
                {
                    SetBorderTop(() => value);
                }
            }
            private Func<bool> m_enablePaintValues;
            internal void SetEnablePaintValues(Func<bool> callback)
            {
                this.m_enablePaintValues = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetEnablePaintValues(this.m_enablePaintValues);
                    }
                }
            }
            public bool EnablePaintValues
            {
                get
                {
                    if (m_enablePaintValues == null)
                    {
                        return true;
                    }
                    return m_enablePaintValues();
                }
                set
                {
                    SetEnablePaintValues(() => value);
                }
            }
            private Func<string> m_fontName;
            internal void SetFontName(Func<string> callback)
            {
                this.m_fontName = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetFontName(this.m_fontName);
                    }
                }
            }
            public string FontName
            {
                get
                {
                    if (m_fontName == null)
                    {
                        return "Segoe UI";
                    }
                    return m_fontName() ?? "Segoe UI";
                }
                set
                {
                    SetFontName(() => value);
                }
            }
            private Func<double> m_fontSize;
            internal void SetFontSize(Func<double> callback)
            {
                this.m_fontSize = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetFontSize(this.m_fontSize);
                    }
                }
            }
            public double FontSize
            {
                get
                {
                    if (m_fontSize == null)
                    {
                        return 12;
                    }
                    return m_fontSize();
                }
                set
                {
                    SetFontSize(() => value);
                }
            }
            private Func<FontStyle> m_fontStyle;
            internal void SetFontStyle(Func<FontStyle> callback)
            {
                this.m_fontStyle = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetFontStyle(this.m_fontStyle);
                    }
                }
            }
            public FontStyle FontStyle
            {
                get
                {
                    if (m_fontStyle == null)
                    {
                        return FontStyles.Normal;
                    }
                    return m_fontStyle();
                }
                set
                {
                    SetFontStyle(() => value);
                }
            }
            private Func<FontWeight> m_fontWeight;
            internal void SetFontWeight(Func<FontWeight> callback)
            {
                this.m_fontWeight = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetFontWeight(this.m_fontWeight);
                    }
                }
            }
            public FontWeight FontWeight
            {
                get
                {
                    if (m_fontWeight == null)
                    {
                        return FontWeights.Normal;
                    }
                    return m_fontWeight();
                }
                set
                {
                    SetFontWeight(() => value);
                }
            }
            private Func<Brush> m_foreground;
            internal void SetForeground(Func<Brush> callback)
            {
                this.m_foreground = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetForeground(this.m_foreground);
                    }
                }
            }
            public Brush Foreground
            {
                get
                {
                    if (m_foreground == null)
                    {
                        return m_defaultForeground;
                    }
                    return m_foreground() ?? m_defaultForeground;
                }
                set
                {
                    SetForeground(() => value);
                }
            }
            private Func<AlignmentY> m_lineAlignment;
            internal void SetLineAlignment(Func<AlignmentY> callback)
            {
                this.m_lineAlignment = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetLineAlignment(this.m_lineAlignment);
                    }
                }
            }
            public AlignmentY LineAlignment
            {
                get
                {
                    if (m_lineAlignment == null)
                    {
                        return AlignmentY.Center;
                    }
                    return m_lineAlignment();
                }
                set
                {
                    SetLineAlignment(() => value);
                }
            }
            private Func<double> m_maxPaintValueSize;
            internal void SetMaxPaintValueSize(Func<double> callback)
            {
                this.m_maxPaintValueSize = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetMaxPaintValueSize(this.m_maxPaintValueSize);
                    }
                }
            }
            public double MaxPaintValueSize
            {
                get
                {
                    if (m_maxPaintValueSize == null)
                    {
                        return 20;
                    }
                    return m_maxPaintValueSize();
                }
                set
                {
                    SetMaxPaintValueSize(() => value);
                }
            }
            private Func<bool> m_readOnly;
            internal void SetReadOnly(Func<bool> callback)
            {
                this.m_readOnly = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetReadOnly(this.m_readOnly);
                    }
                }
            }
            public bool ReadOnly
            {
                get
                {
                    if (m_readOnly == null)
                    {
                        return false;
                    }
                    return m_readOnly();
                }
                set
                {
                    SetReadOnly(() => value);
                }
            }
            private Func<bool> m_shrinkToFit;
            internal void SetShrinkToFit(Func<bool> callback)
            {
                this.m_shrinkToFit = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetShrinkToFit(this.m_shrinkToFit);
                    }
                }
            }
            public bool ShrinkToFit
            {
                get
                {
                    if (m_shrinkToFit == null)
                    {
                        return false;
                    }
                    return m_shrinkToFit();
                }
                set
                {
                    SetShrinkToFit(() => value);
                }
            }
            private Func<bool> m_showMultilineText;
            internal void SetShowMultilineText(Func<bool> callback)
            {
                this.m_showMultilineText = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetShowMultilineText(this.m_showMultilineText);
                    }
                }
            }
            public bool ShowMultilineText
            {
                get
                {
                    if (m_showMultilineText == null)
                    {
                        return true;
                    }
                    return m_showMultilineText();
                }
                set
                {
                    SetShowMultilineText(() => value);
                }
            }
            private Func<TextTrimming> m_trimming;
            internal void SetTrimming(Func<TextTrimming> callback)
            {
                this.m_trimming = callback;
                if (m_cells != null)
                {
                    foreach (var item in this.m_cells)
                    {
                        item.FormatInternal.SetTrimming(this.m_trimming);
                    }
                }
            }
            public TextTrimming Trimming
            {
                get
                {
                    if (m_trimming == null)
                    {
                        return TextTrimming.None;
                    }
                    return m_trimming();
                }
                set
                {
                    SetTrimming(() => value);
                }
            }
            internal void LinkTo(FormatHolder other)
            {
                other.m_alignment = this.m_alignment;
                other.m_background = this.m_background;
                other.m_borderBottom = this.m_borderBottom;
                other.m_borderLeft = this.m_borderLeft;
                other.m_borderRight = this.m_borderRight;
                other.m_borderTop = this.m_borderTop;
                other.m_enablePaintValues = this.m_enablePaintValues;
                other.m_fontName = this.m_fontName;
                other.m_fontSize = this.m_fontSize;
                other.m_fontStyle = this.m_fontStyle;
                other.m_fontWeight = this.m_fontWeight;
                other.m_foreground = this.m_foreground;
                other.m_lineAlignment = this.m_lineAlignment;
                other.m_maxPaintValueSize = this.m_maxPaintValueSize;
                other.m_readOnly = this.m_readOnly;
                other.m_shrinkToFit = this.m_shrinkToFit;
                other.m_showMultilineText = this.m_showMultilineText;
                other.m_trimming = this.m_trimming;
            }

            private static Brush m_defaultForeground = new SolidColorBrush(Color.FromRgb(219, 220, 220));
        }

        
        /// <summary>
        /// Delegate für Events der RowCollection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="rowIndices"></param>
        /// <param name="action"></param>
        public delegate void RowCollectionAfterChangedEventHandler(RowCollection sender, IEnumerable<Tuple<Row, int>> rowIndices, ListChange action);

        public interface IRowColumn<T> where T : IRowColumn<T>
        {
            double Size { get; }
            object Tag { get; set; }
            bool Visible { get; }
            ICellFormat Format { get; }
            event Action<T> SizeChanged;
        }
        

        private class CellCollectionAll : CellCollection, IDisposable
        {
            private readonly CalvitroDataGrid2 m_dataGrid;

            public CalvitroDataGrid2 DataGrid
            {
                get
                {
                    return m_dataGrid;
                }
            }

            private struct RowColumnPair
            {
                public readonly Row Row;
                public readonly Column Column;

                private readonly int m_hashCode;

                public RowColumnPair(Row row, Column column)
                {
                    this.Row = row;
                    this.Column = column;
                    m_hashCode = this.Row.GetHashCode() ^ (this.Column.GetHashCode() << 16);
                }

                public override bool Equals(object obj)
                {
                    if (obj is RowColumnPair)
                    {
                        var other = (RowColumnPair)obj;
                        return this.Row.Equals(other.Row) && this.Column.Equals(other.Column);
                    }
                    return false;
                }

                public override int GetHashCode()
                {
                    return m_hashCode;
                }
            }
            private readonly Dictionary<RowColumnPair, Cell> m_cellDict = new Dictionary<RowColumnPair, Cell>();

            public override IEnumerableCount<Row> Rows 
            { 
                get 
                { 
                    return this.m_dataGrid.Rows; 
                } 
            }
            public override IEnumerableCount<Column> Columns 
            {
                get
                {
                    return this.m_dataGrid.Columns;
                }
            }

            public override Cell this[Row row, Column column]
            {
                get
                {
                    var key = new RowColumnPair(row, column);
                    Cell cell;
                    if (!m_cellDict.TryGetValue(key, out cell))
                    {
                        cell = new Cell(row, column);
                        m_cellDict.Add(key, cell);
                    }
                    return cell;
                }
            }

            internal CellCollectionAll(CalvitroDataGrid2 dataGrid)
            {
                m_dataGrid = dataGrid;
                this.m_dataGrid.Rows.AfterChanged += this.Rows_AfterChanged;
                this.m_dataGrid.Columns.AfterChanged += this.Columns_AfterChanged;
            }

            private void Rows_AfterChanged(object sender, IEnumerable<Tuple<Row, int>> rowIndices, ListChange action)
            {
                if(action == ListChange.Remove)
                {
                    foreach(var rowIndex in rowIndices)
                    {                        
                        foreach(var column in this.m_dataGrid.Columns)
                        {
                            Cell cell;
                            var key = new RowColumnPair(rowIndex.Item1, column);
                            if (m_cellDict.TryGetValue(key, out cell))
                            {
                                cell.Dispose();
                                m_cellDict.Remove(key);
                            }
                        }
                    }
                }
            }

            private void Columns_AfterChanged(object sender, IEnumerable<Tuple<Column, int>> columnIndices, ListChange action)
            {
                if (action == ListChange.Remove)
                {
                    foreach (var columnIndex in columnIndices)
                    {
                        foreach (var row in this.m_dataGrid.Rows)
                        {
                            Cell cell;
                            var key = new RowColumnPair(row, columnIndex.Item1);
                            if (m_cellDict.TryGetValue(key, out cell))
                            {
                                cell.Dispose();
                                m_cellDict.Remove(key);
                            }
                        }
                    }
                }
            }

            public void Dispose()
            {
                this.m_dataGrid.Rows.AfterChanged -= this.Rows_AfterChanged;
                this.m_dataGrid.Columns.AfterChanged -= this.Columns_AfterChanged;
                foreach(var cell in this.m_cellDict.Values)
                {
                    cell.Dispose();
                }
                this.m_cellDict.Clear();
            }
        }

        /// <summary>
        /// Repräsentiert alle Zellen an denen das Programm interesse hat.
        /// </summary>
        public abstract class CellCollection : IEnumerable<Cell>
        {
            public abstract Cell this[Row row, Column column]
            {
                get;
            }

            public virtual Cell this[int index]
            {
                get
                {
                    var rows = this.Rows;
                    var cols = this.Columns;
                    return this[rows[index / cols.Count], cols[index % cols.Count]];
                }
            }

            public virtual int Count
            {
                get
                {
                    return this.Rows.Count() * this.Columns.Count;
                }
            }

            public virtual bool Contains(Cell item)
            {
                if(this.Rows.IndexOf(item.Row) < 0)
                {
                    return false;
                }
                if (this.Columns.IndexOf(item.Column) < 0)
                {
                    return false;
                }
                return true;
            }

            public virtual int IndexOf(Cell item)
            {
                var row = this.Rows.IndexOf(item.Row);
                if(row < 0)
                {
                    return -1;
                }
                var column = this.Columns;
                int col = column.IndexOf(item.Column);
                if(col < 0)
                {
                    return -1;
                }
                return row * column.Count + col;
            }

            public abstract IEnumerableCount<CalvitroDataGrid2.Row> Rows
            {
                get;
            }

            public abstract IEnumerableCount<CalvitroDataGrid2.Column> Columns
            {
                get;
            }

            public virtual Cell this[int row, int column]
            {
                get
                {
                    return this[this.Rows[row], this.Columns[column]];
                }
            }

            public virtual IEnumerator<Cell> GetEnumerator()
            {
                return new CellCollectionEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            private class CellCollectionEnumerator : IEnumerator<Cell>
            {
                private CellCollection m_cellCollection;
                private IEnumerator<Row> m_rowEnumerator;
                private IEnumerator<Column> m_columnEnumerator;
                private Cell m_current;
                private bool m_rowStarted;

                public CellCollectionEnumerator(CellCollection cellCollection)
                {
                    this.m_rowEnumerator = cellCollection.Rows.GetEnumerator();
                    this.m_columnEnumerator = cellCollection.Columns.GetEnumerator();
                    this.m_cellCollection = cellCollection;
                }

                public Cell Current 
                {
                    get
                    {
                        return m_current;
                    }
                }

                public void Dispose()
                {
                    this.m_rowEnumerator.Dispose();
                    this.m_columnEnumerator.Dispose();
                }
                object IEnumerator.Current 
                {
                    get
                    {
                        return m_current;
                    }
                }

                public bool MoveNext()
                {
                    while (true)
                    {
                        if (this.m_rowStarted == false)
                        {
                            if (m_rowEnumerator.MoveNext() == false)
                            {
                                return false;
                            }
                            m_columnEnumerator.Reset();
                            m_rowStarted = true;
                        }
                        else
                        {
                            if (m_columnEnumerator.MoveNext())
                            {
                                break;
                            }
                            m_rowStarted = false;
                        }
                    }
                    m_current = m_cellCollection[m_rowEnumerator.Current, m_columnEnumerator.Current];
                    return true;
                }
                
                public void Reset()
                {
                    this.m_rowEnumerator.Reset();
                    this.m_current = null;
                    this.m_rowStarted = false;
                }
            }
        }

        /// <summary>
        /// die Collection von Zellen einer Spalte.
        /// </summary>
        internal class CellCollectionColumn : CellCollection
        {
            private Column m_column;
            private IEnumerableCount<Column> m_columnCollection;
            public override Cell this[Row row, Column column]
            {
                get
                {
                    return this.m_column.ParentCollection.DataGrid.Cells[row, column];
                }
            }

            public CellCollectionColumn(Column column)
            {
                m_column = column;
            }

            public override IEnumerableCount<Column> Columns
            {
                get
                {
                    if (this.m_columnCollection == null)
                    {
                        var result = new ListEnumerableCount<Column>(1);
                        result.Add(m_column);
                        this.m_columnCollection = result;
                    }
                    return this.m_columnCollection;
                }
            }

            public override IEnumerableCount<Row> Rows
            {
                get
                {
                    return this.m_column.ParentCollection.DataGrid.Rows;
                }
            }
        }

        /// <summary>
        /// die Collection von Zellen einer Zeile.
        /// </summary>
        internal class CellCollectionRow : CellCollection
        {
            private Row m_row;
            private IEnumerableCount<Row> m_rowCollection;
            public override Cell this[Row row, Column column]
            {
                get
                {
                    return this.m_row.ParentCollection.DataGrid.Cells[row, column];
                }
            }

            public CellCollectionRow(Row row)
            {
                m_row = row;
            }

            public override IEnumerableCount<Row> Rows
            {
                get
                {
                    if (this.m_rowCollection == null)
                    {
                        var result = new ListEnumerableCount<Row>(1);
                        result.Add(m_row);
                        this.m_rowCollection = result;
                    }
                    return this.m_rowCollection;
                }
            }

            public override IEnumerableCount<Column> Columns
            {
                get
                {
                    return this.m_row.ParentCollection.DataGrid.Columns;
                }
            }
        }

        /// <summary>
        /// Repräsentiert eine Formatänderung.
        /// </summary>
        public interface ICellFormat
        {
            string FontName { get; set; }
            double FontSize { get; set; }
            FontStyle FontStyle { get; set; }
            FontWeight FontWeight { get; set; }
            Brush Background { get; set; }
            Brush Foreground { get; set; }
            AlignmentX Alignment { get; set; }
            AlignmentY LineAlignment { get; set; }
            TextTrimming Trimming { get; set; }
            bool ShrinkToFit { get; set; }
            bool ShowMultilineText { get; set; }
            bool ReadOnly { get; set; }
            bool EnablePaintValues { get; set; }
            double MaxPaintValueSize { get; set; }
            Border BorderLeft { get; set; }
            Border BorderTop { get; set; }
            Border BorderRight { get; set; }
            Border BorderBottom { get; set; }
        }

        /// <summary>
        /// Dieses Interface beschreibt den Service des Rows und Column hinzufügens.
        /// Der Service kann das Feld mit Rows und Columns füllen wenn man darausserhalb des aktuell vorhandenen Zellbereichs fülligt.
        /// </summary>
        public interface IAppendRowColumnService
        {
            /// <summary>
            /// Column hinzufügen.
            /// Wenn der Service ermittelt, dass es nötig ist eine neue Columns hinzuzufügen dann muss die Methode true zurückgeben.
            /// </summary>
            /// <param name="grid"></param>
            /// <returns></returns>
            bool AppendColumn(CalvitroDataGrid2 grid);
            /// <summary>
            /// Row hinzufügen.
            /// Wenn der Service ermittelt, dass es nötig ist eine neue Rows hinzuzufügen dann muss die Methode true zurückgeben.
            /// </summary>
            /// <param name="grid"></param>
            /// <returns></returns>
            bool AppendRow(CalvitroDataGrid2 grid);
        }
    }
    public static class ServiceProviderExtensions
    {
        public static T GetService<T>(this IServiceProvider serviceProvider) where T : class
        {
            return serviceProvider.GetService(typeof(T)) as T;
        }

    }
}
