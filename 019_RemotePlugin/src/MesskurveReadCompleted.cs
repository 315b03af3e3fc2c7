/*
 * When a background read of measurement points finishes, restarts the timer, shows the time since
 * the previous read in the window's stopwatch label, copies the points into messkurven, and
 * finally stores the result of BergTal.BergTalBearbeitung in markerLimit.BergTalWert.
 */
using Calvitro.Drawing;
using Calvitro;
using Calvitro.Gamma;
using System.Windows;

namespace Remote_Plugin
{
	static class MesskurveReadCompleted
	{
		public static void Zuweisen(Window window,Messkurven messkurven, Data data,BackgroundService.MesspunkteAusgelesenErgebnis result,
			SchnellÜbersetzer schnellÜbersetzer,Uhr uhr,AnzeigeStatus m_anzeigeBoolwerte,MarkerLimit markerLimit)
		{
			var stringgröße = "";
			uhr.Timer.Start();
			BackgroundService.MesspunkteAusgelesenErgebnis MessErgebnis;
			MessErgebnis = result;

			// Fewer than two points leave the curves, the label and the stopwatch unchanged.
			if (MessErgebnis.Messpunkte.Length < 2)
				return;
			// Point 0 is overwritten with point 1, in the array that result also refers to.
			MessErgebnis.Messpunkte[0] = result.Messpunkte[1];

			// Only the seconds and milliseconds parts of the elapsed time are used, so 1 min 2.345
			// s shows as "02.345".
			double millisekunde = uhr.Stopuhr.Elapsed.Milliseconds / (double)1000; //Millisekunden
			millisekunde = uhr.Stopuhr.Elapsed.Seconds + millisekunde;
			window.labelStopUhr.Content = schnellÜbersetzer.MessZeit + " " + millisekunde.ToString("00.000") + " " + schnellÜbersetzer.Sekunden + " " + stringgröße;
			uhr.Stopuhr.Reset();
			uhr.Stopuhr.Start();

			// Outside a running measurement the hold list is not cleared and keeps its old points.
			if (m_anzeigeBoolwerte.MessungLäuft)
			{
				messkurven.NormalKurveHold.Clear();
			}
			messkurven.KurveAktiv = new float[MessErgebnis.Messpunkte.Length];
			int Zähler = 0;
			foreach (var Messpunkt in MessErgebnis.Messpunkte)
			{

				messkurven.KurveAktiv[Zähler] = MessErgebnis.Messpunkte[Zähler];
				if (m_anzeigeBoolwerte.MessungLäuft)
				{
					messkurven.NormalKurveHold.Add(MessErgebnis.Messpunkte[Zähler]);
				}
				Zähler++;
			}
			markerLimit.BergTalWert = BergTal.BergTalBearbeitung(messkurven, markerLimit, data,m_anzeigeBoolwerte.Hold);
		}
	}
}
