using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
	static class MarkerZeichnen
    {
		/// <summary>
		/// Zeichnet die Markerstriche und den Aktiven Marker mit seiner Position
		/// </summary>
		public static void Zeichnen(IGraphics graphics,Data data, MarkerLimit markerLimit, int offsetY, 
			List<Rectangle> kollisionsListe, Size panelGröße, SchnellÜbersetzer schnellÜbersetzer, ThemeDark systemFarben)
		{
			// Without calibration no markers are drawn.
			if (data.KalOn == false)
			{
				return;
			}
			string bergTalWert = markerLimit.BergTalWert;
			float anzahlMesspunkte;

			/* Anzahl Messpunkte aussuchen */
			if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
			{
				anzahlMesspunkte = data.Messgerät.MesspunkteTransmission;
			}
			else
			{
				anzahlMesspunkte = data.Messgerät.Messpunkte;
			}

			/* Je nach Modus die Anzahl Messpunkte auswählen */
			if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
			{
				anzahlMesspunkte = data.Messgerät.MesspunkteTransmission;
			}

			DPen penMarker = new DPen(systemFarben.Marker, 1, DLineJoin.Miter, 10, DLineCap.Square);

			// Pixels per measurement point; a marker at point p sits at teilerX * p plus the
			// 50-pixel left margin.
			float teilerX = panelGröße.Width / anzahlMesspunkte;

			// Marker slots that are switched off come back as -1 and are skipped.
			int[] markerPointPosition = MarkerDatenKopieren(markerLimit);

			MarkerStrichZeichnen(markerPointPosition, panelGröße, penMarker, teilerX, graphics, offsetY);

			/* Position der Marker am unteren Rand der Kurve "Schildchen" Zeichnen*/
			for (int i = 0; i < markerPointPosition.Length; i++)
			{
				if (markerPointPosition[i] == -1)
				{
					continue;
				}

				int markerXposition = (int)(teilerX * markerPointPosition[i]) + 50;
				string markerText = "";

				// Only the active marker shows the peak, valley or active text; the others show
				// their number only.
				if (i == markerLimit.MarkerDaten.AktiverMarker)
				{
					markerText = MarkerAktivText(data, bergTalWert, schnellÜbersetzer,i);
				}
				else
				{
					markerText = $" M{i + 1}";
				}
				// Each label is added to kollisionsListe, so later markers avoid labels drawn
				// earlier in the same pass.
				Schildchenzeichnen(16, markerText, graphics, panelGröße, kollisionsListe, markerXposition, offsetY,systemFarben);
			}
		}

		/// <summary>
		/// Wahlt aus welcher Max Min Aktiv Text eingetragen wird
		/// </summary>
		static string MarkerAktivText(Data data, string bergTalWert, SchnellÜbersetzer schnellÜbersetzer, int markerIndex)
		{
            switch (data.Enums.BergTal)
            {
                case MessmodusEnums.BergTal.Berg:
					return $" {schnellÜbersetzer.Max} {bergTalWert} ";

				case MessmodusEnums.BergTal.Tal:
					return $" {schnellÜbersetzer.Min} {bergTalWert} ";

				case MessmodusEnums.BergTal.Aus:
					return $" M{markerIndex + 1} {schnellÜbersetzer.Aktiv} ";

				default:
					return "";
			}
		}

		/// <summary>
		/// Zeichnet das Schildchen unter dem Marker.
		/// Dafür ist ein Graues Rechteck verantwortlich.
		/// </summary>
		static void Schildchenzeichnen(float zeichenGröße, string text, IGraphics graphics, Size panelGröße, List<Rectangle> kollisionsListe, int markerXposition, int offsetY, ThemeDark systemFarben)
		{
			Calvitro.Drawing.DFont zeichenSchrift = new Calvitro.Drawing.DFont("Arial", zeichenGröße, FontStyle.Regular);
			int nachLinksGehen = 0;

			/* Brush zum Füllen des Schildchens und brush zum Füllen des Textes*/
			DSolidBrush schildchenHintergrund = new DSolidBrush(systemFarben.PlotHintergrund);
			DSolidBrush schriftart = new DSolidBrush(systemFarben.Marker);

			int textBreite = Stringlänge.Länge(text, zeichenSchrift);

			//Ausserhalb von rechten Rand?
			if (markerXposition > panelGröße.Width - textBreite)
			{
				nachLinksGehen = 0 - Stringlänge.Länge(text, zeichenSchrift);
			}

			//Ausserhalb von linken Rand?
			if (markerXposition < 0)
			{
				markerXposition = 0;
			}

			/*  Erstelle das Rechteck*/
			Rectangle zuZeichnen = new Rectangle(markerXposition + nachLinksGehen,
				panelGröße.Height - Stringlänge.Höhe(text, zeichenSchrift) + offsetY - 4,
				Stringlänge.Länge(text, zeichenSchrift), Stringlänge.Höhe(text, zeichenSchrift));

			/* Kollisionserkennung um das Kästchen zu verschieben bis es frei ist*/
			Point schnittpunkt = Kollisionserkennung.Erkennen(kollisionsListe, zuZeichnen, panelGröße.Height);

			/* Rechteck zeichnen und mit Text beschreiben*/
			GraphicsHelper.FillRectangle(graphics, schildchenHintergrund, schnittpunkt.X, schnittpunkt.Y,
				Stringlänge.Länge(text, zeichenSchrift), Stringlänge.Höhe(text, zeichenSchrift));

			GraphicsHelper.DrawString(graphics, text, zeichenSchrift, schriftart, schnittpunkt.X, schnittpunkt.Y);

			/* Rechteck wird der liste zum Kollisionsprüfung hinzugefügt*/
			Rectangle hinzugefügt = new Rectangle(schnittpunkt.X, schnittpunkt.Y, Stringlänge.Länge(text, zeichenSchrift),
				Stringlänge.Höhe(text, zeichenSchrift));

			kollisionsListe.Add(hinzugefügt);

			GraphicsHelper.DrawRectangle(graphics, new DPen(systemFarben.Marker, 1, DLineJoin.Miter, 10, DLineCap.Square),hinzugefügt);

			// Lays a slight dark shade over the label after its border.
			DSolidBrush schwarz = new DSolidBrush(Color.FromArgb(15, 0, 0, 0));

			GraphicsHelper.FillRectangle(graphics, schwarz, hinzugefügt);
		}

		/// <summary>
		/// Zeichnet den Markerstrich in des Diagramm zu der position auf der X Achse
		/// </summary>
		static void MarkerStrichZeichnen(int[] markerPointPosition, Size panelGröße, DPen pen, float teilerX, IGraphics graphics, int offsetY)
		{
			for (int i = 0; i < markerPointPosition.Length; i++)
			{
				if (markerPointPosition[i] == -1)
				{
					continue;
				}

				int markerXposition = (int)(teilerX * markerPointPosition[i]) + 50;

				// The upper limit is the panel width plus 70, because of the double minus.
				if (markerXposition < 0 || markerXposition > panelGröße.Width - KurvenZeichenOffsets.PanelWidthOffset)
				{
					continue;
				}

				GraphicsHelper.DrawLine(graphics, pen, markerXposition, offsetY, markerXposition, panelGröße.Height + offsetY);
			}
		}

		/// <summary>
		/// Kopiert die Marker in ein eigenes Array für eine kurze Auswertung
		/// </summary>
		static int[] MarkerDatenKopieren(MarkerLimit markerLimit)
		{
			//Position vom Markeranfang in ein Array kopieren
			int[] markerPointPosition = new int[6];
			for (int i = 0; i < markerPointPosition.Length; i++)
			{
				// Copies the positions so the marker data itself is never changed by the -1 for
				// switched-off markers.
				markerPointPosition[i] = markerLimit.MarkerDaten.MarkerPointPosition[i];
				if (markerLimit.MarkerDaten.MarkerIsOn[i] == false)
				{
					markerPointPosition[i] = -1;
				}
			}
			return markerPointPosition;
		}
	}
}
