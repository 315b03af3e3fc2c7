/*
 * Shows a grid editor dialog for a matrix whose rows are items of type R and whose columns are
 * items of type C. BindTo creates a BindingBehavior that runs the matrix binder against the grid
 * and wires the add and remove buttons, keyboard navigation and the grid's append service. Each
 * edit is performed as a command that is done at once and also pushed onto the command stack when
 * one was given. Window bounds are kept in a static dictionary keyed by the behavior's closed
 * generic type: they are saved in OnClosed and restored on Loaded. Restoring therefore needs
 * BindTo to be called before the window loads.
 */
using Calvitro.CommandStacking;
using Calvitro.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using Calvitro.Gui.Wpf.Controls;
using System.Windows.Controls;
using ICommand = Calvitro.CommandStacking.ICommand;

namespace Calvitro.Gui.Wpf.Controls
{
	/// <summary>
	/// Interaktionslogik für DialogMatrixGrid.xaml
	/// </summary>
	public partial class DialogMatrixGrid : CalvitroWindow
	{
		#region Fields
		/// <summary>
		/// Holds the BindingBehavior created by BindTo and stays null until then. Its runtime type
		/// is the key for saved bounds, and OnClosed disposes it.
		/// </summary>
		private IDisposable m_binder;
		#endregion

		#region Public properties
		/// <summary>
		/// Gives callers the XAML grid; BindingBehavior uses it for service registration, selection
		/// and the next-cell callback.
		/// </summary>
		public CalvitroDataGrid2 Grid
		{
			get { return grd_matrix; }
		}
		#endregion Public properties

		#region Methods

		#region static private Methods

		/// <summary>
		/// Static, so it is shared by every dialog for the life of the process. Because keys are
		/// BindingBehavior&lt;R, C&gt; types, each pair of R and C remembers its own last bounds.
		/// </summary>
		private static readonly Dictionary<Type, Rect> m_dialogBoundsDict = new Dictionary<Type, Rect>();


		/// <summary>
		/// Overwrites any earlier entry, so the most recently closed dialog of a type decides where
		/// the next one opens.
		/// </summary>
		protected static void SaveDialogPos(Type itemType, Rect bounds)
		{
			if (m_dialogBoundsDict.ContainsKey(itemType))
			{
				m_dialogBoundsDict[itemType] = bounds;
			}
			else
				m_dialogBoundsDict.Add(itemType, bounds);
		}
		#endregion static private Methods

		#region Public Methods
		/// <summary>
		/// Gives the four row and column buttons cached add or delete icons at 17 by 17 with a
		/// margin of 3, then defers bounds restoring to Loaded.
		/// </summary>
		public DialogMatrixGrid()
		{
			InitializeComponent();
			this.btn_addRow.Content = ResourcesHelper.ToFrameworkElement(
				ResourcesCached.Add, 17.0, 17.0).WithMargin(new Thickness(3.0));
			this.btn_removeRow.Content = ResourcesHelper.ToFrameworkElement(
				ResourcesCached.Delete, 17.0, 17.0).WithMargin(new Thickness(3.0));
			this.btn_addColumn.Content = ResourcesHelper.ToFrameworkElement(
				ResourcesCached.Add, 17.0, 17.0).WithMargin(new Thickness(3.0));
			this.btn_removeColumn.Content = ResourcesHelper.ToFrameworkElement(
				ResourcesCached.Delete, 17.0, 17.0).WithMargin(new Thickness(3.0));
			this.Loaded += DialogMatrixGrid_Loaded;

		}

		/// <summary>
		/// Does nothing if BindTo has not run yet or no dialog of this binder type has closed
		/// before. Switching to a manual startup location keeps the restored Left and Top from
		/// being overridden, and WindowPositionHelper.BringOnScreens is called after the bounds are
		/// applied.
		/// </summary>
		private void DialogMatrixGrid_Loaded(object sender, RoutedEventArgs e)
		{
			Rect bounds;
			if (m_binder != null && m_dialogBoundsDict.TryGetValue(m_binder.GetType(), out bounds))
			{
				this.Left = bounds.Left;
				this.Top = bounds.Top;
				this.Width = bounds.Width;
				this.Height = bounds.Height;
				this.WindowStartupLocation = WindowStartupLocation.Manual;
				WindowPositionHelper.BringOnScreens(this);
			}
		}

