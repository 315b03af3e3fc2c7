using System.Drawing;
using Calvitro.Drawing;
using Calvitro.Gamma.Math2D;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Draws something over a trace in the plot.
    /// </summary>
    public interface ITraceDrawer
    {
        Trace Trace { get; }

        void Draw(IGraphics graphics, Matrix3x3 matrixKurve, RectangleF rahmen);
    }

    public interface IKurveZeichnenParameter
    {
        Color FarbeRahmen { get; }

        Color FarbeRaster { get; }

        float StärkeKurvenLinie { get; }

        IMarkerBeschriftungParameter MarkerBerschriftung { get; }

        void DrawLogo(IGraphics graphics, SizeF size);
    }

    public interface IMarkerBeschriftungParameter
    {
        bool MarkerDeltaImmerPositiv { get; }
    }
}
