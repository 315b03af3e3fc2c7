/*
 * Wraps another trace drawer and forwards both Draw and Trace to it unchanged, adding no drawing
 * of its own.
 */
using System.Drawing;
using Calvitro.Gamma;
using Calvitro.Gamma.Math2D;
using Calvitro.Drawing;
namespace Checker_Plugin
{
	public class TraceDrawer : ITraceDrawer
	{
		ITraceDrawer m_innerDrawer;

		public TraceDrawer(ITraceDrawer drawer)
		{
			m_innerDrawer = drawer;
		}

		public void Draw(IGraphics graphics, Matrix3x3 matrixKurve, RectangleF rahmen)
		{
			m_innerDrawer.Draw(graphics, matrixKurve, rahmen);
		}

		public Trace Trace => m_innerDrawer.Trace;
	}
}
