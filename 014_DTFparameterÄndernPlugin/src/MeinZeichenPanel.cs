/*
 * Canvas that draws one trace with the unit flag, limits and dark theme it is given. The setters
 * only store values; TraceZeichnen and Refresh invalidate the canvas so that OnRender redraws.
 */
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DTFparameterÄndern_Plugin
{
    class MeinZeichenPanel : Canvas
    {
        Trace m_trace;
        bool m_einheitMeter;

        private Calvitro.Gamma.Drawings.Limits m_limits;

        public Limits Limits { set { m_limits = value; } }

        public bool EinheitMeter { set { m_einheitMeter = value; } }

        public Trace TraceZeichnen
        {
            set { m_trace = value; Refresh(); }
        }

        public void Refresh()
        {
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn until a trace has been set.
            if (m_trace == null)
                return;

            Rect region = new Rect(new Point(0, 0), this.RenderSize);
            Calvitro.Drawing.IGraphics graphics = new Calvitro.Drawing.Wpf.GraphicsAdapterWpf(drawingContext, region) { CacheImages = true };

            bool capturing = true;

            MesskurvrOhneParameterZeichnen.Zeichnen(m_trace, graphics, this, m_einheitMeter, m_limits, new Calvitro.Gamma.ThemeDark(true), capturing);
        }
    }
}
