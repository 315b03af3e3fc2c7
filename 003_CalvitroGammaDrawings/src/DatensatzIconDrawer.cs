/*
 * Draws a cached thumbnail of every trace in one Datensatz. The first DrawIcon call renders all
 * curves into a bitmap the size of the bounds, and later calls only blit that bitmap. The
 * dataset's GraphicChanged event disposes the cache, so the next DrawIcon call renders it again.
 * While rendering, it records whether any trace has Cal false and then draws a red cross over the
 * icon. Dispose releases the bitmap and removes the event handler.
 */
using Calvitro.Gamma.Math2D;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Gamma.Drawings
{
    public class DatensatzIconDrawer : IDisposable
    {
        #region Private Felder

        private readonly Datensatz m_datensatz;
        /// <summary>
        /// Rendered icon, or null when it must be rebuilt. Its size is fixed by the bounds of the
        /// call that built it, and it keeps that size until GraphicChanged clears it.
        /// </summary>
        private Image m_cacheImage = null;
        /// <summary>
        /// Calibration state captured at the last rebuild; it is false when at least one trace had
        /// Cal false.
        /// </summary>
        private bool m_cacheCal = true;

        #endregion Private Felder

        #region Öffentliche Konstruktoren

        public DatensatzIconDrawer(Datensatz datensatz)
        {
            m_datensatz = datensatz;
            // This subscription keeps the drawer tied to the dataset until Dispose removes it.
            m_datensatz.GraphicChanged += new ChangedEventHandler(Trace_GraphicChanged);
        }

        #endregion Öffentliche Konstruktoren

        #region Private Methoden

        private void Trace_GraphicChanged(object sender)
        {
            DisposeImage();
        }

        private void DisposeImage()
        {
            if (m_cacheImage != null)
            {
                m_cacheImage.Dispose();
                m_cacheImage = null;
            }
        }

        #endregion Private Methoden

        #region Zeichenmethoden

        public void DrawIcon(Graphics graphics, Rectangle bounds,bool otdr)
        {
            // The dark background is cleared on every call, before the cached image is drawn over
            // it.
            graphics.Clear(Color.FromArgb(255, 40, 40, 40));
            bool cal = true;


            // Rendering happens only when the cache is empty; otherwise the stored bitmap and
            // m_cacheCal are reused.
            if (m_cacheImage == null)
            {
                m_cacheImage = new Bitmap(bounds.Width, bounds.Height);
                using (Graphics cacheGraphics = Graphics.FromImage(m_cacheImage))
                {
                    try
                    {
                        foreach (Trace trace in m_datensatz.Traces)
                        {
                            if(trace.Cal == false) cal = false;
                            cacheGraphics.SmoothingMode = SmoothingMode.HighQuality;
                            cacheGraphics.DrawRectangle(Pens.Gray, new Rectangle(0, 0, bounds.Width - 1, bounds.Height - 1));

                            // Extents and matrix are computed per trace, so each curve is
                            // stretched on its own to fill the icon instead of sharing one scale.
                            RectangleD ausdehnung = KurveZeichnen.GetAusdehnung(trace);
                            Matrix3x3 matrix = GetMatrix(trace, bounds.Size, ausdehnung);
                            PointF lastPoint = PointF.Empty;
                            using (Pen pen = new Pen(trace.Color, 0.2f))
                            {
                                for (int i = 0; i < trace.GammaPoints.Count; i++)
                                {
                                    PointF point = Transform(i, matrix, trace);

                                    // Segments join consecutive points, and the first point only
                                    // seeds lastPoint.
                                    if (i > 0)
                                    {
                                        cacheGraphics.DrawLine(pen, lastPoint, point);
                                    }

                                    lastPoint = point;
                                }
                            }
                        }
                       
                    }
                    catch
                    {
                        // Any exception during rendering paints the whole icon red. The cal value
                        // gathered up to that point is still stored below.
                        cacheGraphics.Clear(Color.Red);
                    }
                }
                m_cacheCal = cal;
            }
            graphics.DrawImageUnscaled(m_cacheImage, bounds.Location);

            if (otdr)
                RoterOTDRpunktZeichnen.Zeichnen(graphics, bounds);

            // The cross appears whenever the cached state says some trace was not calibrated.
            if(m_cacheCal == false) CalOffZeichnen(graphics, bounds);
        }

        private static void CalOffZeichnen(Graphics graphics, Rectangle bounds)
        {
            int max = bounds.Height;
            // Height is used for both axes, so the cross is square and starts at the left edge:
            // for 40x30 bounds it spans 30x30.
            graphics.DrawLine(new Pen(Brushes.Red), 0, 0, max, max);
            graphics.DrawLine(new Pen(Brushes.Red), max, 0, 0, max);
        }

        private PointF Transform(int index, Matrix3x3 matrix, Trace trace)
        {
            // X interpolates linearly from Start to End across the points: with Start 0, End 100
            // and 11 points, index 3 gives 30. Y is the raw gamma value passed through the mode's
            // Umrechnung delegate with false.
            Vektor2D point = new Vektor2D(
                trace.Start + index * ((trace.End - trace.Start) / (trace.GammaPoints.Count - 1)),
                trace.MeasurementMode.Umrechnung.Invoke(trace.GammaPoints[index], false, trace)) * matrix;

            return new PointF((float)point.X, (float)point.Y);
        }

        #endregion Zeichenmethoden

        #region Öffentliche Methoden

        public static Matrix3x3 GetMatrix(Trace trace, Size size, RectangleD ausdehnung)
        {
            // Translation comes first and scaling second: Left/Top move to the origin, then
            // extents scale to pixels. Example: Left 10, Width 50, 100 px wide gives x 35 →
            // (35−10)·2 = 50.
            Matrix3x3 result = Matrix3x3.Translationsmatrix(new Vektor2D(-ausdehnung.Left, -ausdehnung.Top));
            result *= Matrix3x3.Skalierungsmatrix(size.Width / ausdehnung.Width, size.Height / ausdehnung.Height);
            return result;
        }

        public void Dispose()
        {
            // Dispose must be called to detach the handler; otherwise the dataset keeps a
            // reference to this drawer.
            DisposeImage();
            m_datensatz.GraphicChanged -= new ChangedEventHandler(Trace_GraphicChanged);
        }

        #endregion Öffentliche Methoden
    }
}
