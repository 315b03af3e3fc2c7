/*
 * Draws a translucent violet rectangle around each entry of an error list on top of a trace, after
 * letting an optional inner drawer paint first. The point indices of each error are mapped to
 * trace coordinates with KurveZeichnen and then to screen coordinates with the curve matrix. The
 * rectangle runs from start to end horizontally and from the maximum down to a chosen height.
 */
using NeuronalesNetzwerk;
using System.Collections.Generic;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Gamma.Math2D;
using Calvitro.Drawing;
using System.Drawing;
using System;

namespace Checker_Plugin
{
	public class TraceDrawerRechteck : ITraceDrawer
	{
		readonly Trace m_trace;
		readonly List<Fehler> m_fehlerliste;
		readonly ITraceDrawer m_innerDrawer;

		public TraceDrawerRechteck(Trace trace, List<Fehler> Fehlerliste = null, ITraceDrawer innerDrawer = null)
		{
			m_fehlerliste = Fehlerliste;
			m_trace = trace;
			m_innerDrawer = innerDrawer;
		}

		public void Draw(IGraphics graphics, Matrix3x3 matrixKurve, RectangleF rahmen)
		{
			// Without an error list nothing is drawn, not even by the inner drawer.
			if (m_fehlerliste == null)
				return;

			if (m_innerDrawer != null)
				m_innerDrawer.Draw(graphics, matrixKurve, rahmen);

			// This is the pixel margin added around each rectangle; once an error wider than 10
			// pixels sets it to 0, it stays 0 for the rest of this Draw call.
			int Randausgleich = 10;

			using (graphics.GetStateService())
			{
				graphics.IntersectClip(rahmen);

				foreach (Fehler fehler in m_fehlerliste)
				{
					Vektor2D MaxIndex = new Vektor2D();
					MaxIndex.X = KurveZeichnen.TransformX(m_trace, fehler.MaxIndex);
					MaxIndex.Y = KurveZeichnen.TransformY(m_trace, fehler.MaxIndex);

					Vektor2D StartIndex = new Vektor2D();
					StartIndex.X = KurveZeichnen.TransformX(m_trace, fehler.StartIndex);
					StartIndex.Y = KurveZeichnen.TransformY(m_trace, fehler.StartIndex);

					Vektor2D EndeIndex = new Vektor2D();
					EndeIndex.X = KurveZeichnen.TransformX(m_trace, fehler.EndeIndex);
					EndeIndex.Y = KurveZeichnen.TransformY(m_trace, fehler.EndeIndex); 

					Vektor2D MinIndex = new Vektor2D();
					// Only Y is set and used for the minimum.
					MinIndex.Y = KurveZeichnen.TransformY(m_trace, fehler.MinIndex);

					Vektor2D MaxIndexTransformiert = matrixKurve * MaxIndex;
					Vektor2D StartIndexTransformiert = matrixKurve * StartIndex;
					Vektor2D EndeIndexTransformiert = matrixKurve * EndeIndex;
					Vektor2D MinIndexTransformiert = matrixKurve * MinIndex;

					// With margin 10, start X 100 and end X 105 give x 90 and width 5 + 20 = 25;
					// an end X of 150 sets the margin to 0, giving x 100 and width 50.
					if(EndeIndexTransformiert.X - StartIndexTransformiert.X > 10)
					{
						Randausgleich = 0;
					}

					double x = (StartIndexTransformiert.X - Randausgleich);
					double y = (MaxIndexTransformiert.Y - Randausgleich);

					double width = (EndeIndexTransformiert.X - StartIndexTransformiert.X) + (2 * Randausgleich);

					// The height is chosen in steps, each overriding the one before. It starts as
					// the minimum-to-maximum distance. It becomes start-to-maximum plus margins
					// when the end is reached or the height is below y. It becomes end-to-maximum
					// plus margins when the end has a larger Y than the start. If the result is 20
					// pixels or less, it falls back to minimum-to-maximum.
					double height = Math.Abs(MinIndexTransformiert.Y - MaxIndexTransformiert.Y);

					if (fehler.EndeErreicht)
					{
						height = (StartIndexTransformiert.Y - MaxIndexTransformiert.Y) + (2 * Randausgleich);
					}

					if (height < y)
					{
						height = (StartIndexTransformiert.Y - MaxIndexTransformiert.Y) + (2 * Randausgleich);
					}

					if (EndeIndexTransformiert.Y > StartIndexTransformiert.Y)
					{
						height = (EndeIndexTransformiert.Y - MaxIndexTransformiert.Y) + (2 * Randausgleich);
					}

					if (height <= 20)
					{                                                                                                      // Wenns zu klein dann ->
						height = Math.Abs(MinIndexTransformiert.Y - MaxIndexTransformiert.Y);                                  //Höhe ist gleich Minimumindex - Max.index
					}

					RectangleF rechteck = new RectangleF((float)x, (float)y, (float)width, (float)height);


					IPen pen = new DPen(Color.BlueViolet, 2f, DLineJoin.Round, 10.0f, DLineCap.Round);
					GraphicsHelper.DrawRectangle(graphics, pen, rechteck);             //Rechteck drawn

					// Alpha 50 keeps the curve visible under the fill.
					DSolidBrush brush = new DSolidBrush(Color.FromArgb(50, 200, 00, 200));
					GraphicsHelper.FillRectangle(graphics, brush, rechteck);             //Rechteck drawn

				}

			}
		}

		public Trace Trace { get { return m_trace; } }	
	}
}
