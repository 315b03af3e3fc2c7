/*
 * Builds the line objects that the trace overlays draw. Durchstreichen returns red cross-out
 * lines, either for a frequency range or for a whole trace. Linie carries one line's endpoints and
 * colour, plus optional text or a background rectangle. X values are trace values and Y values are
 * scale units; LinieTextFeldInTrace converts both for drawing.
 */
using System.Collections.Generic;
using System.Drawing;
using Calvitro.Gamma;
using NeuronalesNetzwerk;

namespace Checker_Plugin
{
	public static class Durchstreichen
	{
		/// <summary>
		/// Erstellt 4 Linien, um einen Frequenzbereich zu durchstreichen: von Links unten nach Rechts oben, von Links oben nach Rechts unten, sowie die linke und die rechte Begrenzung.
		/// </summary>
		public static List<Linie> MessungDurchstreichen(Trace trace, MultiRTLFrequenzbereich frq)
		{
			List<Linie> LinienListe = new List<Linie>();
			// Each line spans the full vertical scale from ScaleBottom to ScaleTop, so the cross
			// covers the range wherever the curve lies.
			Linie linie = new Linie(trace, frq.F1, trace.ScaleBottom, frq.F2, trace.ScaleTop, Color.Red);
			LinienListe.Add(linie);
			linie = new Linie(trace, frq.F1, trace.ScaleTop, frq.F2, trace.ScaleBottom, Color.Red);
			LinienListe.Add(linie);
			// The two vertical lines at F1 and F2 mark the edges of the range.
			linie = new Linie(trace, frq.F1, trace.ScaleTop, frq.F1, trace.ScaleBottom, Color.Red);
			LinienListe.Add(linie);
			linie = new Linie(trace, frq.F2, trace.ScaleTop, frq.F2, trace.ScaleBottom, Color.Red);
			LinienListe.Add(linie);

			return LinienListe;
		}

		/// <summary>
		/// Draws the same diagonal cross, but over the whole trace from Start to End and without
		/// edge lines.
		/// </summary>
		public static List<Linie> Messung_Durchstreichen(Trace trace)
		{
			List<Linie> LinienListe = new List<Linie>();
			Linie linie = new Linie(trace, trace.Start, trace.ScaleBottom, trace.End, trace.ScaleTop, Color.Red);
			LinienListe.Add(linie);
			linie = new Linie(trace, trace.Start, trace.ScaleTop, trace.End, trace.ScaleBottom, Color.Red);
			LinienListe.Add(linie);

			return LinienListe;
		}
	}

	public class Linie
	{
		/// <summary>
		/// Every Linie starts with a new placeholder trace, and each constructor replaces it with
		/// the given one.
		/// </summary>
		public Trace Trace = new Trace(new Datensatz(new Dokument()));

		public double X1 = 0;
		public double Y1 = 0;
		public double X2 = 0;
		public double Y2 = 0;

		public Color Farbe = new Color();

		public string Text = "";
		public float Größe = 1;
		public PointF TextPosition = new PointF(0, 0);

		public Color Hintergrundfarbe = new Color();
		public PointF PositionObenLinks = new PointF(0, 0);
		public PointF PositionUntenRechts = new PointF(0, 0);
		public bool Hintergrund = false;

		/// <summary>
		/// Only this constructor sets Hintergrund and the background corners; lines built with the
		/// other constructors keep Hintergrund false.
		/// </summary>
		public Linie(Trace trace, double x1, double y1, double x2, double y2, Color farbe, bool hintergrund, Color hintergrundFarbe, PointF positionObenLinks, PointF positionUntenRechts)     // Für Hintergrundfarben
		{
			X1 = x1;
			X2 = x2;
			Y1 = y1;
			Y2 = y2;
			Farbe = farbe;
			Trace = trace;
			Hintergrundfarbe = hintergrundFarbe;
			PositionObenLinks = positionObenLinks;
			PositionUntenRechts = positionUntenRechts;
			Hintergrund = hintergrund;
		}

		public Linie(Trace trace, double x1, double y1, double x2, double y2, Color farbe)                             //Für normale Linien
		{
			X1 = x1;
			X2 = x2;
			Y1 = y1;
			Y2 = y2;
			Farbe = farbe;
			Trace = trace;
		}

		/// <summary>
		/// The text is drawn only when it is non-empty, at TextPosition, using Größe as the font
		/// size.
		/// </summary>
		public Linie(Trace trace, double x1, double y1, double x2, double y2, Color farbe, string text, float größe, PointF position)      // Für Linien mit Texten
		{
			X1 = x1;
			X2 = x2;
			Y1 = y1;
			Y2 = y2;
			Farbe = farbe;
			Trace = trace;
			Text = text;
			Größe = größe;
			TextPosition = position;
		}

		/// <summary>
		/// Converts both Y values in place from dB to VSWR, so calling it twice converts twice.
		/// </summary>
		public void DBnachVSWRumrechner()
		{
			Y1 = Umrechnungen.DBnachVswrUmrechner(Y1);
			Y2 = Umrechnungen.DBnachVswrUmrechner(Y2);
		}
	}
}
