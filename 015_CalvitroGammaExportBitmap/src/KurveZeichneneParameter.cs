/*
 * Fixed drawing parameters for image export: a black frame, a gray grid, curve line width 1 and
 * the export's marker label settings.
 */
using System.Drawing;
using Calvitro.Drawing;


namespace Calvitro.Gamma.ExportBitmap
{
    class KurveZeichneneParameter : IKurveZeichnenParameter
    {
        readonly IMarkerBeschriftungParameter m_markerParameter = new MarkerBeschriftungParameter();

        public Color FarbeRahmen => Color.Black;
        public Color FarbeRaster => Color.Gray;


        public IMarkerBeschriftungParameter MarkerBerschriftung => m_markerParameter;
        public float StärkeKurvenLinie => 1;
        /// <summary>
        /// Leaves the exported image without a logo.
        /// </summary>
        public void DrawLogo(IGraphics graphics, SizeF size)
        {
        }
    }
}
