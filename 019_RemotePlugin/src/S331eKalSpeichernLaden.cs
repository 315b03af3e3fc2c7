/*
 * Saves and restores a measurement setup, with its markers and limit lines, in one of two ways
 * chosen by the VNA mode. Outside TM mode, KalibrierungSpeichern pushes the display scale,
 * markers, limit points and measurement mode to the instrument by SCPI, then has the instrument
 * store its state under the given name. KalLaden has the instrument load that state and rebuilds
 * data and markerLimit from SCPI queries and the trace preamble. The measurement mode travels as
 * the delta flag of one marker, so saving and loading must keep the same mode-to-marker mapping.
 * In TM mode nothing goes to the instrument: calibration values, settings and markers are written
 * to a file with BinaryFormatter and read back through KalibrierBinder.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NationalInstruments.VisaNS;

namespace Remote_Plugin;

	internal static class S331eKalSpeichernLaden
	{
		/// <summary>
		/// Stores the setup under fileName. markerLimit is replaced by its sorted copy before use,
		/// so the limit points are sent, or serialized in TM mode, in the order S331ELimitSortieren
		/// gives.
		/// </summary>
		public static void KalibrierungSpeichern(string fileName, MarkerLimit markerLimit, Data data, MessageBasedSession basisSession, S331EEnum.VnaModus vnaModus, float[] transmissionKaldaten)
		{
			markerLimit = S331ELimitSortieren.Sortieren(markerLimit);
			if (vnaModus != S331EEnum.VnaModus.TM)
			{
				// Marker number whose delta flag will encode the measurement mode, e.g. DTF uses
				// marker 2; KalLaden reverses this mapping. Any mode not listed leaves 0.
				int markerModus = 0;
				switch (data.Enums.MessModus)
				{
					case MessmodusEnums.Modus.CL:
						markerModus = 1;
						break;
					case MessmodusEnums.Modus.DTF:
						markerModus = 2;
						break;
					case MessmodusEnums.Modus.RTL:
						markerModus = 3;
						break;
					case MessmodusEnums.Modus.Time:
						markerModus = 4;
						break;
					case MessmodusEnums.Modus.VSWR:
						markerModus = 5;
						break;
				}

				SetVNATop(data.Top, basisSession);
				SetVNABottom(data.Bottom, basisSession);

				// All markers are switched off first, so only markers flagged in MarkerIsOn end up
				// active; positions of markers that are off are not sent. CL and Time positions
				// are distances, the other modes frequencies in MHz.
				SetAllMarkersOFF(basisSession);
				for (int i = 0; i < 6; i++)
				{
					double position = markerLimit.MarkerDaten.MarkerPointPosition[i];
					if (markerLimit.MarkerDaten.MarkerIsOn[i])
					{
						if ((data.Enums.MessModus == MessmodusEnums.Modus.CL) ||
						    (data.Enums.MessModus == MessmodusEnums.Modus.Time))
						{
							SetMarkerDTFPosition(i + 1, position, basisSession);
						}
						else
						{
							SetMarkerFrequencyPosition(i + 1, position, basisSession);
						}
					}
				}
				// Delta is cleared on markers 1 to 5 before the one for the mode is set, so at
				// most one delta flag is on when the state is stored and KalLaden can find it.
				for (int i = 1; i < 6; i++)
				{
					S331eSCPIreadWrite.SCPIWrite(":CALCulate:MARKer" + i + ":DELTa OFF", basisSession);
				}
				S331eSCPIreadWrite.SCPIWrite(":CALCulate:MARKer" + markerModus + ":DELTa ON", basisSession);
				// The limit display is switched on only if some limit is on and its start plus
				// stop is not zero; e.g. a limit that is on with start 0 and stop 0 still leaves
				// it off.
				bool isAnyLImitActive = false;
				for (int i = 0; i < 4; i++)
				{
					if (markerLimit.LimitDaten.LimitIsOn[i] && markerLimit.LimitDaten.LimitStart[i] + markerLimit.LimitDaten.LimitStop[i] != 0)
					{
						isAnyLImitActive = true;
						break;
					}
				}

				// Clearing removes old limit points; each limit that is on then adds two points,
				// start and stop, both at the absolute height, so a height of -10 gives a flat
				// segment at 10 dB.
				SetLimitClear(basisSession);
				SetLimitState(isAnyLImitActive, basisSession);
				for (int i = 0; i < 4; i++)
				{
					double start = markerLimit.LimitDaten.LimitStart[i];
					double stop = markerLimit.LimitDaten.LimitStop[i];
					double höhe = Math.Abs(markerLimit.LimitDaten.LimitHöhe[i]);
					if (markerLimit.LimitDaten.LimitIsOn[i])
					{
						SetLimitPointAdd(basisSession);
						if (data.Enums.MessModus == MessmodusEnums.Modus.CL ||
						    data.Enums.MessModus == MessmodusEnums.Modus.Time)
						{
							SetLimitPointDistance(start, basisSession);
						}
						else
						{
							SetLimitPointFrequency(start, basisSession);
						}
						SetLimitPointValue(höhe, basisSession);
						SetLimitPointAdd(basisSession);
						if (data.Enums.MessModus == MessmodusEnums.Modus.CL ||
						    data.Enums.MessModus == MessmodusEnums.Modus.Time)
						{
							SetLimitPointDistance(stop, basisSession);
						}
						else
						{
							SetLimitPointFrequency(stop, basisSession);
						}
						SetLimitPointValue(höhe, basisSession);
					}
				}
				// Starts a sweep, selects internal memory, then stores the instrument state under
				// fileName exactly as given, with no extension added.
				S331eSCPIreadWrite.SCPIWrite(":INIT",basisSession);
				S331eSCPIreadWrite.SCPIWrite(":MMEMory:MSIS INTernal",basisSession);
				S331eSCPIreadWrite.SCPIWrite(":MMEMory:STORe:STATe 0,\"" + fileName + "\"",basisSession);
			}
			else
			{
				// TM mode: calibration values, settings and the sorted markers go into one
				// container serialized to fileName; FileMode.Create overwrites an existing file.
				var con = new TransmissionKalibrierContainer();
				con.SetKalData(transmissionKaldaten);
				con.SetSettingsDaten(data);
				con.SetMarkerLimit(markerLimit);
				try
				{
					var stream = new FileStream(fileName, FileMode.Create);
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					binaryFormatter.Serialize(stream, con);
					stream.Close();
				}
				catch (Exception e)
				{
					throw;
				}
			}
		}
		
		/// <summary>
		/// Loads a setup saved by KalibrierungSpeichern. In TM mode SettingLaden does all the work
		/// through the ref arguments; otherwise the instrument loads the state and data and
		/// markerLimit are rebuilt from its replies.
		/// </summary>
		public static void KalLaden(Data data, ref MarkerLimit markerLimit, string name, MessageBasedSession basisSession, S331EEnum.VnaModus vnaModus, ref float[] transmissionKaldaten, ref bool transmissionKalibrierung
		)
		{
			SettingLaden(name, ref markerLimit, data, basisSession, vnaModus, ref transmissionKaldaten, ref transmissionKalibrierung);
			if (vnaModus==S331EEnum.VnaModus.TM)
			{return;}
			
			// Keeps the calibration state SettingLaden just queried, so it can be written back to
			// data after all the header values below have been assigned.
			bool isKalOn = data.KalOn;

			markerLimit.LimitDaten.Löschen();
			markerLimit.MarkerDaten.Löschen();

			// Finds the first of markers 1 to 5 whose delta flag reads exactly "1" and maps it
			// back to the mode, e.g. marker 4 gives Time. If none is on, markerModus stays 0 and
			// MessModus keeps its current value.
			int markerModus = 0;
			for (int i = 1; i < 6; i++)
			{
				if (S331eSCPIreadWrite.SCPIreadstring(":CALCulate:MARKer" + i + ":DELTa?", basisSession) == "1")
				{
					markerModus = i;
					break;
				}
			}

			switch (markerModus)
			{
				case 1:
					data.Enums.MessModus = MessmodusEnums.Modus.CL;
					break;
				case 2:
					data.Enums.MessModus = MessmodusEnums.Modus.DTF;
					break;
				case 3:
					data.Enums.MessModus = MessmodusEnums.Modus.RTL;
					break;
				case 4:
					data.Enums.MessModus = MessmodusEnums.Modus.Time;
					break;
				case 5:
					data.Enums.MessModus = MessmodusEnums.Modus.VSWR;
					break;

			}

			// The preamble reply is split at commas into fields read by fixed index; limit pairs
			// start at field 433 and are read two fields at a time, for at most four limits, while
			// a field after the current one exists.
			var messdaten =AktuellenHeaderLaden(basisSession);
			var limitNr = 0;
			int actualLine = 0;
			int paraLineCount = 2;
			String test = messdaten[433 + actualLine];
			// The save writes two points, start and stop, for each limit that is on; a pair at 0 is
			// no limit.
			while (limitNr < 4 && 433 + actualLine + 1 < messdaten.Length)
			{
				var limitData = S331EParameterExtrahieren.LimitParameterExtrahieren(messdaten[433 + actualLine]);
				var limitData2 = S331EParameterExtrahieren.LimitParameterExtrahieren(messdaten[433 + actualLine + 1]);
				double start = limitData[0];
				double stop = limitData2[0];
				// Height comes from the second field of the pair, divided by 1000. Start and stop
				// are divided by 1000 in CL and Time and by 1e9 otherwise; e.g. a raw start of
				// 1500000000 in DTF gives 1.5, then rounded to two places.
				double höhe = limitData2[1] / 1000;
				if (data.Enums.MessModus == MessmodusEnums.Modus.CL ||
				    data.Enums.MessModus == MessmodusEnums.Modus.Time)
				{
					start = start / 1000.0;
					stop = stop / 1000.0;
				}
				else
				{
					start = start / 1000000000.0;
					stop = stop / 1000000000.0;
				}

				markerLimit.LimitDaten.LimitIsOn[limitNr] = limitData[0] + limitData2[0] != 0;
				markerLimit.LimitDaten.LimitStart[limitNr] = Math.Round(start, 2);
				markerLimit.LimitDaten.LimitStop[limitNr] = Math.Round(stop, 2);
				markerLimit.LimitDaten.LimitHöhe[limitNr] = Math.Round(höhe, 2);
				// Only the first limit is mirrored into data's single limit fields, and there
				// unrounded.
				if (limitNr == 0)
				{
					data.LimitHöhe = höhe;
					data.LimitStart = start;
					data.LimitStop = stop;
				}
				limitNr++;
				actualLine += paraLineCount;
			}
			if (markerModus == 1)
			{
				S331eSCPIreadWrite.SCPIreadstring(":CALCulate:MARKer2:DELTa:X?",basisSession);
				S331eSCPIreadWrite.SCPIreadstring(":CALCulate:MARKer3:DELTa:X?",basisSession);
			}
			// F1 and F2 come from fields 22 and 23 in every mode. In CL and Time, top and bottom
			// are negated from fields 26 and 27, and Verk, DBM and D2 are divided by 1000.
			if (data.Enums.MessModus == MessmodusEnums.Modus.CL||data.Enums.MessModus ==MessmodusEnums.Modus.Time)
			{
				data.F1 = S331EParameterExtrahieren.Extrahieren(messdaten[22]);
				data.F2 = S331EParameterExtrahieren.Extrahieren(messdaten[23]);

				data.Top = 0 - S331EParameterExtrahieren.Extrahieren(messdaten[26]);
				data.Bottom = 0 - S331EParameterExtrahieren.Extrahieren(messdaten[27]);

				data.Verk = S331EParameterExtrahieren.Extrahieren(messdaten[57]) / 1000.0;
				data.DBM = S331EParameterExtrahieren.Extrahieren(messdaten[58]) / 1000.0;

				data.D2 = S331EParameterExtrahieren.Extrahieren(messdaten[25]) / 1000.0;

				S331eSCPIreadWrite.SCPIWrite(
					":CALCulate:TRANsform:DISTance:WINDow NSLobe",basisSession);
			}
			else
			{
				data.F1 = S331EParameterExtrahieren.Extrahieren(messdaten[22]);
				data.F2 = S331EParameterExtrahieren.Extrahieren(messdaten[23]);
				// VSWR keeps the top positive, fixes the bottom at 1 and makes limit heights
				// positive; the other modes negate fields 30 and 31, restoring the sign that
				// SetVNATop and SetVNABottom drop when saving.
				if (data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
				{
					data.Top = S331EParameterExtrahieren.Extrahieren(messdaten[30]);
					data.Bottom = 1;
					for (int i = 0; i < markerLimit.LimitDaten.LimitIsOn.Length; i++)
					{
						if (markerLimit.LimitDaten.LimitIsOn[i])
						{
							markerLimit.LimitDaten.LimitHöhe[i] = Math.Abs(markerLimit.LimitDaten.LimitHöhe[i]);
						}
					}
				}
				else
				{
					data.Top = 0 - S331EParameterExtrahieren.Extrahieren(messdaten[30]);
					data.Bottom = 0 - S331EParameterExtrahieren.Extrahieren(messdaten[31]);
				}
			}

			if (data.Enums.MessModus == MessmodusEnums.Modus.CL||data.Enums.MessModus ==MessmodusEnums.Modus.Time)
			{

				// Reads all six markers back: position, on state and a converted value. In CL and
				// Time the converter gets the range 0 to D2, otherwise F1 to F2, with the point
				// count from the instrument data.
				for (int i = 0; i < 6; i++)
				{
					int position = GETMarkerDtfPointPosition((i + 1), basisSession);
					bool istOn =
						GETMarkerState((i + 1),basisSession);
					markerLimit.MarkerDaten.MarkerFrequenzOderMeter[i] = Calvitro.Gamma.Umrechnungen.PointNachWertUmrechner(position,
						(int) data.Messgerät.Messpunkte, 0, data.D2); 
					markerLimit.MarkerDaten.MarkerIsOn[i] = istOn;
					markerLimit.MarkerDaten.MarkerPointPosition[i] = position;
				}
			}
			else
			{
				for (int i = 0; i < 6; i++)
				{
					int position = GETMarkerFrequencyPointPosition((i + 1), basisSession);
					bool istOn =
						GETMarkerState((i + 1), basisSession);
					markerLimit.MarkerDaten.MarkerFrequenzOderMeter[i] =
						Calvitro.Gamma.Umrechnungen.PointNachWertUmrechner(position, (int) data.Messgerät.Messpunkte, data.F1, data.F2);
					markerLimit.MarkerDaten.MarkerIsOn[i] = istOn;
					markerLimit.MarkerDaten.MarkerPointPosition[i] = position;
				}
			}

			// Writes back the calibration state read after loading, over anything set in between.
			data.KalOn = isKalOn;
		}

		/// <summary>
		/// The marker number is clamped to 1..6, e.g. 9 queries marker 6; any reply other than
		/// exactly "1" counts as off.
		/// </summary>
		private static bool GETMarkerState(int Markernummer, MessageBasedSession basisSession)
		{
			//Auslesen, ob der Marker an ist.
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture;
			if (Markernummer > 6)
			{
				Markernummer = 6;
			}
			if (Markernummer < 1)
			{
				Markernummer = 1;
			}
			if (S331eSCPIreadWrite.SCPIreadstring(":CALCulate:MARKer" + Markernummer.ToString(entwicklungskultur) + ":STATe?",basisSession) == "1")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the marker X value, divides by 1e6 and truncates, so a reply of 1234567890 gives
		/// 1234, the MHz scale SetMarkerFrequencyPosition multiplies back by 1e6. A reply
		/// double.Parse cannot read throws FormatException.
		/// </summary>
		private static int GETMarkerFrequencyPointPosition(int markerNummer, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture ;
			if (markerNummer > 6)
			{
				markerNummer = 6;
			}
			if (markerNummer < 1)
			{
				markerNummer = 1;
			}
			return (int)(double.Parse(S331eSCPIreadWrite.SCPIreadstring(":CALCulate:MARKer" + markerNummer.ToString(entwicklungskultur) + ":X?",basisSession), entwicklungskultur) / 1000000.0);
		}

		/// <summary>
		/// Same as the frequency variant but without scaling; the reply is truncated, e.g. 12.9
		/// gives 12.
		/// </summary>
		private static int GETMarkerDtfPointPosition(int markerNummer, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture ;
			if (markerNummer > 6)
			{
				markerNummer = 6;
			}
			if (markerNummer < 1)
			{
				markerNummer = 1;
			}
			return (int)double.Parse(S331eSCPIreadWrite.SCPIreadstring(":CALCulate:MARKer" + markerNummer.ToString(entwicklungskultur) + ":X?",basisSession), entwicklungskultur);
		}

		/// <summary>
		/// Outside TM mode the name gets ".stp" appended and the instrument loads it; the
		/// calibration state is then queried into data.KalOn, and marker and limit data are cleared
		/// for KalLaden to refill.
		/// </summary>
		private static void SettingLaden(string dateiName, ref MarkerLimit markerLimit, Data data, MessageBasedSession basisSession, S331EEnum.VnaModus vnaModus, ref float[] transmissionKaldaten, ref bool transmissionKalibrierung)
		{
			if (vnaModus != S331EEnum.VnaModus.TM)
			{
				S331eSCPIreadWrite.SCPIWrite(":MMEMory:MSIS INTernal", basisSession);
				S331eSCPIreadWrite.SCPIWrite(":MMEMory:LOAD:STATe 1, \"" + dateiName + ".stp" + "\"", basisSession);
				bool isKalOn = false;
				if (S331eSCPIreadWrite.SCPIreadstring(":CALibration:STATe?", basisSession) == "1")
				{
					isKalOn = true;
				}

				data.KalOn = isKalOn;
				markerLimit.LimitDaten.Löschen();
				markerLimit.MarkerDaten.Löschen();
			}
			else
			{
				// In TM mode a name of exactly ".ctm" loads nothing and leaves every ref argument
				// unchanged.
				if (dateiName == ".ctm")
				{
					return;
				}
				// Deserialization goes through KalibrierBinder, so a file naming any type outside
				// its list throws SerializationException.
				var formatter = new BinaryFormatter { Binder = new KalibrierBinder() };
				var stream = new FileStream(dateiName, FileMode.Open);
				var daten = (TransmissionKalibrierContainer?) formatter.Deserialize(stream);
				stream.Close();
				// The saved markers replace markerLimit, the saved settings are copied into data,
				// the first limit becomes active and is mirrored into data's limit fields, and
				// transmissionKalibrierung is set.
				transmissionKaldaten = daten.GetKalData();
				markerLimit = daten.GetMarkerlimit();
				daten.GetDaten().Kopieren(data);
				transmissionKalibrierung = true;
				markerLimit.LimitDaten.AktivesLimit = 0;
				data.LimitHöhe = markerLimit.LimitDaten.LimitHöhe[0]; 
				data.LimitStart = markerLimit.LimitDaten.LimitStart[0];
				data.LimitStop = markerLimit.LimitDaten.LimitStop[0];
			}
		}

		/// <summary>
		/// Returns the trace preamble split at commas; KalLaden reads its fields by position.
		/// </summary>
		private static string[] AktuellenHeaderLaden(MessageBasedSession basisSession)
		{
			return S331eSCPIreadWrite.SCPIreadstring(":TRACe:PREamble?", basisSession).Split(',');
		}

		private static void SetVNATop(double top, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur = System.Globalization.CultureInfo.InvariantCulture;
			// Sends the absolute value capped at 60, e.g. -75 becomes 60 and -20 becomes 20.
			top = Math.Abs(top); 
			if (top > 60)
			{
				top = 60;
			}
			S331eSCPIreadWrite.SCPIWrite(":DISP:WIND:TRAC:Y:TOP " + top.ToString(entwicklungskultur),basisSession);
		}

		private static void SetVNABottom(double bottom, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur = System.Globalization.CultureInfo.InvariantCulture;
			bottom = Math.Abs(bottom); 
			if (bottom > 60)
			{
				bottom = 60;
			}
			S331eSCPIreadWrite.SCPIWrite(":DISP:WIND:TRAC:Y:BOTT " + bottom.ToString(entwicklungskultur), basisSession);
		}

		private static void SetAllMarkersOFF(MessageBasedSession basisSession)
		{
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:MARKer:AOFF", basisSession);
		}

		/// <summary>
		/// position is taken in MHz and sent in Hz, e.g. 1500 becomes 1500000000 Hz; the marker
		/// number is clamped to 1..6.
		/// </summary>
		private static void SetMarkerFrequencyPosition(int markerNummer, double position, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur =CultureInfo.InvariantCulture ;
			if (markerNummer > 6)
			{
				markerNummer = 6;
			}
			if (markerNummer < 1)
			{
				markerNummer = 1;
			}
			position *= 1e6;//MHz
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:MARKer" + markerNummer.ToString(entwicklungskultur) + ":X " + position.ToString(entwicklungskultur) + " Hz", basisSession);
		}

		private static void SetMarkerDTFPosition(int markerNummer, double position, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture ;
			if (markerNummer > 6)
			{
				markerNummer = 6;
			}
			if (markerNummer < 1)
			{
				markerNummer = 1;
			}

			// Distance is rounded to two places and sent without a unit, e.g. 12.345 is sent as
			// 12.35.
			position = Math.Round(position, 2);
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:MARKer" + markerNummer.ToString(entwicklungskultur) + ":X " + position.ToString(entwicklungskultur), basisSession);
		
		}

		private static void SetLimitState(bool isOn, MessageBasedSession basisSession)
		{
			string onOff = "ON";
			if (!isOn)
			{
				onOff = "OFF";
			}
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:LIMit " + onOff, basisSession);

		}

		private static void SetLimitClear(MessageBasedSession basisSession)
		{
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:LIMit:CLEar", basisSession);
		}

		private static void SetLimitPointAdd(MessageBasedSession basisSession)
		{
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:LIMit:POINt:ADD", basisSession);
		}

		/// <summary>
		/// Takes MHz and sends Hz, like SetMarkerFrequencyPosition.
		/// </summary>
		private static void SetLimitPointFrequency(double frequenz, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur =CultureInfo.InvariantCulture ;
			frequenz *= 1e6;
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:LIMit:POINt:FREQuency " + frequenz.ToString(entwicklungskultur) + " Hz", basisSession);
		}

		/// <summary>
		/// Sends the distance unscaled and without a unit.
		/// </summary>
		private static void SetLimitPointDistance(double entfernung, MessageBasedSession basisSession)
		{
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture ;
			S331eSCPIreadWrite.SCPIWrite("CALCulate:LIMit:POINt:FREQuency " + entfernung.ToString(entwicklungskultur), basisSession);
		}

		/// <summary>
		/// Sends the height with a dB unit; KalibrierungSpeichern passes its absolute value.
		/// </summary>
		private static void SetLimitPointValue(double dB, MessageBasedSession basisSession)
		{
			
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture ;
			S331eSCPIreadWrite.SCPIWrite(":CALCulate:LIMit:POINt:VALue " + dB.ToString(entwicklungskultur) + " dB", basisSession);
		}

		/// <summary>
		/// Lets through only the types that KalibrierungSpeichern writes into a .ctm file.
		/// </summary>
		private sealed class KalibrierBinder : SerializationBinder
		{
			/// <summary>
			/// Every type the container can hold when deserialized; anything else is refused.
			/// </summary>
			private static readonly Type[] m_typen =
			{
				typeof(TransmissionKalibrierContainer), typeof(Data), typeof(PropertyChangedEventHandler), typeof(Enumsammlung),
				typeof(MessmodusEnums.Modus), typeof(MessmodusEnums.EinheitY), typeof(MessmodusEnums.EinheitX), typeof(MessmodusEnums.BergTal),
				typeof(Messgerät), typeof(MarkerLimit), typeof(LimitDaten), typeof(MarkerDaten)
			};

			/// <summary>
			/// Returns the first listed type whose FullName equals typeName, ignoring assemblyName;
			/// with no match it throws.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach (Type typ in m_typen)
				{
					if (typ.FullName == typeName)
					{
						return typ;
					}
				}
				throw new SerializationException("Unerwarteter Typ in der Kalibrierdatei: " + typeName);
			}
		}
	}
