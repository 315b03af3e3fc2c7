/*
 * Hosts an interactive plot of one Datensatz on a WPF Canvas. OnRender hands the dataset to
 * KurveZeichnen.Zeichnen and then draws the selected marker, its OTDR handles, the selected limit
 * and a zoom rectangle on top. The mouse handlers share the zoom, offset, plot rectangle and press
 * state: MouseMove records the cursor position that MouseDown and MouseUp later read, and
 * MouseDown stores the press point and which handle was hit. MouseMove then drags a marker or
 * handle or draws the zoom box, and MouseUp commits a zoom, records a marker move for undo or
 * selects under a short click. Keyboard shortcuts forwarded by the main window snap the selected
 * marker to peaks through undoable commands, and four bound edit boxes show marker and limit
 * values.
 */
using Calvitro.CommandStacking;
using Calvitro.Collections;
using Calvitro.Drawing;
using Calvitro.Drawing.Wpf;
using Calvitro.Gamma.Math2D;
using Calvitro.Gamma.Properties;
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Matrix3x3 = Calvitro.Gamma.Math2D.Matrix3x3;
using Point = System.Drawing.Point;
using RectangleF = System.Drawing.RectangleF;
using Vektor2D = Calvitro.Gamma.Math2D.Vektor2D;

namespace Calvitro.Gamma
{
    //Class ZeichenPanel fokusieren, editieren etc. implementiert
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once CheckNamespace
    internal class MeinZeichenPanel : Canvas
    {
        #region Felder

        //Standardfarbe für alle Zeichenobjekte
        private ThemeDark m_systemFarben = new ThemeDark(true);

        //aktuelles Dokument=Datenknoten

        private Datensatz m_datenSatz;

        //aktuelle Mausposition der linken Maustaste
        private Point m_mausPosition;

        //aktuelle Zoomung
        private Vektor2D m_zoom = new Vektor2D(1, 1);

        //Position innerhalb des Gesamt Graphen
        private Vektor2D m_offset = new Vektor2D(0.0, 0.0);

        //betrachteter Bereich nach Zoomung
        private RectangleF m_rectDaten;

        //Speicher aktuellen Marker wenn neu selektiert
        private Marker m_selectedMarker;

        //Speicher aktuelles Limit wenn neu selektiert
        private Limit m_selectedLimit;

        //Speicher für die hinteren überlappenden Marker, falls vorhanden
        private List<Marker> m_pickedMarkers = new List<Marker>();

        //Speicher für die hinteren Limits, falls vorhanden
        private List<Limit> m_pickedLimits = new List<Limit>();

        //Rechteck für das Zoomen durch Aufziehen mit der Maus
        private Rectangle m_mouseZoomRect;

        //Gibt an ob Marker gerade verschoben wird
        private bool m_markerMoving;

        /// <summary>
        /// Marker position (PositionErrechnet) captured at the press, or -1 when no press is
        /// active. MouseMove adds the total pixel distance since the press to this value, so
        /// repeated move events don't add up, and MouseUp compares against it to decide whether a
        /// move command is recorded.
        /// </summary>
        private double m_lastMarkerPos = -1;

        //Zeitpunkt des letzten Mausklicks
        private DateTime m_mouseDownZeit;

        //Mausposition beim Drücken der Maustaste
        private Point m_mouseDown;

        //Für das Bearbeiten der OTDR Marker. Es gibt verschiedene Punkte welche verschoben werden können.
        private enum MarkerOTDRPoint
        {
            None,
            AnkommendStart,
            AnkommendStop,
            AbgehendStart,
            AbgehendStop
        }
        /// <summary>
        /// Which OTDR handle is being dragged. MouseDown resets it to None and sets it only when
        /// the press hits a handle; MouseMove then rewrites the matching delta instead of moving
        /// the marker. Delta markers use AbgehendStop for their single end handle.
        /// </summary>
        private MarkerOTDRPoint m_dragOTDRPoint = MarkerOTDRPoint.None;

        //Textboxen zur Eingabe
        private EingabeBoxMitBinding m_textBoxMarkerInput = new EingabeBoxMitBinding();
        /// <summary>
        /// Edit boxes for the selected limit's Start, End and Height; SelectedLimit binds them and
        /// OnRender places them at the start point, the end point and the middle of the visible
        /// limit line.
        /// </summary>
        private EingabeBoxMitBinding m_textBoxStartLimitX = new EingabeBoxMitBinding();
        private EingabeBoxMitBinding m_textBoxEndLimitX = new EingabeBoxMitBinding();
        private EingabeBoxMitBinding m_textBoxLimitMitte = new EingabeBoxMitBinding();

        //Für Mausklick auf Limit in TreeView
        public event Action<Limit> LimitClick;

        /// <summary>
        /// Raised from FindLimits with the first limit hit, whenever a click hits at least one
        /// limit.
        /// </summary>
        protected virtual void OnLimitClick(Limit limit)
        {
            LimitClick?.Invoke(limit);
        }

        //Für Mausklick auf Marker in TreeView
        public event Action<Marker> MarkerClick;

        protected virtual void OnMarkerClick(Marker marker)
        {
            MarkerClick?.Invoke(marker);
        }

        #endregion       

        #region Konstruktor

        /// <summary>
        /// Wires the mouse handlers and adds the four edit boxes, hidden, as Canvas children.
        /// Keyboard input is not subscribed here; the main window forwards it to
        /// KeyDownEventMainWindow.
        /// </summary>
        public MeinZeichenPanel()
        {
            MouseWheel += MeinZeichenPanel_MouseWheel;
            MouseMove += MeinZeichenPanel_MouseMove;
            MouseDown += MeinZeichenPanel_MouseDown;
            MouseUp += MeinZeichenPanel_MouseUp;
            MouseRightButtonDown += MeinZeichenPanel_MouseRightButtonDown;

            TextBoxenInit();
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        /// Der aktuelle Graph der aktuell angezeigt werden soll
        /// </summary>
        public Datensatz DatensatzZeichnen
        {
            get
            {
                return m_datenSatz;
            }
            set
            {
                // A null assignment is ignored, so clearing the plot goes through KurveLöschen
                // instead; assigning the same instance returns before anything is reset.
                if (value == null)
                {
                    return;
                }
                if (value != m_datenSatz)
                {
                    // The selection fields are cleared directly rather than through SelectedLimit
                    // and SelectedMarker, so the edit boxes keep their bindings until the next
                    // selection change.
                    m_selectedLimit = null;
                    m_selectedMarker = null;
                }
                else
                {
                    return;
                }

                m_datenSatz = value;

                // Any graphic or name change on the dataset schedules a new render.
                m_datenSatz.GraphicChanged += M_datensatz_GraphicChanged;
                m_datenSatz.NameChanged += M_datensatz_NameChanged;

                // Resets zoom to 1 and offset to 0 and recomputes the plot rectangle for the new
                // data.
                ZoomRectangleErzeugen();

                Refresh();
            }
        }

        //Handler für die Limits und Marker des Treeviews
        public TreeViewHandler SetTreeViewHandler
        {
            set
            {
                m_treeViewHandler = value;
            }
        }
        private TreeViewHandler m_treeViewHandler;
        #endregion

        #region  Methoden

        //öffentliche Methode, damit Neuzeichnen bei Einstellungsänderung möglich ist.
        public void Neuzeichnen()
        {          
            Refresh();
        }

        //damit fehlende Kurve zu einem Button wieder gelöscht wird
        public void KurveLöschen()
        {
            // m_pickedLimits is set to null, which makes right-click return early until a
            // left-click fills it again.
            m_datenSatz = null;
            // m_selectedMarker is left as it is; OnRender returns early while m_datenSatz is null,
            // so it is not drawn.
            m_selectedLimit = null;
            m_pickedLimits = null;
            m_textBoxMarkerInput.Visible(false);
            m_textBoxStartLimitX.Visible(false);
            m_textBoxEndLimitX.Visible(false);
            m_textBoxLimitMitte.Visible(false);
            Refresh();
        }

        /// <summary>
        /// Runs once from the constructor. The boxes start hidden and are only made visible by
        /// OnRender, SelectedMarker or the click selection in MouseUp.
        /// </summary>
        private void TextBoxenInit()
        {
            m_textBoxMarkerInput.Visible(false);
            m_textBoxStartLimitX.Visible(false);
            m_textBoxEndLimitX.Visible(false);
            m_textBoxLimitMitte.Visible(false);

            Children.Add(TextBoxEinfärben( m_textBoxMarkerInput));
            Children.Add(TextBoxEinfärben( m_textBoxStartLimitX));
            Children.Add(TextBoxEinfärben( m_textBoxEndLimitX));
            Children.Add(TextBoxEinfärben( m_textBoxLimitMitte));
        }

        /// <summary>
        /// Copies only the R, G and B channels of the theme colours into opaque WPF brushes. The
        /// colours come from m_systemFarben at construction, so a later ThemeDarkSetzen does not
        /// recolour the boxes.
        /// </summary>
        private System.Windows.Controls.TextBox TextBoxEinfärben(System.Windows.Controls.TextBox box)
        {
            box.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(m_systemFarben.TextBoxHintergrundfarbe.R, m_systemFarben.TextBoxHintergrundfarbe.G, m_systemFarben.TextBoxHintergrundfarbe.B));
            box.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(m_systemFarben.SchriftFarbe.R, m_systemFarben.SchriftFarbe.G, m_systemFarben.SchriftFarbe.B));
            return box;
        }

