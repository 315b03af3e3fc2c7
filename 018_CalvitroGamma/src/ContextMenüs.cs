/*
 * Builds the context menu entries for documents, Datensätze, traces, markers and limits in the
 * tree. Each Create method is an iterator that yields one MenuItemSelfHandled per action, with a
 * translated label, a 17×17 icon and a callback. Items are built only when the sequence is
 * enumerated, and each enumeration builds new items with the labels translated at that moment. The
 * callbacks pass their work to static helpers and to Controller.Instance. The instance keeps only
 * the colours, the node dictionary, the tree and the drawing panel from the constructor, so
 * callbacks that redraw the tree or the panel can reach them.
 */
using Calvitro.Gui.Wpf.Controls;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Holds no state per opened menu, so the same instance can serve every menu the tree opens;
    /// each callback captures the object its menu was built for, not whatever is selected when it
    /// is clicked.
    /// </summary>
    internal class ContextMenüs
    {

        /// <summary>
        /// Raised with the trace only after ContextMenuHelfer.LimitHinzufügen has returned; the
        /// delete entries for limits never raise it.
        /// </summary>
        public event System.Action<Trace> LimitHinzugefügt;
        /// <summary>
        /// Raised for plain markers, OTDR delta markers and OTDR gainer markers alike, each time
        /// with the trace the marker was added to and after the helper has returned.
        /// </summary>
        public event System.Action<Trace> MarkerHinzugefügt;

        /// <summary>
        /// The caller's own dictionary, held by reference and not copied, so the collapse entries
        /// and the header redraw see the nodes the owner holds at click time.
        /// </summary>
        private readonly Dictionary<object, TreeViewItem> m_chapterNodeDict;
        /// <summary>
        /// Used only by the image export of a Datensatz; printing builds its own ThemeDark from the
        /// settings instead of using these colours.
        /// </summary>
        private ThemeDark m_systemFarben;
        /// <summary>
        /// Used only by the trace delete entry, to find and redraw the header of the affected
        /// Datensatz node.
        /// </summary>
        private TreeView m_treeView;
        /// <summary>
        /// Used only by the close entry of a document, to clear the drawn curve before the document
        /// is removed.
        /// </summary>
        private MeinZeichenPanel m_zeichenPanel;

        /// <summary>
        /// Stores the references only; no menu item is created until one of the Create methods is
        /// enumerated.
        /// </summary>
        public ContextMenüs(ThemeDark systemFarben, Dictionary<object, TreeViewItem> chapterNodeDict, TreeView treeView, MeinZeichenPanel zeichenPanel) {
            m_systemFarben = systemFarben;
            m_chapterNodeDict = chapterNodeDict;
            m_treeView = treeView;
            m_zeichenPanel = zeichenPanel;
        }

        /// <summary>
        /// Yields the document entries in menu order, from shortening plot names down to closing.
        /// Every print entry goes to PrinterSelection.Printer1, and every entry that changes the
        /// document works on the instance captured here.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> CreateDokumentMenuItems(Dokument dokument) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Plotnamen Kürzen"), Zendaza.Icons.ResourcesCached.Breite.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.NamenKürzen(dokument); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument speichern (Strg + S)"), ResourcesCached.Save.ToFrameworkElement(17, 17), () => { Controller.Instance.SaveDokument(dokument); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument speichern unter"), ResourcesCached.Save.ToFrameworkElement(17, 17), () => { Controller.Instance.SaveAsDokument(dokument); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument A-Z sortieren"), Zendaza.Icons.ResourcesCached.AbisZ.ToFrameworkElement(17, 17), () => { DokumentSortieren.AbisZ(dokument); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument nach Modus sortieren"), Zendaza.Icons.ResourcesCached.ModusSortieren.ToFrameworkElement(17, 17), () => { DokumentSortieren.NachMessModus(dokument); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument nach F2 zerlegen"), Zendaza.Icons.ResourcesCached.NachF2Aufspalten.ToFrameworkElement(17, 17), () => { DokumentZerhackenF2.Do(dokument); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument drucken"), ResourcesCached.Print.ToFrameworkElement(17, 17), () => { DokumentPrint.DoDokument(dokument, PrinterSelection.Printer1); });
            // The PDF helper receives only the document name and its Datensätze, not the document
            // object itself.
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument als PDF drucken"), Zendaza.Icons.ResourcesCached.PDF.ToFrameworkElement(17, 17), () => { PdfHelper.CreatePdf(dokument.Name, dokument.Datensätze); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument Export"),Zendaza.Icons.ResourcesCached.Export.ToFrameworkElement(17, 17), () => { Export.Exportieren(dokument); });
            // Both collapse entries pass the whole node dictionary, not just the nodes that belong
            // to this document.
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Baum Zuklappen"), Zendaza.Icons.ResourcesCached.TreeZuklappen.ToFrameworkElement(17, 17), () => { ZuKlappen.BaumZuklappen(m_chapterNodeDict); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Datensätze Zuklappen"), Zendaza.Icons.ResourcesCached.TreeZuklappen.ToFrameworkElement(17, 17), () => { ZuKlappen.DatensatzZuklappen(m_chapterNodeDict); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Dokument schließen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => {
                                                                                                                                                                    // If the controller reports that the document must
                                                                                                                                                                    // stay open, the close action returns at once and
                                                                                                                                                                    // nothing is removed.
                                                                                                                                                                    if(Controller.Instance.DokumentBereitsgespeichert(dokument))
                                                                                                                                                                    {
                                                                                                                                                                        return;
                                                                                                                                                                    }
                                                                                                                                                                    // The order matters. The panel is cleared while the
                                                                                                                                                                    // document is still in
                                                                                                                                                                    // Controller.Instance.Dokumente, so the helper's
                                                                                                                                                                    // count still includes it. Only then is the document
                                                                                                                                                                    // removed and its unsaved mark cleared.
                                                                                                                                                                    DokumentAusZeichenPanelLöschen.Do(dokument, m_zeichenPanel);
                                                                                                                                                                    Controller.Instance.DokumentsRemove(dokument);
                                                                                                                                                                    Controller.Instance.DokumentUngespeichertMarkierenAufheben(dokument);

            });
        }


        /// <summary>
        /// Datensatz entries: delete, export as image with the colours given to the constructor,
        /// and print to Printer1. Unlike the trace delete, deleting a Datensatz does not redraw any
        /// tree header here.
        /// </summary>
        public IEnumerable<object> CreateDatensätzeMenuItems(Datensatz datensatz) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Datensatz löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.DatensatzLöschen(datensatz); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Trace als Bild exportieren"), Zendaza.Icons.ResourcesCached.BitmapExportieren.ToFrameworkElement(17, 17), () => { TraceAlsBitmapExportieren.Do(datensatz, m_systemFarben); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Datensatz drucken"), ResourcesCached.Print.ToFrameworkElement(17, 17), () => { DokumentPrint.DoDatensatz(datensatz, PrinterSelection.Printer1); });
        }
        /// <summary>
        /// Template Datensätze use the same delete helper as normal Datensätze; only the label
        /// differs, and no export or print entry is offered.
        /// </summary>
        public IEnumerable<object> CreateDatensätzeVorlagenMenuItems(Datensatz datensatz) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Vorlage löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.DatensatzLöschen(datensatz); });
        }
        /// <summary>
        /// Trace entries: delete, followed by a header redraw, and save as.
        /// </summary>
        public IEnumerable<object> CreateTraceMenuItems(Trace trace) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Trace löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => {
                                                                                                                                                                        ContextMenuHelfer.TraceLöschen(trace);
                                                                                                                                                                        // Runs after the delete. The redraw helper gets the
                                                                                                                                                                        // Datensatz from the trace itself, so it works on
                                                                                                                                                                        // the trace's Datensatz as it is once TraceLöschen
                                                                                                                                                                        // has returned.
                                                                                                                                                                        DatensatzItemHeaderIconNeuZeichnen.Do(trace, m_treeView, m_chapterNodeDict);
                                                                                                                                                                    }
                                                                                    );
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Trace speichern unter"), ResourcesCached.Save.ToFrameworkElement(17, 17), () => { SaveTraceAs.Do(trace); });
        }

        /// <summary>
        /// Template traces get delete and save-as with the same helpers as normal traces, plus an
        /// entry that applies the template to other traces.
        /// </summary>
        public IEnumerable<object> CreateTraceVorlageMenuItems(Trace vorlage) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Vorlage löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.TraceLöschen(vorlage); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Vorlage speichern unter"), ResourcesCached.Save.ToFrameworkElement(17, 17), () => { SaveTraceAs.Do(vorlage); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Vorlage anwenden"),
                                                    Zendaza.Icons.ResourcesCached.VorlageAnwenden.ToFrameworkElement(17,17), () => {
                                                                                                                    // The dialog is built from the template and shown
                                                                                                                    // modally; the code below runs only after it closes.
                                                                                                                    var dialog = new DialogTracesAuswählen(vorlage);
                                                                                                                    dialog.ShowDialog();
                                                                                                                    // Any result other than true leaves every trace
                                                                                                                    // unchanged.
                                                                                                                    if(dialog.DialogResult.Value == false) {
                                                                                                                        return;
                                                                                                                    }
                        // The traces picked in the dialog and its two delete flags, one for
                        // markers and one for limits, are passed on unchanged, together with the
                        // template.
                        VorlagenAnwenden.Anwenden(vorlage, dialog.SelectedTraces, dialog.DeleteMarkers, dialog.DeleteLimits);
                                                                                                                } );
        }
        /// <summary>
        /// Marker group entries for a normal trace: add one marker, delete all markers, or delete
        /// only the unused ones. Only the add entry raises MarkerHinzugefügt.
        /// </summary>
        public IEnumerable<object> CreateMarkersMenuItems(Trace trace) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Marker hinzufügen"), ResourcesCached.Add.ToFrameworkElement(17, 17), () => {
                                                                                                                                                                    ContextMenuHelfer.MarkerHinzufügen(trace);
                                                                                                                                                                    // Raised after the helper has added the marker, so
                                                                                                                                                                    // handlers already see it on the trace.
                                                                                                                                                                    MarkerHinzugefügt?.Invoke(trace);
                                                                                                                                                                }
                                                                                    );
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Alle Marker löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.AlleMarkerLöschen(trace); });
            // Only unused markers are removed; what counts as unused is decided by the helper.
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Unbenutzte Marker löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.AlleUnbenutztenMarkerLöschen(trace); });
        }
        /// <summary>
        /// OTDR traces get two kinds of add, delta and gainer, and one delete-all entry; unlike
        /// normal traces, they have no entry that deletes only unused markers.
        /// </summary>
        public IEnumerable<object> CreateOTDRMarkerMenuItems(TraceOTDR trace) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("OTDR Delta Marker hinzufügen"), ResourcesCached.Add.ToFrameworkElement(17, 17), () => {
                                                                                                                                                                    ContextMenuHelfer.MarkerOTDRdeltaHinzufügen(trace);
                                                                                                                                                                    MarkerHinzugefügt?.Invoke(trace);
                                                                                                                                                                }
                                                                                    );
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("OTDR Gainer Marker hinzufügen"), ResourcesCached.Add.ToFrameworkElement(17, 17), () => {
                                                                                                                                                                    ContextMenuHelfer.MarkerOTDRgainerLooserHinzufügen(trace);
                                                                                                                                                                    MarkerHinzugefügt?.Invoke(trace);
                                                                                                                                                                }
                                                                                    );
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Alle Marker löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.AlleMarkerLöschen(trace); });
        }
        /// <summary>
        /// A single marker offers only its own deletion and raises no event.
        /// </summary>
        public IEnumerable<object> CreateMarkerMenuItems(Marker marker) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Marker löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.MarkerLöschen(marker); });
        }
        /// <summary>
        /// Limit group entries, mirroring the marker entries: add, delete all, delete unused. Only
        /// the add entry raises LimitHinzugefügt.
        /// </summary>
        public IEnumerable<object> CreateLimitsMenuItems(Trace trace) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Limits hinzufügen"), ResourcesCached.Add.ToFrameworkElement(17, 17), () => {
                                                                                                                                                                    ContextMenuHelfer.LimitHinzufügen(trace);
                                                                                                                                                                    LimitHinzugefügt?.Invoke(trace);
                                                                                                                                                                }
                                                                                    );
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Alle Limits löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.AlleLimitsLöschen(trace); });
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Unbenutzte Limits löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.AlleUnbenutztenLimitsLöschen(trace); });
        }
        /// <summary>
        /// A single limit offers only its own deletion and raises no event.
        /// </summary>
        public IEnumerable<object> CreateLimitMenuItems(Limit limit) {
            yield return MenuItemSelfHandled.Create(Calvitro.GlobalTranslatorService.Translate("Limit löschen"), ResourcesCached.Delete.ToFrameworkElement(17, 17), () => { ContextMenuHelfer.LimitLöschen(limit); });
        }
    }
}
