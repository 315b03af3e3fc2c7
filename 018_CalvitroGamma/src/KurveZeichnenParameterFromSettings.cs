/*
 * Supplies the parameters used when curves are drawn, taken from the application settings: black
 * grid and frame, the curve line thickness, whether marker deltas are always positive, and the
 * logo. One lazily created instance is shared. DrawLogo chooses a logo drawer on each call: a
 * custom SVG or image file in the sale version, otherwise the embedded SVG resource. Any drawer it
 * replaces is disposed through ResetLogo.
 */
using Calvitro.Drawing;
using Calvitro.Drawing.FromSvg;
using System;
using System.Drawing;
using System.IO;

namespace Calvitro.Gamma
{
    class KurveZeichnenParameterFromSettings : IKurveZeichnenParameter
    {
        /// <summary>
        /// Reads the setting on every access, so a changed setting applies without rebuilding the
        /// parameters.
        /// </summary>
        private class MarkerBeschriftungParameter : IMarkerBeschriftungParameter
        {
            public bool MarkerDeltaImmerPositiv
            {
                get { return Gamma.Properties.Settings.Default.DeltaABS; }
            }
        }

        public static KurveZeichnenParameterFromSettings Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if (m_instance == null)
                {
                    m_instance = new KurveZeichnenParameterFromSettings();
                }
                return m_instance;
            }
        }

        private static KurveZeichnenParameterFromSettings m_instance = null;
        private readonly IMarkerBeschriftungParameter m_markerBeschriftung = new MarkerBeschriftungParameter();
        private interface ILogoZeichner
        {
            void DrawLogo(IGraphics graphics, SizeF size);
        }
        private class LogoZeichnerSVG : ILogoZeichner
        {
            private readonly ISvgDocument m_svgLogo;

            public LogoZeichnerSVG(ISvgDocument svgLogo)
            {
                m_svgLogo = svgLogo;
            }

            /// <summary>
            /// Scales uniformly by the smaller of the two ratios so the whole logo fits. A 200×100
            /// logo in a 100×100 area gets factor 0.5 and covers 100×50 from the current origin.
            /// Prepending applies the scale inside the graphics' current transform.
            /// </summary>
            public void DrawLogo(IGraphics graphics, SizeF size)
            {
                if (m_svgLogo != null)
                {
                    GraphicsHelper.ScaleTransform(
                        graphics,
                        Math.Min(size.Width / m_svgLogo.Size.Width, size.Height / m_svgLogo.Size.Height),
                        System.Drawing.Drawing2D.MatrixOrder.Prepend);
                    m_svgLogo.Render(graphics);
                }
            }
        }
        private class LogoZeichnerImage : ILogoZeichner, IDisposable
        {
            private Image m_image;

            public LogoZeichnerImage(Image image)
            {
                m_image = image;
            }

            /// <summary>
            /// Stretches the image over the whole area, so its aspect ratio is not kept.
            /// </summary>
            public void DrawLogo(IGraphics graphics, SizeF size)
            {
                if (m_image != null)
                {
                    GraphicsHelper.DrawImage(
                        graphics,
                        m_image,
                        new RectangleF(new PointF(0.0f, 0.0f), size));
                }
            }

            public void Dispose()
            {
                if (m_image != null)
                {
                    m_image.Dispose();
                    m_image = null;
                }
            }
        }

        private KurveZeichnenParameterFromSettings()
        {
        }

        /// <summary>
        /// Current logo drawer; it is replaced on DrawLogo calls and disposed through ResetLogo.
        /// </summary>
        private ILogoZeichner m_logoZeichner = null;

        public Color FarbeRaster
        {
            get { return Color.Black; }
        }

        public Color FarbeRahmen
        {
            get { return Color.Black; }
        }

        public float StärkeKurvenLinie
        {
            get { return Gamma.Properties.Settings.Default.StärkeKurvenLinie; }
        }

        public IMarkerBeschriftungParameter MarkerBerschriftung
        {
            get { return m_markerBeschriftung; }
        }

        /// <summary>
        /// A custom logo is only tried in the sale version and when the path names an existing
        /// file. Any load error is swallowed, and a drawer left from an earlier call, if any, stays
        /// in use.
        /// </summary>
        public void DrawLogo(IGraphics graphics, SizeF size)
        {
			if (Gamma.Properties.Settings.Default.KeinLogo)
			{
				return;
			}

			string logoPath = Gamma.Properties.Settings.Default.LogoPath;
            if (Controller.Instance.IsSaleVersion && string.IsNullOrWhiteSpace(logoPath) == false && File.Exists(logoPath))
            {
                try
                {
                    if (Path.GetExtension(logoPath).ToUpper() == ".SVG")
                    {
                        // The logo is loaded again on every draw, and the drawer it replaces is
                        // disposed.
                        ISvgDocument svgLogo = SvgDocumentLoader.Load(logoPath);
                        ResetLogo();
                        m_logoZeichner = new LogoZeichnerSVG(svgLogo);
                    }
                    else
                    {
                        // The stream stays open for the lifetime of the image.
                        Stream stream = new MemoryStream(File.ReadAllBytes(logoPath));
                        {
                            Image tempImage = Image.FromStream(stream);
                            if (tempImage != null)
                            {
                                ResetLogo();
                                m_logoZeichner = new LogoZeichnerImage(tempImage);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Falls back to the embedded SVG when no drawer exists or the path is empty. An empty
            // path also replaces a drawer left from an earlier call.
            if (m_logoZeichner == null || logoPath == "")
            {
                using (MemoryStream stream = new MemoryStream(Properties.Resources.FENTEMEX_Energie_Invert))
                {
                    ISvgDocument svgLogo = SvgDocumentLoader.Load(stream);
                    ResetLogo();
                    m_logoZeichner = new LogoZeichnerSVG(svgLogo);
                }
            }

            m_logoZeichner.DrawLogo(graphics, size);
        }

        /// <summary>
        /// Disposes the drawer when it holds an image; an SVG drawer is just dropped. The next
        /// DrawLogo builds a new one.
        /// </summary>
        public void ResetLogo()
        {
            if (m_logoZeichner is IDisposable)
            {
                (m_logoZeichner as IDisposable).Dispose();
            }
            m_logoZeichner = null;
        }
    }
}