        //Marker kann mit Tastatur verschoben werden. Aufruf in MainWindow, weil auf ControlKey reagiert werden soll
        public void KeyDownEventMainWindow(object sender, KeyEventArgs e)
        {
            // Copy and paste is handled for every key before any marker shortcut, even when no
            // marker is selected.
            CopyAndPaste.Do(e, m_datenSatz);
            var marker = m_selectedMarker;
            if (m_selectedMarker != null)
            {
               
                //shorcut next peak/valley
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && Keyboard.IsKeyDown(Key.LeftShift) == false)
                {
                    // Ctrl with the left Shift up: Right searches for the next peak after the
                    // marker's position and Left for the previous one, the second GetNextPeak
                    // argument choosing the direction. A result below 0, or equal to the current
                    // position, leaves the marker and the undo stack untouched.
                    if (e.Key == Key.Right)
                    {
                        int markerpos = marker.Trace.GetNextPeak(marker.Position, true, true);
                        if (markerpos >= 0 && marker.Position != markerpos)
                        {
                            var oldPos = marker.Position;
                            // DoAndAddCommand gets both directions: the first lambda writes the
                            // new index, the second restores oldPos, captured before the change,
                            // for undo. Focus is requested for the panel afterwards.
                            Controller.Instance.GetCommandStack(marker.GetDokument()).DoAndAddCommand(
                                new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} auf nächsten Peak setzen"), marker.Name), () => { marker.Position = markerpos; }, () => { marker.Position = oldPos; }));
                            Focus();
                        }
                    }
                    if (e.Key == Key.Left)
                    {
                        int markerpos = marker.Trace.GetNextPeak(marker.Position, false, true);
                        if (markerpos >= 0 && marker.Position != markerpos)
                        {
                            int oldPos = marker.Position;
                            Controller.Instance.GetCommandStack(marker.GetDokument()).DoAndAddCommand(
                                new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} auf vorherigen Peak setzen"),
                                    marker.Name), () => { marker.Position = markerpos; }, () => { marker.Position = oldPos; }));
                            Focus();
                        }
                    }
                    int peakvalleyNumber = 0;
                    // Ctrl+T calls GetPeak(1, false), passing the same false flag as the in-limit
                    // Ctrl+Shift+T branch below. peakvalleyNumber is 0 at this point; IsNumberkey
                    // reassigns it for the digit branch.
                    if (e.Key == Key.T)
                    {
                        int markerpos = marker.Trace.GetPeak(1, false);

                        if (markerpos >= 0 && marker.Position != markerpos)
                        {
                            int oldPos = marker.Position;
                            Controller.Instance.GetCommandStack(marker.GetDokument()).DoAndAddCommand(
                                new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} auf Peak Nr.:{1} setzen"), marker.Name, peakvalleyNumber),
                                    () => { marker.Position = markerpos; }, () => { marker.Position = oldPos; }));
                            Focus();
                        }
                    }
                    // Ctrl plus a digit 1 to 9 asks GetPeak for that numbered peak over the whole
                    // trace; 0 is rejected by IsNumberkey. Example: Ctrl+NumPad3 gives
                    // peakvalleyNumber 3 and GetPeak(3, true).
                    if (IsNumberkey(e, out peakvalleyNumber))
                    {
                        int markerpos = marker.Trace.GetPeak(peakvalleyNumber, true);

                        if (markerpos >= 0 && marker.Position != markerpos)
                        {
                            int oldPos = marker.Position;
                            Controller.Instance.GetCommandStack(marker.GetDokument()).DoAndAddCommand(
                                new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} auf Peak Nr.:{1} setzen"), marker.Name, peakvalleyNumber),
                                    () => { marker.Position = markerpos; }, () => { marker.Position = oldPos; }));
                            Focus();
                        }
                    }
                }//shortcut peak valley im limit
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
                {
                    
                    // Left Ctrl plus left Shift restricts the digit search to a limit. The first
                    // enabled limit whose range contains the marker's PositionErrechnet is used,
                    // and UseStart or UseEnd being false leaves that side open. The loop breaks on
                    // that limit whether or not a digit was pressed, so later matching limits are
                    // never tried.
                    foreach (var limit in marker.Trace.Limits)
                    {
                        if (limit.IsOn && (m_selectedMarker.PositionErrechnet >= limit.Start || !limit.UseStart))
                        {
                            if ((m_selectedMarker.PositionErrechnet <= limit.End || !limit.UseEnd))
                            {
                                // The limit's Start and End are converted to point indices with
                                // GetPointAt, and GetPeak searches only between them.
                                var limitstart = marker.Trace.GetPointAt(limit.Start);
                                var limitend = marker.Trace.GetPointAt(limit.End);

                                int peakvalleyNumber1;
                                if (IsNumberkey(e, out peakvalleyNumber1))
                                {
                                    int markerpos = marker.Trace.GetPeak(peakvalleyNumber1, limitstart, limitend, true);
                                    if (markerpos >= 0 && marker.Position != markerpos)
                                    {
                                        var oldPos = marker.Position;
                                        Controller.Instance.GetCommandStack(marker.GetDokument()).DoAndAddCommand(
                                            new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} auf Peak Nr.:{1} innerhalb des Limits {2} setzen"),
                                                    marker.Name, peakvalleyNumber1, limit.Name), () => { marker.Position = markerpos; },
                                                () => { marker.Position = oldPos; }));
                                        Focus();
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                //shortcut valley limit
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && e.Key == Key.T)
                {
                    // Ctrl+Shift+T is a separate if, not part of the chain above. The branch above
                    // also runs for T but does nothing, since IsNumberkey rejects T. This loop
                    // then calls GetPeak(1, start, end, false) inside the first limit that
                    // contains the marker.
                    foreach (var limit in marker.Trace.Limits)
                    {
                        if (limit.IsOn && (m_selectedMarker.PositionErrechnet >= limit.Start || !limit.UseStart))
                        {
                            if ((m_selectedMarker.PositionErrechnet <= limit.End || !limit.UseEnd))
                            {
                                var limitstart = marker.Trace.GetPointAt(limit.Start);
                                var limitend = marker.Trace.GetPointAt(limit.End);

                                int peakvalleyNumber2 = 1;
                                int markerpos = marker.Trace.GetPeak(1, limitstart, limitend, false);

                                if (markerpos >= 0 && marker.Position != markerpos)
                                {
                                    var oldPos = marker.Position;
                                    Controller.Instance.GetCommandStack(marker.GetDokument()).DoAndAddCommand(
                                        new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} auf Tal Nr.:{1} innerhalb des Limits {2} setzen"),
                                            marker.Name, peakvalleyNumber2, limit.Name), () => { marker.Position = markerpos; },
                                            () => { marker.Position = oldPos; }));
                                    Focus();
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the top-row keys D0 to D9 and NumPad0 to NumPad9 to their digit by enum offset, for
        /// example NumPad7 − NumPad0 = 7. Returns true only for 1 to 9; 0 and every other key give
        /// false with number 0.
        /// </summary>
        private static bool IsNumberkey(KeyEventArgs e, out int number)
        {
            number = 0;
            if (e.Key >= Key.D0 && e.Key <= Key.D9)
            {
                number = e.Key - Key.D0;
            }
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                number = e.Key - Key.NumPad0;
            }
            return number > 0;
        }

        //erzeugt Rect abhängig von Graphpunkten. Rect ist aktueller Zeichenbereich.
        public void ZoomRectangleErzeugen()
        {
            // Zoom and offset are reset even when there is no dataset. m_rectDaten is the plot
            // area in pixels that KurveZeichnen derives from the dataset and from RenderSize at
            // the time of this call.
            m_offset.X = 0.0;
            m_offset.Y = 0.0;
            m_zoom.Y = 1;
            m_zoom.X = 1;

            if (m_datenSatz == null)
            {
                return;
            }
            m_rectDaten = KurveZeichnen.GetRectKurve(m_datenSatz, new RectangleF(0, 0, (float)RenderSize.Width, (float)RenderSize.Height));
        }
        
        //wenn Name des Datensatzs geändert wurde, sprich Ident, Steckverbindername oder Fasername geändert wird dann neuzeichnen
        private void M_datensatz_NameChanged(object sender, string newName, string oldName)
        {
            Refresh();
        }

        //wenn Grafik geändert wurde neu Zeichnen
        private void M_datensatz_GraphicChanged(object sender)
        {
            Refresh();
        }

        //lösen des Zeichnen-Events
        public void Refresh()
        {
            // InvalidateVisual only schedules a render pass and WPF calls OnRender later, so
            // several Refresh calls within one event collapse into one draw.
            InvalidateVisual();
        }

        /// <summary>
        /// Stellt die aktuelle ThemeDark fest, damit alle Zeichenelemente in der gleichen Farbe gezeichnet werden (Limes, Marker, Cursor, Msg etc.).
        /// </summary>
        /// <param name="systemFarben"> aktuelle Farben der Application </param>
        public void ThemeDarkSetzen(ThemeDark systemFarben)
        {
            // Only swaps the field and triggers no Refresh, so the new colours appear at the next
            // render.
            m_systemFarben = systemFarben;
        }

        #endregion

        #region Events

        #region Zeichnen

        //Zeichnet alle Bereiche der Grafkauskoppelung in das Panel
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Without data nothing is drawn, not even the Canvas background from base.OnRender.
            if (m_datenSatz == null)
            {
                return;
            }

            base.OnRender(drawingContext);          

            var boundaries = new System.Windows.Rect(new System.Windows.Point(0, 0), RenderSize);
            // The adapter wraps the DrawingContext so that KurveZeichnen and the overlays below
            // draw through one graphics object, with the full render size as boundaries.
            var gm = new GraphicsAdapterWpf(drawingContext, boundaries) { CacheImages = true };

            // The curves are drawn first with the current zoom and offset; everything after this
            // is drawn over them.
            KurveZeichnen.Zeichnen(m_datenSatz, gm, new RectangleF(0, 0, (float)RenderSize.Width, (float)RenderSize.Height),
                m_zoom, m_offset, Controller.Instance.KurveZeichnenParamaterFromSettings(), 
                Controller.Instance.GetTraceDrawer, Controller.Instance.IsDemoMode, m_systemFarben);           
           
            //draw zoom rectangle
            if (!m_mouseZoomRect.IsEmpty)
            {
                // Red outline of the rubber-band zoom area built in MouseMove, in screen pixels.
                gm.DrawRectangle(DPens.Red, m_mouseZoomRect);
            }

            //Draw marker 
            if (m_selectedMarker != null && m_selectedMarker.IsOn)
            {
                //Draw interactive marker only for primarymarker currently       
                //Round to int to set the marker at the best position because shows marker between two points because marker value is double
                var xValue = (float)Math.Round(KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position, m_selectedMarker.Trace, m_datenSatz,
                                             m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz)).X);
                // The selection overlay and the marker edit box are only updated while the
                // marker's rounded x lies within the plot rectangle. When the marker is scrolled
                // out, nothing is drawn and the box keeps its last position.
                if (xValue >= Math.Round(m_rectDaten.Left) && xValue <= Math.Round(m_rectDaten.Right))
                {
                    // 6×6 squares centred on the marker line at the top and bottom edges of the
                    // plot, with their corner at −3, −3.
                    gm.DrawRectangle(DPens.Blue, xValue - 3, m_rectDaten.Top - 3, 6, 6);
                    gm.DrawRectangle(DPens.Blue, xValue - 3, m_rectDaten.Bottom - 3, 6, 6);
                    var selectMarkerPen = new DPen(m_systemFarben.Marker, 1, DLineJoin.Round, 10, DLineCap.Square);
                    gm.DrawLine(selectMarkerPen, xValue, m_rectDaten.Top, xValue, m_rectDaten.Bottom);

                    //two interactive points for non/reflection marker
                    if (m_selectedMarker is MarkerOTDRNonReflectionVariabel)
                    {
                        // Non-reflection markers get four handles: incoming start and stop, and
                        // outgoing start and stop. Each sits at Position plus its delta, with the
                        // y value from GetWertMarkerOTDRGainerLooser. The incoming pair is drawn
                        // only if the incoming start index is not negative, and the outgoing pair
                        // only if the outgoing stop index is below the point count.
                        selectMarkerPen = new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square);
                        var customNonReflection = m_selectedMarker as MarkerOTDRNonReflectionVariabel;
                        //only if not out of trace
                        if (m_selectedMarker.Position + customNonReflection.DeltaPosAnkommendStart >= 0)
                        {
                            var ankoMarkerStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position + 
                                customNonReflection.DeltaPosAnkommendStart, GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AnkommendStart), m_selectedMarker.Trace, m_datenSatz,
                            m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                            var ankoMarkerStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position + customNonReflection.DeltaPosAnkommendStop,
                                GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AnkommendStop), m_selectedMarker.Trace, m_datenSatz,
                            m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                            var ankoLsa = customNonReflection.LsaAnkommend;
                            if (ankoLsa != null)
                            {
                                // When an incoming fit exists, a line runs from the start handle
                                // to the fit evaluated at the marker position, y = A + B·Position.
                                // Example: A = 2.0, B = 0.01 and Position 300 give 5.0 before the
                                // value is mapped to the screen.
                                var linearPosOnScreen = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position, ankoLsa.A +
                                    ankoLsa.B * m_selectedMarker.Position, m_selectedMarker.Trace, m_datenSatz,
                                m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                                gm.DrawLine(selectMarkerPen, (float)ankoMarkerStart.X, (float)ankoMarkerStart.Y, (float)linearPosOnScreen.X, (float)linearPosOnScreen.Y);
                            }
                            gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)ankoMarkerStart.X-3, (float)ankoMarkerStart.Y - 3, 6f,
                                6f);
                            gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)ankoMarkerStop.X - 3, (float)ankoMarkerStop.Y - 3, 6f,
                                6f);
                        }
                        //only if not out of trace
                        if (m_selectedMarker.Position + customNonReflection.DeltaPosAbgehendStop < m_selectedMarker.Trace.GammaPoints.Count)
                        {
                            var linSekStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                            customNonReflection.DeltaPosAbgehendStart, GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AbgehendStart), m_selectedMarker.Trace, m_datenSatz,
                                m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                            var linSekStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position + customNonReflection.DeltaPosAbgehendStop,
                                GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AbgehendStop), m_selectedMarker.Trace, m_datenSatz,
                            m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                            var abgehendLsa = customNonReflection.LsaAbgehend;
                            if (abgehendLsa != null)
                            {
                                // The outgoing fit is evaluated at the marker position the same
                                // way, and the line runs from there to the outgoing stop handle.
                                var FibreLineActual = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position,
                                     abgehendLsa.A + abgehendLsa.B * m_selectedMarker.Position, m_selectedMarker.Trace, m_datenSatz,
                                   m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                                gm.DrawLine(selectMarkerPen, (float)FibreLineActual.X, (float)FibreLineActual.Y, (float)linSekStop.X, (float)linSekStop.Y);
                            }

                            gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)linSekStart.X - 3, (float)linSekStart.Y - 3, 6f,
                                6f);
                            gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)linSekStop.X - 3, (float)linSekStop.Y - 3, 6f,
                                6f);
                        }
                    }

                    // Delta markers draw a line from WertStart at the marker position to
                    // PunktStop.Wert at Position + DeltaPos, with one square on the end point,
                    // which MouseDown tests as the drag handle. Nothing is drawn when the end
                    // index is past the last point.
                    if (m_selectedMarker is MarkerOTDRDelta)
                    {
                        selectMarkerPen = new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square);
                        var deltaMarker = m_selectedMarker as MarkerOTDRDelta;
                        //only if not out of trace
                        if (m_selectedMarker.Position + deltaMarker.DeltaPos < m_selectedMarker.Trace.GammaPoints.Count)
                        {
                            var deltaStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position,
                                deltaMarker.WertStart, m_selectedMarker.Trace, m_datenSatz,
                                m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                            var deltaStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position + deltaMarker.DeltaPos,
                                deltaMarker.PunktStop.Wert, m_selectedMarker.Trace, m_datenSatz,
                                m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));

                            gm.DrawLine(selectMarkerPen, (float)deltaStart.X, (float)deltaStart.Y, (float)deltaStop.X, (float)deltaStop.Y);
                            gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)deltaStop.X - 3, (float)deltaStop.Y - 3, 6f,
                                6f);
                        }
                    }

                    //Optimierung der Positionierung der Textboxen der Marker nicht im OTDR-Modus
                    if (m_datenSatz.Traces.Count > 0 && !(m_datenSatz.Traces[0] is TraceOTDR))
                    {
                        // The box sits left of the marker line, clamped to x ≥ 0, 5 px below the
                        // plot. Example: xValue 40 and a box width of 60 give Left 0. Datasets
                        // whose first trace is OTDR skip this step.
                        m_textBoxMarkerInput.Left = (int)Math.Max(0.0, xValue - m_textBoxMarkerInput.Width);
                        m_textBoxMarkerInput.Top = (int)m_rectDaten.Bottom + 5;
                    }
                }
            }
            else
            {
                // Without a visible selected marker, the marker box is hidden on every render.
                m_textBoxMarkerInput.Visible(false);
            }

            //draw selected limit
            if (m_selectedLimit != null)
            {
                // m maps the limit's data coordinates to screen pixels for the limit's own trace.
                // GetLimitLinie returns the on-screen line as a rectangle whose X and Y are the
                // start and whose Width and Height are the offset to the end.
                var range = KurveZeichnen.GetAusdehnung(m_datenSatz);
                var m = KurveZeichnen.GetMatrix(m_selectedLimit.Trace, m_datenSatz, m_zoom, m_offset, m_rectDaten, range);
                var limitLine = KurveZeichnen.GetLimitLinie(m_selectedLimit, range, m);
                var limitStart = new Vektor2D(m_selectedLimit.Start, m_selectedLimit.StartHeight) * m;
                // Each end point gets a handle and its edit box only when its rounded screen
                // position lies inside the rounded plot rectangle. The start box is placed left of
                // its point and the end box right of its point, both 6 px below.
                if (Math.Round(limitStart.X) >= Math.Round(m_rectDaten.X) && Math.Round(limitStart.X) <= Math.Round(m_rectDaten.Right) && Math.Round(limitStart.Y) >= Math.Round(m_rectDaten.Y) && Math.Round(limitStart.Y) <= Math.Round(m_rectDaten.Bottom))
                {
                    gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)limitStart.X - 3, (float)limitStart.Y - 3, 6f, 6f);

                    m_textBoxStartLimitX.Left = (int)(limitStart.X - m_textBoxStartLimitX.Width);
                    m_textBoxStartLimitX.Top = (int)limitStart.Y + 6;
                    m_textBoxStartLimitX.Visible(true);

                }
                else
                {
                    m_textBoxStartLimitX.Visible(false);
                }
                var limitEnd = new Vektor2D(m_selectedLimit.End, m_selectedLimit.EndHeight) * m;
                if (Math.Round(limitEnd.X) >= Math.Round(m_rectDaten.X) && Math.Round(limitEnd.X) <= Math.Round(m_rectDaten.Right) && Math.Round(limitEnd.Y) >= Math.Round(m_rectDaten.Y) && Math.Round(limitEnd.Y) <= Math.Round(m_rectDaten.Bottom))
                {
                    gm.DrawRectangle(new DPen(m_systemFarben.Limit, 1, DLineJoin.Round, 10, DLineCap.Square), (float)limitEnd.X - 3, (float)limitEnd.Y - 3, 6f, 6f);
                    m_textBoxEndLimitX.Left = (int)limitEnd.X;
                    m_textBoxEndLimitX.Top = (int)limitEnd.Y + 6;
                    m_textBoxEndLimitX.Visible(true);
                }
                else
                {
                    m_textBoxEndLimitX.Visible(false);
                }

                // The middle box is centred over the part of the limit line that is visible in the
                // plot. Example: a line from x 50 to 450 and a plot from 100 to 400 give x = (100
                // + 400) / 2 = 250 at the line's y, and the box sits above that point.
                var limitMitte = new Vektor2D((Math.Max(limitLine.X, m_rectDaten.X) + Math.Min(limitLine.X + limitLine.Width, m_rectDaten.Right)) * 0.5, limitLine.Y);
                if (m_rectDaten.Contains(limitMitte))
                {
                    m_textBoxLimitMitte.Left = (int)(limitMitte.X) - (int)(m_textBoxLimitMitte.Width / 2d);
                    m_textBoxLimitMitte.Top = (int)(limitMitte.Y - m_textBoxLimitMitte.Height);
                    m_textBoxLimitMitte.Visible(true);
                }
                else
                {
                    m_textBoxLimitMitte.Visible(false);
                }
            }
            else
            {
                // With no limit selected, all three limit boxes are hidden.
                m_textBoxStartLimitX.Visible(false);
                m_textBoxEndLimitX.Visible(false);
                m_textBoxLimitMitte.Visible(false);
            }
        }

        #endregion

        #region MouseEvents

        //Verschieben von Marker und Limits
        private void MeinZeichenPanel_MouseMove(object sender, MouseEventArgs e)
        {
            //Für MouseMove Clipping wichtig. Sonst Probleme
            var curPosScreenDpiCorrected = e.GetPosition(this);
            // The position is stored in int pixels. MouseDown, MouseUp and the wheel handler read
            // this field instead of their own event positions, so it is updated before anything
            // else here.
            m_mausPosition.X = (int)curPosScreenDpiCorrected.X;
            m_mausPosition.Y = (int)curPosScreenDpiCorrected.Y;

            // This copy is clamped to the plot by the zoom-rectangle code without changing
            // m_mausPosition.
            Point mausPositionFirst = m_mausPosition;
            
            //Mausraste ist in der Nähe vom Marker?
            bool testCursor = false;
            // Cursor hit test: the mouse is within Auswahlradius pixels of the selected marker's
            // line on x, or within the radius on both x and y of any OTDR handle. The test is
            // skipped while a zoom rectangle is being drawn or when the marker is not
            // Verschiebbar.
            if (m_selectedMarker != null && m_selectedMarker.Verschiebbar && m_mouseZoomRect.IsEmpty)
            {
                if (Math.Abs(GetMarkerXOnScreen(m_selectedMarker) - m_mausPosition.X) <= Settings.Default.Auswahlradius)
                {
                    testCursor = true;
                }
                if (m_selectedMarker is MarkerOTDRNonReflectionVariabel)
                {
                    var customNonReflection = m_selectedMarker as MarkerOTDRNonReflectionVariabel;
                    var ankoMarkerStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        customNonReflection.DeltaPosAnkommendStart, GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AnkommendStart), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                    if (
                        Math.Abs(ankoMarkerStart.X - m_mausPosition.X) <=
                            Settings.Default.Auswahlradius && Math.Abs(ankoMarkerStart.Y - m_mausPosition.Y) <=
                            Settings.Default.Auswahlradius)
                        testCursor = true;

                    var ankoMarkerStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        customNonReflection.DeltaPosAbgehendStop, GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AbgehendStop), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));                 

                    if (
                        Math.Abs(ankoMarkerStop.X - m_mausPosition.X) <=
                            Settings.Default.Auswahlradius && Math.Abs(ankoMarkerStop.Y - m_mausPosition.Y) <=
                            Settings.Default.Auswahlradius)
                        testCursor = true;

                    var linSekStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        customNonReflection.DeltaPosAbgehendStart, GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AbgehendStart), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));

                    if (
                        Math.Abs(linSekStart.X - m_mausPosition.X) <=
                            Settings.Default.Auswahlradius && Math.Abs(linSekStart.Y - m_mausPosition.Y) <=
                            Settings.Default.Auswahlradius)
                        testCursor = true;

                    var linSekStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        customNonReflection.DeltaPosAnkommendStop, GetWertMarkerOTDRGainerLooser(customNonReflection, MarkerOTDRPoint.AnkommendStop), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));

                    if (
                        Math.Abs(linSekStop.X - m_mausPosition.X) <=
                            Settings.Default.Auswahlradius && Math.Abs(linSekStop.Y - m_mausPosition.Y) <=
                            Settings.Default.Auswahlradius)
                        testCursor = true;

                }
                if (m_selectedMarker is MarkerOTDRDelta)
                {
                    MarkerOTDRDelta deltaMarker = m_selectedMarker as MarkerOTDRDelta;
                    var linSekStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        deltaMarker.DeltaPos, deltaMarker.PunktStop.Wert, m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));

                    if (
                        Math.Abs(linSekStop.X - m_mausPosition.X) <=
                            Settings.Default.Auswahlradius && Math.Abs(linSekStop.Y - m_mausPosition.Y) <=
                            Settings.Default.Auswahlradius)
                        testCursor = true;
                }
            }
            //Maus in Nähe vom Marker wird Cursor zu "Pfeil".
            if (testCursor || m_markerMoving == true)
            {
                // The resize cursor is shown for the marker line and its handles alike, and stays
                // for the whole marker drag.
                Cursor = Cursors.SizeWE;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }


            //NonReflection Marker bewegen
            if (e.LeftButton == MouseButtonState.Pressed && m_selectedMarker is MarkerOTDRNonReflectionVariabel && m_dragOTDRPoint != MarkerOTDRPoint.None)
            {
                // For a handle drag, the mouse x is mapped back through the inverted matrix (scale
                // _11, translation _31) to a data x, and GetPointAt turns that into a point index.
                // The handle's delta becomes that index minus the marker position; for example,
                // index 420 with Position 400 sets delta 20. The press time is pushed back so
                // MouseUp does not treat the release as a click, and returning skips the marker
                // move and zoom box.
                var screenPoint = new Vektor2D(m_mausPosition.X, 0);
                var m = KurveZeichnen.GetMatrix(m_selectedMarker.Trace, m_datenSatz, m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                m.Invertieren();
                var dataPoint = m._11 * screenPoint.X + m._31;
                var dif = m_selectedMarker.Trace.GetPointAt(dataPoint) - m_selectedMarker.Position;
                var nonRefMarker = m_selectedMarker as MarkerOTDRNonReflectionVariabel;
                m_mouseDownZeit = new DateTime(1900, 01, 01);

                switch (m_dragOTDRPoint)
                {
                    case MarkerOTDRPoint.AnkommendStart:
                        nonRefMarker.DeltaPosAnkommendStart = dif;
                        return;
                    case MarkerOTDRPoint.AnkommendStop:
                        nonRefMarker.DeltaPosAnkommendStop = dif;
                        return;
                    case MarkerOTDRPoint.AbgehendStart:
                        nonRefMarker.DeltaPosAbgehendStart = dif;
                        return;
                    case MarkerOTDRPoint.AbgehendStop:
                        nonRefMarker.DeltaPosAbgehendStop = dif;
                        return;
                }
            }

            //Delta Pos
            if (e.LeftButton == MouseButtonState.Pressed && m_selectedMarker is MarkerOTDRDelta && m_dragOTDRPoint != MarkerOTDRPoint.None)
            {
                // The delta marker's end handle uses the same mapping, with the result written to
                // DeltaPos.
                var deltaPosMarker = m_selectedMarker as MarkerOTDRDelta;
                var point = new Vektor2D(m_mausPosition.X, 0);
                var m = KurveZeichnen.GetMatrix(deltaPosMarker.Trace, m_datenSatz, m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                m.Invertieren();
                var dataPoint = m._11 * point.X + m._31;
                deltaPosMarker.DeltaPos = m_selectedMarker.Trace.GetPointAt(dataPoint) - m_selectedMarker.Position;

                m_mouseDownZeit = new DateTime(1900, 01, 01);
                return;
            }

            //Marker oder aktuell gleicher Marker nochmal geklickt wird
            if (e.LeftButton == MouseButtonState.Pressed && (testCursor || m_markerMoving == true))
            {
                // m_mouseDown is only set by a press inside the plot, or inside the widened area
                // MouseDown allows when a marker is selected, so drags started elsewhere don't
                // move the marker.
                if (m_mouseDown.IsEmpty == false)
                {
                    //Damit es einfacher wird, wird Vektor zum Verschieben auf X beschränkt
                    var diff = new Vektor2D(m_mausPosition.X - m_mouseDown.X, 0);
                    //Hier wird aus dem Vektor die Differenz der Pixel in Datenpunkte umgerechnet
                    var m = KurveZeichnen.GetMatrix(m_datenSatz.Traces[0], m_datenSatz, m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                    m.Invertieren();
                    // Only the scale _11 is used because diff is a distance, not a position, so
                    // the translation drops out. The matrix comes from the first trace even if the
                    // marker belongs to another. The result is clamped to the marker trace's
                    // Start..End. Setting m_markerMoving keeps the drag alive when the cursor
                    // outruns the hit radius, and it also blocks the zoom-rectangle block below in
                    // the same event.
                    double dif = m._11 * diff.X;
                    //und der letzten Markerposition der Differenz hinzugefügt.
                    m_selectedMarker.PositionErrechnet = Math.Max(Math.Min(m_lastMarkerPos + dif, m_selectedMarker.Trace.End), m_selectedMarker.Trace.Start);
                    m_markerMoving = true;
                }
            }

            //Mausklick + ziehen => Rechteck wird gezeichnet und falsche Pixelangaben innerhalb des Graphen, auf Rand dann etwas skalieren
            if (e.LeftButton == MouseButtonState.Pressed && (m_mouseDown.IsEmpty == false && m_markerMoving == false))
            {
                // The zoom box corner is clamped to the plot rectangle so the box stays inside it.
                if (mausPositionFirst.X > m_rectDaten.Right)
                {
                    mausPositionFirst.X = (int)m_rectDaten.Right;
                }
                if (mausPositionFirst.X < m_rectDaten.Left)
                {
                    mausPositionFirst.X = (int)m_rectDaten.Left;
                }
                if (mausPositionFirst.Y > m_rectDaten.Bottom)
                {
                    mausPositionFirst.Y = (int)m_rectDaten.Bottom;
                }
                if (mausPositionFirst.Y < m_rectDaten.Top)
                {
                    mausPositionFirst.Y = (int)m_rectDaten.Top;
                }
                //relativ breiter als hoch, dann auf x beschränken. Umgekehrt auf y		
                if ((Math.Abs((mausPositionFirst.X - m_mouseDown.X) / m_rectDaten.Width) /
                     (Math.Abs(mausPositionFirst.Y - m_mouseDown.Y) / m_rectDaten.Height)) > 1)
                {
                    // In the width-led case, the relative x span is larger than the relative y
                    // span; a purely horizontal drag gives an infinite ratio and lands here. The
                    // box takes the dragged x span, its height keeps the plot's aspect ratio, and
                    // it is centred on the drag's middle y, then pushed back inside the plot.
                    // Example: plot 1000×500 and a drag from (100,100) to (400,150) give width
                    // 300, height 150 and Y = 125 − 75 = 50.
                    m_mouseZoomRect = new Rectangle();
                    m_mouseZoomRect.X = Math.Min(mausPositionFirst.X, m_mouseDown.X);
                    m_mouseZoomRect.Width = Math.Max(mausPositionFirst.X, m_mouseDown.X) - m_mouseZoomRect.X;
                    m_mouseZoomRect.Y = (int)((mausPositionFirst.Y + m_mouseDown.Y) / 2 - (m_mouseZoomRect.Width / m_rectDaten.Width * m_rectDaten.Height / 2));
                    m_mouseZoomRect.Height = (int)(m_mouseZoomRect.Width / m_rectDaten.Width * m_rectDaten.Height);
                    if (m_mouseZoomRect.Y < m_rectDaten.Y)
                    {
                        m_mouseZoomRect.Y = (int)m_rectDaten.Y;
                    }
                    if (m_mouseZoomRect.Bottom > m_rectDaten.Bottom)
                    {
                        m_mouseZoomRect.Y = (int)(m_rectDaten.Bottom - m_mouseZoomRect.Height);
                    }
                }
                else
                {
                    // The height-led case mirrors the one above: the box takes the y span, derives
                    // its width from the plot's aspect ratio and is centred on the drag's middle
                    // x.
                    m_mouseZoomRect = new Rectangle();
                    m_mouseZoomRect.Y = Math.Min(mausPositionFirst.Y, m_mouseDown.Y);
                    m_mouseZoomRect.Height = Math.Max(mausPositionFirst.Y, m_mouseDown.Y) - m_mouseZoomRect.Y;
                    m_mouseZoomRect.X = (int)((mausPositionFirst.X + m_mouseDown.X) / 2 - (m_mouseZoomRect.Height / m_rectDaten.Height * m_rectDaten.Width / 2));
                    m_mouseZoomRect.Width = (int)(m_mouseZoomRect.Height / m_rectDaten.Height * m_rectDaten.Width);
                    if (m_mouseZoomRect.X < m_rectDaten.X)
                    {
                        m_mouseZoomRect.X = (int)m_rectDaten.X;
                    }
                    if (m_mouseZoomRect.Right > m_rectDaten.Right)
                    {
                        m_mouseZoomRect.X = (int)(m_rectDaten.Right - m_mouseZoomRect.Width);
                    }
                }
                Refresh();
            }

            //mittlere Maustaste gedrückt
            if (e.MiddleButton == MouseButtonState.Pressed && m_mouseDown.IsEmpty == false && m_zoom.X != 1.0)
            {
                // Middle-button panning works only while zoomed in on x. The pixel step is
                // converted to a fraction of the full range: plot width 800, zoom 2 and a 100 px
                // move to the right lower offset.X by 100 / 800 / 2 = 0.0625. The offset is then
                // kept within 0 to 1 − 1/zoom, at most 0.5 for zoom 2. The press point moves to
                // the current position, so each event applies only the new step.
                m_offset.X -= (m_mausPosition.X - m_mouseDown.X) / m_rectDaten.Width / m_zoom.X;
                m_offset.Y -= (m_mausPosition.Y - m_mouseDown.Y) / m_rectDaten.Height / m_zoom.Y;

                if (m_offset.X < 0)
                {
                    m_offset.X = 0;
                }
                if (m_offset.X + 1 / m_zoom.X > 1)
                {
                    m_offset.X = 1 - 1 / m_zoom.X;
                }
                if (m_offset.Y < 0)
                {
                    m_offset.Y = 0;
                }
                if (m_offset.Y + 1 / m_zoom.Y > 1)
                {
                    m_offset.Y = 1 - 1 / m_zoom.Y;
                }

                m_mouseDown.X = m_mausPosition.X;
                m_mouseDown.Y = m_mausPosition.Y;
                Refresh();
            }

            //rechte Maustaste => MouseDown und Zoom auf Rechteck zurücksetzen
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Holding the right button cancels any press in progress and drops the zoom
                // rectangle.
                m_mouseDown = new Point();
                m_mouseZoomRect = new Rectangle();
            }
        }

        //Setzen der Felder m_onClick und m_lastMarkerPos und mouseDown, erste Mausposition für MarkerBewegung
        private void MeinZeichenPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each press starts without a handle drag and stamps the time that MouseUp uses to
            // recognise a short click.
            m_dragOTDRPoint = MarkerOTDRPoint.None;
            m_mouseDownZeit = DateTime.Now;
            //linke oder mittlere Maustaste
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Middle)
            {
                //null, wenn reingezoomt wird./ Gilt auch für MiddleButton (verschieben)
                if (m_mouseDown.IsEmpty && m_rectDaten.Contains(m_mausPosition))
                {
                    // An empty m_mouseDown means no press is active, so a press at pixel (0,0)
                    // also reads as empty. The marker position is captured here so that MouseMove
                    // measures the drag from it.
                    m_mouseDown.X = m_mausPosition.X;
                    m_mouseDown.Y = m_mausPosition.Y;
                    //Sonst würde beim klicken direkt der Marker springen, wird auch überprüft.
                    if (m_selectedMarker != null)
                    {
                        m_lastMarkerPos = m_selectedMarker.PositionErrechnet;
                    }
                }
            }

            //Für NonReflection OTDR Marker bearbeiten
            if (e.ChangedButton == MouseButton.Left && m_selectedMarker is MarkerOTDRNonReflectionVariabel)
            {
                // Handles are tested in the order incoming start, outgoing stop, outgoing start,
                // incoming stop. The first one within Auswahlradius on both axes wins, and
                // returning stops the later blocks from treating the press as a marker move. The
                // press point is overwritten even if one was already stored.
                var nonRefMarker = m_selectedMarker as MarkerOTDRNonReflectionVariabel;
                var ankoMarkerStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        nonRefMarker.DeltaPosAnkommendStart, GetWertMarkerOTDRGainerLooser(nonRefMarker, MarkerOTDRPoint.AnkommendStart), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                if (
                    Math.Abs(ankoMarkerStart.X - m_mausPosition.X) <=
                        Settings.Default.Auswahlradius && Math.Abs(ankoMarkerStart.Y - m_mausPosition.Y) <=
                        Settings.Default.Auswahlradius)
                {
                    m_mouseDown = m_mausPosition;
                    m_dragOTDRPoint = MarkerOTDRPoint.AnkommendStart;
                    return;
                }

                var ankoMarkerStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        nonRefMarker.DeltaPosAbgehendStop, GetWertMarkerOTDRGainerLooser(nonRefMarker, MarkerOTDRPoint.AbgehendStop), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                if (
                    Math.Abs(ankoMarkerStop.X - m_mausPosition.X) <=
                        Settings.Default.Auswahlradius && Math.Abs(ankoMarkerStop.Y - m_mausPosition.Y) <=
                        Settings.Default.Auswahlradius)
                {
                    m_mouseDown = m_mausPosition;
                    m_dragOTDRPoint = MarkerOTDRPoint.AbgehendStop;
                    return;
                }

                var linSekStart = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        nonRefMarker.DeltaPosAbgehendStart, GetWertMarkerOTDRGainerLooser(nonRefMarker, MarkerOTDRPoint.AbgehendStart), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                if (
                    Math.Abs(linSekStart.X - m_mausPosition.X) <=
                        Settings.Default.Auswahlradius && Math.Abs(linSekStart.Y - m_mausPosition.Y) <=
                        Settings.Default.Auswahlradius)
                {
                    m_mouseDown = m_mausPosition;
                    m_dragOTDRPoint = MarkerOTDRPoint.AbgehendStart;
                    return;
                }

                var linSekStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        nonRefMarker.DeltaPosAnkommendStop, GetWertMarkerOTDRGainerLooser(nonRefMarker, MarkerOTDRPoint.AnkommendStop), m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                if (
                    Math.Abs(linSekStop.X - m_mausPosition.X) <=
                        Settings.Default.Auswahlradius && Math.Abs(linSekStop.Y - m_mausPosition.Y) <=
                        Settings.Default.Auswahlradius)
                {
                    m_mouseDown = m_mausPosition;
                    m_dragOTDRPoint = MarkerOTDRPoint.AnkommendStop;
                    return;
                }
            }

            //Für Delta Marker OTDR
            if (e.ChangedButton == MouseButton.Left && m_selectedMarker is MarkerOTDRDelta)
            {
                // The delta marker's only handle is its end point; AbgehendStop serves as the
                // non-None value that enables the delta drag in MouseMove.
                MarkerOTDRDelta deltaMarker = m_selectedMarker as MarkerOTDRDelta;
                var linSekStop = KurveZeichnen.GetMesspunktOnScreen(m_selectedMarker.Position +
                        deltaMarker.DeltaPos, deltaMarker.PunktStop.Wert, m_selectedMarker.Trace, m_datenSatz,
                    m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz));
                if (
                    Math.Abs(linSekStop.X - m_mausPosition.X) <=
                        Settings.Default.Auswahlradius && Math.Abs(linSekStop.Y - m_mausPosition.Y) <=
                        Settings.Default.Auswahlradius)
                {
                    m_mouseDown = m_mausPosition;
                    m_dragOTDRPoint = MarkerOTDRPoint.AbgehendStop;
                    return;
                }
            }

            //linke Maustaste und Marker aktiv und Maus innerhalb des Graph und Mauszeiger im Radius des Markers befindet:
            if (e.ChangedButton == MouseButton.Left && m_selectedMarker != null && m_mouseDown.IsEmpty && m_mausPosition.X >= (m_rectDaten.Left - Settings.Default.Auswahlradius)
                && m_mausPosition.X <= (m_rectDaten.Right + Settings.Default.Auswahlradius) && m_mausPosition.Y >= (m_rectDaten.Top - Settings.Default.Auswahlradius)
                && m_mausPosition.Y <= (m_rectDaten.Bottom + Settings.Default.Auswahlradius))
            {
                // For a selected marker, the press is also accepted in the plot widened by
                // Auswahlradius on each side, if no press is stored yet. Outside that area,
                // m_mouseDown stays empty and MouseMove neither drags nor draws a zoom box.
                m_mouseDown.X = m_mausPosition.X;
                m_mouseDown.Y = m_mausPosition.Y;
                m_lastMarkerPos = m_selectedMarker.PositionErrechnet;
            }
        }

        //Ende Marker Bewegung, Zoom Reset
        private void MeinZeichenPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every release ends the press, whichever button was used.
            m_mouseDown = Point.Empty;

            // A marker drag is recorded only if the position actually changed. The position was
            // already written during the drag, so the command stores newPos for redo and lastPos
            // for undo. The locals are copied because the fields are reset right after.
            if (m_selectedMarker != null && m_markerMoving && m_lastMarkerPos != m_selectedMarker.PositionErrechnet)
            {
                var marker = m_selectedMarker;
                var lastPos = m_lastMarkerPos;
                var newPos = marker.PositionErrechnet;
                Controller.Instance.GetCommandStack(marker.GetDokument()).AddCommand(
                    new CommandAction(string.Format(GlobalTranslatorService.Translate("Marker {0} verschieben"), marker.Name),
                        () => { marker.PositionErrechnet = newPos; }, () => { marker.PositionErrechnet = lastPos; }));
            }

            m_lastMarkerPos = -1;
            m_markerMoving = false;

            //Bei angezeigtem Zoom Rechteck neu Zoom erstellen.
            if (!(m_mouseZoomRect.IsEmpty) && e.ChangedButton == MouseButton.Left)
            {
                // Boxes of 5 px or less in either direction are dropped without zooming. Otherwise
                // the box's left and top edges become the new offset, as a fraction of the full
                // range, and the zoom grows by the inverse of the box's share of the plot.
                // Example: plot X 50, width 1000, zoom 1, offset 0, and a box at X 300 with width
                // 250 give offset.X = 250 / 1000 = 0.25 and zoom.X = 1 / 0.25 = 4.
                if (m_mouseZoomRect.Width > 5 && m_mouseZoomRect.Height > 5)
                {
                    m_offset.X = (m_mouseZoomRect.X - m_rectDaten.X) / m_rectDaten.Width / m_zoom.X + m_offset.X;
                    m_offset.Y = (m_mouseZoomRect.Y - m_rectDaten.Y) / m_rectDaten.Height / m_zoom.Y + m_offset.Y;
                    m_zoom.X = m_zoom.X / (m_mouseZoomRect.Width / m_rectDaten.Width);
                    m_zoom.Y = m_zoom.Y / (m_mouseZoomRect.Height / m_rectDaten.Height);
                }
                m_mouseZoomRect = new Rectangle();
                Refresh();
            }
            else if (e.ChangedButton == MouseButton.Left && DateTime.Now - m_mouseDownZeit < new TimeSpan(8000000) /*- 0,8 sekunden*/)
            {
                // Click selection happens after a left release within 0.8 s of the press; drags
                // push the press time back and never reach this point. The hit area is the plot
                // widened by Auswahlradius on each side.
                RectangleF rectDatenBeweglich = new RectangleF(m_rectDaten.X - (float)Settings.Default.Auswahlradius, m_rectDaten.Y - (float)Settings.Default.Auswahlradius,
                    m_rectDaten.Width + (float)(2 * Settings.Default.Auswahlradius), m_rectDaten.Height + (float)(2 * Settings.Default.Auswahlradius));
                if (rectDatenBeweglich.Contains(m_mausPosition.X, m_mausPosition.Y))
                {
                    // Both candidate lists are kept for right-click cycling. Markers take
                    // priority: the first picked marker is selected, the limit selection is
                    // cleared and the tree-view node is selected. FindLimits has already raised
                    // LimitClick here, even when a marker wins.
                    m_pickedMarkers = FindMarker(m_mausPosition.X);
                    m_pickedLimits = FindLimits(m_mausPosition);

                    if (m_pickedMarkers.Count > 0)
                    {
                        SelectedMarker = m_pickedMarkers[0];
                        SelectedLimit = null;
                        Refresh();
                        m_treeViewHandler.NodeAuswählen(SelectedMarker);
                    }
                    else
                    {
                        SelectedMarker = null;
                        // FindLimits gives an empty list after KurveLöschen, so no limit is selected.
                        if (m_pickedLimits == null)
                            return;
                        if (m_pickedLimits.Count > 0)
                        {
                            
                            SelectedLimit = m_pickedLimits[0];                           
                            
                        }
                        else
                        {
                            SelectedLimit = null;
                        }
                        // Boxes are shown and the tree node selected only when a limit was hit; a
                        // miss leaves the previous tree selection.
                        if (SelectedLimit != null)
                        {
                            m_selectedLimit = SelectedLimit;
                            m_textBoxStartLimitX.Visible(true);
                            m_textBoxEndLimitX.Visible(true);
                            m_textBoxLimitMitte.Visible(true);
                            Refresh();
                            m_treeViewHandler.NodeAuswählen(m_selectedLimit);
                        }
                    }
                }
            }
        }

        //Rechtsklick mehrere Marker übereinander können ausgewählt werden.
        //rechte Maustaste 
        private void MeinZeichenPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_pickedLimits == null)
                return;
            if (e.ChangedButton == MouseButton.Right)
            {
                // Right-click cycles through the candidates of the last left click, each press
                // selecting the next picked marker. IndexOf returns -1 for a marker that is not in
                // the list, so that case selects element 0. After the last marker, the selection
                // and the list are cleared and the first picked limit is selected, if there is
                // one.
                if (m_pickedMarkers.Count > 0 && m_selectedMarker != null && m_pickedMarkers.IndexOf(m_selectedMarker) < m_pickedMarkers.Count)
                {
                    if (m_pickedMarkers.IndexOf(m_selectedMarker) == m_pickedMarkers.Count - 1)
                    {
                        SelectedMarker = null;
                        m_pickedMarkers.Clear();
                        if (m_pickedLimits.Count > 0)
                        {
                            SelectedLimit = m_pickedLimits[0];
                            return;
                        }
                    }
                    else
                    {
                        SelectedMarker = m_pickedMarkers[m_pickedMarkers.IndexOf(m_selectedMarker) + 1];
                    }
                }
                else if (m_pickedLimits.Count > 0 && m_selectedLimit != null && m_pickedLimits.IndexOf(m_selectedLimit) < m_pickedLimits.Count)
                {
                    // Once no marker is involved, limits are cycled the same way; after the last
                    // one, the limit selection and the list are cleared.
                    if (m_pickedLimits.IndexOf(m_selectedLimit) == m_pickedLimits.Count - 1)
                    {

                        SelectedLimit = null;
                        m_pickedLimits.Clear();
                    }
                    else
                    {
                        SelectedLimit = m_pickedLimits[m_pickedLimits.IndexOf(m_selectedLimit) + 1];
                    }
                }
                else
                {
                    // With nothing left to cycle, a right-click resets zoom to 1 and offset to 0
                    // and drops any zoom box, showing the whole curve.
                    m_zoom.X = 1.0;
                    m_zoom.Y = 1.0;
                    m_offset.X = 0.0;
                    m_offset.Y = 0.0;
                    m_mouseZoomRect = new Rectangle();
                    Refresh();
                }
            }
        }

        #endregion

        #region Verschiedene Methoden

        public Limit SelectedLimit
        {
            get
            {
                return m_selectedLimit;
            }
            set
            {
                // Assigning the current limit again does nothing. A new limit binds the three
                // boxes to its Start, End and Height properties and becomes the global selection,
                // while visibility is left to OnRender and MouseUp. Null hides and unbinds all
                // three boxes.
                if (value != m_selectedLimit)
                {
                    m_selectedLimit = value;
                    if (m_selectedLimit != null)
                    {
                        m_textBoxStartLimitX.BindToLimitUndMarker(m_selectedLimit, "Start");
                        m_textBoxEndLimitX.BindToLimitUndMarker(m_selectedLimit, "End");
                        m_textBoxLimitMitte.BindToLimitUndMarker(m_selectedLimit, "Height");
                        Controller.Instance.Selection.Set(m_selectedLimit);
                    }
                    else
                    {
                        m_textBoxStartLimitX.Visible(false);
                        m_textBoxEndLimitX.Visible(false);
                        m_textBoxLimitMitte.Visible(false);
                        m_textBoxStartLimitX.RemoveBinding();
                        m_textBoxEndLimitX.RemoveBinding();
                        m_textBoxLimitMitte.RemoveBinding();
                    }
                }
            }
        }

        /// <summary>
        /// Setzt die Eigenschaft m_selectedMarker auf einen bestimmten Marker
        /// 
        /// </summary>
        public Marker SelectedMarker
        {
            get
            {
                return m_selectedMarker;
            }
            set
            {
                if (value != m_selectedMarker)
                {
                    // The marker box is hidden on every change. For null, or for a marker on an
                    // OTDR trace, the setter returns at that point, so no box is bound or shown
                    // and the global selection is not updated.
                    m_textBoxMarkerInput.Hide();
                    m_selectedMarker = value;
                    if (m_selectedMarker == null)
                    {
                        return;
                    }

                    if (m_selectedMarker.GetTrace() is TraceOTDR)
                    {
                        return;
                    }

                    if (m_selectedMarker != null)
                    {
                        // Binds the box to the marker's PositionErrechnet property and shows it.
                        m_textBoxMarkerInput.BindToLimitUndMarker(m_selectedMarker, "PositionErrechnet");
                        m_textBoxMarkerInput.Show();
                        Controller.Instance.Selection.Set(m_selectedMarker);
                    }
                    else
                    {
                        m_textBoxMarkerInput.RemoveBinding();
                    }
                }
            }
        }
 
        /// finds all markers 
        /// 
        private List<Marker> FindMarker(int x)
        {
            // Collects every enabled marker of every trace whose screen x lies within
            // Auswahlradius of x; only x is compared, so the vertical position plays no part. The
            // list is returned reversed, so the last marker found comes first and is the one a
            // left click selects.
            List<Marker> pickedMarker = new List<Marker>();
            if (m_datenSatz == null || m_datenSatz.Traces.Count == 0)
                return pickedMarker;
            foreach (var trace in m_datenSatz.Traces)
            {
                //for each marker = not only primary marker
                foreach (Marker marker in trace.Markers)
                {
                    if (marker.IsOn)
                    {
                        if (marker.IsOn && marker.Position >= 0 && marker.Position < trace.GammaPoints.Count)
                        {
                            GetMarkerXOnScreen(marker);
                            if (Math.Abs(GetMarkerXOnScreen(marker) - x) <= Settings.Default.Auswahlradius)
                            {
                                pickedMarker.Add(marker);
                            }
                        }
                        else
                        {
                            // A marker whose Position is outside the trace's point range has its
                            // Position set to 1 before being tested, so this search changes such
                            // markers.
                            marker.Position = 1;
                            GetMarkerXOnScreen(marker);
                            if (Math.Abs(GetMarkerXOnScreen(marker) - x) <= Settings.Default.Auswahlradius)
                            {
                                pickedMarker.Add(marker);
                            }
                        }
                    }
                }
            }
            return GetReversed(pickedMarker);
        }

        /// <summary>
        /// Returns a reversed copy and leaves the input list unchanged.
        /// </summary>
        private static List<Marker> GetReversed(List<Marker> list)
        {
            List<Marker> firstlist = new List<Marker>(list);
            firstlist.Reverse();
            return firstlist;
        }

        //alle Limits werden gesucht
        private List<Limit> FindLimits(Point point)
        {
            // Returns every enabled limit of every trace whose on-screen line passes within
            // Auswahlradius pixels of the point, in trace and limit order, and raises LimitClick
            // with the first one.
            List<Limit> pickedLimit = new List<Limit>();
            if (m_datenSatz == null || m_datenSatz.Traces.Count == 0)
                return pickedLimit;
            foreach (Trace trace in m_datenSatz.Traces)
            {
                //for each limit
                foreach (Limit limit in trace.Limits)
                {
                    if (limit.IsOn)
                    {
                        var range = KurveZeichnen.GetAusdehnung(m_datenSatz);
                        var m = KurveZeichnen.GetMatrix(limit.Trace, m_datenSatz, m_zoom, m_offset, m_rectDaten, range);
                        var limitLine = KurveZeichnen.GetLimitLinie(limit, range, m);
                        // startLimit is the line's direction vector from its start (X, Y). A
                        // zero-length line gets (1, 0), so the division below never divides by
                        // zero.
                        var startLimit = new Vektor2D(limitLine.Width, limitLine.Height);
                        var endLimit = new Vektor2D(limitLine.X + limitLine.Width, limitLine.Y + limitLine.Height);
                        if (startLimit.Lenght == 0)
                        {
                            startLimit = new Vektor2D(1, 0);
                        }

                        //point is curere mouseposition
                        var pointVektor = new Vektor2D(point.X - limitLine.X, point.Y - limitLine.Y);
                        // The product of two vectors is the dot product. heightScalar projects the
                        // mouse offset onto the line, giving 0 at the start and 1 at the end, and
                        // heightLimit is the perpendicular distance. Example: a line at X 100, Y
                        // 200, Width 300, Height 0 and the mouse at (250, 204) give offset (150,
                        // 4), heightScalar 45000 / 90000 = 0.5 and distance 4, a hit if
                        // Auswahlradius is at least 4. An offset within the radius of the start,
                        // or of endLimit, also counts.
                        var heightScalar = (startLimit * pointVektor) / startLimit.Lenght / startLimit.Lenght;
                        var heightLimit = (startLimit * heightScalar - pointVektor).Lenght;

                        if (heightScalar >= 0 && heightScalar <= 1 && heightLimit <= Settings.Default.Auswahlradius
                            || pointVektor.Lenght <= Settings.Default.Auswahlradius || (endLimit - pointVektor).Lenght <= Settings.Default.Auswahlradius)
                        {
                            pickedLimit.Add(limit);
                        }
                    }
                }
            }
            if (pickedLimit.Count > 0)
            {
                OnLimitClick(pickedLimit[0]);
                return pickedLimit;
            }
            return pickedLimit;
        }

        //liefert x-Position des Markers auf dem Screen
        private double GetMarkerXOnScreen(Marker marker)
        {
            // Screen x of the marker's point at its Position on its own trace, with the current
            // zoom and offset.
            return KurveZeichnen.GetMesspunktOnScreen(marker.Position, marker.Trace, m_datenSatz, m_zoom, m_offset, m_rectDaten, KurveZeichnen.GetAusdehnung(m_datenSatz)).X;
        }

        //Holt den Wert des aktuelle Markers (für LSA der Messpunkt)
        private double GetWertMarkerOTDRGainerLooser(MarkerOTDRNonReflectionVariabel marker, MarkerOTDRPoint point)
        {
            // Returns the y value for an OTDR handle. With a fitted line, the stored endpoint
            // value is used: Pos1 for start, Pos2 for stop. Without one, the raw point at Position
            // plus delta is converted by the trace's measurement mode. Incoming indices are only
            // clamped at 0, outgoing ones to 0..AnzahlPoints − 1; for example, Position 5 and
            // DeltaPosAnkommendStart −8 read point 0. None gives 0.
            switch (point)
            {
                case MarkerOTDRPoint.AnkommendStart:
                    LSA start = marker.LsaAnkommend;
                    if (start != null)
                    {
                        return start.Pos1.Wert;
                    }
                    return marker.Trace.MeasurementMode.Umrechnung((marker.Trace.GammaPoints[Math.Max(0, marker.Position + marker.DeltaPosAnkommendStart)]),
                            false, marker.Trace);
                case MarkerOTDRPoint.AnkommendStop:
                    LSA stop = marker.LsaAnkommend;
                    if (stop != null)
                    {
                        return stop.Pos2.Wert;
                    }
                    return marker.Trace.MeasurementMode.Umrechnung((marker.Trace.GammaPoints[Math.Max(0, marker.Position + marker.DeltaPosAnkommendStop)]),
                      false, marker.Trace);
                case MarkerOTDRPoint.AbgehendStart:
                    LSA startAbgehend = marker.LsaAbgehend;
                    if (startAbgehend != null)
                    {
                        return startAbgehend.Pos1.Wert;
                    }
                    return marker.Trace.MeasurementMode.Umrechnung((marker.Trace.GammaPoints[Math.Min(Math.Max(0, marker.Position + marker.DeltaPosAbgehendStart), marker.Trace.AnzahlPoints - 1)]),
                      false, marker.Trace);
                case MarkerOTDRPoint.AbgehendStop:
                    LSA stopAbgehend = marker.LsaAbgehend;
                    if (stopAbgehend != null)
                    {
                        return stopAbgehend.Pos2.Wert;
                    }
                    return marker.Trace.MeasurementMode.Umrechnung((marker.Trace.GammaPoints[Math.Min(Math.Max(0, marker.Position + marker.DeltaPosAbgehendStop), marker.Trace.AnzahlPoints - 1)]),
     false, marker.Trace);
            }
            return 0;
        }

        //Zoomen mit dem Mausrad
        private void MeinZeichenPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Zooms through ZoomenMitMausrad around m_mausPosition, the position MouseMove
            // recorded last, not the wheel event's own position.
            ZoomenMitMausrad.Zoom(e, m_mausPosition, m_zoom, m_offset, m_rectDaten);
            Refresh();
        }

        #endregion

        #endregion
    }
}
