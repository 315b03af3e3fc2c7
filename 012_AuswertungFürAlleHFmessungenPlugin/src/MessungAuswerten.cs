/*
 * Turns a list of traces into one MessungAuswerten per trace holding ready-to-display strings: a
 * mode label, the highest marker value with its position and units, the cable maximum, rows of
 * marker values in MarkerDaten and lengths between markers in KabelSegment. ErzeugeAuswertung
 * takes one Voreinstellungen snapshot for the whole call, then per trace runs MessmodusZuweisen,
 * MaxKabelMarker, MarkerMaxWertErmitteln, MarkerOn, MarkerWerteErmitteln and DTFmarker in that
 * order. The maximum found first is matched again inside MarkerWerteErmitteln, and the
 * position-sorted marker list built there is what DTFmarker measures. Each helper fills the same
 * instance in place and returns it.
 */
using System;
using System.Collections.Generic;
using Calvitro.Gamma;


namespace AuswertungFürAlleHFmessungen_Plugin
{
    public static class MyToString
    {
        /// <summary>
        /// Formats with two decimals and pads on the left to six characters so columns line up:
        /// 3.14159 gives "3.14", four characters, so two spaces are added ("  3.14"); -123.456
        /// gives "-123.46", already seven, so nothing is added. The decimal separator comes from
        /// the current culture, since no format provider is passed.
        /// </summary>
        public static string myToString(double wert)
        {
            string countLeadingZeros = wert.ToString("0.00");
            System.Text.StringBuilder building = new System.Text.StringBuilder(); ;
            for (int i = 0; i < 6 - countLeadingZeros.Length; i++)
            {
                building.Append(" ");
            }
            building.Append(countLeadingZeros);
            return building.ToString();
        }
    }

    class MessungAuswerten
    {
        #region Felder

        private Calvitro.Gamma.Trace m_trace;
        private Markerdaten m_markerDaten = new Markerdaten();
        /// <summary>
        /// Applied through ToString(m_culture); on a string that call returns the string unchanged,
        /// so it only shapes the double conversions, the halved average and the delta-domain value,
        /// which then get a comma as decimal separator.
        /// </summary>
        static System.Globalization.CultureInfo m_culture = new System.Globalization.CultureInfo("de-DE");
        /// <summary>
        /// All display strings start empty, so a value that is never computed shows as blank rather
        /// than null.
        /// </summary>
        private string m_messmodus = string.Empty;
        private string m_höchsterWertKabel=string.Empty;
        private string m_höchsterWert = string.Empty;
        private string m_höchsterWert_position = string.Empty;
        private string m_höchsterWertX = string.Empty;
        private string m_höchsterWertY = string.Empty;
        private string m_name = string.Empty;
        private Kabelsegment m_kabelSegment = new Kabelsegment();

        #endregion

        #region Konstruktor

        public MessungAuswerten(Calvitro.Gamma.Trace trace)
        {

            m_trace = trace;
        }
        #endregion

        #region Properteis

        public Calvitro.Gamma.Trace EnzelTrace
        {
            get { return m_trace; }
        }

        public Markerdaten MarkerDaten
        {
            get { return m_markerDaten; }
        }

