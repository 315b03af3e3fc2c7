using Calvitro.Gamma.Math2D;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Gamma.Drawings
{
    /// <summary>
    /// Draws a thumbnail of one trace in its colour, like DatensatzIconDrawer for a data set, with
    /// the OTDR badge and a red cross when the trace is not calibrated.
    /// </summary>
    public class TraceIconDrawer
    {
        private readonly Trace m_trace;

        public TraceIconDrawer(Trace trace)
        {
            m_trace = trace;
        }

        public void DrawIcon(Graphics graphics, Rectangle bounds, bool otdr)
        {
            graphics.Clear(Color.FromArgb(255, 40, 40, 40));
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.DrawRectangle(Pens.Gray, new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1));

            try
            {
                RectangleD ausdehnung = KurveZeichnen.GetAusdehnung(m_trace);
                Matrix3x3 matrix = DatensatzIconDrawer.GetMatrix(m_trace, bounds.Size, ausdehnung) * Matrix3x3.Translationsmatrix(new Vektor2D(bounds.X, bounds.Y));
                PointF letzter = PointF.Empty;
                using (Pen pen = new Pen(m_trace.Color, 0.2f))
                {
                    for (int i = 0; i < m_trace.GammaPoints.Count; i++)
                    {
                        Vektor2D punkt = new Vektor2D(KurveZeichnen.TransformX(m_trace, i), KurveZeichnen.TransformY(m_trace, i)) * matrix;
                        PointF aktuell = new PointF((float)punkt.X, (float)punkt.Y);
                        if (i > 0)
                        {
                            graphics.DrawLine(pen, letzter, aktuell);
                        }
                        letzter = aktuell;
                    }
                }
            }
            catch
            {
                // As with the data set icon, a trace that cannot be drawn gives a red icon.
                graphics.Clear(Color.Red);
            }

            if (otdr)
            {
                RoterOTDRpunktZeichnen.Zeichnen(graphics, bounds);
            }

            if (!m_trace.Cal)
            {
                using (Pen pen = new Pen(Color.Red))
                {
                    graphics.DrawLine(pen, bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
                    graphics.DrawLine(pen, bounds.Right, bounds.Top, bounds.Left, bounds.Bottom);
                }
            }
        }
    }
}
