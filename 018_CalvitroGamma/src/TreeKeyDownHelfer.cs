/*
 * Handles key presses in the data explorer tree. Delete removes the selected marker, limit, trace,
 * dataset or unsaved document. F11 and F12 move the multi-selected items up or down. The arrow
 * keys step the selection between sibling dataset nodes and update the drawing panel and the
 * property grid to match. Every path reads the current selection from the sender, which is cast to
 * a TreeView.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Calvitro.CommandStacking;
using Calvitro.Gui.Wpf.Controls;

namespace Calvitro.Gamma
{
	static class TreeKeyDownHelfer
	{
		/// <summary>
		/// Direction for the arrow-key navigation; it is a separate type from the UpDownEnum.UpDown
		/// that MoveItems takes.
		/// </summary>
		private enum UpDown 
		{
			Up,
			Down
		}

		public static void Do(
			object sender, 
			MeinZeichenPanel meinPanel, 
			KeyEventArgs e,
			TreeView datenExplorer,
			TreeViewHandler treeviewHandler,
			Gui.Wpf.Controls.PropertyGrid propertyGrid)
		{
			switch (e.Key)
			{
				case Key.Delete:
					Delete(sender, meinPanel, e, datenExplorer, treeviewHandler);
					break;
				case Key.F11:
					MoveItems.Verschieben(UpDownEnum.UpDown.Up, treeviewHandler.MultiSelectTree);
					break;
				case Key.F12:
					MoveItems.Verschieben(UpDownEnum.UpDown.Down, treeviewHandler.MultiSelectTree);
					break;
				case Key.Up:
					TreeUpDown(sender, propertyGrid, meinPanel, UpDown.Up);
					break;
				case Key.Down:
					TreeUpDown(sender, propertyGrid, meinPanel, UpDown.Down);
					break;
				default:
					break;
			}

			// Pfeiltasten gelten als behandelt.
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				// Marking the arrow keys handled keeps the TreeView's built-in navigation from
				// moving the selection again after TreeUpDown has already chosen the next item.
				e.Handled = true;
			}
		}

		private static TreeViewItem ItemAusSender(object sender)
		{
			TreeViewItem item = new TreeViewItem();
			var tree = sender as TreeView;

			// Gives null when nothing is selected or the selected item is not a TreeViewItem
			// container.
			item = tree.SelectedItem as TreeViewItem;
			return item;
		}

		/// <summary>
		/// Moves the selection one sibling up or down and shows the new node. A dataset is drawn in
		/// the panel and bound to the property grid, and any other node clears the grid. Nothing
		/// changes when no neighbour is found.
		/// </summary>
		private static void TreeUpDown(object sender, Gui.Wpf.Controls.PropertyGrid propertyGrid, MeinZeichenPanel meinPanel, UpDown upDown)
		{
			TreeViewItem itemAngeklickt = ItemAusSender(sender);

			TreeViewItem item = null; 

			item = HoleNächstesTreeViewItem(itemAngeklickt, upDown);

			if (item == null)
			{
				return;
			}

			// Aktualisiere Zeichenfläche; aktuell angeklickt wird in der Zeichenfläche gezeigt.
			if (item.Tag is Datensatz)
			{
				meinPanel.DatensatzZeichnen = item.Tag as Datensatz;
			}

			// Aktualisiere PropertyGrid
			if (item.Tag is Datensatz)

			{
				PropertyGridBinder.SetSelectedObject(propertyGrid, item.Tag, null, null, null);
			}
			else
			{
				PropertyGridBinder.SetSelectedObject(propertyGrid, null, null, null, null);
			}
		}

		private static TreeViewItem HoleNächstesTreeViewItem(TreeViewItem itemAngeklickt, UpDown upDown)
		{
			// Only dataset nodes navigate; for any other selection the arrow key changes nothing.
			if(itemAngeklickt == null || !(itemAngeklickt.Tag is Datensatz))
			{
				return null;
			}

			TreeViewItem item = null;

			if (itemAngeklickt != null)
			{
				var ifItemAngeklickt = itemAngeklickt.Parent as TreeViewItem;

				if (ifItemAngeklickt != null)
				{
					// The index is the position among the parent's children, so navigation never
					// leaves the current parent node.
					var indexAngeklickt = ifItemAngeklickt.ItemContainerGenerator.IndexFromContainer(itemAngeklickt);

					// At index 0 the Up case finds no item, and null is returned.
					if (indexAngeklickt > 0)
					{
						if (upDown == UpDown.Up)
						{
							item = ifItemAngeklickt.ItemContainerGenerator.ContainerFromIndex(indexAngeklickt - 1) as TreeViewItem;

						}

						if (upDown == UpDown.Down)
						{
							item = ifItemAngeklickt.ItemContainerGenerator.ContainerFromIndex(indexAngeklickt + 1) as TreeViewItem;
						}
					}

					// Ist der oberste Datensatz markiert, bei "Down" zum nächsten Datensatz springen.
					if (item == null && upDown == UpDown.Down)
					{
						// This is the fallback for the first child: with index 0 and Down, the
						// item at index 1 is taken, for example moving from the first dataset to
						// the second.
						item = ifItemAngeklickt.ItemContainerGenerator.ContainerFromIndex(indexAngeklickt + 1) as TreeViewItem;
					}
				}
			}

			if (item != null)
			{
				// Selecting the found item makes it the tree's SelectedItem, so the next arrow
				// press starts from it.
				item.IsSelected = true;
			}

			return item;
		}

		/// <summary>
		/// TreePreviewKeyDownEvent
		/// Wird analog zu den ContextMenus behandelt.
		/// </summary>
		public static void Delete(
			object sender, 
			MeinZeichenPanel meinPanel, 
			KeyEventArgs e, 
			TreeView datenExplorer,
			TreeViewHandler treeviewHandler)
		{
			// Taste schon beachtet
			e.Handled = true;

			var itemSelected = ItemAusSender(sender);

			// The key stays consumed even here, because Handled was set before any check.
			if (itemSelected == null)
			{
				return;
			}

			// "Markers" and "Limits" sind Strings und müssen davon abgefangen werden.
			if (itemSelected.Tag is string)
			{
				// The "Markers" and "Limits" group nodes carry plain strings as their Tag and are
				// left in place.
				if ((itemSelected.Tag as string == "Markers") || (itemSelected.Tag as string == "Limits"))
				{
					return;
				}
			}

			if (itemSelected.Tag is Marker)
			{
				ContextMenuHelfer.MarkerLöschen(itemSelected.Tag as Marker);
			}

			if (itemSelected.Tag is Limit)
			{
				ContextMenuHelfer.LimitLöschen(itemSelected.Tag as Limit);
			}


			if (itemSelected.Tag is Trace)
			{
				// After the trace is removed, the dataset node's header icon is redrawn using the
				// chapter node lookup.
				ContextMenuHelfer.TraceLöschen(itemSelected.Tag as Trace);

				// TreeViewItem Icon aktualisieren
				DatensatzItemHeaderIconNeuZeichnen.Do(itemSelected.Tag as Trace, datenExplorer, treeviewHandler.ChapterNodeDict);
			}

			if (itemSelected.Tag is Datensatz)
			{
				ContextMenuHelfer.DatensatzLöschen(itemSelected.Tag as Datensatz);

				foreach (var dokument in Controller.Instance.Dokumente)
				{
					// Besides the helper call, every dataset flagged IsMultiselected is removed
					// from every open document. The loop runs backwards so that RemoveAt does not
					// shift entries not yet visited.
					for (int i = dokument.AnzahlDatensätze - 1; i >= 0; i--)
					{
						if (dokument.Datensätze[i].IsMultiselected)
						{
							dokument.Datensätze.RemoveAt(i);
						}
					}
				}
			}

			// Ein noch nicht gespeichertes Dokument wird komplett gelöscht.
			if (itemSelected.Tag is Dokument)
			{
				Dokument dokument = itemSelected.Tag as Dokument;

				// A document that must stay open (the save question was cancelled) is not removed.
				if (Controller.Instance.DokumentBereitsgespeichert(dokument)) { return; }

				// The document is taken off the drawing panel before it leaves the controller's
				// document list.
				DokumentAusZeichenPanelLöschen.Do(dokument, meinPanel);

				// The flag is raised only around DokumentsRemove and cleared right after it.
				Controller.Instance.UngespeichertLöschenMarkierenEventSperren = true;
				Controller.Instance.DokumentsRemove(dokument, false);
				Controller.Instance.UngespeichertLöschenMarkierenEventSperren = false;

				// Finally, any unsaved marking held for this document is cleared.
				Controller.Instance.DokumentUngespeichertMarkierenAufheben(dokument);
			}
		}
	}
}
