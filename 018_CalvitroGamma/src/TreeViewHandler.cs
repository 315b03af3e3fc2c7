/*
 * Mirrors the document model in a WPF TreeView: documents at the root, then data sets, then
 * traces, and under each trace a Markers folder and a Limits folder holding marker and limit
 * nodes. m_chapterNodeDict maps every model object, and each trace's Markers and Limits lists, to
 * its TreeViewItem. The drag-and-drop manager, the multi-select helper and the context menus share
 * this dictionary. A change to the controller's document list starts a cascade: each AfterChanged
 * handler builds or removes its own node, subscribes or unsubscribes the child list, then calls
 * the child handler directly with the whole child list. Nodes are inserted at positions that
 * follow the order of the model lists.
 */
using Calvitro.Collections;
using Calvitro.Gui.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZendazaControls;
using Mesprove;
using Calvitro.Gamma.Drawings;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Treeview des Dokuments assoziiert
    /// </summary>
    internal class TreeViewHandler
    {
        readonly TreeView m_treeView;
        /// <summary>
        /// Keys are Dokument, Datensatz, Trace, Marker and Limit objects, plus each trace's Markers
        /// and Limits collections, which stand for the folder nodes. Every Add handler below throws
        /// if its key is already present.
        /// </summary>
        readonly Dictionary<object, TreeViewItem> m_chapterNodeDict = new Dictionary<object, TreeViewItem>();
        private ThemeDark m_systemFarben;
        private MultiSelectTree m_multiSelectTree;
        private DragAndDropManagerTree m_DADmanager;
        private ContextMenüs m_contextMenüs;
        private MeinZeichenPanel m_zeichenPanel;

        /// <summary>
        /// Subscribes to the controller's document list first. The three helpers then receive the
        /// same dictionary instance, so the entries added here are visible to them at once. Drops
        /// and clicks on the tree's empty area go to the drag manager.
        /// </summary>
        public TreeViewHandler(TreeView treeView, ThemeDark systemFarben, MeinZeichenPanel zeichenPanel)
        {
            m_systemFarben = systemFarben;
            m_treeView = treeView;
            m_zeichenPanel = zeichenPanel;
            Controller.Instance.Dokumente.AfterChanged += Dokumente_AfterChanged;
            m_multiSelectTree = new MultiSelectTree(m_chapterNodeDict);
            m_DADmanager = new DragAndDropManagerTree(m_treeView, m_chapterNodeDict,m_systemFarben, m_multiSelectTree);
            m_contextMenüs = new ContextMenüs(m_systemFarben, m_chapterNodeDict, m_treeView,m_zeichenPanel);
            m_contextMenüs.LimitHinzugefügt += M_contextmenüs_LimitHinzugefügt;
            m_contextMenüs.MarkerHinzugefügt += M_contextmenüs_MarkerHinzugefügt;
            treeView.AllowDrop = true;
            treeView.Drop += m_DADmanager.TreeView_Drop;
            treeView.MouseLeftButtonDown += m_DADmanager.TreeView_MouseLeftButtonDown;
        }

        /// <summary>
        /// Runs after a marker is added from a context menu. It opens the trace's Markers folder,
        /// redraws the trace's data set and selects the new marker. The new marker is taken to be
        /// the last item in trace.Markers, and its node must already be in the dictionary, meaning
        /// Markers_AfterChanged has handled the addition. Otherwise the indexer on the last line
        /// throws.
        /// </summary>
        private void M_contextmenüs_MarkerHinzugefügt(Trace obj)
        {
            var trace = obj;
            TreeViewItem markerItem = new TreeViewItem();
            // TryGetValue replaces the freshly created item with null when the Markers list has no
            // folder node.
            m_chapterNodeDict.TryGetValue(trace.Markers, out markerItem);
            markerItem.IsExpanded = true;
            // The Expanded handler is called directly so the folder switches to its open icon.
            // That handler leaves the icon unchanged while the folder is empty.
            NodeMarkers_ExpandedMarkers(markerItem, null);
            m_zeichenPanel.DatensatzZeichnen = trace.GetDatensatz();
            m_chapterNodeDict[trace.Markers[trace.Markers.Count - 1]].IsSelected = true;
        }

        /// <summary>
        /// The limit counterpart of the marker handler: it opens the Limits folder, redraws and
        /// selects the last limit in trace.Limits. OTDR traces return at once, so nothing in the
        /// tree changes for them.
        /// </summary>
        private void M_contextmenüs_LimitHinzugefügt(Trace obj)
        {
            var trace = obj;
            if(trace is TraceOTDR)
            {
                return;
            }
            TreeViewItem limitItem = new TreeViewItem();
            m_chapterNodeDict.TryGetValue(trace.Limits, out limitItem);
            limitItem.IsExpanded = true;
            NodeLimits_ExpandedLimits(limitItem, null);
            m_zeichenPanel.DatensatzZeichnen = trace.GetDatensatz();
            m_chapterNodeDict[trace.Limits[trace.Limits.Count - 1]].IsSelected = true;
        }

        /// <summary>
        /// Returns the same dictionary instance that this handler keeps up to date, not a copy.
        /// </summary>
        public Dictionary<object, TreeViewItem> ChapterNodeDict => m_chapterNodeDict;

        public MultiSelectTree MultiSelectTree => m_multiSelectTree;

        /// <summary>
        /// Den Baum abarbeiten, um das Abbilden im Dictionary zu realisieren
        /// </summary>
        /// <param name="tagObject"></param>
        public void NodeAuswählen(object tagObject)
        {
            if (!m_chapterNodeDict.ContainsKey(tagObject))
            {
                foreach (var item in m_treeView.Items)
                {
                    NodeFindenUndInsDictionaryPacken(tagObject, item as TreeViewItem);
                }
            }
            if (m_chapterNodeDict.ContainsKey(tagObject))
            {
                TreeViewItem item = m_chapterNodeDict[tagObject];
                item.IsSelected = true;
                TreeViewItem parent = item.Parent as TreeViewItem;
                // Expands up to three ancestor levels (data set, trace, then a folder such as
                // Markers or Limits). A shallower node, such as a document or data set, has fewer
                // TreeViewItem ancestors, and the missing levels are skipped.
                if (parent != null) parent.IsExpanded = true;
                TreeViewItem parentParent = parent?.Parent as TreeViewItem;
                if (parentParent != null) parentParent.IsExpanded = true;
                TreeViewItem parentParentParent = parentParent?.Parent as TreeViewItem;
                if (parentParentParent != null) parentParentParent.IsExpanded = true;
            }
        }

        /// <summary>
        /// Depth-first search under root for a child whose Tag is the same object. The comparison
        /// uses == on object-typed operands, so it is reference equality. Every child in Items is
        /// cast to TreeViewItem and then dereferenced.
        /// </summary>
        private void NodeFindenUndInsDictionaryPacken(object tagObject, TreeViewItem root)
        {
            foreach (var item in root.Items)
            {
                TreeViewItem i = item as TreeViewItem;
                if (tagObject == i.Tag)
                {
                    m_chapterNodeDict.Add(tagObject, i);
                    return;
                }
                NodeFindenUndInsDictionaryPacken(tagObject, i);
            }
        }

        #region Erstellen

        #region Dokumente

        /// <summary>
        /// Handles additions and removals in the controller's document list. For Add, it builds the
        /// root node, wires events, inserts the node in list order and then builds the node's data
        /// sets. For Remove, it removes the children first and then the node itself.
        /// </summary>
        private void Dokumente_AfterChanged(IEnumerableWithEvents<Dokument> sender, IEnumerable<Dokument> items, ListChange action)
        {
            ItemCollection rootNode = m_treeView.Items;
            foreach (Dokument itemDokument in items)
            {
                if (action == ListChange.Add)
                {
                    // The header is an editable name control bound to the document's Name through
                    // its command stack. DokumentNichtGespeichert is passed so the header can
                    // reflect the unsaved state.
                    var textBoxMaker = new TreeViewItemEditNameControl(itemDokument.FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemDokument)), Zendaza.Icons.ResourcesCached.Document, null, 20, itemDokument.DokumentNichtGespeichert);
                    TreeViewItem dokumentNode = new TreeViewItem
                    {
                        Header = textBoxMaker,
                        Tag = itemDokument
                    };
                    dokumentNode.ContextMenu = new ContextMenu();
                    // CreateMenu receives a factory, so the document's menu items come from
                    // m_contextMenüs.CreateDokumentMenuItems instead of a fixed list built here.
                    dokumentNode.ContextMenu.CreateMenu(dokumentNode, () => m_contextMenüs.CreateDokumentMenuItems(itemDokument));
                    dokumentNode.Tag = itemDokument;
                    // A document change rebuilds the header in ItemDokument_Changed, which
                    // refreshes the name and the unsaved flag.
                    itemDokument.Changed += ItemDokument_Changed;
                    DragAndDropZuweisen(dokumentNode);
                    // Finds the position after the last existing root node whose document comes no
                    // later in the model list. Example: the model is [A, B, C], the tree shows [A,
                    // C] and B (index 1) is added. A has index 0, so insertIndex becomes 1. C has
                    // index 2, which is greater than 1, so the loop stops. B is inserted at 1,
                    // giving [A, B, C].
                    int insertIndex = 0;
                    int documentIndex = sender.IndexOf(c => c == itemDokument);
                    for (int i = 0; i < rootNode.Count; i++)
                    {
                        var otherDocumentItem = ((TreeViewItem)rootNode[i]).Tag as Dokument;
                        var index = sender.IndexOf(c => c == otherDocumentItem);
                        if (index > documentIndex) break;
                        insertIndex = i + 1;
                    }
                    rootNode.Insert(insertIndex, dokumentNode);
                    // The document's entry must exist before its data sets are built.
                    // GetParentnodeCollection looks the document up, and without the entry the
                    // data sets would land at the root.
                    m_chapterNodeDict.Add(itemDokument, dokumentNode);
                    itemDokument.Datensätze.AfterChanged += Datensätze_AfterChanged;
                    dokumentNode.IsExpanded = true;
                    // Passing the whole Datensätze list as the changed items creates nodes for
                    // data sets that already exist in the document.
                    Datensätze_AfterChanged(itemDokument.Datensätze, itemDokument.Datensätze, action);
                }

                if (action == ListChange.Remove)
                {
                    // The removal clears the unsaved marking, unsubscribes and removes all data
                    // set nodes. The document node is looked up and removed only after that, so
                    // its children can still find their parent collection.
                    Controller.Instance.DokumentUngespeichertMarkierenAufheben(itemDokument);
                    itemDokument.Datensätze.AfterChanged -= Datensätze_AfterChanged;
                    Datensätze_AfterChanged(itemDokument.Datensätze, itemDokument.Datensätze, action);
                    TreeViewItem node = m_chapterNodeDict[itemDokument];
                    rootNode.Remove(node);
                    m_chapterNodeDict.Remove(itemDokument);
                }
            }
        }

        /// <summary>
        /// Scans the dictionary for the document that raised Changed and replaces that node's
        /// header with a new name control, which picks up the current Name and unsaved flag. Only
        /// the first match is handled.
        /// </summary>
        private void ItemDokument_Changed(object sender)
        {
            foreach (var item in m_chapterNodeDict)
            {
                if (item.Key == sender as Dokument)
                {
                    var node = ChangeHelper.GetNode(m_chapterNodeDict, item);
                    var svgicon = Zendaza.Icons.ResourcesCached.Document;
                    node.Header = new TreeViewItemEditNameControl((sender as Dokument).FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(sender as Dokument)), svgicon, null, 20, (sender as Dokument).DokumentNichtGespeichert);
                    return;
                }
            }
        }
        #endregion Dokumente

        #region Datensätze

        /// <summary>
        /// Handles additions and removals in a document's data set list. It creates or removes the
        /// data set nodes under the document node, together with all their traces.
        /// </summary>
        private void Datensätze_AfterChanged(IEnumerableWithEvents<Datensatz> sender, IEnumerable<Datensatz> items, ListChange action)
        {
            // When plot-name shortening is on, MinPlotNamenLänge is recomputed once from the first
            // changed item's document; the loop breaks after that item. An empty items list leaves
            // the setting unchanged.
            if(Properties.Settings.Default.PlotnamenKürzen)
            {
                foreach (var item in items)
                {
                    Properties.Settings.Default.MinPlotNamenLänge = KleinsteGemeinsameZeichenLängeInNamenFinden.InDatensatz(item.GetDokument());
                    break;
                }
            }
            foreach (Datensatz itemDatensatz in items)
            {
                // The document is marked unsaved for Add and for Remove alike.
                Controller.Instance.DokumentAlsUngespeichertMarkieren(itemDatensatz);
                // This placeholder only ensures firstTrace is never null. A data set without
                // traces is judged by the placeholder's IsVorlage.
                Trace firstTrace = new Trace(itemDatensatz); ;
                if (itemDatensatz.Traces.Count > 0)
                {
                    firstTrace = itemDatensatz.Traces[0];
                }
                ItemCollection parentnodeCollection = GetParentnodeCollection(itemDatensatz.GetDokument());

                if (action == ListChange.Add)
                {
                    object textBox = new object();
                    textBox = new TreeViewItemEditNameControl(itemDatensatz.FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemDatensatz.GetDokument())), itemDatensatz);
                    // Template (Vorlage) data sets get the Vorlagen icon, the first trace and the
                    // configured data set icon size instead of the default header.
                    if (firstTrace.IsVorlage)
                    {
                        textBox = new TreeViewItemEditNameControl(itemDatensatz.FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemDatensatz.GetDokument())), Zendaza.Icons.ResourcesCached.Vorlagen, firstTrace, Properties.Settings.Default.DatensatzIconGröße, false);
                    }

                    TreeViewItem datensatzNode = new TreeViewItem
                    {
                        Header = textBox,
                        Tag = itemDatensatz
                    };
                    datensatzNode.PreviewMouseLeftButtonUp += Node_PreviewMouseLeftButtonUp;
                    datensatzNode.ContextMenu = new ContextMenu();
                    if (firstTrace.IsVorlage)
                    {
                        datensatzNode.ContextMenu.CreateMenu(datensatzNode, () => m_contextMenüs.CreateDatensätzeVorlagenMenuItems(itemDatensatz));
                    }
                    else
                    {
                        datensatzNode.ContextMenu.CreateMenu(datensatzNode, () => m_contextMenüs.CreateDatensätzeMenuItems(itemDatensatz));
                    }
                    datensatzNode.Tag = itemDatensatz;
                    // The background reflects whether the data set is currently part of the
                    // multi-selection.
                    if (itemDatensatz.IsMultiselected)
                    {
                        datensatzNode.Background = m_systemFarben.TreeViewItemBackroundMarkiert.ColorBrushErzeugen();
                    }
                    else
                    {
                        datensatzNode.Background = m_systemFarben.TreeViewItemBackround.ColorBrushErzeugen();
                    }
                    // On a rename, ItemDatensatz_NameChanged re-runs name shortening for the whole
                    // document.
                    itemDatensatz.NameChanged += ItemDatensatz_NameChanged;

                    DragAndDropZuweisen(datensatzNode);
                    // The same ordering scheme as for documents, but applied inside the document
                    // node. Each existing child's data set index in sender is compared with the
                    // new data set's index.
                    int insertIndex = 0;
                    int datensatzIndex = sender.IndexOf((c) => c == itemDatensatz);
                    for (int i = 0; i < parentnodeCollection.Count; i++)
                    {
                        var otherDatensatzItem = ((TreeViewItem)parentnodeCollection[i]).Tag as Datensatz;
                        var index = sender.IndexOf((c) => c == otherDatensatzItem);
                        if (index > datensatzIndex) break;
                        insertIndex = i + 1;
                    }
                    parentnodeCollection.Insert(insertIndex, datensatzNode);
                    m_chapterNodeDict.Add(itemDatensatz, datensatzNode);
                    // Subscribing first and then passing the full Traces list builds the traces
                    // that already exist in the data set.
                    itemDatensatz.Traces.AfterChanged += Traces_AfterChanged;
                    Traces_AfterChanged(itemDatensatz.Traces, itemDatensatz.Traces, action);
                }

                if (action == ListChange.Remove)
                {
                    // Unsubscribes, then removes all trace nodes while the data set's entry still
                    // exists, and only then removes the data set node and its entry.
                    itemDatensatz.Traces.AfterChanged -= Traces_AfterChanged;
                    Traces_AfterChanged(itemDatensatz.Traces, itemDatensatz.Traces, action);
                    TreeViewItem node = m_chapterNodeDict[itemDatensatz];
                    parentnodeCollection.Remove(node);
                    m_chapterNodeDict.Remove(itemDatensatz);
                }
            }
        }

        /// <summary>
        /// Inverts PlotnamenKürzen before ContextMenuHelfer.NamenKürzen runs on the data set's
        /// document, so that call sees the flipped value. Each rename flips the setting once.
        /// </summary>
        private void ItemDatensatz_NameChanged(object sender, string newName, string oldName)
        {
            Properties.Settings.Default.PlotnamenKürzen = !Properties.Settings.Default.PlotnamenKürzen;
            ContextMenuHelfer.NamenKürzen((sender as Datensatz).GetDokument());
        }

        #endregion Datensätze

        #region Traces

        /// <summary>
        /// Handles additions and removals in a data set's trace list. Each trace node gets a
        /// Markers folder as its first child and, unless the trace is in Fdr mode, a Limits folder
        /// as its second child. Marker and limit nodes are then built inside these folders.
        /// </summary>
        private void Traces_AfterChanged(IEnumerableWithEvents<Trace> sender, IEnumerable<Trace> items, ListChange action)
        {
            // Like the data set handler, but the length is computed with InTrace from the first
            // changed trace's document.
            if (Properties.Settings.Default.PlotnamenKürzen)
            {
                foreach (var item in items)
                {
                    var dokument = item.GetDokument();
                    Properties.Settings.Default.MinPlotNamenLänge = KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(dokument);
                    break;
                }
            }
            foreach (Trace itemTrace in items)
            {
                Controller.Instance.DokumentAlsUngespeichertMarkieren(itemTrace);
                ItemCollection parentnodeCollection = GetParentnodeCollection(itemTrace.GetDatensatz());

                if (action == ListChange.Add)
                {
                    object textBox = new object();
                    // The template header is bound to the data set's Name, not the trace's, and
                    // shows the Vorlagen icon with the trace icon size.
                    if (itemTrace.IsVorlage)
                    {
                        textBox = new TreeViewItemEditNameControl(itemTrace.GetDatensatz().FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemTrace.GetDokument())), Zendaza.Icons.ResourcesCached.Vorlagen, itemTrace, Properties.Settings.Default.TraceIconGröße, false);
                    }
                    else
                    {
                        textBox = new TreeViewItemEditNameControl(itemTrace.FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemTrace.GetDokument())), itemTrace);
                    }

                    TreeViewItem traceNode = new TreeViewItem
                    {
                        Header = textBox,
                        Tag = itemTrace
                    };
                    traceNode.ContextMenu = new ContextMenu();
                    if (itemTrace.IsVorlage)
                    {
                        traceNode.ContextMenu.CreateMenu(traceNode, () => m_contextMenüs.CreateTraceVorlageMenuItems(itemTrace));
                    }
                    else
                    {
                        traceNode.ContextMenu.CreateMenu(traceNode, () => m_contextMenüs.CreateTraceMenuItems(itemTrace));
                    }
                    // Template and measurement-mode changes go to ChangeHelper, which receives the
                    // dictionary and the tree.
                    itemTrace.TraceIsVorlageChanged += ItemTraceIsVorlage_Changed;
                    itemTrace.TraceMeasurementModeChanged += ItemTrace_TraceMeasurementModeChanged;
                    traceNode.Tag = itemTrace;
                    DragAndDropZuweisen(traceNode);
                    // The traces are ordered within the data set node using the same index
                    // comparison as for documents and data sets.
                    int insertIndex = 0;
                    int traceIndex = sender.IndexOf((c) => c == itemTrace);
                    for (int i = 0; i < parentnodeCollection.Count; i++)
                    {
                        var otherTraceItem = ((TreeViewItem)parentnodeCollection[i]).Tag as Trace;
                        var index = sender.IndexOf((c) => c == otherTraceItem);
                        if (index > traceIndex) break;
                        insertIndex = i + 1;
                    }
                    parentnodeCollection.Insert(insertIndex, traceNode);
                    m_chapterNodeDict.Add(itemTrace, traceNode);

                    // The Markers folder is keyed by the trace's Markers list, so the same list
                    // never gets a second folder node.
                    if (!m_chapterNodeDict.ContainsKey(itemTrace.Markers))
                    {
                        // The new trace node is still empty here, so this folder becomes Items[0]
                        // of the trace node. Markers_AfterChanged relies on that index when it
                        // sorts.
                        TreeViewItem markerNode = ZendazaControls.WpfTreeHelper.SVGItemErzeugen(null, "Markers".Translate(), Zendaza.Icons.ResourcesCached.FolderMarkerClose);
                        markerNode.ContextMenu = new ContextMenu();
                        if (itemTrace is TraceOTDR)
                        {
                            TraceOTDR otdrTrace = itemTrace as TraceOTDR;
                            markerNode.ContextMenu.CreateMenu(markerNode, () => m_contextMenüs.CreateOTDRMarkerMenuItems(otdrTrace));
                        }
                        else
                        {
                            markerNode.ContextMenu.CreateMenu(markerNode, () => m_contextMenüs.CreateMarkersMenuItems(itemTrace));
                        }
                        markerNode.Expanded += NodeMarkers_ExpandedMarkers;
                        markerNode.Collapsed += NodeMarkers_CollapsedMarkers;
                        // The Tag is a plain string, so the folder cannot be found through
                        // NodeAuswählen by a model object. Only the dictionary entry keyed by the
                        // Markers list points to it.
                        markerNode.Tag = "Markers";
                        DragAndDropMarkersZuweisen(markerNode);
                        m_chapterNodeDict.Add(itemTrace.Markers, markerNode);
                        GetParentnodeCollection(itemTrace).Add(markerNode);
                    }
                    itemTrace.Markers.AfterChanged += Markers_AfterChanged;
                    itemTrace.NameChanged += ItemTrace_NameChanged;
                    itemTrace.Changed += ItemTrace_Changed;
                    // Builds nodes for the markers already in the list. This runs after the
                    // Markers folder exists, because the marker nodes are added to that folder's
                    // Items.
                    Markers_AfterChanged(itemTrace.Markers, itemTrace.Markers, action);

                    // Fdr traces get no Limits folder. For every other mode, this folder is added
                    // after the Markers folder, so it becomes Items[1]; Limits_AfterChanged sorts
                    // that index.
                    if (itemTrace.MeasurementMode.Mode != MeasurementModes.Fdr
                    && !m_chapterNodeDict.ContainsKey(itemTrace.Limits))
                    {
                        TreeViewItem limitNode = ZendazaControls.WpfTreeHelper.SVGItemErzeugen(null, "Limits".Translate(), Zendaza.Icons.ResourcesCached.FolderLimitClose);
                        limitNode.ContextMenu = new ContextMenu();
                        limitNode.ContextMenu.CreateMenu(limitNode, () => m_contextMenüs.CreateLimitsMenuItems(itemTrace));
                        limitNode.Expanded += NodeLimits_ExpandedLimits;
                        limitNode.Collapsed += NodeLimits_CollapsedLimits;
                        limitNode.Tag = "Limits";
                        DragAndDropLimitsZuweisen(limitNode);
                        m_chapterNodeDict.Add(itemTrace.Limits, limitNode);
                        GetParentnodeCollection(itemTrace).Add(limitNode);
                    }
                    // The limit list is subscribed even for Fdr traces. Limits_AfterChanged then
                    // returns early because it finds no folder in the dictionary.
                    itemTrace.Limits.AfterChanged += Limits_AfterChanged;

                    Limits_AfterChanged(itemTrace.Limits, itemTrace.Limits, action);
                }

                if (action == ListChange.Remove)
                {
                    itemTrace.Markers.AfterChanged -= Markers_AfterChanged;
                    // Clears the marker and limit nodes and their folder entries before the trace
                    // node is removed.
                    Markers_AfterChanged(itemTrace.Markers, itemTrace.Markers, action);
                    // Once the child nodes are gone, the two folder entries are removed from the
                    // dictionary. The folder nodes themselves leave the tree together with the
                    // trace node.
                    itemTrace.Limits.AfterChanged -= Limits_AfterChanged;
                    Limits_AfterChanged(itemTrace.Limits, itemTrace.Limits, action);
                    m_chapterNodeDict.Remove(itemTrace.Markers);
                    m_chapterNodeDict.Remove(itemTrace.Limits);
                    TreeViewItem node = m_chapterNodeDict[itemTrace];
                    parentnodeCollection.Remove(node);
                    m_chapterNodeDict.Remove(itemTrace);
                }
            }
        }
        private void ItemTrace_Changed(object sender)
        {
            Controller.Instance.DokumentAlsUngespeichertMarkieren(sender as Trace);
        }
        /// <summary>
        /// Same as the data set rename: the shortening setting is inverted and NamenKürzen runs for
        /// the trace's document.
        /// </summary>
        private void ItemTrace_NameChanged(object sender, string newName, string oldName)
        {
            Properties.Settings.Default.PlotnamenKürzen = !Properties.Settings.Default.PlotnamenKürzen;
            ContextMenuHelfer.NamenKürzen((sender as Trace).GetDokument());
        }

        private void ItemTrace_TraceMeasurementModeChanged(object sender)
        {
            ChangeHelper.TraceModusWechsel(sender, m_chapterNodeDict, m_treeView);
        }

        private void ItemTraceIsVorlage_Changed(object sender)
        {
            ChangeHelper.TraceChanged(m_chapterNodeDict, sender as Trace, m_treeView);
        }

        private void NodeLimits_CollapsedLimits(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.ItemSVGIconÄndern(Zendaza.Icons.ResourcesCached.FolderLimitClose);
        }

        /// <summary>
        /// An empty Limits folder keeps its closed icon even while it is expanded.
        /// </summary>
        private void NodeLimits_ExpandedLimits(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item.Items.Count == 0)
            {
                return;
            }
            item.ItemSVGIconÄndern(Zendaza.Icons.ResourcesCached.FolderLimitOpen);
        }

        /// <summary>
        /// As with limits, the open icon is shown only when the folder has at least one marker.
        /// </summary>
        private void NodeMarkers_ExpandedMarkers(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item.Items.Count == 0)
            {
                return;
            }
            item.ItemSVGIconÄndern(Zendaza.Icons.ResourcesCached.FolderMarkerOpen);
        }

        private void NodeMarkers_CollapsedMarkers(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.ItemSVGIconÄndern(Zendaza.Icons.ResourcesCached.FolderMarkerClose);
        }

        /// <summary>
        /// Handles additions and removals in a trace's marker list by adding nodes to, or removing
        /// them from, the Markers folder. The folder is re-sorted after each changed marker.
        /// </summary>
        private void Markers_AfterChanged(IEnumerableWithEvents<Marker> sender, IEnumerable<Marker> items, ListChange action)
        {
            // Counts the whole list, not only the changed items. When the list is empty, for
            // example after the last marker was removed, the folder gets its closed icon again.
            int i = 0;
            Trace trace = new Trace(new Datensatz(new Dokument()));
            foreach (var item in sender)
            {
                i++;
                trace = item.GetTrace();
            }
            TreeViewItem markerItem = new TreeViewItem();
            // If the Markers list has no folder entry, markerItem becomes null here.
            m_chapterNodeDict.TryGetValue(sender, out markerItem);
            if (i == 0)
            {
                NodeMarkers_CollapsedMarkers(markerItem, null);
            }
            foreach (Marker itemMarker in items)
            {
                Controller.Instance.DokumentAlsUngespeichertMarkieren(itemMarker);
                // The parent collection is the folder node's Items, which is looked up through the
                // marker's trace's Markers list.
                ItemCollection parentnodeCollection = GetParentnodeCollection(itemMarker.GetTrace().Markers);

                if (action == ListChange.Add)
                {
                    System.Windows.Media.Drawing svgIcon = Zendaza.Icons.ResourcesCached.Marker;
                    // Markers that are switched off get the MarkerOff icon.
                    // ItemMarkerOnOff_Changed handles later toggles.
                    if (!itemMarker.IsOn)
                    {
                        svgIcon = Zendaza.Icons.ResourcesCached.MarkerOff;
                    }

                    TreeViewItemEditNameControl header = new TreeViewItemEditNameControl(itemMarker.FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemMarker.GetDokument())), svgIcon, null, 20, false);
                    TreeViewItem markerNode = new TreeViewItem
                    {
                        Header = header,
                        Tag = itemMarker
                    };
                    markerNode.ContextMenu = new ContextMenu();
                    markerNode.ContextMenu.CreateMenu(markerNode, () => m_contextMenüs.CreateMarkerMenuItems(itemMarker));

                    markerNode.Tag = itemMarker;
                    markerNode.MouseDoubleClick += Node_MouseDoubleClickMarker;
                    // WPF's FrameworkElement.Name throws on a string that is not a valid
                    // identifier, so this line depends on NamenNormieren returning one.
                    markerNode.Name = MarkersUndLimitsSortieren.NamenNormieren(itemMarker.Name);
                    DragAndDropZuweisen(markerNode);
                    int markerIndex = sender.IndexOf((c) => c == itemMarker);
                    itemMarker.MarkerOnOffChanged += ItemMarkerOnOff_Changed;
                    itemMarker.NameChanged += ItemMarker_NameChanged;
                    itemMarker.Changed += ItemMarker_Changed;
                    // Markers are appended at the end of the folder, not inserted at an index. The
                    // order is then set by the sort below.
                    parentnodeCollection.Add(markerNode);
                    m_chapterNodeDict.Add(itemMarker, markerNode);
                }

                if (action == ListChange.Remove)
                {
                    TreeViewItem node = m_chapterNodeDict[itemMarker];
                    parentnodeCollection.Remove(node);
                    m_chapterNodeDict.Remove(itemMarker);
                }

                // Runs after every added or removed marker. It sorts Items[0] of the trace node,
                // which is the Markers folder. This requires that the trace's node is still in the
                // dictionary.
                MarkersUndLimitsSortieren.ItemsAbisZsortieren(m_chapterNodeDict[itemMarker.GetTrace()].Items[0] as TreeViewItem);
            }
        }
        private void ItemMarker_Changed(object sender)
        {
            Controller.Instance.DokumentAlsUngespeichertMarkieren(sender as Marker);
        }
        /// <summary>
        /// Shared by markers and limits. An empty new name is replaced by the translated "kein
        /// Name"; any sender that is not a Marker is treated as a Limit. ChangeHelper then updates
        /// the node names.
        /// </summary>
        private void ItemMarker_NameChanged(object sender, string newName, string oldName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                if (sender is Marker) (sender as Marker).Name = "kein Name".Translate();
                else (sender as Limit).Name = "kein Name".Translate();
            }
            ChangeHelper.MarkerUndLimitNamenÄndern(sender);
        }

        private void ItemMarkerOnOff_Changed(object sender)
        {
            ChangeHelper.Marker(m_chapterNodeDict, sender as Marker, m_treeView);
        }

        /// <summary>
        /// Marking the event handled stops parent TreeViewItems, which also see the double click,
        /// from reacting to it.
        /// </summary>
        private void Node_MouseDoubleClickMarker(object sender, MouseButtonEventArgs e)
        {
            ChangeHelper.MouseDoubleClickMarker(sender, m_treeView);
            e.Handled = true;
        }

        /// <summary>
        /// The limit counterpart of Markers_AfterChanged. It returns at once when the Limits list
        /// has no folder node, which is always the case for Fdr traces.
        /// </summary>
        private void Limits_AfterChanged(IEnumerableWithEvents<Limit> sender, IEnumerable<Limit> items, ListChange action)
        {
            int i = 0;
            Trace trace = new Trace(new Datensatz(new Dokument()));
            foreach (var item in sender)
            {
                i++;
                trace = item.GetTrace();
            }
            TreeViewItem limitItem = new TreeViewItem();
            m_chapterNodeDict.TryGetValue(sender, out limitItem);
            if (limitItem == null)
            {
                return;
            }
            // As with markers, an empty limit list resets the folder to its closed icon.
            if (i == 0)
            {
                NodeLimits_CollapsedLimits(limitItem, null);
            }
            foreach (Limit itemLimits in items)
            {
                Controller.Instance.DokumentAlsUngespeichertMarkieren(itemLimits);
                ItemCollection parentnodeCollection = GetParentnodeCollection(itemLimits.GetTrace().Limits);

                if (action == ListChange.Add)
                {
                    System.Windows.Media.Drawing svgIcon = Zendaza.Icons.ResourcesCached.Limit;
                    if (!itemLimits.IsOn)
                    {
                        svgIcon = Zendaza.Icons.ResourcesCached.LimitOff;
                    }
                    TreeViewItemEditNameControl header = new TreeViewItemEditNameControl(itemLimits.FromProperty("Name").WithCommandStack(Controller.Instance.GetCommandStack(itemLimits.GetDokument())), svgIcon, null, 20, false);
                    TreeViewItem limitNode = new TreeViewItem
                    {
                        Header = header,
                        Tag = itemLimits
                    };
                    limitNode.ContextMenu = new ContextMenu();
                    limitNode.ContextMenu.CreateMenu(limitNode, () => m_contextMenüs.CreateLimitMenuItems(itemLimits));

                    limitNode.Tag = itemLimits;
                    limitNode.MouseDoubleClick += Node_MouseDoubleClickLimit;
                    limitNode.Name = MarkersUndLimitsSortieren.NamenNormieren(itemLimits.Name);
                    DragAndDropZuweisen(limitNode);
                    int limitIndex = sender.IndexOf((c) => c == itemLimits);
                    itemLimits.Changed += ItemLimits_Changed;
                    itemLimits.NameChanged += ItemMarker_NameChanged;
                    parentnodeCollection.Add(limitNode);
                    m_chapterNodeDict.Add(itemLimits, limitNode);
                }

                if (action == ListChange.Remove)
                {
                    TreeViewItem node = m_chapterNodeDict[itemLimits];
                    parentnodeCollection.Remove(node);
                    m_chapterNodeDict.Remove(itemLimits);
                }
                // Returns instead of moving to the next item, so the remaining limits are not
                // processed when their trace has no node.
                if (!m_chapterNodeDict.ContainsKey(itemLimits.GetTrace()))
                {
                    return;
                }
                // Items[1] of the trace node is the Limits folder, since the Markers folder was
                // added before it.
                MarkersUndLimitsSortieren.ItemsAbisZsortieren(m_chapterNodeDict[itemLimits.GetTrace()].Items[1] as TreeViewItem);
            }
        }

        /// <summary>
        /// The node is updated through ChangeHelper first, and then the document is marked unsaved.
        /// </summary>
        private void ItemLimits_Changed(object sender)
        {
            ChangeHelper.Limit(m_chapterNodeDict, sender as Limit, m_treeView);
            Controller.Instance.DokumentAlsUngespeichertMarkieren(sender as Limit);
        }

        /// <summary>
        /// Unlike the marker handler, this one leaves e.Handled false, so the double click still
        /// reaches the ancestor nodes.
        /// </summary>
        private void Node_MouseDoubleClickLimit(object sender, MouseButtonEventArgs e)
        {
            ChangeHelper.MouseDoubleClickLimit(sender, m_treeView);
        }

        /// <summary>
        /// Selects every given object that has a node and expands the ancestors of each such node.
        /// Objects without a node are ignored. A null list, or a list with no matching nodes,
        /// leaves the current selection unchanged.
        /// </summary>
        public void SelectNodes(IEnumerable<object> items)
        {
            if (items != null)
            {
                var selectedTreeViewItems = new List<System.Windows.Controls.TreeViewItem>();

                foreach (var item in items)
                {
                    if (m_chapterNodeDict.TryGetValue(item, out var treeviewItem))
                    {
                        selectedTreeViewItems.Add(treeviewItem);

                        // Auch alle Parent-Treeviews öffnen
                        var parent = treeviewItem.Parent;
                        while (parent != null)
                        {
                            var parentTreeviewItem = parent as System.Windows.Controls.TreeViewItem;
                            if (parentTreeviewItem != null)
                            {
                                parentTreeviewItem.IsExpanded = true;
                            }

                            parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                            if (parent is System.Windows.Controls.TreeView)
                            {
                                break;
                            }
                        }
                    }
                }
                if (selectedTreeViewItems.Count > 0)
                {
                    m_treeView.SetSelection(selectedTreeViewItems);
                }
            }
        }

        /// <summary>
        /// Returns the child collection of item's node. A null or unmapped item falls back to the
        /// root collection, so a data set whose document has no node would appear at the top level.
        /// </summary>
        private ItemCollection GetParentnodeCollection(object item)
        {
            if (item == null)
            {
                return m_treeView.Items;
            }

            if (!m_chapterNodeDict.ContainsKey(item))
            {
                return m_treeView.Items;
            }

            return m_chapterNodeDict[item].Items;
        }
        #endregion

        #region MouseEvents
        /// <summary>
        /// Only data set nodes subscribe to this. The release is forwarded to the multi-select
        /// helper together with the controller.
        /// </summary>
        private void Node_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_multiSelectTree.Do(sender, Controller.Instance);
        }
        #endregion MouseEvents

        #region Drag&Drop
        /// <summary>
        /// Wires the drag source handlers and makes the node a drop target for ordinary items.
        /// Folder nodes use the Markers or Limits variants instead, which use different drop
        /// handlers.
        /// </summary>
        public void DragAndDropZuweisen(TreeViewItem node)
        {
            DragAndDropAbsenderNode(node);

            //Ziel
            node.Drop += m_DADmanager.Node_Drop;
        }
        public void DragAndDropMarkersZuweisen(TreeViewItem node)
        {
            DragAndDropAbsenderNode(node);

            //Ziel
            node.Drop += m_DADmanager.Markers_Drop;
        }
        public void DragAndDropLimitsZuweisen(TreeViewItem node)
        {
            DragAndDropAbsenderNode(node);

            //Ziel
            node.Drop += m_DADmanager.Limits_Drop;
        }

        /// <summary>
        /// The drag source part shared by all three variants: mouse press and move previews go to
        /// the drag manager, and AllowDrop lets the same node also accept drops.
        /// </summary>
        private void DragAndDropAbsenderNode(TreeViewItem node)
        {
            node.PreviewMouseLeftButtonDown += m_DADmanager.Node_PreviewMouseLeftButtonUp;
            node.PreviewMouseMove += m_DADmanager.Node_PreviewMouseMove;
            node.AllowDrop = true;
        }
        #endregion Drag&Drop
        #endregion Erstellen
    }
}
