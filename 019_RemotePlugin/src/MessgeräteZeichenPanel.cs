using Calvitro.Gamma;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Remote_Plugin
{
    /// <summary>
    /// The picture of the searched device in MessgerätSuchen; the device drawing paints into it
    /// through the shared drawing code.
    /// </summary>
    public class MessgeräteZeichenPanel : Canvas
    {
        private IMessgerätZeichnen m_messgerät;

        public ThemeDark SystemFarben { get; set; }

        /// <summary>
        /// Setting a drawing repaints the panel.
        /// </summary>
        public IMessgerätZeichnen Messgerät
        {
            get => m_messgerät;
            set
            {
                m_messgerät = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (m_messgerät == null || SystemFarben == null)
            {
                return;
            }
            Rect rect = new Rect(new Point(0, 0), RenderSize);
            Calvitro.Drawing.IGraphics graphics = new Calvitro.Drawing.Wpf.GraphicsAdapterWpf(dc, rect);
            m_messgerät.Zeichnen(graphics, (int)RenderSize.Width, (int)RenderSize.Height, SystemFarben);
        }
    }
}
