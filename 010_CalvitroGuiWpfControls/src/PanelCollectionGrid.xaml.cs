/*
 * Hosts a data grid with a panel of collection buttons and binds both to a list of items. Each
 * BindTo call disposes the previous BindingBehavior and builds a new one. The new behavior fills
 * the grid through the binder and creates add, insert and delete buttons. It registers an
 * append-row service and hooks selection and Enter-key callbacks on the grid. Every change to the
 * list goes through the command stack as a command object. Settings reads the column widths back
 * as text, and passing that text as the settings argument of a later BindTo restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for PanelCollectionGrid.xaml
    /// </summary>
    public partial class PanelCollectionGrid : UserControl
    {
        /// <summary>
        /// Holds the behavior of the latest BindTo call. It is replaced on every call and exposed
        /// through Behavior so the caller can dispose it.
        /// </summary>
        private IDisposable m_behavior;
        public CalvitroDataGrid2 Grid { get { return m_grid; } }
        public IDisposable Behavior { get { return m_behavior; } }

        public PanelCollectionGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Column widths serialized by CalvitroDataGrid2Helper. The same text, passed as the
        /// settings argument of BindTo, is applied again through SetColoumnsWidthFromText.
        /// </summary>
        public string Settings
        {
            get
            {
                return CalvitroDataGrid2Helper.GetColumnsWidthText(m_grid);
            }
        }

        /// <summary>
        /// Bindet ein Datagrid an eine Kollektion
        /// </summary>
        public void BindTo<T>(
            CalvitroDataGrid2CollectionBinder<T> dataBinder,
            Func<T, bool> allowDeleteCallback,
            bool createNewItemByEnter,
            string newItemCommandName,
            string deleteItemCommandName,
            IFactory<T> factory,
            bool createInsertButtons,
            CommandStacking.ICommandStack commandStack,
            string settings) where T : class
        {
            // The old behavior must be detached first. Otherwise its SelectionChanged handler
            // would keep updating buttons that the new behavior removes from the panel, and its
            // append-row service would stay registered next to the new one.
            m_behavior?.Dispose();
            m_behavior = new BindingBehavior<T>(this, dataBinder, allowDeleteCallback, createNewItemByEnter, newItemCommandName, deleteItemCommandName, factory, createInsertButtons, commandStack, settings);
        }

        /// <summary>
        /// Attaches the collection buttons, selection handling, Enter-key row creation and the
        /// append-row service for one BindTo call. Dispose detaches the grid callbacks, the
        /// SelectionChanged handler and the append-row service. The buttons stay in the panel until
        /// the next binding clears them.
        /// </summary>
        private class BindingBehavior<T> : IDisposable where T : class
        {
            private readonly PanelCollectionGrid m_panel;
            /// <summary>
            /// Null when the binder's collection is not an IList&lt;T&gt;. In that case no buttons,
            /// append service or Enter-key row creation are set up.
            /// </summary>
            private readonly IList<T> m_collection;
            private readonly IFactory<T> m_factory;
            private readonly string m_newItemCommandName;
            private readonly Func<T, bool> m_allowDeleteCallback;
            /// <summary>
            /// Never null after the constructor, so the click handlers can call DoAndAddCommand
            /// without a check.
            /// </summary>
            private readonly CommandStacking.ICommandStack m_commandStack;
            /// <summary>
            /// The button fields stay null when their button is not created. Grid_SelectionChanged
            /// checks each of them before setting IsEnabled.
            /// </summary>
            private readonly Button btn_delete;
            private readonly Button btn_insertAbove;
            private readonly Button btn_insertBelow;
            private readonly AppendGridRowColumnService m_appendRowService;
            public BindingBehavior(
                PanelCollectionGrid panel,
                CalvitroDataGrid2CollectionBinder<T> dataBinder,
                Func<T, bool> allowDeleteCallback,
                bool createNewItemByEnter,
                string newItemCommandName,
                string deleteItemCommandName,
                IFactory<T> factory,
                bool createInsertButtons,
                CommandStacking.ICommandStack commandStack,
                string settings)
            {
                m_panel = panel;
                m_factory = factory;
                m_allowDeleteCallback = allowDeleteCallback;
                m_newItemCommandName = newItemCommandName;
                m_commandStack = commandStack;
                if (m_commandStack == null)
                {
                    m_commandStack = new CommandStacking.CommandStackDummy();
                }
                m_collection = dataBinder.Collection as IList<T>;
                // Removes the buttons of any earlier binding, because Dispose leaves them in the
                // panel.
                panel.pnl_collectionButtons.Children.Clear();
                var buttonBorder = new Thickness(3);
                var buttonMargin = new Thickness(3);
                var imageSize = 17;

                if (m_collection != null)
                {
                    if (factory != null)
                    {
                        //Add Button
                        var btn_add = new Button
                        {
                            Content = ResourcesCached.Add.ToFrameworkElement(imageSize, imageSize, buttonBorder),
                            Margin = buttonMargin,
                            ToolTip = newItemCommandName
                        };
                        // A factory that returns null cancels the add. Otherwise the item is
                        // appended through a CommandCollectionAdd on the command stack rather than
                        // written to the list directly.
                        btn_add.Click += (sender, arg) =>
                        {
                            var item = factory.Create();
                            if (item != null)
                            {
                                m_commandStack.DoAndAddCommand(Calvitro.CommandStacking.CommandCollectionAdd.Create(m_newItemCommandName, m_collection, item));
                            }
                        };
                        panel.pnl_collectionButtons.Children.Add(btn_add);

                        //Insert Buttons
                        if (createInsertButtons)
                        {
                            // Starts disabled. Grid_SelectionChanged enables it only when exactly
                            // one selected row carries a T that may be deleted (any T when there
                            // is no delete callback).
                            btn_insertAbove = new Button
                            {
                                Content = ResourcesCached.InsertAbove.ToFrameworkElement(imageSize, imageSize, buttonBorder),
                                Margin = buttonMargin,
                                ToolTip = GlobalTranslatorService.Translate("darüber einfügen", "", "de") + " " + newItemCommandName,
                                IsEnabled = false
                            };
                            btn_insertAbove.Click += (sender, arg) =>
                            {
                                // Uses only the first selected row. Nothing happens if its Tag is
                                // not a T or that item is no longer in the list.
                                var id = panel.m_grid.Selection.Rows.FirstOrDefault();
                                if (id != null)
                                {
                                    var item = id.Tag as T;
                                    if (item != null)
                                    {
                                        int index;
                                        if ((index = m_collection.IndexOf(item)) >= 0)
                                        {
                                            var newT = factory.Create();
                                            if (newT != null)
                                            {
                                                // Inserting at the selected item's own index puts
                                                // the new item above it. With the selection at index
                                                // 2, the new item takes index 2 and the selected one
                                                // moves to 3.
                                                m_commandStack.DoAndAddCommand(Calvitro.CommandStacking.CommandCollectionInsert.Create(m_newItemCommandName, m_collection, newT, index));
                                            }
                                        }
                                    }
                                }
                            };
                            panel.pnl_collectionButtons.Children.Add(btn_insertAbove);


                            btn_insertBelow = new Button
                            {
                                Content = ResourcesCached.InsertBelow.ToFrameworkElement(imageSize, imageSize, buttonBorder),
                                Margin = buttonMargin,
                                ToolTip = GlobalTranslatorService.Translate("darunter einfügen", "", "de") + " " + newItemCommandName,
                                IsEnabled = false
                            };
                            btn_insertBelow.Click += (sender, arg) =>
                            {
                                var id = panel.m_grid.Selection.Rows.FirstOrDefault();
                                if (id != null)
                                {
                                    var item = id.Tag as T;
                                    if (item != null)
                                    {
                                        int index;
                                        if ((index = m_collection.IndexOf(item)) >= 0)
                                        {
                                            var newT = factory.Create();
                                            if (newT != null)
                                            {
                                                // index+1 places the new item below the selection.
                                                // For the last item, at Count-1, this equals Count,
                                                // so the new item is appended.
                                                m_commandStack.DoAndAddCommand(Calvitro.CommandStacking.CommandCollectionInsert.Create(m_newItemCommandName, m_collection, newT, index+1));
                                            }
                                        }
                                    }
                                }
                            };
                            panel.pnl_collectionButtons.Children.Add(btn_insertBelow);
                        }

                        // Registered on the grid's service registry so the grid can ask it to
                        // append a row. It is only created when there is a factory, and Dispose
                        // unregisters it.
                        m_appendRowService = new AppendGridRowColumnService(m_collection, factory, m_commandStack, m_newItemCommandName);
                        m_panel.m_grid.ServiceRegistry.Register<CalvitroDataGrid2.IAppendRowColumnService>(m_appendRowService);
                    }

                    if (allowDeleteCallback != null)
                    {
                        //Delete Button
                        btn_delete = new Button
                        {
                            Content = ResourcesCached.Delete.ToFrameworkElement(imageSize, imageSize, buttonBorder),
                            Margin = buttonMargin,
                            ToolTip = deleteItemCommandName,
                            IsEnabled = false
                        };
                        btn_delete.Click += (sender, arg) =>
                        {
                            // Collects every selected row whose Tag is a T still present in the
                            // list, together with its current index. The rows are then removed as
                            // one CommandCollectionRemoveRange.
                            var deleteThis = new List<Calvitro.Collections.ItemIndex<T>>();
                            foreach (var id  in panel.m_grid.Selection.Rows)
                            {
                                var item = id.Tag as T;
                                if (item != null)
                                {
                                    int index;
                                    if ((index = m_collection.IndexOf(item)) >= 0)
                                    {
                                        deleteThis.Add(new Calvitro.Collections.ItemIndex<T>(item, index));
                                    }
                                }
                            }

                            // A selection with no matching items issues no command.
                            if (deleteThis.Count > 0)
                            {
                                m_commandStack.DoAndAddCommand(Calvitro.CommandStacking.CommandCollectionRemoveRange.Create(deleteItemCommandName, m_collection, deleteThis));
                            }
                        };
                        panel.pnl_collectionButtons.Children.Add(btn_delete);
                    }
                }


                //Marker Selected Row
                panel.m_grid.MarkerSelectedRowCallback = Grid_MarkerSelectetRow;
                m_panel.m_grid.SelectionChanged += Grid_SelectionChanged;
                


                // Runs after the callbacks are hooked. The row styling and column widths below
                // come after it, so they act on the grid the binder has filled.
                dataBinder.Excecute(panel.m_grid);
                
                // Enter only creates rows when there is both a factory to build items and a list
                // to add them to.
                if (createNewItemByEnter && factory != null && m_collection != null)
                {
                    panel.m_grid.GetNextCellCallback = GetNextCell;
                }

                // The row at index 1 gets a fixed height of 30, with word-ellipsis trimming and
                // shrink-to-fit text.
                var headerRow = m_panel.m_grid.Rows[1];
                headerRow.Height = 30;
                headerRow.Format.Trimming = TextTrimming.WordEllipsis;
                headerRow.Format.ShrinkToFit = true;

                // With null or empty settings, the column widths stay as the binder left them.
                if(!string.IsNullOrEmpty(settings))
                {
                    m_panel.m_grid.SetColoumnsWidthFromText(settings);
                }
            }

            /// <summary>
            /// Lets the grid grow the list from its own append-row request. AppendColumn always
            /// refuses. AppendRow adds one factory item through the command stack and returns true,
            /// or returns false when the factory yields null.
            /// </summary>
            private class AppendGridRowColumnService : CalvitroDataGrid2.IAppendRowColumnService
            {
                private readonly IList<T> m_collection;
                private readonly IFactory<T> m_factory;
                private readonly CommandStacking.ICommandStack m_commandStack;
                private readonly string m_newItemCommandName;

                public AppendGridRowColumnService(IList<T> collection, IFactory<T> factory, CommandStacking.ICommandStack commandStack, string newItemCommandName)
                {
                    m_collection = collection;
                    m_factory = factory;
                    m_commandStack = commandStack;
                    m_newItemCommandName = newItemCommandName;
                }

                public bool AppendColumn(CalvitroDataGrid2 grid)
                {
                    return false;
                }

                public bool AppendRow(CalvitroDataGrid2 grid)
                {
                    var item = m_factory.Create();
                    if (item != null)
                    {
                        var cmd = Calvitro.CommandStacking.CommandCollectionAdd.Create(m_newItemCommandName, m_collection, item);
                        m_commandStack.DoAndAddCommand(cmd);
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Chooses the cell to move to when a key is pressed. Only Return is handled; any other
            /// key, or a null active cell, gives null.
            /// </summary>
            private CalvitroDataGrid2.Cell GetNextCell(CalvitroDataGrid2 sender, CalvitroDataGrid2.Cell activeCell, System.Windows.Input.KeyEventArgs keyArgs)
            {
                if (activeCell != null)
                {
                    if (keyArgs.Key == Key.Return || keyArgs.Key == Key.Return)
                    {
                        int rowIndex = sender.Rows.IndexOf(activeCell.Row);
                        // On the last row, a new item is appended first. The cell below is then
                        // returned only if sender.Rows.Count has grown past rowIndex by the time
                        // of the second check. For example, with 5 rows and the active row at
                        // index 4, the item is added, and if the grid now has 6 rows the cell in
                        // row 5, same column, is returned.
                        if (rowIndex == sender.Rows.Count - 1)
                        {
                            //Last Row -> New DataRow erstellen
                            var item = m_factory.Create();
                            if (item != null)
                            {
                                m_commandStack.DoAndAddCommand(Calvitro.CommandStacking.CommandCollectionAdd.Create(m_newItemCommandName, m_collection, item));
                            }
                        }

                        if (rowIndex < sender.Rows.Count - 1)
                        {
                            return sender.Cells[sender.Rows[rowIndex + 1], activeCell.Column];
                        }
                    }
                }
                return null;
            }

            private bool Grid_MarkerSelectetRow(CalvitroDataGrid2.Row row)
            {
                return row.Tag is T;
            }


            /// <summary>
            /// Updates the delete and insert buttons for the current selection. Without a delete
            /// callback, a selected row carrying a T counts as allowed.
            /// </summary>
            private void Grid_SelectionChanged(CalvitroDataGrid2 dataGrid)
            {
                // Nothing is updated when there is neither a delete callback nor an insert button
                // to enable.
                if (m_allowDeleteCallback != null || btn_insertAbove != null)
                {
                    var deleteActive = false;
                    if (dataGrid.Selection != null)
                    {
                        // Only the first selected row carrying a T decides, because the loop
                        // breaks there. Later selected rows are not passed to the callback.
                        foreach (var id in dataGrid.Selection.Rows)
                        {
                            if (id.Tag is T)
                            {
                                deleteActive |= m_allowDeleteCallback == null || m_allowDeleteCallback(id.Tag as T);
                                break;
                            }
                        }
                    }
                    if (btn_delete != null)
                    {
                        btn_delete.IsEnabled = deleteActive;
                    }

                    // The insert buttons additionally need exactly one selected row. With two rows
                    // selected, delete may be enabled while both insert buttons are disabled.
                    deleteActive &= dataGrid.Selection.Rows.Count() == 1;

                    if (btn_insertAbove != null)
                    {
                        btn_insertAbove.IsEnabled = deleteActive;
                    }

                    if (btn_insertBelow != null)
                    {
                        btn_insertBelow.IsEnabled = deleteActive;
                    }
                }
            }

            /// <summary>
            /// Resets the Enter-key callback to null even when this behavior never set it. The
            /// buttons are not removed here; the next constructor clears them.
            /// </summary>
            public void Dispose()
            {
                m_panel.m_grid.GetNextCellCallback = null;
                m_panel.m_grid.MarkerSelectedRowCallback = null;
                m_panel.m_grid.SelectionChanged -= Grid_SelectionChanged;
                if (m_appendRowService != null)
                {
                    m_panel.m_grid.ServiceRegistry.Unregister<CalvitroDataGrid2.IAppendRowColumnService>(m_appendRowService);
                }
            }
        }
    }
}
