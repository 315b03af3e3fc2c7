/*
 * Runs drag and drop inside the data tree. A press on a node records that node and the mouse
 * position. A mouse move past a small threshold packs the node's Tag into a DataObject under
 * string keys and starts a move drag. The drop handlers then copy, merge, link or apply objects,
 * based on the payload keys and the Tag of the node they land on. All drop handlers read the
 * shared m_dataObj field rather than the event's data, so they only see what the latest drag of
 * this instance packed. No handler removes the dragged object from where it came from.
 */
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvitro.Gamma
{
    class DragAndDropManagerTree
    {
        /// <summary>
        /// Tree the drag starts on; all mouse positions are measured relative to it.
        /// </summary>
        private TreeView m_treeView;
        /// <summary>
        /// Position of the last node press, in tree coordinates; every move is compared against it
        /// to decide when a drag begins.
        /// </summary>
        private Point m_mausStartPosition;
        /// <summary>
        /// Maps data objects to their tree nodes; here it is only handed on to the header icon
        /// redraw after a trace is added to a dataset.
        /// </summary>
        private readonly Dictionary<object, TreeViewItem> m_chapterNodeDict;
        /// <summary>
        /// Payload of the current drag. It is replaced with a fresh object at each drag start, so
        /// keys from an earlier drag don't reach the next drop.
        /// </summary>
        private DataObject m_dataObj = new DataObject();
        /// <summary>
        /// Pixel threshold per axis; the mouse must move more than this in X or in Y before a drag
        /// starts.
        /// </summary>
        private int m_deltaPosition = 5;
        /// <summary>
        /// Theme colours; they pick the colour of a trace added to a dataset.
        /// </summary>
        private ThemeDark m_systemFarben;
        /// <summary>
        /// Source of the current multi-selection, so several datasets can be dragged at once.
        /// </summary>
        private MultiSelectTree m_multiSelectTree;
        /// <summary>
        /// Node of the last press. Null after a press on empty tree space, and while it is null no
        /// drag starts.
        /// </summary>
        private TreeViewItem m_letztesAngelicktesItem = new TreeViewItem();
        /// <summary>
        /// Keeps references to the shared tree, node map, theme and selection.
        /// </summary>
        public DragAndDropManagerTree(TreeView treeview, Dictionary<object, TreeViewItem> chapterNodeDict, ThemeDark systemFarben, MultiSelectTree multiSelectTree)
        {
            m_treeView = treeview;
            m_chapterNodeDict = chapterNodeDict;
            m_systemFarben = systemFarben;
            m_multiSelectTree = multiSelectTree;
        }
        /// <summary>
        /// For dragging, put the start point when the left mouse button is pressed on a node
        /// </summary>
        public void Node_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // TreeViewHandler wires this to the node's PreviewMouseLeftButtonDown, so a press and move
            // drags the pressed node; a press on the bare tree clears it and stops the drag.
            m_letztesAngelicktesItem = sender as TreeViewItem;

            // Store the mouse position
            m_mausStartPosition = e.GetPosition(m_treeView);

        }
        public void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_letztesAngelicktesItem = null;
        }
        /// <summary>
        /// Checks when the mouse is moved if we need to drag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Node_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Every move is marked handled, whether or not a drag starts, so the move is not
            // routed further.
            e.Handled = true;

            // Only drag when the user is holding the left mouse button
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Store the current position
                Point currentPosition = e.GetPosition(m_treeView);

                // If the current position is far enough away from the original position, we do a drag
                if ((Math.Abs(currentPosition.X - m_mausStartPosition.X) > m_deltaPosition) ||
                    (Math.Abs(currentPosition.Y - m_mausStartPosition.Y) > m_deltaPosition))
                {
                    // A press at (10, 10) and a move to (16, 10) exceeds 5 on X and starts a drag.
                    // A move to (14, 14) does not start one, although it is diagonally farther
                    // than 5.
                    m_dataObj = new DataObject();

                    //bestimmung was gesendet wird



                    if (m_letztesAngelicktesItem != null)
                    {
                        // The Tag decides which keys are set, and the checks are not exclusive: a
                        // template trace gets both "Vorlage" and "Trace". That is why the drop
                        // handlers test keys in a fixed order.
                        object sendenderTag = (m_letztesAngelicktesItem as TreeViewItem).Tag;
                        // Folder nodes carry the string "Markers" or "Limits" as Tag. The parent
                        // node's Tag is the trace, and it is wrapped so the drop knows whose
                        // markers or limits are moved. After this, sendenderTag holds the wrapper
                        // and none of the later type checks match it.
                        if (sendenderTag as String == "Markers")
                        {
                            sendenderTag = new Markers((m_letztesAngelicktesItem.Parent as TreeViewItem).Tag as Trace);
                            m_dataObj.SetData("Markers", sendenderTag as Markers);
                        }
                        if (sendenderTag as String == "Limits")
                        {
                            sendenderTag = new Limits((m_letztesAngelicktesItem.Parent as TreeViewItem).Tag as Trace);
                            m_dataObj.SetData("Limits", sendenderTag as Limits);
                        }
                        if ((sendenderTag as Trace) != null && (sendenderTag as Trace).IsVorlage)
                        {
                            m_dataObj.SetData("Vorlage", sendenderTag as Trace);
                        }
                        if ((sendenderTag as Dokument) != null)
                        {
                            m_dataObj.SetData("Dokument", sendenderTag as Dokument);
                        }
                        if ((sendenderTag as Trace) != null)
                        {
                            m_dataObj.SetData("Trace", sendenderTag as Trace);
                        }
                        if ((sendenderTag as Marker) != null)
                        {
                            m_dataObj.SetData("Marker", sendenderTag as Marker);
                        }
                        if ((sendenderTag as Limit) != null)
                        {
                            m_dataObj.SetData("Limit", sendenderTag as Limit);
                        }
                        // With more than one dataset selected, the whole selection list goes under
                        // "Datensätze". With one or none selected, only the pressed dataset goes
                        // under "Datensatz". If the selection list is null, nothing is packed for
                        // a dataset.
                        if ((sendenderTag as Datensatz) != null)
                        {
                            if (m_multiSelectTree.AusgewählteDatensätze != null)
                            {
                                if (m_multiSelectTree.AusgewählteDatensätze.Count > 1)
                                {
                                    sendenderTag = m_multiSelectTree.AusgewählteDatensätze;
                                    m_dataObj.SetData("Datensätze", sendenderTag as List<Datensatz>);
                                }
                                else
                                {
                                    m_dataObj.SetData("Datensatz", sendenderTag as Datensatz);
                                }
                            }
                        }


                        // Initialize the drag & drop operation
                        DragDrop.DoDragDrop(m_treeView, m_dataObj, DragDropEffects.Move);
                    }

                }
            }
        }
        /// <summary>
        /// Handles a drop on the tree itself rather than on a node: a trace or a single dataset
        /// becomes a new document. Trace is checked first, so a template trace, which also carries
        /// "Trace", takes that path. A multi-dataset drag under "Datensätze" is ignored here.
        /// </summary>
        public void TreeView_Drop(object sender, DragEventArgs e)
        {

            Trace trace = m_dataObj.GetData("Trace") as Trace;
            Datensatz datensatz = m_dataObj.GetData("Datensatz") as Datensatz;
            if (trace != null)
            {
                Dokument dokument = new Dokument();
                Datensatz neuerDatensatz = new Datensatz(dokument);
                // The trace is cloned into a fresh dataset named after it, and its markers are
                // then rebuilt from the dragged trace together with their references.
                Trace traceNeu = trace.Clone(neuerDatensatz, new Dictionary<Marker, Marker>());
                MarkerClonenMitReferenzen(traceNeu);
                neuerDatensatz.Traces.Add(traceNeu);
                neuerDatensatz.Name = trace.Name;
                dokument.Datensätze.Add(neuerDatensatz);
                Controller.Instance.DokumentsAdd(dokument);
                return;
            }

            if (datensatz != null)
            {
                Dokument dokument = new Dokument();
                // The dataset is cloned into the new document; the dragged one stays in its old
                // document.
                dokument.Datensätze.Add(datensatz.Clone(dokument));
                Controller.Instance.DokumentsAdd(dokument);
            }
        }

        /// <summary>
        /// Drop on a markers folder node. A single marker is cloned onto the folder's trace, and a
        /// whole markers folder copies all markers of its trace. Any other payload is ignored.
        /// </summary>
        public void Markers_Drop(object sender, DragEventArgs e)
        {

            e.Handled = true;

            if (m_dataObj.GetDataPresent("Marker"))
            {
                MarkerAufOrdner(sender);
                return;
            }
            if (m_dataObj.GetDataPresent("Markers"))
            {
                MarkersAufMarkers(sender);
                return;
            }


        }
        /// <summary>
        /// Drop on a limits folder node; same rules as the markers folder, with limits.
        /// </summary>
        public void Limits_Drop(object sender, DragEventArgs e)
        {

            e.Handled = true;

            if (m_dataObj.GetDataPresent("Limit"))
            {
                LimitAufOrdner(sender);
                return;
            }
            if (m_dataObj.GetDataPresent("Limits"))
            {
                LimitsAufLimits(sender);
                return;
            }


        }
        /// <summary>
        /// Copies every limit of the dragged folder's trace onto the trace that owns the target
        /// folder. A folder dropped on its own trace's folder does nothing.
        /// </summary>
        private void LimitsAufLimits(object sender)
        {
            Limits sendenderTag = m_dataObj.GetData("Limits") as Limits;
            {
                // The target trace is the Tag of the parent of the folder node that received the
                // drop.
                Trace traceTag = ((sender as TreeViewItem).Parent as TreeViewItem).Tag as Trace;
                if (sendenderTag.LimitsTrace == traceTag)
                {
                    return;
                }
                foreach (Limit item in sendenderTag.LimitsTrace.Limits)
                {
                    traceTag.Limits.Add(item.Clone(traceTag));
                }
            }
        }
        /// <summary>
        /// Drop on a regular node; the receiver's Tag type and the payload key together pick the
        /// action, and the first match wins. On a document, another document merges in, a selection
        /// or a single dataset is added, or a trace becomes a new dataset. On a trace, a template
        /// is applied. On a dataset, a non-template trace is added. On a marker, the two markers
        /// are linked. Any other combination does nothing.
        /// </summary>
        public void Node_Drop(object sender, DragEventArgs e)
        {
            e.Handled = true;

            object empfänger = (sender as TreeViewItem).Tag;
            if (empfänger is Dokument && m_dataObj.GetDataPresent("Dokument"))
            {
                Dokument sendenderTag = m_dataObj.GetData("Dokument") as Dokument;
                DokumenteVereinigen(empfänger as Dokument, sendenderTag);
                return;
            }
            if (empfänger is Dokument && m_dataObj.GetDataPresent("Datensätze"))
            {
                List<Datensatz> sendenderTag = m_dataObj.GetData("Datensätze") as List<Datensatz>;
                DokumenteAddDatensätze(empfänger as Dokument, sendenderTag);
                return;
            }
            if (empfänger is Dokument && m_dataObj.GetDataPresent("Datensatz"))
            {
                Datensatz sendenderTag = m_dataObj.GetData("Datensatz") as Datensatz;
                DokumenteAddDatensatz(empfänger as Dokument, sendenderTag);
                return;
            }

            // A template trace also carries "Trace", so it is added to a document like any other
            // trace.
            if (empfänger is Dokument && m_dataObj.GetDataPresent("Trace"))
            {
                Trace sendenderTag = m_dataObj.GetData("Trace") as Trace;
                DokumenteAddTrace(empfänger as Dokument, sendenderTag);
                return;
            }

            if (empfänger is Trace && m_dataObj.GetDataPresent("Vorlage"))
            {
                VorlageAufTraceZiehen(empfänger as Trace);
                return;
            }
            if (empfänger is Datensatz && m_dataObj.GetDataPresent("Trace"))
            {
                // Templates can only be dropped on a trace; a dataset refuses them.
                if ((m_dataObj.GetData("Trace") as Trace).IsVorlage)
                {
                    return;
                }
                TraceAufDatensatzZiehen(empfänger as Datensatz);
                return;
            }
            if (empfänger is Marker && m_dataObj.GetDataPresent("Marker"))
            {
                Marker sendenderTag = m_dataObj.GetData("Marker") as Marker;
                MarkerAufMarker(empfänger as Marker);
                return;
            }
        }

        /// <summary>
        /// Clones the dragged limit onto the trace whose limits folder received the drop. If the
        /// parent node's Tag is not a trace, nothing happens.
        /// </summary>
        private void LimitAufOrdner(object sender)
        {
            Trace empfängerTag = ((sender as TreeViewItem).Parent as TreeViewItem).Tag as Trace;
            Limit sendenderTag = m_dataObj.GetData("Limit") as Limit;
            if (empfängerTag != null)
            {
                empfängerTag.Limits.Add(sendenderTag.Clone(empfängerTag));
                return;
            }
        }
        /// <summary>
        /// Clones the dragged marker onto the trace whose markers folder received the drop. If the
        /// parent node's Tag is not a trace, nothing happens.
        /// </summary>
        private void MarkerAufOrdner(object sender)
        {
            Marker marker = m_dataObj.GetData("Marker") as Marker;
            Trace trace = ((sender as TreeViewItem).Parent as TreeViewItem).Tag as Trace;
            if (trace != null)
            {
                trace.Markers.Add(marker.Clone(trace));
                return;
            }
        }
        /// <summary>
        /// Makes two markers each other's reference and switches both to show the reference value.
        /// A marker dropped on itself does nothing. Nothing happens either when the first trace of
        /// the dragged marker's dataset is a TraceOTDR.
        /// </summary>
        private void MarkerAufMarker(Marker ziel)
        {
            Marker empfängerTag = ziel;
            Marker sendenderTag = m_dataObj.GetData("Marker") as Marker;
            if (empfängerTag == sendenderTag)
            {
                return;
            }
            if (sendenderTag.GetDatensatz().Traces[0] is TraceOTDR)
            {
                return;
            }
            empfängerTag.ReferenceMarker = sendenderTag;
            empfängerTag.ZeigeWert = WertReferenzMarker.WertReferenzMarker;
            sendenderTag.ZeigeWert = WertReferenzMarker.WertReferenzMarker;
            sendenderTag.ReferenceMarker = empfängerTag;
        }
        /// <summary>
        /// Copies all markers of the dragged folder's trace onto the trace that owns the target
        /// folder.
        /// </summary>
        private void MarkersAufMarkers(object sender)
        {
            Markers item1Tag = m_dataObj.GetData("Markers") as Markers;
            {
                Trace item2Tag = ((sender as TreeViewItem).Parent as TreeViewItem).Tag as Trace;
                MarkersClonenMitReferenzen(item2Tag);
            }
        }
        /// <summary>
        /// For each marker of the dragged folder's trace, creates a new marker on traceNeu with the
        /// same name, on-state, colour and positions. A marker with a nonzero Durchschnitt or Delta
        /// also gets a clone of its reference marker made for traceNeu, so the copy does not point
        /// back into the source trace. When both are set, the Delta check runs last and its display
        /// mode wins. Markers already on traceNeu are kept, and copying onto the source trace
        /// itself does nothing.
        /// </summary>
        private void MarkersClonenMitReferenzen(Trace traceNeu)
        {
            Markers markersVrerquelle = m_dataObj.GetData("Markers") as Markers;
            MarkerCollection alteMarkersTree = new MarkerCollection(traceNeu);
            if (markersVrerquelle.MarkerTrace == traceNeu)
            {
                return;
            }
            foreach (Marker item in markersVrerquelle.MarkerTrace.Markers)
            {
                Marker markerNeu = new Marker(item.Name, traceNeu);
                markerNeu.IsOn = item.IsOn;
                markerNeu.Farbe = item.Farbe;
                markerNeu.Position = item.Position;
                markerNeu.PositionErrechnet = item.PositionErrechnet;
                markerNeu.PositionUnChecked = item.PositionUnChecked;
                traceNeu.Markers.Add(markerNeu);
                Marker refkopie;
                if (item.Durchschnitt != 0)
                {
                    refkopie = item.ReferenceMarker.Clone(traceNeu);
                    markerNeu.ReferenceMarker = refkopie;
                    markerNeu.ZeigeWert = WertReferenzMarker.WertReferenzMarker;
                }
                // Delta is nullable; it only counts when it is set and nonzero.
                if (item.Delta != null)
                {
                    if (item.Delta != 0)
                    {
                        refkopie = item.ReferenceMarker.Clone(traceNeu);
                        markerNeu.ReferenceMarker = refkopie;
                        markerNeu.ZeigeWert = WertReferenzMarker.Delta;
                    }
                }
            }
        }
        /// <summary>
        /// Adds a copy of the dragged trace to a dataset. Template datasets refuse it. When the
        /// dataset already has traces, the new one must share the first trace's measurement mode.
        /// The colour follows from the trace count after adding: IstGerade tests divisibility by 1
        /// to 4 in turn and the last hit wins. So 1 trace gives MessKurve, 2 gives Überlagert1, 3
        /// gives Überlagert2, 4 gives Überlagert3, 5 gives MessKurve and 6 gives Überlagert2.
        /// </summary>
        private void TraceAufDatensatzZiehen(Datensatz ziel)
        {
            if (ziel.IsVorlage)
            {
                return;
            }
            Trace trace = m_dataObj.GetData("Trace") as Trace;

            System.Drawing.Color farbe = m_systemFarben.MessKurve;
            if (ziel.Traces.Count > 0)
            {
                if (ziel.Traces[0].MeasurementMode.Mode != trace.MeasurementMode.Mode)
                {
                    return;
                }
            }
            if (IstGerade(ziel.Traces.Count + 1, 1))
            {
                farbe = m_systemFarben.MessKurve;
            }
            if (IstGerade(ziel.Traces.Count + 1, 2))
            {
                farbe = m_systemFarben.MessKurveÜberlagert1;
            }
            if (IstGerade(ziel.Traces.Count + 1, 3))
            {
                farbe = m_systemFarben.MessKurveÜberlagert2;
            }
            if (IstGerade(ziel.Traces.Count + 1, 4))
            {
                farbe = m_systemFarben.MessKurveÜberlagert3;
            }
            Trace traceNeu = trace.Clone(ziel, new Dictionary<Marker, Marker>());
            // Replaces the markers the clone brought with ones rebuilt from the dragged trace,
            // whose reference markers are copied onto the new trace.
            MarkerClonenMitReferenzen(traceNeu);
            traceNeu.Color = farbe;

            ziel.Traces.Add(traceNeu);

            // The dataset's header icon is redrawn from its first trace.
            DatensatzItemHeaderIconNeuZeichnen.Do(ziel.Traces[0], m_treeView, m_chapterNodeDict);

        }
        /// <summary>
        /// Rebuilds the markers of traceNeu from the trace stored under "Trace" in the current
        /// drag, so it only works while such a drag is being dropped. Markers already on traceNeu
        /// are cleared first. References are handled as in MarkersClonenMitReferenzen.
        /// </summary>
        private void MarkerClonenMitReferenzen(Trace traceNeu)
        {
            Trace traceQuelle = m_dataObj.GetData("Trace") as Trace;

            traceNeu.Markers.Clear();
            foreach (Marker item in traceQuelle.Markers)
            {
                Marker markerNeu = new Marker(item.Name, traceNeu);
                markerNeu.IsOn = item.IsOn;
                markerNeu.Farbe = item.Farbe;
                markerNeu.Position = item.Position;
                markerNeu.PositionErrechnet = item.PositionErrechnet;
                markerNeu.PositionUnChecked = item.PositionUnChecked;
                traceNeu.Markers.Add(markerNeu);
                Marker refkopie;
                if (item.Durchschnitt != 0)
                {
                    refkopie = item.ReferenceMarker.Clone(traceNeu);
                    markerNeu.ReferenceMarker = refkopie;
                    markerNeu.ZeigeWert = WertReferenzMarker.WertReferenzMarker;
                }
                if (item.Delta != null)
                {
                    if (item.Delta != 0)
                    {
                        refkopie = item.ReferenceMarker.Clone(traceNeu);
                        markerNeu.ReferenceMarker = refkopie;
                        markerNeu.ZeigeWert = WertReferenzMarker.Delta;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when Zahl is a whole multiple of faktor, so (6, 3) is true and (5, 2) is
        /// false. faktor must not be 0, or the remainder throws DivideByZeroException.
        /// </summary>
        private bool IstGerade(int Zahl, int faktor)
        {
            bool temp;

            if ((Zahl % faktor) == 0)
                temp = true;
            else
                temp = false;

            return (temp);
        }
        /// <summary>
        /// Applies the dragged template to the one trace it was dropped on, passed as a single-item
        /// list.
        /// </summary>
        private void VorlageAufTraceZiehen(Trace ziel)
        {
            Trace quelle = m_dataObj.GetData("Vorlage") as Trace;
            // The template is applied only when the dialog is confirmed, with the delete
            // options the dialog holds after it closes.
            DialogVorlageAnwenden tmpAnwendenDialog = new DialogVorlageAnwenden(quelle);
            if (tmpAnwendenDialog.ShowDialog() != true)
            {
                return;
            }
            List<Trace> newList = new List<Trace>();
            newList.Add(ziel);
            VorlagenAnwenden.Anwenden(quelle, newList, tmpAnwendenDialog.DeleteMarkers, tmpAnwendenDialog.DeleteLimits);
        }
        /// <summary>
        /// Adds clones of all datasets of the dragged document to the target, and the source
        /// document keeps its own. A document dropped on itself does nothing.
        /// </summary>
        private void DokumenteVereinigen(Dokument ziel, Dokument absender)
        {
            if (ziel == absender)
            {
                return;
            }
            foreach (Datensatz datensatz in absender.Datensätze)
            {
                ziel.Datensätze.Add(datensatz.Clone(ziel));
            }
        }
        /// <summary>
        /// Adds a clone; the dragged dataset stays in its own document.
        /// </summary>
        private void DokumenteAddDatensatz(Dokument ziel, Datensatz absender)
        {
            ziel.Datensätze.Add(absender.Clone(ziel));
        }
        /// <summary>
        /// Adds a clone of each selected dataset, in list order.
        /// </summary>
        private void DokumenteAddDatensätze(Dokument ziel, List<Datensatz> absender)
        {
            foreach (Datensatz datensatz in absender)
            {
                ziel.Datensätze.Add(datensatz.Clone(ziel));
            }
        }
        /// <summary>
        /// Wraps a clone of the trace in a new dataset named after it. Unlike the other trace
        /// drops, markers are not rebuilt here; they stay as Clone produced them.
        /// </summary>
        private void DokumenteAddTrace(Dokument ziel, Trace absender)
        {
            Datensatz datensatz = new Datensatz(ziel);
            datensatz.Name = absender.Name;
            datensatz.Traces.Add(absender.Clone(datensatz, new Dictionary<Marker, Marker>()));
            ziel.Datensätze.Add(datensatz);
        }
    }
}
