/*
 * Builds the rows, header and command buttons of a PropertyGrid from one or more selected objects.
 * SetSelectedObjects reads the objects' browsable properties through TypeDescriptor and keeps only
 * those that every object shares. It turns each shared property into a databinder, collects UI
 * methods from the objects and from the adapter services, and hands everything to
 * InitPropertygrid. InitPropertygrid disposes the previous BindingBehavior, clears the panels and
 * builds a new BindingBehavior. That behavior owns every handler, control and binder it creates in
 * its DisposeList, so a single Dispose before the next rebuild unhooks all of them. A refresh-all
 * callback re-runs the whole selection when a binder or proxy owner asks for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Calvitro.CommandStacking;
using Calvitro.Collections;

namespace Calvitro.Gui.Wpf.Controls
{
	/// <summary>
	/// Stellt Erweiterungsmethoden für PropertyGrid bereit, um leicht Gui.Wpf.Bindings zur beschreibung eines Objektes zu binden
	/// </summary>
	public static class PropertyGridBinder
	{
		/// <summary>
		/// Horizontal indent per nesting level for the name column in AddPropertyNode, in WPF
		/// device-independent units; level 2 gives 10*1+18 = 28 and level 3 gives 38.
		/// </summary>
		private const double m_levelWidth = 10;

		/// <summary>
		/// Bindet ein PropertyGrid an ein Objekt
		/// </summary>
		/// <param name="grid">Das Propertygrid, welches das Objekt zugewiesen werden soll</param>
		/// <param name="selectedObject">Das Objekt, welches im PropertyGrid beschrieben werden soll</param>
		/// <param name="commandStackProvider">Der Provider der verwendet wird, falls das Objekt das Binderinterface ICommandStackUser impleniert</param>
		/// <param name="multiMethodAdapterServices">the multiselect method adapter services. Can be null.</param>
		/// <param name="bindingControlProvider">the binding control provider. Can be null</param>
		public static void SetSelectedObject(this PropertyGrid @grid, object selectedObject, ICommandStackProvider commandStackProvider = null, IEnumerable<IMultiselectMethodAdapterService> multiMethodAdapterServices = null, IBindingControlProvider bindingControlProvider = null)
		{
			// A single object is wrapped in a one-element array so that it takes the same path as
			// a multi-selection. A null object becomes a null selection, which yields no property
			// rows. No properties filter is passed on here.
			SetSelectedObjects(@grid, selectedObject != null ? new object[] { selectedObject } : null, commandStackProvider, multiMethodAdapterServices, bindingControlProvider, null);
		}

		/// <summary>
		/// Binds a PropertyGrid to multiple selected Objects. 
		/// All selected objects are inspected by properties and UIMethods and matching are used.
		/// </summary>
		/// <param name="multiMethodAdapterServices">the multiselect method adapter services. Can be null.</param>
		/// <param name="bindingControlProvider">the binding control provider. Can be null</param>
		/// <param name="propertiesFilter">additional filter for properties</param>
		public static void SetSelectedObjects(this PropertyGrid @grid, System.Collections.IEnumerable selectedObjects, ICommandStackProvider commandStackProvider = null, IEnumerable<IMultiselectMethodAdapterService> multiMethodAdapterServices = null, IBindingControlProvider bindingControlProvider = null, IFilter<PropertyDescriptor> propertiesFilter = null)
		{
			// interpret given selectedObjects as ienumerable or create a new one
			IEnumerable<object> selectedObjectsGeneric = selectedObjects as IEnumerable<object>;
			// The cast succeeds for any generic sequence of reference types through covariance,
			// such as a List of strings. Only a non-generic collection, such as an ArrayList, is
			// copied into a new list. A null selection stays null.
			if (selectedObjects != null && selectedObjectsGeneric == null)
			{
				List<object> l = new List<object>();
				foreach (object o in selectedObjects)
					l.Add(o);
				selectedObjectsGeneric = l;
			}

			//create action for refreshing the whole selection
			Action refreshAll = () =>
				{
					// Rebuilding reruns this method with the same arguments. The objects are read
					// again, and all rows, handlers and binders are recreated against the captured
					// selection.
					grid.SetSelectedObjects(selectedObjectsGeneric, commandStackProvider, multiMethodAdapterServices, bindingControlProvider, propertiesFilter);
				};

			// Collects everything created for this selection that needs disposal. This list later
			// becomes part of BindingBehavior.DisposeList and is disposed on the next rebuild.
			List<IDisposable> disposeItems = new List<IDisposable>();
			//gen uimethods
			IEnumerable<IUIMethod> uiMethods = GetUIMethods(selectedObjectsGeneric, multiMethodAdapterServices);
			// The UI methods are added here because IUIMethod is evidently disposable. They are
			// owned by the rebuild cycle, not by the caller.
			disposeItems.AddRange(uiMethods);


			//generate bindings of properties
			grid.InitPropertygrid(
				CreateBindingsByReflection(selectedObjectsGeneric, disposeItems, propertiesFilter, refreshAll),
				selectedObjectsGeneric, uiMethods, commandStackProvider, bindingControlProvider, refreshAll, disposeItems);
		}

		/// <summary>
		/// Generates the IUIMethods from a list of objects
		/// </summary>
		public static IEnumerable<IUIMethod> GetUIMethods(IEnumerable<object> selectedObjects, IEnumerable<IMultiselectMethodAdapterService> multiMethodAdapterServices)
		{
			// Container methods are only offered when every selected object is an
			// IUIMethodContainer of exactly the same runtime type. Service-created entries are
			// appended afterwards in any case, even when the selection is null.
			List<IUIMethod> createdIUIMethods = new List<IUIMethod>();

			//uimethods
			if (selectedObjects != null)
			{
				// Turns false as soon as one object is not a container or differs in type. Any
				// groups gathered so far are then discarded in the final step.
				bool createUIMethods = true;
				Type uiMethodContainerType = null;
				// Each inner list holds same-typed methods that share one Text, one entry per
				// selected object that offers it.
				List<List<IUIMethod>> uIMethodLists = new List<List<IUIMethod>>();
				// Texts whose methods differ in type between objects; later methods with such a
				// text are skipped for the rest of the loop.
				HashSet<string> exludedIUIMethodNames = new HashSet<string>();

				//go trough all objects...
				foreach (object item in selectedObjects)
				{
					if (item is IUIMethodContainer)
					{
						IUIMethodContainer container = item as IUIMethodContainer;
						// Methods are still collected from the first container even if a later
						// object turns the flag off. The flag is only checked when the groups are
						// combined.
						if (createUIMethods)
							if (uiMethodContainerType == null || uiMethodContainerType == container.GetType())
							{
								//... ignores all objects of different types
								uiMethodContainerType = container.GetType();
								// The cast to IUIMethod below throws if an adapter is not also an
								// IUIMethod.
								foreach (IUIMethodAdapter method in container.UIMethods())
								{
									// A method without MultiSelect is only offered when at most
									// one object is selected. The selection is counted again for
									// each method.
									if (method != null)
										if (method.MultiSelect || selectedObjects.Count() <= 1)
											if (!exludedIUIMethodNames.Contains(method.Text != null ? method.Text : string.Empty))
											{
												//...adds the methods to a list based by the text. Methods with the same name but different types
												//are ignored for multiselection
												bool added = false;
												// Linear search for a group with the same Text. For
												// example, two objects each offering a "Delete"
												// method of the same type end up in one group of
												// two.
												for (int i = 0; i < uIMethodLists.Count; i++)
												{
													List<IUIMethod> list = uIMethodLists[i];
													if (method.Text == list[0].Text)
													{
														// On a type mismatch the whole group is dropped and
														// its text is excluded. For that text, neither the
														// earlier methods nor later ones are shown.
														if (method.GetType() != list[0].GetType())
														{
															// Removal is followed immediately by break, so the
															// loop index is never used after the list shrinks.
															uIMethodLists.RemoveAt(i);
															exludedIUIMethodNames.Add(method.Text);
														}
														else
														{
															list.Add((IUIMethod)method);
														}
														added = true;
														break;
													}
												}
												// The first method with a new text starts its own
												// group.
												if (!added)
												{
													List<IUIMethod> l2 = new List<IUIMethod>();
													l2.Add((IUIMethod)method);
													uIMethodLists.Add(l2);
												}
											}
								}
							}
							else createUIMethods = false;
					}
					else createUIMethods = false;
				}
				//combine all UIMEthods with the same text to an multi selection method or add an simple one
				if (createUIMethods)
				foreach (List<IUIMethod> list in uIMethodLists)
				{
					// A group of one is shown as the object's own method. Larger groups are
					// wrapped in a UIMethodMulti built over all members.
					if (list.Count == 1)
						createdIUIMethods.Add(list[0]);
					else
						createdIUIMethods.Add(new UIMethodMulti(list));
				}
			}
			// Each service may return null to contribute nothing for this selection.
			if (multiMethodAdapterServices != null)
				foreach (var mmas in multiMethodAdapterServices)
				{
					// The selection is passed as given, possibly null or mixed in type.
					var methods = mmas.CreateEntries(selectedObjects);
					if (methods != null)
						createdIUIMethods.AddRange(methods);
				}
			// Container methods come first in group order, followed by service entries in service
			// order; the command buttons are created in this order.
			return createdIUIMethods;
		}

		/// <summary>
		/// Bindet die Bindings aus einer Liste von IPropertyGridPropertyBinder-Objekten an das PropertyGrid. 
		/// Zusätzlich werden die mit der UIMethod verbundenen Commands hinzugefügt.
		/// </summary>
		/// <param name="grid">das PropertyGrid, damit die Bindings angezeigt werden</param>
		/// <param name="bindings">die Liste aller Bindings. (Dabei ist die Reihenfolge sehr wichtig)</param>
		/// <param name="nameObjects">the nameobject/s, the gui name and/ or type name are generated from (can be null)</param>
		/// <param name="uiMethods">all UIMethods, (e.g. commands), which should be added to the property grid</param>
		/// <param name="commandStackProvider">der Provider der verwendet wird, falls das Objekt das Binderinterface ICommandStackUser impleniert</param>
		/// <param name="bindingControlProvider">the binding control provider. Can be null</param>
		/// <param name="refreshAllCallback">send whenever the whole choice should be refreshed</param>
		/// <param name="disposeItems">an list of items, which need to be disposed whenever the whole grid gets updated - ex. bindings from an other function</param>
		public static void InitPropertygrid(this PropertyGrid grid, IEnumerable<IPropertyGridPropertyBinder> bindings, IEnumerable nameObjects, IEnumerable<IUIMethod> uiMethods, ICommandStackProvider commandStackProvider = null, IBindingControlProvider bindingControlProvider = null, Action refreshAllCallback = null, IEnumerable<IDisposable> disposeItems = null)
		{
			// Dispatcher processing stays suspended until the using block ends. The teardown and
			// the rebuild therefore happen without any queued layout or input work running in
			// between.
			using (DispatcherProcessingDisabled dpd = grid.Dispatcher.DisableProcessing())
			{
				//Clear last bindings
				if (grid.m_bindingBehavior != null)
					grid.m_bindingBehavior.Dispose();

				//clear panels
				grid.m_propertiesGrid.Children.Clear();
				// Children.Clear also removed the splitter, so it is put back into column 1,
				// between the name column (0) and the input column (2).
				Grid.SetColumn(grid.m_splitter, 1);
				grid.m_propertiesGrid.Children.Add(grid.m_splitter);
				grid.m_propertiesGrid.RowDefinitions.Clear();
				grid.m_typeNamePanel.Children.Clear();
				// Clears any description left over from the previous selection.
				grid.m_tb_description.Text = string.Empty;
				grid.m_commandButtonsPanel.Children.Clear();

				//create new binding behavior
				grid.m_bindingBehavior = new BindingBehavior(grid, bindings, nameObjects, uiMethods, commandStackProvider, bindingControlProvider, refreshAllCallback, disposeItems);
			}
		}

		/// <summary>
		/// Owns one built state of the grid: the rows, the header, the command buttons and every
		/// handler, binder and control that must be released. InitPropertygrid disposes it before
		/// building the next one.
		/// </summary>
		private class BindingBehavior : IDisposable
		{
			/// <summary>
			/// The grid whose m_propertiesGrid receives the rows. SubBindingsHandler also uses it
			/// to insert and remove rows later.
			/// </summary>
			public readonly PropertyGrid Grid;
			public readonly ICommandStackProvider CommandStackProvider;
			public readonly IBindingControlProvider BindingControlProvider;
			public readonly Action RefreshAllCallback;

			/// <summary>
			/// Disposes in insertion order, then empties the list so that a second Dispose does
			/// nothing. It does not remove any UI elements; InitPropertygrid clears the panels
			/// separately.
			/// </summary>
			public void Dispose()
			{
				foreach (IDisposable id in DisposeList)
					id.Dispose();
				DisposeList.Clear();
			}
			/// <summary>
			/// Receives the items passed by the caller, category and sub-binding handlers, input
			/// controls, databinders, command stack unregistration callbacks, refresh handlers,
			/// name handlers and button handlers.
			/// </summary>
			public readonly List<IDisposable> DisposeList = new List<IDisposable>();
			/// <summary>
			/// Databinders currently shown. RefreshHandler refreshes all of them on a repaint, and
			/// SubBindingsHandler removes entries when it drops sub rows.
			/// </summary>
			public readonly List<IDatabinder> ActiveBindings = new List<IDatabinder>();

			/// <summary>
			/// Lays the bindings out top to bottom in the given order. A new category heading
			/// starts whenever the cleaned category text changes, so the bindings must arrive
			/// grouped by category, as CompareProperties sorts them.
			/// </summary>
			public BindingBehavior(PropertyGrid grid, IEnumerable<IPropertyGridPropertyBinder> bindings, IEnumerable nameObjects, IEnumerable<IUIMethod> uiMethods, ICommandStackProvider commandStackProvider, IBindingControlProvider bindingControlProvider, Action refreshAllCallback, IEnumerable<IDisposable> disposeItems)
			{
				Grid = grid;
				CommandStackProvider = commandStackProvider;
				BindingControlProvider = bindingControlProvider;
				RefreshAllCallback = refreshAllCallback;


				// Caller-supplied items are owned from here on and disposed together with this
				// behavior.
				if (disposeItems != null)
					DisposeList.AddRange(disposeItems);

				// Name of the category whose heading was added last; it is only updated when
				// headings are visible.
				String categoryName = string.Empty;
				int row = 0;
				// Null until the first binding is seen, which forces a heading row for that
				// binding even when categoryName already matches.
				CategoryExpandbuttonHandler categoryHandler = null;
				// Set by AddPropertyNode to the control whose display name matches the grid's last
				// selected node; it receives keyboard focus after the build.
				m_inputControl = null;

				// Materialized so that the count of categories and the layout loop below read the
				// same sequence only once.
				bindings = bindings.ToArray();
				// The number of distinct raw Category values. With only one category, headings are
				// given zero height and have no expand button.
				int n = bindings.GroupBy(item => item.Category).Count();

				foreach (IPropertyGridPropertyBinder binding in bindings)
				{
					//Heading... for each category only one
					String currentCategoryName = SortSuffixHelper.RemoveOrderNumber(binding.Category);

					//nameGrid and namePanel are used to allow subpanels
					if (currentCategoryName != categoryName || categoryHandler == null)
					{
						// Stays null when there is only one category, so the handler for it has no
						// button and never collapses rows.
						ExpandButton expandButton = null;
						//category grid
						Grid categoryGrid = new Grid();
						// Resolved through the grid's resource lookup; the `as` cast leaves the
						// background unset if no Brush is found under that key.
						categoryGrid.Background = grid.FindResource("Background") as System.Windows.Media.Brush;
						// The heading occupies its own row of the properties grid, 18 units high
						// when several categories exist and 0 otherwise. Either way the handler
						// counts child rows from it.
						grid.m_propertiesGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(n > 1 ? 18 : 0) });
						// When n is 1, categoryName stays empty. A single category whose cleaned
						// name is not empty therefore compares unequal on every binding and starts
						// a fresh zero-height heading each time.
						if (n > 1)
						{
							//2 columns one for the expandbutton and one for propertygrid
							categoryName = currentCategoryName;
							// An 18-unit column for the expand button and a star column for the
							// title.
							categoryGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(18) });
							categoryGrid.ColumnDefinitions.Add(new ColumnDefinition());
							categoryGrid.RowDefinitions.Add(new RowDefinition());
							//expander button for parent level expanding
							expandButton = new ExpandButton();
							expandButton.Margin = new Thickness(0, 0, 2, 0);
							expandButton.IsChecked = true;
							expandButton.IsThreeState = false;
							expandButton.Focusable = false;
							// The style is looked up in the button's own resources; the `as` cast
							// leaves the default style if the key yields no Style.
							expandButton.Style = expandButton.Resources["StandardExpandButton"] as Style;
							categoryGrid.Children.Add(expandButton);
							//category title
							var categoryTitle = FormatedTextHelper.GenerateFormatedTextblock(currentCategoryName);
							categoryTitle.FontWeight = FontWeights.Bold;
							System.Windows.Controls.Grid.SetColumn(categoryTitle, 1);
							categoryGrid.Children.Add(categoryTitle);
						}
						// The heading row index; CategoryExpandbuttonHandler later reads it back
						// through Grid.GetRow to find its first child row.
						System.Windows.Controls.Grid.SetRow(categoryGrid, row);
						// Spans the name, splitter and input columns.
						System.Windows.Controls.Grid.SetColumnSpan(categoryGrid, 3);
						grid.m_propertiesGrid.Children.Add(categoryGrid);
						row++;
						// Each property row added after this point increments this handler's
						// ChildCount, so its expand button can hide exactly those rows.
						categoryHandler = new CategoryExpandbuttonHandler(expandButton, categoryGrid, grid.m_propertiesGrid);
						DisposeList.Add(categoryHandler);
					}

					//Add the node for the given binding
					Grid nameGrid;
					// Level 2 indents top-level properties one step, and sub bindings use level 3.
					// nameGrid is returned so that the sub-binding button can be placed in it.
					AddPropertyNode(row, binding, 2, categoryHandler, out nameGrid);

					//check for IDatabindingServiceSubBindings
					IDatabindingServiceSubBindings subBindingService = binding.Databinder.ServiceRegistry.GetService<IDatabindingServiceSubBindings>();
					// Only binders that expose this service get a second expand button; the
					// handler builds, removes and shifts the child rows below this row.
					if(subBindingService!=null)
					{
						// A separate expand button per property. It is placed in the name grid's
						// first column, aligned right, inside the indent space.
						ExpandButton expandButton = new ExpandButton();
						expandButton.Margin = new Thickness(0, 0, 2, 0);
						expandButton.HorizontalAlignment = HorizontalAlignment.Right;
						expandButton.IsThreeState = false;
						expandButton.Focusable = false;
						expandButton.Style = expandButton.Resources["StandardExpandButton"] as Style;
						nameGrid.Children.Add(expandButton);
						//add handler for parents level of the propertygrid
						DisposeList.Add(new SubBindingsHandler(this, expandButton, nameGrid, subBindingService, binding.Databinder, categoryHandler));
					}

					// The next binding starts after every row added so far. This covers the rows
					// that the SubBindingsHandler constructor may already have inserted.
					row = grid.m_propertiesGrid.RowDefinitions.Count;
				}



				//Header
				if (nameObjects != null)
				{
					// Empty strings mean "no common name". Objects implementing IUITypeName feed
					// these fields, and any object that does not clears both.
					string generatedTypeName = string.Empty;
					string generatedPluralTypeName = string.Empty;

					// The first object sets both names. Every later object clears the singular
					// name and keeps the plural only while all objects agree. Three objects with
					// plural "Pumps" keep "Pumps", while a mix of "Pumps" and "Valves" leaves
					// none.
					bool first = true;
					// Holds objects that implement both IUITypeName and IUIItemName; their item
					// names are listed after the type name.
					List<IUITypeName> iuiTypeNames = new List<IUITypeName>();

					//best effort generate an Common type
					foreach (object o in nameObjects)
					{
						// One object lacking IUITypeName aborts the whole header, including the
						// item names collected so far.
						IUITypeName typeName = o as IUITypeName;
						if (typeName != null)
						{
							// For a single object the singular name wins; with several, only the
							// plural can survive.
							if (first)
							{
								generatedTypeName = typeName.GetTypName();
								generatedPluralTypeName = typeName.GetTypNamePlural();
							}
							else
							{
								// With more than one object the singular name is always cleared;
								// the plural is checked against each one.
								generatedTypeName = string.Empty;
								if (generatedPluralTypeName != typeName.GetTypNamePlural())
									generatedPluralTypeName = string.Empty;
							}
							first = false;

							// Only objects that also carry an item name are listed; others still
							// take part in the type name comparison.
							IUIItemName item = o as IUIItemName;
							if (item != null)
							{
								string name = item.GetItemName();
								iuiTypeNames.Add(typeName);
							}
						}
						else
						{
							//List contains an object without IUITypeName -> no type name can be generated
							generatedTypeName = generatedPluralTypeName = String.Empty;
							// Break stops the scan, so later objects are not inspected at all.
							iuiTypeNames.Clear();
							break;
						}
					}

					//no pattern is added if there are no valid names
					if (iuiTypeNames.Count > 0 || !string.IsNullOrWhiteSpace(generatedTypeName) || !string.IsNullOrWhiteSpace(generatedPluralTypeName))
					{

						// The singular name is preferred and the plural is a fallback; at most one
						// type label is shown.
						if (!string.IsNullOrWhiteSpace(generatedTypeName))
							grid.m_typeNamePanel.Children.Add(new TextBlock() { Text = generatedTypeName, FontWeight = FontWeights.Bold, SnapsToDevicePixels = true });
						else if (!string.IsNullOrWhiteSpace(generatedPluralTypeName))
							grid.m_typeNamePanel.Children.Add(new TextBlock() { Text = generatedPluralTypeName, FontWeight = FontWeights.Bold, SnapsToDevicePixels = true });

						
						// Reused as the separator flag for the item names below.
						first = true;

						// don't display more than 10 names to preserve ui performance
						if (iuiTypeNames.Count > 10)
							iuiTypeNames.Clear();

						// Up to 10 names are shown, for example "Pumps: P1; P2; P3". With 11 or
						// more, only the type label remains.
						if (iuiTypeNames.Count > 0)
						{
							// The colon only appears when a type label was added before the names.
							if (grid.m_typeNamePanel.Children.Count > 0)
								grid.m_typeNamePanel.Children.Add(new TextBlock() { Text = ": ", FontWeight = FontWeights.Bold, SnapsToDevicePixels = true });

							// separate the entries by a semicolon
							foreach (IUIItemName item in iuiTypeNames)
							{
								// A separator comes before every name except the first.
								if (!first)
									grid.m_typeNamePanel.Children.Add(new TextBlock() { Text = "; ", SnapsToDevicePixels = true });
								first = false;

								// The text is set once here and kept current by ItemsNameHandler
								// when the item renames itself.
								TextBlock tbName = new TextBlock() { Text = item.GetItemName(), SnapsToDevicePixels = true };
								grid.m_typeNamePanel.Children.Add(tbName);

								//add handler to update name text on change
								DisposeList.Add(new ItemsNameHandler(tbName, item));
							}
						}
					}
				}


				// Focus is restored only after all rows exist, so it lands on the control for the
				// previously selected property name. The field is then cleared so that later
				// sub-row rebuilds start fresh.
				if (m_inputControl != null && m_inputControl.Focusable)
				{
					if (m_inputControl != null)
						Keyboard.Focus(m_inputControl);
					m_inputControl = null;
				}

				// Create UI Methods
				foreach (IUIMethod method in uiMethods)
				{
					// Each handler adds its button to the command panel and stays subscribed to
					// the method until this behavior is disposed.
					DisposeList.Add(new UIMethodButtonHandler(method, grid));
				}
			}
			/// <summary>
			/// Adds the row of a binding to the property grid
			/// </summary>
			/// <param name="nameGrid">returns the name grid (can be used to add images (buttons) or to make row hidden</param>
			public void AddPropertyNode(int currentRow, IPropertyGridPropertyBinder binding, int level, CategoryExpandbuttonHandler categoryExpandHandler, out Grid nameGrid)
			{
				// Sub rows added later by SubBindingsHandler also count here, so collapsing a
				// category hides them as well.
				if (categoryExpandHandler != null)
					categoryExpandHandler.ChildCount++;

				// A default GridLength is Auto with value 0, so the row sizes to its content.
				// Collapsing sets it to a fixed 0.
				RowDefinition rowDef = new RowDefinition() { Height = new GridLength() };

				// Row definitions are always appended. The caller passes currentRow and is
				// responsible for keeping element rows in step with the count.
				Grid.m_propertiesGrid.RowDefinitions.Add(rowDef);

				nameGrid = new Grid();
				nameGrid.RowDefinitions.Add(new RowDefinition());
				// The indent column widens by m_levelWidth per level beyond the first, plus 18 for
				// the expand-button area.
				nameGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(m_levelWidth * (level - 1) + 18) });
				nameGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				var tb = FormatedTextHelper.GenerateFormatedTextblock(SortSuffixHelper.RemoveOrderNumber(binding.DisplayName));
				tb.VerticalAlignment = VerticalAlignment.Center;
				System.Windows.Controls.Grid.SetColumn(tb, 1);
				nameGrid.Children.Add(tb);
				// The name grid has no column set, so it sits in column 0 of the properties grid.
				System.Windows.Controls.Grid.SetRow(nameGrid, currentRow);
				Grid.m_propertiesGrid.Children.Add(nameGrid);

				// A third, auto-width column is added only when a unit exists; it shows the unit
				// text wrapped in square brackets.
				if (!string.IsNullOrWhiteSpace(binding.UnitName))
				{
					// The unit sits in column 2 of the name grid, after the star-sized name
					// column.
					nameGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
					TextBlock unitText = new TextBlock() { SnapsToDevicePixels = true };
					unitText.Inlines.Add(new Run("["));

					FormatedTextHelper.AppendFormatedInlines(unitText, binding.UnitName);

					unitText.Inlines.Add(new Run("]"));
					unitText.VerticalAlignment = VerticalAlignment.Center;
					unitText.Margin = new Thickness(3, 0, 3, 0);
					System.Windows.Controls.Grid.SetColumn(unitText, 2);
					nameGrid.Children.Add(unitText);
				}

				IDatabinder databinder = binding.Databinder;
				// A command stack provider is registered on the binder unless the binder's command
				// service declines it. A matching unregistration callback is queued so that the
				// registration is undone on Dispose.
				if (CommandStackProvider != null)
				{
					IDataBindingServiceCreateCommand cmdSrv = databinder.ServiceRegistry.GetService<IDataBindingServiceCreateCommand>();
					// A binder without the service is treated as wanting commands.
					if (cmdSrv == null || cmdSrv.GetCreateCommand())
					{
						databinder.ServiceRegistry.Register<ICommandStackProvider>(CommandStackProvider);
						DisposeList.Add(new DisposeableByCallback(() => { databinder.ServiceRegistry.Unregister<ICommandStackProvider>(CommandStackProvider); }));
					}
				}

				// The provider may supply a control; otherwise a CheckBox or a PropertyControl is
				// used. A null result leaves the row with a name only, and the databinder is then
				// not added to DisposeList here.
				FrameworkElement inputControl = GetBindingControl(databinder, BindingControlProvider);

				if (inputControl != null)
				{
					// Controls that hold resources are disposed with the behavior, before the
					// binder that follows.
					if (inputControl is IDisposable)
						DisposeList.Add(inputControl as IDisposable);
					// The binder is disposed only on this path, where a control was created for
					// it.
					DisposeList.Add(binding.Databinder);

					inputControl.VerticalAlignment = VerticalAlignment.Center;
					System.Windows.Controls.Grid.SetRow(inputControl, currentRow);
					System.Windows.Controls.Grid.SetColumn(inputControl, 2);
					inputControl.Margin = new Thickness(0, 1, 0, 1);
					Grid.m_propertiesGrid.Children.Add(inputControl);

					// Only the first matching row wins. Names are compared case-insensitively
					// after the order number has been taken off, just as the name text itself is
					// shown.
					if (m_inputControl == null && !String.IsNullOrWhiteSpace(Grid.m_lastSelectedNodeName) && string.Equals(Grid.m_lastSelectedNodeName, SortSuffixHelper.RemoveOrderNumber(binding.DisplayName), StringComparison.InvariantCultureIgnoreCase))
					{
						m_inputControl = inputControl;
					}

					// Reports this binding to the grid whenever its control gets keyboard focus.
					DisposeList.Add(new FocusHandler(inputControl, binding, Grid));
				}

				// The tag lets SubBindingsHandler find this row's binder when it removes sub rows.
				nameGrid.Tag = binding;

				// Added for every binding, with or without a control, so a repaint or refresh-all
				// request from any binder is honored.
				DisposeList.Add(new RefreshHandler(this, binding.Databinder));
				ActiveBindings.Add(binding.Databinder);
			}

			/// <summary>
			/// Mirrors one IUIMethod as a button in the grid's command panel. Dispose only unhooks
			/// events; the button itself is removed when InitPropertygrid clears the panel.
			/// </summary>
			private class UIMethodButtonHandler : IDisposable
			{
				private Button m_button;
				private IUIMethod method;
				/// <summary>
				/// With an image the text becomes the tooltip; without one, the text is the
				/// button's content.
				/// </summary>
				public UIMethodButtonHandler(IUIMethod method, PropertyGrid grid)
				{
					this.method = method;
					m_button = new Button();
					UIElement img = method.Image;
					if (img != null)
					{
						m_button.Content = img;
						m_button.ToolTip = method.Text;
					}
					else
						m_button.Content = method.Text;

					m_button.Padding = m_button.Margin = new Thickness(1);
					// The initial state is copied here. Later changes arrive through
					// IsEnableChanged.
					m_button.IsEnabled = method.IsEnabled;
					m_button.Click += Button_Click;
					method.IsEnableChanged += Method_IsEnableChanged;

					grid.m_commandButtonsPanel.Children.Add(m_button);
				}

				private void Method_IsEnableChanged(IUIMethod obj)
				{
					m_button.IsEnabled = method.IsEnabled;
				}

				/// <summary>
				/// The enabled state is checked again at click time, in case the method changed
				/// without raising its event.
				/// </summary>
				private void Button_Click(object sender, RoutedEventArgs e)
				{
					if (method.IsEnabled)
						method.Do();
				}
				public void Dispose()
				{
					m_button.Click -= Button_Click;
					method.IsEnableChanged -= Method_IsEnableChanged;
				}
			}

			/// <summary>
			/// Tells the grid which binding is current whenever its input control receives keyboard
			/// focus.
			/// </summary>
			private class FocusHandler : IDisposable
			{
				private IPropertyGridPropertyBinder m_binding;
				private FrameworkElement m_bindingControl;
				private PropertyGrid m_grid;
				public FocusHandler(FrameworkElement bindingControl, IPropertyGridPropertyBinder binding, PropertyGrid grid)
				{
					m_bindingControl = bindingControl;
					m_binding = binding;
					m_grid = grid;
					m_bindingControl.GotKeyboardFocus += BindingControl_GotKeyboardFocus;
				}

				private void BindingControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
				{
					m_grid.SetCurrentBinder(m_binding);
				}

				public void Dispose()
				{
					m_bindingControl.GotKeyboardFocus -= BindingControl_GotKeyboardFocus;
				}
			}

			/// <summary>
			/// Pending focus target found while building rows; it is null outside the constructor's
			/// build.
			/// </summary>
			private FrameworkElement m_inputControl;
		}

		/// <summary>
		/// Takes the provider's control first and falls back by value type: bool and nullable bool
		/// get a CheckBox, and every other type gets a PropertyControl.
		/// </summary>
		private static FrameworkElement GetBindingControl(IDatabinder databinder, IBindingControlProvider bindingControlProvider)
		{
			Type binderType = databinder.GetValueType();
			// A provider returning null falls through to the built-in controls.
			if (bindingControlProvider != null)
			{
				var control = bindingControlProvider.CreateBindingControl(databinder);
				if (control != null)
					return control;
			}
			//If not try to guess...
			if (binderType == typeof(bool) || binderType == typeof(bool?))
			{
				// Nullable bool uses the same CheckBox path as plain bool.
				CheckBox inputControl = new CheckBox();
				CheckBoxBinder.BindTo(inputControl, databinder, true, true);
				return inputControl;
			}
			else
			{
				PropertyControl inputControl = new PropertyControl();
				PropertyControlBinder.BindTo(inputControl, databinder, true);
				return inputControl;
			}
		}

		/// <summary>
		/// Watches the owner of a proxy property. The set of proxied rows depends on the proxy
		/// target, so a change triggers a full rebuild through the refresh-all callback.
		/// </summary>
		private class RefreshAllByUIProxyPropertyHandler : IDisposable
		{
			private readonly object m_component;
			private readonly string m_name;
			private readonly Action m_refreshAllCallback;

			/// <summary>
			/// INotifyPropertyChanged takes precedence; an object implementing both is only watched
			/// for the named property.
			/// </summary>
			public RefreshAllByUIProxyPropertyHandler(object component, string name, Action refreshAllCallback)
			{
				m_component = component;
				m_name = name;
				m_refreshAllCallback = refreshAllCallback;
				if (component is INotifyPropertyChanged)
					(component as INotifyPropertyChanged).PropertyChanged += PropertyChanged;
				else if (component is IChange)
					(component as IChange).Changed += Changed;
			}
			private void Changed(object sender)
			{
				m_refreshAllCallback();
			}
			private void PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// Only changes to the proxy property itself rebuild the grid; other property
				// changes on the owner are ignored.
				if (e.PropertyName == m_name)
					m_refreshAllCallback();
			}
			/// <summary>
			/// Unsubscribes through the same branch that subscribed, so the right event is
			/// released.
			/// </summary>
			public void Dispose()
			{
				if (m_component is INotifyPropertyChanged)
					(m_component as INotifyPropertyChanged).PropertyChanged -= PropertyChanged;
				else if (m_component is IChange)
					(m_component as IChange).Changed -= Changed;
			}
		}

		/// <summary>
		/// Turns a binder's ValueUpdated notification into either a full rebuild or a refresh of
		/// every visible binder.
		/// </summary>
		private class RefreshHandler : IDisposable
		{
			private readonly IDatabinder m_dataBinder;
			private readonly BindingBehavior m_behavior;
			public RefreshHandler(BindingBehavior behavior, IDatabinder dataBinder)
			{
				m_behavior = behavior;
				m_dataBinder = dataBinder;
				m_dataBinder.ValueUpdated += DataBinder_ValueUpdated;
			}
			/// <summary>
			/// Only All and Repaint act; any other value, such as None, is ignored here.
			/// </summary>
			private void DataBinder_ValueUpdated(RefreshProperties refresh)
			{
				switch (refresh)
				{
					case RefreshProperties.All:
					case RefreshProperties.Repaint:
						// All rebuilds everything when a callback exists. Without a callback, All
						// falls back to a repaint. The binder list is copied first because
						// SubBindingsHandler removes active bindings while rows are rebuilt.
						if (refresh == RefreshProperties.All && m_behavior.RefreshAllCallback != null)
							m_behavior.RefreshAllCallback();
						else
							foreach (IDatabinder dataBinder in m_behavior.ActiveBindings.ToArray())
								dataBinder.Refresh();
						break;
				}
			}
			public void Dispose()
			{
				m_dataBinder.ValueUpdated -= DataBinder_ValueUpdated;
			}
		}

		/// <summary>
		/// Keeps a header TextBlock in step with its item's current name.
		/// </summary>
		private class ItemsNameHandler : IDisposable
		{
			private readonly TextBlock m_textblock;
			private readonly IUIItemName m_item;
			public ItemsNameHandler(TextBlock textblock, IUIItemName item)
			{
				m_textblock = textblock;
				m_item = item;
				m_item.ItemNameChanged += ItemNameChanged;

			}
			private void ItemNameChanged(IUIItemName sender)
			{
				m_textblock.Text = m_item.GetItemName();
			}
			public void Dispose()
			{
				m_item.ItemNameChanged -= ItemNameChanged;
			}
		}

		/// <summary>
		/// Collapses or expands the property rows that directly follow a category heading, by
		/// setting their heights to 0 or back to Auto.
		/// </summary>
		private class CategoryExpandbuttonHandler : IDisposable
		{

			private readonly System.Windows.Controls.Primitives.ToggleButton m_expandButton;
			private readonly UIElement m_rowContent;
			private readonly Grid m_propertiesGrid;
			/// <summary>
			/// The number of rows under the heading. AddPropertyNode raises it and
			/// SubBindingsHandler lowers it when it removes sub rows.
			/// </summary>
			public int ChildCount = 0;

			/// <summary>
			/// The button is null when only one category exists; nothing is subscribed then and the
			/// rows can never be collapsed.
			/// </summary>
			public CategoryExpandbuttonHandler(System.Windows.Controls.Primitives.ToggleButton expandButton, UIElement rowContent, Grid propertiesGrid)
			{
				m_expandButton = expandButton;
				m_rowContent = rowContent;
				m_propertiesGrid = propertiesGrid;
				if (m_expandButton != null)
				{
					m_expandButton.Checked += ExpandButton_CheckedChanged;
					m_expandButton.Unchecked += ExpandButton_CheckedChanged;
				}
			}

			/// <summary>
			/// A heading at row 0 with ChildCount 3 sets rows 1, 2 and 3 to 0 when unchecked and
			/// back to Auto when checked.
			/// </summary>
			private void ExpandButton_CheckedChanged(object sender, RoutedEventArgs e)
			{
				// A row below 0 means the heading is not placed, and nothing is changed.
				int rowID = GetParentRow();
				if (rowID >= 0)
				{
					// Two-state button; IsChecked is assumed to hold a value here.
					bool expanded = m_expandButton.IsChecked.Value;
					for (int i = 0; i < ChildCount; i++)
					{
						m_propertiesGrid.RowDefinitions[rowID + 1 + i].Height = expanded ? new GridLength() : new GridLength(0);
					}
				}
			}

			/// <summary>
			/// The heading's current row. SubBindingsHandler shifts elements, so the row is read
			/// live instead of being stored.
			/// </summary>
			internal int GetParentRow()
			{
				return Grid.GetRow(m_rowContent);
			}

			public void Dispose()
			{
				if (m_expandButton != null)
				{
					m_expandButton.Checked -= ExpandButton_CheckedChanged;
					m_expandButton.Unchecked -= ExpandButton_CheckedChanged;
				}
			}
		}

		/// <summary>
		/// Groups matching properties across the selected objects by display name, category and
		/// property type; ComponentProperties gets one pair for each object that shares the
		/// property.
		/// </summary>
		private class PropertyKey
		{
			public PropertyKey(string displayName, string category, Type propertyType)
			{
				DisplayName = displayName;
				Category = category;
				PropertyType = propertyType;
			}

			public string DisplayName;
			public string Category;
			public Type PropertyType;
			public readonly List<ComponentPropertyPair> ComponentProperties = new List<ComponentPropertyPair>();
		}

		/// <summary>
		/// Inserts a binder's child property rows directly below its row and rebuilds them when the
		/// parent value changes or its expand button toggles. Rows further down are shifted and the
		/// category's ChildCount is kept in step.
		/// </summary>
		private class SubBindingsHandler : IDisposable
		{
			private readonly BindingBehavior m_behavior;
			private readonly System.Windows.Controls.Primitives.ToggleButton m_button;
			private readonly UIElement m_rowContent;
			private readonly IDatabindingServiceSubBindings m_service;
			private readonly IDatabinder m_parentBinder;
			private readonly CategoryExpandbuttonHandler m_categoryHandler;
			/// <summary>
			/// The number of sub rows currently shown. They occupy the rows just after the parent
			/// row.
			/// </summary>
			private int m_existingRows;
			/// <summary>
			/// Set while a child's change refreshes the parent, so the resulting update does not
			/// tear down the child rows that caused it.
			/// </summary>
			private bool m_internalSet;
			/// <summary>
			/// ParentRefreshHandlers for the current child rows; they are disposed at the start of
			/// every rebuild.
			/// </summary>
			private readonly List<IDisposable> m_disposeList = new List<IDisposable>();
			/// <summary>
			/// Property nodes created for sub rows go into the behavior's lists through
			/// AddPropertyNode; only the parent-refresh hooks are tracked locally.
			/// </summary>
			public SubBindingsHandler(BindingBehavior behavior, System.Windows.Controls.Primitives.ToggleButton expandBotton, UIElement rowContent, IDatabindingServiceSubBindings service, IDatabinder parentBinder, CategoryExpandbuttonHandler categoryHandler)
			{
				m_behavior = behavior;
				m_button = expandBotton;
				m_rowContent = rowContent;
				m_service = service;
				m_parentBinder = parentBinder;
				m_parentBinder.ValueUpdated += ParentBinder_ValueUpdated;
				m_categoryHandler = categoryHandler;
				m_existingRows = 0;
				// The start state is set before the handlers are attached, so this assignment does
				// not trigger a rebuild.
				m_button.IsChecked = service.StartExpanded;
				m_button.Checked += Button_CheckedChanged;
				m_button.Unchecked += Button_CheckedChanged;

				// Builds the initial sub rows right away; BindingBehavior then reads the grown row
				// count before it places the next binding.
				ParentBinder_ValueUpdated();
			}
			private void Button_CheckedChanged(object sender, RoutedEventArgs e)
			{
				ParentBinder_ValueUpdated();
			}
			/// <summary>
			/// Rebuilds the sub rows of one parent. For example, a parent at row 4 with two sub
			/// rows (5 and 6) and three new sub bindings removes rows 5 and 6, adds three nodes at
			/// rows 5 to 7, and moves every element at row 7 or below down by 1.
			/// </summary>
			void ParentBinder_ValueUpdated(RefreshProperties refresh = RefreshProperties.None)
			{
				// Skips the rebuild during a refresh started by one of its own children.
				if (m_internalSet)
					return;
				// Old child hooks are released first, before their binders are disposed below.
				foreach (IDisposable d in m_disposeList)
					d.Dispose();
				m_disposeList.Clear();

				//calculate row
				int row = Grid.GetRow(m_rowContent);
				// A row below 0 means the parent row is not placed, and nothing is rebuilt.
				if (row >= 0)
				{
					int parentRow = m_categoryHandler.GetParentRow();

					//remove old rows
					for (int i = m_existingRows; i >= 1; i--)
					{
						// Removing from the highest index down keeps the lower indices valid while
						// the collection shrinks.
						m_behavior.Grid.m_propertiesGrid.RowDefinitions.RemoveAt(i + row);
						// Keeps the category's collapse range in step with the rows that actually
						// remain.
						m_categoryHandler.ChildCount--;
					}

					// Elements below the old sub rows; they are moved once the new number of rows
					// is known.
					List<UIElement> shiftElements = new List<UIElement>();

					// A snapshot, since elements are removed from Children inside the loop.
					List<UIElement> existingElements = new List<UIElement>(m_behavior.Grid.m_propertiesGrid.Children.Count);
					foreach (UIElement ui in m_behavior.Grid.m_propertiesGrid.Children)
						existingElements.Add(ui);

					foreach (UIElement existingElement in existingElements)
					{
						int erow = Grid.GetRow(existingElement);
						// Rows row+1 through row+m_existingRows hold the old sub rows; everything
						// in them is disposed and removed.
						if (erow > row && erow <= row + m_existingRows)//remove existing elements
						{
							if (existingElement is IDisposable)
							{
								(existingElement as IDisposable).Dispose();
								m_behavior.DisposeList.Remove(existingElement as IDisposable);
							}
							// Name grids carry their binding in Tag. Their binders are disposed
							// and dropped from both behavior lists, so later repaints skip them.
							IPropertyGridPropertyBinder binder = (existingElement as FrameworkElement)?.Tag as IPropertyGridPropertyBinder;
							if (binder != null)
							{
								binder.Databinder.Dispose();
								m_behavior.DisposeList.Remove(binder.Databinder);
								m_behavior.ActiveBindings.Remove(binder.Databinder);
							}
							// The element leaves the grid even if it held nothing to dispose.
							m_behavior.Grid.m_propertiesGrid.Children.Remove(existingElement);
						}
						else if (erow > row + m_existingRows)//collect all rows that has to be shift
							shiftElements.Add(existingElement);
					}

					//create the new elements
					int newHeight = 0;
					bool showExpandbutton = false;
					// Without support the button is hidden (space kept) and no rows are created,
					// but rows already removed stay removed.
					if(m_service.GetSubBindingsSupported)
					{
						// Requested before the expanded check, so it is fetched even when
						// collapsed.
						IEnumerable<IPropertyGridPropertyBinder> bindings = m_service.GetSubBindngs();
						// A collapsed button yields zero sub rows; the old ones have already been
						// removed above.
						if (m_button.IsChecked.GetValueOrDefault())
						{
							List<IPropertyGridPropertyBinder> bindingList = new List<IPropertyGridPropertyBinder>(bindings);
							// Uses the same order as the top-level bindings: category first, then
							// display name.
							bindingList.Sort(CompareProperties);
							foreach (IPropertyGridPropertyBinder b in bindingList)
							{
								newHeight++;
								Grid nameGrid;
								// AddPropertyNode appends a row definition and places the node at
								// row+newHeight, which fills the gap left by removing the old
								// rows.
								m_behavior.AddPropertyNode(row + newHeight, b, 3, m_categoryHandler, out nameGrid);
								// A plain value change in a child refreshes the parent binder.
								m_disposeList.Add(new ParentRefreshHandler(b.Databinder, this));
							}
						}
						// The button stays visible whenever sub bindings are supported, even if
						// collapsed or empty.
						showExpandbutton = true;
					}
					m_button.Visibility = showExpandbutton ? Visibility.Visible : Visibility.Hidden;

					//shift existing elements
					if (m_existingRows != newHeight)
					{
						// Shifting is skipped when the number of rows is unchanged, since the
						// later elements already sit right.
						foreach (UIElement existingElement in shiftElements)
						{
							int erow = Grid.GetRow(existingElement);
							// Moves each element by the row difference: +1 when two sub rows
							// become three, and -2 when two become none.
							Grid.SetRow(existingElement, erow + newHeight - m_existingRows);
						}
					}

					// Recorded so that the next rebuild knows how many rows to remove.
					m_existingRows = newHeight;
				}
			}
			/// <summary>
			/// Child rows stay in the grid; their binders and controls are released through the
			/// behavior's own DisposeList.
			/// </summary>
			public void Dispose()
			{
				m_parentBinder.ValueUpdated -= ParentBinder_ValueUpdated;
				m_button.Checked -= Button_CheckedChanged;
				m_button.Unchecked -= Button_CheckedChanged;
				foreach (IDisposable d in m_disposeList)
					d.Dispose();
				m_disposeList.Clear();
			}
			/// <summary>
			/// Links a child binder back to its parent, so editing a child value refreshes the
			/// parent display without rebuilding the children.
			/// </summary>
			private class ParentRefreshHandler : IDisposable
			{
				private readonly IDatabinder m_binder;
				private readonly SubBindingsHandler m_handler;

				public ParentRefreshHandler(IDatabinder binder, SubBindingsHandler handler)
				{
					m_binder = binder;
					m_handler = handler;
					m_binder.ValueUpdated += Binder_ValueUpdated;
				}
				public void Dispose()
				{
					m_binder.ValueUpdated -= Binder_ValueUpdated;
				}
				/// <summary>
				/// Only None triggers the parent refresh; Repaint and All are left to
				/// RefreshHandler.
				/// </summary>
				private void Binder_ValueUpdated(RefreshProperties refresh)
				{
					// m_internalSet makes any rebuild requested during this refresh return early.
					// It is reset afterwards, unless Refresh throws.
					if (refresh == RefreshProperties.None)
					{
						m_handler.m_internalSet = true;
						m_handler.m_parentBinder.Refresh();
						m_handler.m_internalSet = false;
					}
				}
			}
		}

		/// <summary>
		/// Yields the properties of one object as component and descriptor pairs. It runs lazily,
		/// so proxy handlers are added to disposeList only while the result is enumerated. Proxy
		/// properties are expanded recursively into their target's properties.
		/// </summary>
		private static IEnumerable<ComponentPropertyPair> GetProperties(object item, IFilter<PropertyDescriptor> propertiesFilter, Action refreshAllCallback, ICollection<IDisposable> disposeList)
		{
			// Goes through the registered TypeDescriptor provider for the instance, so custom
			// descriptors and attributes are included.
			ICustomTypeDescriptor descriptor = TypeDescriptor.GetProvider(item).GetTypeDescriptor(item.GetType(), item);
			// Without a filter, non-browsable properties are skipped. With a filter, only the
			// filter decides and IsBrowsable is ignored.
			foreach (PropertyDescriptor pd in descriptor.GetProperties())
			{
				// only inspect properties which are visible to the outside
				// or all if the propertiesFilter != null and the property is accepted
				if ((propertiesFilter != null || !pd.IsBrowsable) && (propertiesFilter == null || !propertiesFilter.Accept(pd)))
					continue;

				// The owner may differ from the item when the descriptor delegates properties to
				// another object.
				object owner = descriptor.GetPropertyOwner(pd);

				UIPropertyProxyAttribute proxyAttr = null;
				UIPropertyProxyFilterAttribute proxyFilterAttr = null;
				// When an attribute type appears more than once, the last one in the collection is
				// used.
				foreach (Attribute attr in pd.Attributes)
				{
					if (attr is UIPropertyProxyAttribute)
						proxyAttr = attr as UIPropertyProxyAttribute;
					if (attr is UIPropertyProxyFilterAttribute)
						proxyFilterAttr = attr as UIPropertyProxyFilterAttribute;
				}

				// A proxy property is not shown itself. Its value's properties are shown in its
				// place, wrapped with the attribute's prefix, suffix, category and read-only
				// setting.
				if (proxyAttr != null && proxyAttr.UseProxy) //do an recursive call to get the properties package
				{
					// A null proxy target contributes no rows at all.
					object proxyTargetObject = pd.GetValue(owner);
					if (proxyTargetObject == null)
						continue;

					//check for filter from the details
					IFilter<PropertyDescriptor> filter = propertiesFilter;

					// A filter type from the attribute is created with its parameterless
					// constructor; a type that is not an IFilter of PropertyDescriptor is ignored.
					if (proxyFilterAttr != null && proxyFilterAttr.FilterType != null)
					{
						IFilter<PropertyDescriptor> f = System.Activator.CreateInstance(proxyFilterAttr.FilterType) as IFilter<PropertyDescriptor>;
						if (f != null)
						{
							// Both filters must accept the property when a caller filter is also
							// present.
							if (filter != null)
								filter = new FilterMulti<PropertyDescriptor>(FilterMultiAccept.All, filter, f);
							else
								filter = f;
						}
					}

					//add a simple event handler to allow refrsh all functionality when INotifyPropertyChange is implemented or a changed, added or removed event.
					if ((owner is INotifyPropertyChanged || owner is IChange) && refreshAllCallback != null)
						disposeList.Add(new RefreshAllByUIProxyPropertyHandler(owner, pd.Name, refreshAllCallback));

					// Nested proxies recurse in the same way, each level passing down its combined
					// filter.
					foreach (ComponentPropertyPair pp in GetProperties(proxyTargetObject, filter, refreshAllCallback, disposeList))
					{
						// The outer property's attributes are passed on to the wrapper together
						// with the proxy attribute's settings.
						yield return new ComponentPropertyPair(pp.Component, new ProxyPropertyDescriptor(pp.Property, pp.Component, proxyAttr.Präfix, proxyAttr.Suffix, proxyAttr.Category, proxyAttr.ReadOnly, pd.Attributes));
					}
				}
				else
				{
					// The owner is paired with the descriptor, so the binder reads and writes the
					// actual owner.
					yield return new ComponentPropertyPair(owner, pd);
				}
			}
		}


		/// <summary>
		/// Creates a simple list of IPropertyGridBinder by reflection.
		/// </summary>
		public static ICollection<IPropertyGridPropertyBinder> CreateBindingsByReflection(IEnumerable selectedObjects, ICollection<IDisposable> disposeList, IFilter<PropertyDescriptor> propertiesFilter=null, Action refreshAllCallback = null)
		{
			//add properties
			var lastObjBindings = new List<IPropertyGridPropertyBinder>();
			// A null selection returns an empty list.
			if (selectedObjects != null)
			{
				// Holds the properties that are common so far. The first non-null object seeds it,
				// and every later object narrows it.
				List<PropertyKey> propertyKeys = new List<PropertyKey>();
				bool first = true;
				foreach (object item in selectedObjects)
				{
					// Null entries are skipped and do not narrow the set of common properties.
					if (item == null)
						continue;

					// Enumerating this sequence may add proxy refresh handlers to disposeList.
					IEnumerable<ComponentPropertyPair> properties = GetProperties(item, propertiesFilter, refreshAllCallback, disposeList);
					// The first non-null object, not the first entry, seeds the keys.
					if (first)
					{
						//for the first object do initital generation of property grid
						foreach (ComponentPropertyPair propertypair in properties)
						{
							// Properties are matched by display name, category and type, not by
							// property name. Renamed or proxied properties can therefore line up
							// across different classes.
							PropertyKey key = new PropertyKey(propertypair.Property.DisplayName, propertypair.Property.Category, propertypair.Property.PropertyType);
							key.ComponentProperties.Add(propertypair);
							propertyKeys.Add(key);
						}
						first = false;
					}
					else
					{
						//search for the matching key (for selectedobjects)
						var keysForItems = propertyKeys;
						// Only keys matched by this object are kept. Two objects where only
						// "Speed" matches leave a single key holding two pairs.
						propertyKeys = new List<PropertyKey>();
						foreach (ComponentPropertyPair pp in properties)
						{
							// The first matching key wins for each property.
							foreach (PropertyKey key in keysForItems)
							{
								if (key.DisplayName == pp.Property.DisplayName && key.Category == pp.Property.Category && key.PropertyType == pp.Property.PropertyType)//start checking to find matching properties
								{
									key.ComponentProperties.Add(pp);
									propertyKeys.Add(key);
									break;
								}
							}
						}
					}
				}

				// After the scan, each remaining key holds one pair per non-null selected object.
				foreach (var key in propertyKeys)
				{
					// One pair means a single object; its binder works on that one component with
					// its own description and unit.
					if (key.ComponentProperties.Count == 1)
					{
						// AddTo registers the new databinder for disposal as it passes it on.
						lastObjBindings.Add(PropertyGridPropertyBinder.Create(key.DisplayName, key.Category, key.ComponentProperties[0].Property.Description, PropertyDescriptionHelper.GetUnitName(key.ComponentProperties[0].Property,key.ComponentProperties[0].Component), disposeList.AddTo(Databinder.FromProperty(key.ComponentProperties[0].Component, key.ComponentProperties[0].Property))));
					}
					else
					{
						//Generate common category, displayname and description
						string description = string.Empty;
						string unitName = string.Empty;
						// Description and unit survive only when every object agrees. For example,
						// "Speed" with units "rpm" and "1/min" keeps the description and drops the
						// unit.
						for (int j = 0; j < key.ComponentProperties.Count; j++)
						{
							ComponentPropertyPair current = key.ComponentProperties[j];
							if (j == 0)
							{
								description = current.Property.Description;
								unitName = PropertyDescriptionHelper.GetUnitName(current.Property, current.Component);
							}
							else
							{
								// Once cleared, a text stays cleared, since an empty string never
								// equals a later non-empty one.
								if (description != current.Property.Description)
									description = string.Empty;

								// The unit is read from each component, since it may depend on the
								// instance.
								if (unitName != PropertyDescriptionHelper.GetUnitName(current.Property, current.Component))
									unitName = string.Empty;
							}
							//stop searching for common part
							if (string.IsNullOrEmpty(description) && string.IsNullOrEmpty(unitName))
								break;
						}

						// One binder spans all components of the key.
						lastObjBindings.Add(PropertyGridPropertyBinder.Create(key.DisplayName, key.Category, description, unitName, disposeList.AddTo(Databinder.FromProperties(key.ComponentProperties))));
					}
				}


				//sort the bindings
				lastObjBindings.Sort(CompareProperties);
			}
			// Sorted by CompareProperties; BindingBehavior relies on this grouping to give each
			// category one heading.
			return lastObjBindings;
		}




		/// <summary>
		/// Compares the categories with sorting suffix (e.g. A_xxx or B_)
		/// </summary>
		public static int CompareProperties(IPropertyGridPropertyBinder x, IPropertyGridPropertyBinder y)
		{
			//first osrt by categories
			int result = SortSuffixHelper.CompareTextWithSuffix(x.Category, y.Category);
			// Categories decide first; display names only order properties within a category.
			if (result != 0)
				return result;
			//sort by displayname
			return SortSuffixHelper.CompareTextWithSuffix(x.DisplayName, y.DisplayName);
		}
	}
}
