/*
 * Scales and shifts the given polygon points into pixels, then draws their outline with a 1-pixel
 * pen in the given colour.
 */
using Calvitro;
using Calvitro.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Remote_Plugin
{
	internal static class VieleckFüllen
	{
		public static void Füllen(IGraphics graphics, PointF[] points, System.Drawing.Color farbe, float vergrößerung, float xOffset, float yOffset)
		{

			GraphicsPath TestgraphicsPath = new GraphicsPath();
			PointF? Vorpunkt = null;
			for (int p = 0; p < points.Length; p++)
			{
				// The caller's array is changed in place, so passing the same array twice scales
				// it twice.
				points[p].X = (points[p].X * vergrößerung) + xOffset;
				points[p].Y = (points[p].Y * vergrößerung) + yOffset;
				if (Vorpunkt != null)
				{
					TestgraphicsPath.AddLine(Vorpunkt.Value, points[p]);
				}
				Vorpunkt = points[p];
			}
			TestgraphicsPath.CloseFigure();
			GraphicsHelper.DrawPolygon(graphics, new DPen(farbe, 1), points);
		}
	}
}