		private void btn_close_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Disposes the behavior first, which disposes the matrix binder and detaches its handlers,
		/// then saves bounds. RestoreBounds is preferred so a maximized or minimized window stores
		/// its normal rectangle; when it is empty, the current Left, Top, Width and Height are
		/// saved instead.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (m_binder != null)
			{
				m_binder.Dispose();
				SaveDialogPos(m_binder.GetType(), this.RestoreBounds.IsEmpty ? new Rect(this.Left, this.Top, this.Width, this.Height) : this.RestoreBounds);
			}
			base.OnClosed(e);
		}

		#region AddBindings
		/// <summary>
		/// Passing no command stack still applies every edit, but none of them can be undone, and
		/// the command control is hidden. Hidden still reserves its layout space.
		/// </summary>
		public void BindTo<R, C>(CalvitroDataGrid2MatrixBinder<R, C> matrixBinder, ICommandStack commandStack,Options<R, C> options = null)
		{
			m_binder = new BindingBehavior<R, C>(matrixBinder, this, options, commandStack);
			this.commandControl.CommandStack = commandStack;
			this.commandControl.Visibility = this.commandControl.CommandStack != null ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// By default every item may be deleted and both create callbacks are null, which hides the
		/// add buttons. The two names are translated when the object is created and become the
		/// names of the add commands.
		/// </summary>
		public class Options<R, C>
		{
			#region Members
			private Func<R, bool> m_canRowDeleteCallback = delegate(R row) { return true; };
			public Func<R, bool> CanRowDeleteCallback
			{
				get { return m_canRowDeleteCallback; }
				set { m_canRowDeleteCallback = value; }
			}
			private Func<C, bool> m_canColumnDeleteCallback = delegate(C column) { return true; };
			public Func<C, bool> CanColumnDeleteCallback
			{
				get { return m_canColumnDeleteCallback; }
				set { m_canColumnDeleteCallback = value; }
			}
			private Func<R> m_createRowItemCallback;
			public Func<R> CreateRowItemCallback
			{
				get { return m_createRowItemCallback; }
				set { m_createRowItemCallback = value; }
			}
			private Func<IEnumerable<C>> m_createColumnItemCallback;
			public Func<IEnumerable<C>> CreateColumnItemCallback
			{
				get { return m_createColumnItemCallback; }
				set { m_createColumnItemCallback = value; }
			}
			private string m_addRowItemName = GlobalTranslatorService.Translate("neue Zeile");
			public string AddRowItemName
			{
				get { return m_addRowItemName; }
				set { m_addRowItemName = value; }
			}
			private string m_addColumnItemName = GlobalTranslatorService.Translate("neue Spalte");
			public string AddColumnItemName
			{
				get { return m_addColumnItemName; }
				set { m_addColumnItemName = value; }
			}
			#endregion
		}

		/// <summary>
		/// Links one matrix binder to one dialog for the life of the binding. It copies the
		/// options, registers services and handlers on the dialog, and undoes the handler wiring in
		/// Dispose.
		/// </summary>
		private class BindingBehavior<R, C> : IDisposable
		{
			#region Members
			private readonly DialogMatrixGrid m_dialog;
			private readonly CalvitroDataGrid2MatrixBinder<R, C> m_matrixBinder;
			/// <summary>
			/// These defaults apply only when options is null. If options are given, they replace
			/// these values, including with null.
			/// </summary>
			private Func<R, bool> m_canRowDeleteCallback = delegate(R row) { return true; };
			private Func<C, bool> m_canColumnDeleteCallback = delegate(C column) { return true; };
			private readonly Func<R> m_createRowItemCallback;
			private readonly Func<IEnumerable<C>> m_createColumnItemCallback;
			private readonly string m_addRowItemName = GlobalTranslatorService.Translate("neue Zeile");
			private readonly string m_addColumnItemName = GlobalTranslatorService.Translate("neue Spalte");
			private readonly ICommandStack m_commandStack;
			#endregion
			#region Construction
			public BindingBehavior(CalvitroDataGrid2MatrixBinder<R, C> matrixBinder, DialogMatrixGrid dialog, Options<R, C> options,ICommandStack commandStack)
			{
				m_matrixBinder = matrixBinder;
				m_dialog = dialog;
				m_commandStack = commandStack;
				if (options != null)
				{
					m_canRowDeleteCallback = options.CanRowDeleteCallback;
					m_canColumnDeleteCallback = options.CanColumnDeleteCallback;
					m_createRowItemCallback = options.CreateRowItemCallback;
					m_createColumnItemCallback = options.CreateColumnItemCallback;
					m_addRowItemName = options.AddRowItemName;
					m_addColumnItemName = options.AddColumnItemName;
				}
				// Sends the grid's own append requests through the same add paths as the buttons,
				// so the create callbacks and command handling apply there too.
				m_dialog.Grid.ServiceRegistry.Register<CalvitroDataGrid2.IAppendRowColumnService>(new AppendRowColumnService(() => AddRowToEnd(), () => AddColumnToEnd()));
				m_dialog.btn_addRow.Visibility = m_createRowItemCallback != null ? Visibility.Visible : Visibility.Hidden;
				m_dialog.btn_addColumn.Visibility = m_createColumnItemCallback != null ? Visibility.Visible : Visibility.Hidden;
				// A remove button is shown only if its delete callback is not null and the bound
				// collection implements ICollection, which Btn_remove_Click needs in order to
				// remove items.
				m_dialog.btn_removeRow.Visibility = ((m_canRowDeleteCallback != null) && (m_matrixBinder.Matrix.Rows as ICollection<R> != null)) ? Visibility.Visible : Visibility.Hidden;
				m_dialog.btn_removeColumn.Visibility = ((m_canColumnDeleteCallback != null) && (m_matrixBinder.Matrix.Columns as ICollection<C> != null)) ? Visibility.Visible : Visibility.Hidden;
				m_dialog.btn_addRow.Click += Btn_addRow_Click;
				m_dialog.btn_addColumn.Click += Btn_addColumn_Click;
				m_dialog.btn_removeRow.Click += Btn_removeRow_Click;
				m_dialog.btn_removeColumn.Click += Btn_removeColumn_Click;
				m_dialog.Grid.GetNextCellCallback = GetNextCell;
				// If the dialog is already loaded, the binder runs now and the remove buttons are
				// enabled from the current selection. Otherwise both steps wait for the first
				// Loaded event.
				if (m_dialog.IsLoaded)
				{
					Execute();
					Grd_matrix_SelectionChanged(dialog.grd_matrix);
				}
				else
					m_dialog.Loaded += Dialog_Loaded;


			}
			#endregion
			#region Methods

			/// <summary>
			/// Returns the cell to move to, or null when no case below applies. Tab, or Ctrl with
			/// Right, moves right. For example, with 5 grid columns and the active cell at index 3,
			/// which equals Count - 2, a column is appended first and then the cell at index 4 is
			/// returned. Each branch reads the count again after appending, so a move past the old
			/// end only happens if the append has already grown the grid.
			/// </summary>
			private CalvitroDataGrid2.Cell GetNextCell(CalvitroDataGrid2 sender, CalvitroDataGrid2.Cell activeCell, KeyEventArgs keyArgs)
			{
				if (activeCell != null)
				{
					if (keyArgs.Key == Key.Tab || ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && keyArgs.Key == Key.Right))
					{
						int rowIndex = CalvitroDataGrid2Helper.RowIndex(activeCell);
						int columnIndex = CalvitroDataGrid2Helper.ColumnIndex(activeCell);
						if (columnIndex == sender.Columns.Count - 2)
							AddColumnToEnd();
						if (columnIndex < sender.Columns.Count - 1)
							return sender.Rows[rowIndex].Cells[columnIndex + 1];
					}
					else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && keyArgs.Key == Key.Return)
					{
						int rowIndex = sender.Rows.IndexOf(activeCell.Row);
						if (rowIndex == sender.Rows.Count - 1)
							AddRowToEnd();
						if (rowIndex < sender.Rows.Count - 1)
							return sender.Columns[0].Cells[rowIndex + 1];
					}
					else if (keyArgs.Key == Key.Return || keyArgs.Key == Key.Down)
					{
						int rowIndex = sender.Rows.IndexOf(activeCell.Row);
						if (rowIndex == sender.Rows.Count - 1)
							AddRowToEnd();
						if (rowIndex < sender.Rows.Count - 1)
							return sender.Cells[sender.Rows[rowIndex + 1], activeCell.Column];
					}
					else if (keyArgs.Key == Key.Up)
					{
						// Moving up never appends anything; on the first row it returns null.
						int rowIndex = sender.Rows.IndexOf(activeCell.Row);
						if (rowIndex > 0)
							return sender.Cells[sender.Rows[rowIndex - 1], activeCell.Column];
					}
					else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && keyArgs.Key == Key.Left)
					{
						int columnIndex = CalvitroDataGrid2Helper.ColumnIndex(activeCell);
						if (columnIndex > 0)
							return sender.Columns[columnIndex - 1].Cells[CalvitroDataGrid2Helper.RowIndex(activeCell)];
					}

				}
				return null;
			}


			void Btn_addRow_Click(object sender, RoutedEventArgs e)
			{
				AddRowToEnd();
			}

			/// <summary>
			/// Does nothing if no create callback was set or the rows collection does not implement
			/// ICollection. The command is done immediately, and it is added to the stack only when
			/// one exists.
			/// </summary>
			void AddRowToEnd()
			{
				if (m_createRowItemCallback != null && m_matrixBinder.Matrix.Rows is ICollection<R>)
				{
					var newRow = m_createRowItemCallback();
					ICommand command = CommandCollectionAdd.Create<R>(this.m_addRowItemName, m_matrixBinder.Matrix.Rows as ICollection<R>, newRow);
					command.Do();
					if (m_commandStack != null)
						m_commandStack.AddCommand(command);
				}
			}

			void Btn_addColumn_Click(object sender, RoutedEventArgs e)
			{
				AddColumnToEnd();
			}

			/// <summary>
			/// The callback can yield any number of items. Each one becomes its own command, so
			/// undoing a multi-item add steps back one column at a time.
			/// </summary>
			void AddColumnToEnd()
			{
				if (m_createColumnItemCallback != null && m_matrixBinder.Matrix.Columns is ICollection<C>)
				{
					foreach (var newColumnItem in m_createColumnItemCallback())
					{
						ICommand command = CommandCollectionAdd.Create<C>(this.m_addColumnItemName, m_matrixBinder.Matrix.Columns as ICollection<C>, newColumnItem);
						command.Do();
						if (m_commandStack != null)
							m_commandStack.AddCommand(command);
					}
				}
			}

			void Btn_removeRow_Click(object sender, RoutedEventArgs e)
			{
				// Rows are given ColumnHeaderCount as the header offset, while columns below are
				// given RowHeaderCount.
				Btn_remove_Click(m_matrixBinder.Matrix.Rows, m_canRowDeleteCallback, m_dialog.Grid.Selection.Rows, m_dialog.grd_matrix, m_matrixBinder.ColumnHeaderCount, m_commandStack, GlobalTranslatorService.Translate("Zeilen löschen"));
			}

			void Btn_removeColumn_Click(object sender, RoutedEventArgs e)
			{
				Btn_remove_Click(m_matrixBinder.Matrix.Columns, m_canColumnDeleteCallback, m_dialog.Grid.Selection.Columns, m_dialog.grd_matrix, m_matrixBinder.RowHeaderCount, m_commandStack, GlobalTranslatorService.Translate("Spalten löschen"));
			}

			/// <summary>
			/// Removes the rows or columns whose grid Tag is an item of type T and that the
			/// callback allows, all as one command. With an IList, indices are recorded and
			/// duplicates are skipped by index. The deletion is also widened across merge areas:
			/// with a header count of 1, deleting list index 2 matches grid column 3, and a merge
			/// area at ColumnIndex 2 with Width 3 then adds list indices 1 to 3. A null callback
			/// makes this method do nothing.
			/// </summary>
			private static void Btn_remove_Click<T, D>(IEnumerable<T> rowColumnCollection, Func<T, bool> canItemDeleteCallback, IEnumerable<D> gridSelection, CalvitroDataGrid2 grid, int columnRowHeaderCount, ICommandStack commandStack, String commandName)
				where D : CalvitroDataGrid2.IRowColumn<D>
			{
				if (canItemDeleteCallback != null)
				{
					ICommand command = null;
					if (rowColumnCollection is IList<T>)
					{
						IList<T> columnRowList = rowColumnCollection as IList<T>;
						List<ItemIndex<T>> itemDeleteList = new List<ItemIndex<T>>();
						foreach (var columnRow in gridSelection)
						{
							int index;
							if (columnRow.Tag is T)
							{
								var itemToRemove = (T)columnRow.Tag;
								if (canItemDeleteCallback(itemToRemove))
								{
									{
										T item;
										if ((index = columnRowList.IndexOf(itemToRemove)) >= 0 && !itemDeleteList.Any(itemInList => itemInList.Index == index))
										{
											itemDeleteList.Add(new ItemIndex<T>(itemToRemove, index));
											foreach (var mergeArea in grid.MergeAreas)
											{
												if (CalvitroDataGrid2Helper.ContainsColumn(mergeArea, index + columnRowHeaderCount))
												{
													for (int mergedColumnIndex = mergeArea.ColumnIndex - columnRowHeaderCount; mergedColumnIndex < mergeArea.ColumnIndex + mergeArea.Width - columnRowHeaderCount; mergedColumnIndex++)
													{
														if (!itemDeleteList.Any(itemInList => itemInList.Index == mergedColumnIndex))
														{
															// A negative index means the merge area covers
															// header cells, and those have no list item to
															// delete.
															if (mergedColumnIndex >= 0 && canItemDeleteCallback(item = columnRowList[mergedColumnIndex]))
																itemDeleteList.Add(new ItemIndex<T>(item, mergedColumnIndex));
														}
													}
												}
											}
										}
									}
								}
							}
						}
						if (itemDeleteList.Count > 0)
							command = CommandCollectionRemoveRange.Create<T>(commandName, columnRowList, itemDeleteList);
					}
					else if (rowColumnCollection is ICollection<T>)
					{
						ICollection<T> columnRowCollection = rowColumnCollection as ICollection<T>;
						List<T> itemDeleteList = new List<T>();
						foreach (var columnRow in gridSelection)
						{
							if (columnRow.Tag is T)
							{
								var itemToRemove = (T)columnRow.Tag;
								if (canItemDeleteCallback(itemToRemove) && columnRowCollection.Contains(itemToRemove))
								{
									itemDeleteList.Add(itemToRemove);
								}
							}
						}
						if (itemDeleteList.Count > 0)
							command = CommandCollectionRemoveRangeWithoutIndices.Create<T>(commandName, columnRowCollection, itemDeleteList);
					}
					// Both paths build a single command, so one undo restores every removed item.
					if (command != null)
					{
						command.Do();
						if (commandStack != null)
							commandStack.AddCommand(command);
					}
				}
			}

			/// <summary>
			/// Unsubscribing makes sure the binder runs only once, even if the window raises Loaded
			/// again.
			/// </summary>
			private void Dialog_Loaded(object sender, RoutedEventArgs e)
			{
				Execute();
				m_dialog.grd_matrix.SelectionChanged += Grd_matrix_SelectionChanged;
				m_dialog.Loaded -= Dialog_Loaded;

			}

			/// <summary>
			/// A remove button is enabled if any selected row or column carries an item of the
			/// matching type. The delete callbacks are only checked when the button is clicked.
			/// </summary>
			private void Grd_matrix_SelectionChanged(CalvitroDataGrid2 grd_matrix)
			{
				bool rowCanDelete = false;
				foreach (var row in grd_matrix.Selection.Rows)
				{
					if (row.Tag is R)
					{
						rowCanDelete = true;
						break;
					}
				}
				bool columnCanDelete = false;
				foreach (var column in grd_matrix.Selection.Columns)
				{
					if (column.Tag is C)
					{
						columnCanDelete = true;
						break;
					}
				}
				m_dialog.btn_removeRow.IsEnabled = rowCanDelete;
				m_dialog.btn_removeColumn.IsEnabled = columnCanDelete;
			}

			/// <summary>
			/// The matrix binder fills and binds the dialog's grid; the constructor or the first
			/// Loaded event triggers this.
			/// </summary>
			public void Execute()
			{
				m_matrixBinder.Execute(m_dialog.grd_matrix);
			}

			/// <summary>
			/// Detaches everything the constructor and Dialog_Loaded attached. Removing a handler
			/// that was never added has no effect, so this is correct whichever path the
			/// constructor took.
			/// </summary>
			public void Dispose()
			{
				m_matrixBinder.Dispose();
				m_dialog.Loaded -= Dialog_Loaded;
				m_dialog.grd_matrix.SelectionChanged -= Grd_matrix_SelectionChanged;
				m_dialog.btn_addRow.Click -= Btn_addRow_Click;
				m_dialog.btn_addColumn.Click -= Btn_addColumn_Click;
				m_dialog.btn_removeRow.Click -= Btn_removeRow_Click;
				m_dialog.btn_removeColumn.Click -= Btn_removeColumn_Click;
			}
			#endregion
		}
		/// <summary>
		/// Adapts the two add actions to the grid's append service interface. Both methods report
		/// success even when the action adds nothing, for example when no create callback was set.
		/// </summary>
		private class AppendRowColumnService : CalvitroDataGrid2.IAppendRowColumnService
		{
			private Action m_addRowCallback;
			private Action m_addColumnCallback;

			public AppendRowColumnService(Action addRowCallback, Action addColumnCallback)
			{
				m_addRowCallback = addRowCallback;
				m_addColumnCallback = addColumnCallback;
			}

			#region IAppendRowColumnService Members

			public bool AppendColumn(CalvitroDataGrid2 grid)
			{
				m_addColumnCallback();
				return true;
			}

			public bool AppendRow(CalvitroDataGrid2 grid)
			{
				m_addRowCallback();
				return true;
			}

			#endregion
		}
		#endregion
		#endregion
		#endregion
	}


}