        public Kabelsegment KabelSegment
        {
            get { return m_kabelSegment; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string HöchsterWertY
        {
            get { return m_höchsterWertY; }
        }

        public string HöchsterWertX
        {
            get { return m_höchsterWertX; }
        }

        public string HöchsterWert_position
        {
            get { return m_höchsterWert_position; }
        }

        public string Messmodus
        {
            get { return m_messmodus; }
        }

        public string HöchsterWertKabel
        {
            get { return m_höchsterWertKabel; }
        }

        public string HöchsterWert
        {
            get { return m_höchsterWert; }
        }

        #endregion

        public static List<MessungAuswerten> ErzeugeAuswertung(IList<Calvitro.Gamma.Trace> traces)
        {
            // A null input gives null, not an empty list; an empty input gives an empty list.
            if (traces == null)
                return null;
            List<MessungAuswerten> auswertung = new List<MessungAuswerten>();
            // One snapshot for the whole run, so every trace is evaluated with the same settings
            // even if the settings window saves meanwhile.
            Voreinstellungen einstellungen = new Voreinstellungen();
            foreach (Calvitro.Gamma.Trace trace in traces)
            {
                MessungAuswerten einzelmessung = new MessungAuswerten(trace);
                einzelmessung.Name = trace.Name;
                einzelmessung = MessmodusZuweisen(einzelmessung, trace);
                // Decimal places for X positions, from the trace span: a span of 100 gives
                // floor(-2 + 5) = 3, a span of 0.5 gives floor(0.301 + 5) = 5, and a span of 1e6
                // gives -1, clamped to 0. Math.Round accepts at most 15 places, so spans of about
                // 1e-10 or less cannot be rounded with this count.
                int countLeadingZeros = (int)Math.Max(0, Math.Floor(-Math.Log10(trace.End - trace.Start) + 5));
                // OTDR traces are dropped entirely and get no entry in the result.
                if (trace is Calvitro.Gamma.TraceOTDR)
                    continue;
                if (trace != null)
                {
                    einzelmessung = MaxKabelMarker(einzelmessung, trace, einstellungen);
                    double maxWert = MarkerMaxWertErmitteln(trace);
                    bool markerOn = MarkerOn(trace);
                    List<Calvitro.Gamma.Marker> markerliste;
                    // Hands back, through markerliste, the switched-on markers sorted by Position,
                    // which DTFmarker then prunes and measures.
                    einzelmessung = MarkerWerteErmitteln(einzelmessung, trace, einstellungen, maxWert,
                                                         markerOn, countLeadingZeros,
                                                         out markerliste);
                    einzelmessung = DTFmarker(einzelmessung, trace,
                                              einstellungen, markerliste);
                }
                auswertung.Add(einzelmessung);
            }
            return auswertung;
        }

        /// <summary>
        /// Several modes share one label (OOB and NoiseTime give "DTP", PIMvsTime and
        /// NoiseTimePower give "PIM vs. Time", VswrTDR, VswrTDR2 and DTF give "DTF"), and any
        /// unlisted mode leaves Messmodus empty.
        /// </summary>
        private static MessungAuswerten MessmodusZuweisen(MessungAuswerten einzelmessung,
                                                          Calvitro.Gamma.Trace trace)
        {
            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.OOB:
                    einzelmessung.m_messmodus = "DTP";
                    break;
                case MeasurementModes.OOB1:
                    einzelmessung.m_messmodus = "Noise Floor";
                    break;
                case MeasurementModes.PIMvsTime:
                    einzelmessung.m_messmodus = "PIM vs. Time";
                    break;
                case MeasurementModes.PIMvsSweep:
                    einzelmessung.m_messmodus = "Sweep PIM";
                    break;
                case MeasurementModes.PIMvsSweepReturn:
                    einzelmessung.m_messmodus = "Sweep PIM";
                    break;
                case MeasurementModes.NoiseTime:
                    einzelmessung.m_messmodus = "DTP";
                    break;
                case MeasurementModes.SpectrumTransmission:
                    einzelmessung.m_messmodus = "Transm.";
                    break;
                case MeasurementModes.NoiseTimePower:
                    einzelmessung.m_messmodus = "PIM vs. Time";
                    break;
                case MeasurementModes.Spectrum:
                    einzelmessung.m_messmodus = "Speki";
                    break;
                case MeasurementModes.SpectrumdBV:
                    einzelmessung.m_messmodus = "Speki dBV";
                    break;
                case MeasurementModes.VswrTDR:
                    einzelmessung.m_messmodus = "DTF";
                    break;
                case MeasurementModes.Vswr:
                    einzelmessung.m_messmodus = "VSWR";
                    break;
                case MeasurementModes.DTF:
                    einzelmessung.m_messmodus = "DTF";
                    break;
                case MeasurementModes.TimeVoltage:
                    einzelmessung.m_messmodus = "Time Base";
                    break;
                case MeasurementModes.Rtl:
                    einzelmessung.m_messmodus = "RTL";
                    break;
                case MeasurementModes.CL:
                    einzelmessung.m_messmodus = "CL";
                    break;
                case MeasurementModes.GainLossAnalogMod:
                    einzelmessung.m_messmodus = "Ins. Gain";
                    break;
                case MeasurementModes.GainLossAnalog:
                    einzelmessung.m_messmodus = "Ins. Loss";
                    break;
                case MeasurementModes.VswrTDR2:
                    einzelmessung.m_messmodus = "DTF";
                    break;
                default:
                    break;
            }
            return einzelmessung;
        }

        private static MessungAuswerten MaxKabelMarker(MessungAuswerten einzelmessung,
                                                       Calvitro.Gamma.Trace trace,
                                                       Voreinstellungen voreinstellungen)
        {
            // Runs only when the Maxwert setting is off; if several switched-on markers carry the
            // translated "( MAX Kabel )" text, the last one in the marker list wins.
            if (!voreinstellungen.Maxwert)
            {
                foreach (Calvitro.Gamma.Marker gl in trace.Markers)
                {
                    if (gl.Name.Contains(Calvitro.GlobalTranslatorService.Translate("( MAX Kabel )"))
                        && !voreinstellungen.Maxwert
                        && gl.IsOn)
                    {
                        // Example: value -3.456 at position 12.3 gives " -3.46 dB  12.30m", with
                        // the decimal separator of the current culture.
                        einzelmessung.m_höchsterWertKabel = MyToString.myToString(Math.Round(gl.Wert, 2)).ToString(m_culture) + " dB " + MyToString.myToString(Math.Round(gl.PositionErrechnet, 2)).ToString(m_culture) + "m";
                    }
                }
            }
            return einzelmessung;
        }

        private static double MarkerMaxWertErmitteln(Calvitro.Gamma.Trace trace)
        {
            // Stays double.MinValue when no marker qualifies; MarkerWerteErmitteln reads that
            // value as no maximum.
            double maxWert = double.MinValue;
            foreach (Calvitro.Gamma.Marker gl in trace.Markers)
            {
                // For RTL traces only markers inside the frequency range count towards the
                // maximum.
                if (trace.MeasurementMode.Mode == MeasurementModes.Rtl)
                {

                        // A range summing to zero is treated as unset and replaced by the trace's
                        // Start and End; this writes into the trace itself, so later readers see
                        // the new range.
                        if(trace.StartFrequency + trace.StopFrequency == 0)
                        {
                            trace.StartFrequency = trace.Start;
                            trace.StopFrequency = trace.End;
                        }

                        if(gl.PositionErrechnet > trace.StopFrequency || gl.PositionErrechnet < trace.StartFrequency)
                        {
                            continue;
                        }
                }
                
                if (gl.IsOn)
                {
                    // Skips only names containing both brackets, such as "( MAX Kabel )"; a name
                    // with just one bracket still counts.
                    if (!gl.Name.Contains("(") || !gl.Name.Contains(")"))
                    {
                        if (gl.Wert > maxWert)
                        {
                           
                                // Compared unrounded but stored rounded to two places, because
                                // MarkerWerteErmitteln finds the marker by comparing
                                // Math.Round(Wert, 2) with this value. Example: 1.234 gives 1.23,
                                // then 1.236 is greater than 1.23 and gives 1.24.
                                maxWert = Math.Round(gl.Wert, 2);
                   
                        }
                    }
                }
            }

            return maxWert;
        }

        private static bool MarkerOn(Calvitro.Gamma.Trace trace)
        {
            // Turns true at the first switched-on marker and stops looking.
            bool markerOn = false;
            foreach (Calvitro.Gamma.Marker gl in trace.Markers)
            {
                if (gl.IsOn)
                {
                    markerOn = true;
                    break;
                }
            }
            return markerOn;
        }

        private static MessungAuswerten MarkerWerteErmitteln(MessungAuswerten einzelmessung,
                                                             Calvitro.Gamma.Trace trace,
                                                             Voreinstellungen voreinstellungen,
                                                             double maxWert,
                                                             bool markerOn,
                                                             int stellenX,
                                                             out List<Marker> markerliste)
        {
            int markerzaehler = 0;
            // Finds the first marker that is on, rounds to the maximum and is not hidden by
            // MarkerAusblenden.Prüfen. With the bound Count - 1 the index ends at the last marker
            // when nothing matches; with no markers it stays 0 and is used only after the Count >
            // 0 check below.
            while (markerzaehler < trace.Markers.Count - 1 && !(trace.Markers[markerzaehler].IsOn && Math.Round(trace.Markers[markerzaehler].Wert, 2) == maxWert && !MarkerAusblenden.Prüfen(trace.Markers[markerzaehler].Name)))
                markerzaehler++;
            // As an out parameter it must be assigned before the method returns; it collects only
            // switched-on markers.
            markerliste = new List<Marker>();
            // The highest value is shown only when it is not hidden, the trace has markers, at
            // least one marker is on and a marker without a bracketed name gave the maximum.
            if (!voreinstellungen.Maxwert
                && trace.Markers.Count > 0
                && markerOn
                && maxWert != double.MinValue)
            {
                einzelmessung.m_höchsterWert = MyToString.myToString(Math.Round(maxWert, 2)).ToString(m_culture);
                // The position is rounded to two places here, not to stellenX.
                einzelmessung.m_höchsterWert_position = MyToString.myToString(Math.Round(trace.Markers[markerzaehler].PositionErrechnet, 2)).ToString(m_culture);
                einzelmessung.m_höchsterWertX = trace.MeasurementMode.EinheitX;
                einzelmessung.m_höchsterWertY = trace.MeasurementMode.EinheitY;
            }
            foreach (Calvitro.Gamma.Marker gl in trace.Markers)
            {
                if (gl.IsOn)
                {
                    // Insertion sort by Position, ascending: a marker goes before the first entry
                    // with a strictly greater position, so equal positions keep their input order.
                    // Example: positions 5, 2, 5 give [5], then [2, 5], then [2, 5, 5].
                    bool sortiert = false;
                    for (int i = 0; i < markerliste.Count; i++)
                    {
                        Calvitro.Gamma.Marker markerImArray = markerliste[i];
                        if (gl.Position < markerImArray.Position)
                        {
                            markerliste.Insert(i, gl);
                            sortiert = true;
                            break;
                        }
                    }
                    if (!sortiert)
                        markerliste.Add(gl);
                    // For a reference marker, each branch below adds one name, one value and one
                    // position, so the three MarkerDaten lists stay aligned row by row; EinheitX
                    // and EinheitY are simply overwritten, so the last row written sets them.
                    if (gl.ReferenceMarker != null)
                    {
                        if (gl.ZeigeWert == Calvitro.Gamma.WertReferenzMarker.DELTA)
                        {
                            if (gl.Delta != null)
                            {
                                einzelmessung.MarkerDaten.EinheitY = trace.MeasurementMode.EinheitY;
                                einzelmessung.MarkerDaten.EinheitX = Calvitro.GlobalTranslatorService.Translate("Δ");
                                einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Δ") + " " + gl.ReferenceMarker.Name);
                            // When DeltaABS is set the magnitude is shown, so a delta of -1.5 is
                            // listed as 1.50.
                            einzelmessung.MarkerDaten.Messwert.Add(MyToString.myToString(Math.Round(DeltaABS() ? Math.Abs(gl.Delta.Value) :  gl.Delta.Value, 2)));
                                einzelmessung.MarkerDaten.Position.Add(Calvitro.GlobalTranslatorService.Translate("Δ"));
                            }
                        }
                        else if (gl.ZeigeWert == Calvitro.Gamma.WertReferenzMarker.DURCHSCHNITT)
                        {
                            einzelmessung.MarkerDaten.EinheitY = trace.MeasurementMode.EinheitY;
                            einzelmessung.MarkerDaten.EinheitX = string.Empty; 
                            // Exactly one of the three average rows below is added: the plain
                            // average when Durchnitt_d2 is off, the halved average when it is on
                            // outside CL mode, and the full average without the /2 label in CL
                            // mode.
                            if (!voreinstellungen.Durchnitt_d2)
                            {
                                einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Ø ") + " " + gl.ReferenceMarker.Name);
                                einzelmessung.MarkerDaten.Messwert.Add(MyToString.myToString(Math.Round(gl.Durchschnitt, 2)));
                            }
                            einzelmessung.MarkerDaten.Position.Add(string.Empty);
                            if (trace.MeasurementMode.Mode != MeasurementModes.CL && voreinstellungen.Durchnitt_d2)
                            {
                                einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Ø ") + "/2  " + gl.ReferenceMarker.Name);
                                // The halved value is not padded by myToString. Example: an
                                // average of 7.25 gives 3.625, which Math.Round's default
                                // round-half-to-even turns into 3.62, written "3,62" with de-DE.
                                einzelmessung.MarkerDaten.Messwert.Add((Math.Round((gl.Durchschnitt / 2) , 2)).ToString(m_culture));
                            }
                            if (voreinstellungen.Durchnitt_d2 && trace.MeasurementMode.Mode == MeasurementModes.CL)
                            {
                                einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Ø ") + "" + gl.ReferenceMarker.Name);
                                einzelmessung.MarkerDaten.Messwert.Add(MyToString.myToString(Math.Round(gl.Durchschnitt, 2)));
                            }
                        }
                        else if (gl.ZeigeWert == Calvitro.Gamma.WertReferenzMarker.DELTA_DOMAIN)
                        {
                            if (gl.DeltaDomain != null)
                            {
                                einzelmessung.MarkerDaten.EinheitY = Calvitro.GlobalTranslatorService.Translate("Δ Domain");
                                einzelmessung.MarkerDaten.EinheitX = trace.MeasurementMode.EinheitX;
                                einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Δ Domain") + " " + gl.ReferenceMarker.Name);
                            // Rounded to stellenX places like positions, as its unit is the X unit
                            // set just above.
                            einzelmessung.MarkerDaten.Messwert.Add((Math.Round(gl.DeltaDomain.Value, stellenX)).ToString(m_culture));
                                einzelmessung.MarkerDaten.Position.Add(Calvitro.GlobalTranslatorService.Translate("Δ"));
                            }
                        }
                    }

                    // Single-value rows for RTL and VSWR are suppressed by Einzelwerte; those for
                    // DTF and VswrTDR by DTFEinzelwerte below.
                    if (trace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.Rtl
                        || trace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.Vswr)
                    {
                        if (!voreinstellungen.Einzelwerte)
                        {
                            einzelmessung.MarkerDaten.EinheitY = trace.MeasurementMode.EinheitY;
                            einzelmessung.MarkerDaten.EinheitX = trace.MeasurementMode.EinheitX;
                            einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Marker ") + gl.Name);
                            einzelmessung.MarkerDaten.Messwert.Add(MyToString.myToString(Math.Round(gl.Wert, 2)));
                            einzelmessung.MarkerDaten.Position.Add(MyToString.myToString(Math.Round(gl.PositionErrechnet, stellenX)));
                        }
                    }
                    if (trace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.DTF
                        || trace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.VswrTDR)
                    {
                        if (!voreinstellungen.DTFEinzelwerte)
                        {
                            einzelmessung.MarkerDaten.EinheitY = trace.MeasurementMode.EinheitY;
                            einzelmessung.MarkerDaten.EinheitX = trace.MeasurementMode.EinheitX;
                            einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Marker ") + gl.Name);
                            einzelmessung.MarkerDaten.Messwert.Add(MyToString.myToString(Math.Round(gl.Wert, 2)));
                            einzelmessung.MarkerDaten.Position.Add(MyToString.myToString(Math.Round(gl.PositionErrechnet, stellenX)));
                        }
                    }
                    // When Einzelwerte hides the single rows, a marker whose name contains the
                    // literal "( MAX Kabel )" still gets its own row; with Einzelwerte off this
                    // block is skipped, so in RTL or VSWR mode it is not listed twice.
                    if (gl.Name.Contains("( MAX Kabel )") && voreinstellungen.Einzelwerte)
                    {
                        einzelmessung.MarkerDaten.EinheitY = trace.MeasurementMode.EinheitY;
                        einzelmessung.MarkerDaten.EinheitX = trace.MeasurementMode.EinheitX;
                        einzelmessung.MarkerDaten.Markername.Add(Calvitro.GlobalTranslatorService.Translate("Marker ") + gl.Name);
                        einzelmessung.MarkerDaten.Messwert.Add(MyToString.myToString(Math.Round(gl.Wert, 2)));
                        einzelmessung.MarkerDaten.Position.Add(MyToString.myToString(Math.Round(gl.PositionErrechnet, stellenX)));
                    }
                }
            }

            return einzelmessung;
        }

        /// <summary>
        /// In a method of its own, so that Main, whose field names the WPF window, is loaded only
        /// when a delta is shown.
        /// </summary>
        private static bool DeltaABS()
        {
            return Main.Application.DeltaABS;
        }

        private static MessungAuswerten DTFmarker(MessungAuswerten einzelmessung,
                                                  Calvitro.Gamma.Trace trace,
                                                  Voreinstellungen voreinstellungen,
                                                  List<Calvitro.Gamma.Marker> markerliste)
        {
            // Runs only when Markerabstände is set and NameExt contains "Distance" after its first
            // character; IndexOf returns 0 for a name starting with it, which does not pass.
            if (voreinstellungen.Markerabstände
                && trace.NameExt.IndexOf("Distance") > 0)
            {
                // The total length is the computed position of the last marker in Position order,
                // taken before hidden markers are removed, so a hidden marker can still supply it.
                if (voreinstellungen.Gesamtlänge
                    && markerliste.Count > 0)
                {
                    einzelmessung.KabelSegment.Teillänge_Bezeichnung.Add((Calvitro.GlobalTranslatorService.Translate("Ges.Länge") + " : " + markerliste[markerliste.Count - 1].Name).ToString(m_culture));
                    einzelmessung.KabelSegment.Teillänge.Add(MyToString.myToString(Math.Round(markerliste[markerliste.Count - 1].PositionErrechnet, 2)));
                    einzelmessung.KabelSegment.Maßeinheit = trace.MeasurementMode.EinheitX;
                }
                // Walks backwards so RemoveAt does not shift entries not yet checked; this shrinks
                // the caller's list in place.
                for (int i = markerliste.Count - 1; i >= 0; i--)
                {
                    if (MarkerAusblenden.Prüfen(markerliste[i].Name))
                    {
                        markerliste.RemoveAt(i);
                    }
                }

                // One row per neighbouring pair, from the far end down, using PositionErrechnet
                // differences. Example: markers A, B, C at 0, 10 and 25 give "B-C" 15.00 then
                // "A-B" 10.00; fewer than two markers add nothing. Label and length lists grow
                // together.
                for (int i = markerliste.Count - 2; i >= 0; i--)
                {
                    einzelmessung.KabelSegment.Teillänge_Bezeichnung.Add((Calvitro.GlobalTranslatorService.Translate("Länge") + ": " + markerliste[i].Name + "-" + markerliste[i + 1].Name).ToString(m_culture));
                    einzelmessung.KabelSegment.Teillänge.Add(MyToString.myToString(Math.Round(markerliste[i + 1].PositionErrechnet - markerliste[i].PositionErrechnet, 2)));
                    einzelmessung.KabelSegment.Maßeinheit = trace.MeasurementMode.EinheitX;
                }
            }
            return einzelmessung;
        }
    }
}
