/*
 * Reads a sweep from the instrument over a VISA session and converts it to float arrays. Both
 * public methods start a sweep with :INIT and poll :STATus:OPERation? until it no longer answers
 * "0", re-sending :INIT whenever the seconds part of the stopwatch exceeds 5. They then switch to
 * ASCII and read :TRAC? as comma-separated text. GetVNAMesspunkte turns value pairs into gamma
 * values and resamples them to 2204 points with Scalierer; GetTransmissionMesspunkt converts dB
 * values to gamma, optionally subtracting calibration data first.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using NationalInstruments.VisaNS;

namespace Remote_Plugin;

internal static class S331eMesspunkteAuslesen
	{
		public static float[] GetVNAMesspunkte(MessageBasedSession basisSession)
		{
			

			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture;
			var messpunkteListe = new List<float>();
			S331eSCPIreadWrite.SCPIWrite(":INIT", basisSession);
			var vnaModus = "0";
			var timer = new Stopwatch();
			timer.Start();
			while (vnaModus=="0")
			{
				if (timer.Elapsed.Seconds>5){timer.Restart();S331eSCPIreadWrite.SCPIWrite(":INIT",basisSession);}
				vnaModus = S331eSCPIreadWrite.SCPIreadstring(":STATus:OPERation?", basisSession);
			}

			S331eSCPIreadWrite.SCPIWrite(":FORMat ASCii", basisSession);
			var daten = S331eSCPIreadWrite.SCPIreadString(":TRAC?",0x82050, basisSession).Split(',');
			string data = "";
			bool isData = false;
			string trace = "";
			// Drops every character before the first '-' in the first token, so "ab-0.25" becomes
			// "-0.25"; with no '-', trace stays empty.
			for (int i = 0; i < daten[0].Length; i++)
			{
				data = daten[0].Substring(i, 1);
				if (data == "-")
				{
					isData = true;
				}
				if (isData)
				{
					trace += data;
				}
			}

			if (daten.Length > 4)
			{
				if (trace=="")
				{
					daten[0] = daten[2];
					daten[1] = daten[3];
				}
				
				else
				{
					daten[0] = trace;
				}
			}
			// Tokens are taken in pairs, each divided by 10^6, the first used as imag and the
			// second as real; an odd trailing token is ignored.
			for (int i = 0; i < daten.Length - 1; i += 2)
			{
				
				double imag = double.Parse(daten[i], entwicklungskultur)/1000000.0;
				double real = double.Parse(daten[i + 1], entwicklungskultur)/1000000.0;
				var gamma = Calvitro.Gamma.Umrechnungen.VNAnachGamma(imag, real);
				messpunkteListe.Add((float)gamma);
			}
			return Scalierer(messpunkteListe, 2204, false).ToArray();
		}
		private static List<float> Scalierer(List<float> trace, int zielAnzahl, bool isDTF)
		{
			if (trace.Count==0){return trace;}
			var scaliertTrace = new List<float>();
			int lastPosition = -1;
			for (int i = 0; i < zielAnzahl; i++)
			{
				// Nearest-lower index mapping: with 1102 points and zielAnzahl 2204, i = 0, 1, 2,
				// 3 map to 0, 0, 1, 1, so shorter traces repeat samples.
				int position = trace.Count * i / zielAnzahl;
				if (position == lastPosition)
				{
					scaliertTrace.Add(trace[position]);
				}
				else if (position - lastPosition == 1)
				{
					scaliertTrace.Add(trace[position]);
				}
				else
				{
					scaliertTrace.Add(trace[position]);
				}
				lastPosition = position;
			}

			if (!isDTF)
			{
				// Runs of equal values are replaced by straight lines, so [a,a,b,b,c,c] becomes
				// [a,(a+b)/2,b,(b+c)/2,c,c]. The final run stays flat because no change follows
				// it.
				int begin = 0;
				int ende = 0;
				double lastValue = scaliertTrace[0];
				for (int i = 0; i < scaliertTrace.Count; i++)
				{
					if (lastValue == scaliertTrace[i]) 
					{
						ende++;
						continue;
					}
					else
					{
						float delta = 0;
						delta = scaliertTrace[ende] - scaliertTrace[begin];
						// After the first run, ende sits one before the changing index because
						// begin and ende were reset to i; it is advanced so the line ends on the
						// new value.
						if (begin > 0){ende++;

							delta = scaliertTrace[ende] - scaliertTrace[begin];
						}
						float x_Delta = delta / (ende - begin);
						float akDelta = 0;
						lastValue = scaliertTrace[ende];
						for (int j = begin + 1; j < ende; j++)
						{
							akDelta += x_Delta;
							scaliertTrace[j] = scaliertTrace[begin] + akDelta;
						}
						begin = i;
						ende = i;
						if (begin < 0){begin = 0; }
						
					}
				}
			}

			return scaliertTrace;
		}
		public static float[] GetTransmissionMesspunkt(bool kalibrierung, MessageBasedSession basisSession, bool transmissionKalibrierung, float[] transmissionKaldaten)
		{

			

			CultureInfo entwicklungskultur =CultureInfo.InvariantCulture;
			var traceList = new List<float>();
			S331eSCPIreadWrite.SCPIWrite(":INIT", basisSession);
			var timer = new Stopwatch();
			timer.Start();
			var modus = "0";
			while (modus=="0")
			{
				if (timer.Elapsed.Seconds>5)
				{
					timer.Restart();
					S331eSCPIreadWrite.SCPIWrite(":INIT",basisSession);
				}
				modus = S331eSCPIreadWrite.SCPIreadstring(":STATus:OPERation?", basisSession);
			}


			S331eSCPIreadWrite.SCPIWrite(":FORMat ASCii", basisSession);
			var messdaten = S331eSCPIreadWrite.SCPIreadString(":TRAC?", 0xB3ED, basisSession).Split(',');
			// The first two tokens are overwritten with tokens 2 and 3 before any conversion.
			messdaten[0] = messdaten[2];
			messdaten[1] = messdaten[3];
			// The two conditions are complements, so exactly one branch runs. The calibrated
			// branch stops at whichever is shorter: the token count minus one, or the calibration
			// array.
			if (!kalibrierung & transmissionKalibrierung)
			{
				for (int i = 0; i < messdaten.Length - 1; i++)
				{
					if (i>transmissionKaldaten.Length-1)
					{
						break;
					}
					double daten = double.Parse(messdaten[i], entwicklungskultur);
					daten -= transmissionKaldaten[i];
					traceList.Add((float)Calvitro.Gamma.Umrechnungen.DBnachGamma(daten));
				}
			}
			if (kalibrierung || !transmissionKalibrierung)
			{
				foreach (var dats in messdaten)
				{
					if (dats=="")
					{
						continue;
					}
					double daten = double.Parse(dats, entwicklungskultur);
					traceList.Add((float)Calvitro.Gamma.Umrechnungen.DBnachGamma(daten));
				}
			}
			
			return traceList.ToArray();
		}
		
	}
