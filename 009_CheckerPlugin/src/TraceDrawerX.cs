/*
 * Draws lists of lines, with optional text and background boxes, over a trace, and stamps each
 * trace's metadata with a dated checker entry. LinieTextFeldInTrace maps each line's X from a
 * trace value to a point index and then to trace coordinates. Y values, text positions and box
 * corners go straight through the curve matrix. MetaDatenSchreiben puts a new line at the start of
 * the "CheckerPrüfung" metadata and marks the document unsaved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using Calvitro.Gamma.Math2D;
using System.Drawing;
using NeuronalesNetzwerk;
using CheckerKonfigurator;

namespace Checker_Plugin
{
	internal class LinieTextFeldInTrace : ITraceDrawer
	{
		List<Linie> m_linien;
		Trace m_trace;

		public LinieTextFeldInTrace(List<Linie> Linien, Trace trace)
		{
			m_linien = Linien;
			m_trace = trace;
		}

		public void Draw(IGraphics graphics, Matrix3x3 matrixKurve, RectangleF rahmen)
		{
			using (graphics.GetStateService())
			{
				// Clipping to the frame keeps lines and labels inside the plot area.
				graphics.IntersectClip(rahmen);

				for (int i = 0; i < m_linien.Count; i++)
				{
					Vektor2D point1 = new Vektor2D();
					// X1 and X2 hold trace values such as frequencies; WertNachPoint turns them
					// into a point index before TransformX, which is the same kind of input the
					// error drawer passes.
					point1.X = KurveZeichnen.TransformX(m_linien[i].Trace, Umrechnungen.WertNachPoint(m_linien[i].Trace, m_linien[i].X1));
					point1.Y = m_linien[i].Y1;

					Vektor2D point2 = new Vektor2D();
					point2.X = KurveZeichnen.TransformX(m_linien[i].Trace, Umrechnungen.WertNachPoint(m_linien[i].Trace, m_linien[i].X2));
					point2.Y = m_linien[i].Y2;

					Vektor2D EckeOben = new Vektor2D();
					Vektor2D EckeUnten = new Vektor2D();
					Vektor2D EckeObenTransformiert = new Vektor2D();
					Vektor2D EckeUntenTransformiert = new Vektor2D();

					Vektor2D textPoint = new Vektor2D();

					Vektor2D pointTransformiert1 = matrixKurve * point1;
					Vektor2D pointTransformiert2 = matrixKurve * point2;

					Vektor2D pointTextTransformiert = new Vektor2D();

					// Text and background positions are only transformed when they are used;
					// otherwise they stay at the default vector.
					if (m_linien[i].Text != "")
					{
						textPoint.X = m_linien[i].TextPosition.X;
						textPoint.Y = m_linien[i].TextPosition.Y;
						pointTextTransformiert = matrixKurve * textPoint;
					}

					if (m_linien[i].Hintergrund)
					{
						EckeOben.X = m_linien[i].PositionObenLinks.X;
						EckeOben.Y = m_linien[i].PositionObenLinks.Y;
						EckeUnten.X = m_linien[i].PositionUntenRechts.X;
						EckeUnten.Y = m_linien[i].PositionUntenRechts.Y;

						EckeObenTransformiert = matrixKurve * EckeOben;
						EckeUntenTransformiert = matrixKurve * EckeUnten;
					}

					IPen pen = new DPen(m_linien[i].Farbe, 2f, DLineJoin.Round, 10.0f, DLineCap.Round);

					DFont font = new DFont("Arial", m_linien[i].Größe, FontStyle.Regular);
					// Text is always red, whatever the line colour Farbe is.
					IBrush brush = DBrushes.Red;

					// Any exception while drawing one entry is caught and ignored, so the
					// remaining lines are still drawn.
					try
					{
						if (m_linien[i].Hintergrund)
						{																									//if hintergrund an linie mit drangegeben wurde
							// Width and height come from the transformed corners, so the size is
							// positive only when the upper-left corner maps to smaller X and Y
							// than the lower-right one.
							float width = (float)(EckeUntenTransformiert.X - EckeObenTransformiert.X);
							float height = (float)(EckeUntenTransformiert.Y - EckeObenTransformiert.Y);
							IBrush brushHintergrund = new DSolidBrush(m_linien[i].Hintergrundfarbe);
							GraphicsHelper.FillRectangle(graphics, brushHintergrund, new RectangleF(new PointF((float)EckeObenTransformiert.X, (float)EckeObenTransformiert.Y), new SizeF(width, height)));
						}

						GraphicsHelper.DrawLine(graphics, pen, (int)pointTransformiert1.X, (int)pointTransformiert1.Y, (int)pointTransformiert2.X, (int)pointTransformiert2.Y);
						if (m_linien[i].Text != null)
							if (m_linien[i].Text != "")
								graphics.DrawString(m_linien[i].Text, font, brush, new PointF((float)pointTextTransformiert.X, (float)pointTextTransformiert.Y));
					}
					catch
					{
					}
				}
			}
		}

		public Trace Trace { get { return m_trace; } }
	}

	internal static class MetaDatenSchreiben
	{
		public static void Do(Kundendaten kundendaten, List<Trace> traces, IApplication application)
		{
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("de-DE");

			string sprache = GlobalTranslatorService.Translate(" Checker am ", "","de");

			foreach (Trace trace in traces)
			{
				string user = application.User.LoginName;
				// The time is read per trace, so traces stamped in the same run can show different
				// seconds.
				string neuerCheck = System.DateTime.Now.ToString(String.Format("{0}", "dd/MM/yyyy hh:mm:ss"), culture);
				StringBuilder builder = new StringBuilder();
				builder.Append(sprache + neuerCheck + " " + user);
				builder.Append("\r\n");
				// The earlier entries are appended after the new line, so the newest check is
				// always on top.
				builder.Append(trace.MetaData.Get("CheckerPrüfung"));
				trace.MetaData.Set("CheckerPrüfung", builder.ToString());
				// Marks the trace's document unsaved so that the changed metadata is offered for
				// saving.
				application.SetUnsaved(trace.GetDokument());
			}
		}
	}
}
