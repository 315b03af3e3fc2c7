/*
 * Averages 10·log10 of the measurement data between the averaging limits CLMittelungF1 and
 * CLMittelungF2. It marks the start and end of that range on the graph with two triangles and
 * returns the absolute mean, rounded to one decimal.
 */
using System;
using Calvitro.Gamma;
using Calvitro.Drawing;
using System.Drawing;
using Calvitro;

using System.Drawing.Drawing2D;


namespace Remote_Plugin
{
	public static class MittelDämpfungErmitteln
	{
		public static double DämpfungErmitteln(float[] messDaten, Data data, double teilerX, double teilerY, IGraphics graphics, int höhe, double[] messpunkte, Calvitro.Gamma.ThemeDark systemFarben)
		{
			int startX;
			int endeX;

			double von = data.CLMittelungF1;
			double bis = data.CLMittelungF2;

			// Both limits zero (or summing to zero) returns 0 and draws nothing.
			if (von + bis == 0)
			{
				return 0;
			}

			// A limit outside F1..F2 resets both limits to the full span and writes them back into
			// data.
			if (von < data.F1 || bis > data.F2)
			{
				von = data.F1;
				bis = data.F2;
				data.CLMittelungF1 = data.F1;
				data.CLMittelungF2 = data.F2;
			}
			startX = Calvitro.Gamma.Umrechnungen.WertNachPoint(messDaten.Length, data.F1, data.F2, von);
			endeX = Calvitro.Gamma.Umrechnungen.WertNachPoint(messDaten.Length, data.F1, data.F2, bis);

			// The end index is clamped to messpunkte, not to messDaten.
			if (endeX >= messpunkte.Length)
			{
				endeX = messpunkte.Length - 1;
			}

			if (startX < 0)
			{
				startX = 0;
			}

			float y1;
			float y2;
			// The screen y is measured down from data.Top, and values above Top are clamped to 0.
			y2 = (float)(teilerY * -((float)messpunkte[startX] - (float)data.Top));
			y1 = (float)(teilerY * -((float)messpunkte[endeX] - (float)data.Top));

			if (y2 < 0)
			{
				y2 = 0;
			}
			if (y1 < 0)
			{
				y1 = 0;
			}

			float x1;
			float x2;

			x2 = (int)(teilerX * (float)startX);
			x1 = (int)(teilerX * (float)endeX);

			// Marker x positions are shifted right by 50 pixels.
			x2 += 50;
			x1 += 50;
			// The start triangle has its tip on the range start and opens to the left, and the end
			// triangle opens to the right.
			Calvitro.GraphicsHelper.FillPolygon(graphics, new DSolidBrush(systemFarben.RasterRahmen),
			new PointF[] { new PointF(x2, y2), new PointF(x2 - 10, y2 - 10), new PointF(x2 - 10, y2 + 10)
			}, FillMode.Alternate);
			Calvitro.GraphicsHelper.FillPolygon(graphics, new DSolidBrush(systemFarben.RasterRahmen),
			new PointF[] { new PointF(x1, y1), new PointF(x1 + 10, y1 - 10), new PointF(x1 + 10, y1 + 10)
			}, FillMode.Alternate);

			float messWert = 0;
			int Schleifendurchläufe;
			// endeX is excluded, so startX 10 and endeX 20 sum ten points and divide by 10; equal
			// indices give 0/0, which is NaN.
			for (int MessPunkt = startX; MessPunkt < endeX; MessPunkt++)
			{
				messWert = (float)(10 * Math.Log10(messDaten[MessPunkt])) + messWert; //Messwerte
			}
			Schleifendurchläufe = endeX - startX;
			return Math.Abs(Math.Round((double)(messWert) / Schleifendurchläufe, 1));
		}
	}
}
