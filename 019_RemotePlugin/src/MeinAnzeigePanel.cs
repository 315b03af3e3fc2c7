/*
 * A WPF Canvas that draws the measurement display. AnzeigePanelRefresh stores every drawing input
 * in fields and calls InvalidateVisual. WPF then calls OnRender, which wraps the DrawingContext in
 * a graphics adapter and passes that adapter and all stored inputs to PanelPaint.KurveZeichnen.
 * Until the first refresh has set m_data, OnRender returns before even the base rendering runs.
 */
using Calvitro.Gamma;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;

namespace Remote_Plugin
{
    class MeinAnzeigePanel : Canvas
    {
        SchnellÜbersetzer m_schnellÜbersetzer;
        RtlTabelle m_rtlKundendatenTabelle;
        /// <summary>
        /// This field doubles as the "ready" flag that OnRender checks.
        /// </summary>
        Data m_data;
        Window m_window;
        MessPlotZeichnen m_kurveZeichnen;
        MarkerLimit m_markerLimit;
        AnzeigeStatus m_anzeigeBoolWerte;
        BackgroundService m_backgroundService;
        ExportMessungenZähler m_exportZähler;
        Messkurven m_messkurven;
        ThemeDark m_systemFarben;
        protected override void OnRender(DrawingContext dc)
        {
            if (m_data == null)
            {
                return;
            }

            base.OnRender(dc);

            Rect rect = new Rect(new Point(0, 0), this.RenderSize);
            // The adapter covers the whole render area, and image caching is switched on.
            Calvitro.Drawing.IGraphics graphics = new Calvitro.Drawing.Wpf.GraphicsAdapterWpf(dc, rect) {CacheImages = true};

            PanelPaint.KurveZeichnen(m_schnellÜbersetzer, m_rtlKundendatenTabelle, m_data, m_window, m_kurveZeichnen, m_markerLimit,
                m_anzeigeBoolWerte, m_backgroundService, m_exportZähler, graphics, m_messkurven,m_systemFarben);
        }

        public void AnzeigePanelRefresh(SchnellÜbersetzer schnellÜbersetzer, RtlTabelle rtlKundendatenTabelle, Data data, Window window, MessPlotZeichnen kurveZeichnen, MarkerLimit markerLimit, AnzeigeStatus anzeigeBoolWerte, BackgroundService backgroundService, ExportMessungenZähler exportZähler,Messkurven messkurven,ThemeDark systemFarben)
        {
            m_schnellÜbersetzer = schnellÜbersetzer;
            m_rtlKundendatenTabelle = rtlKundendatenTabelle;
            m_data = data;
            m_window = window;
            m_kurveZeichnen = kurveZeichnen;
            m_markerLimit = markerLimit;
            m_anzeigeBoolWerte = anzeigeBoolWerte;
            m_backgroundService = backgroundService;
            m_exportZähler = exportZähler;
            m_messkurven = messkurven;
            m_systemFarben = systemFarben;
            // InvalidateVisual schedules a new OnRender instead of drawing right away, so all
            // fields must be assigned before this call.
            InvalidateVisual();
        }
    }
}
