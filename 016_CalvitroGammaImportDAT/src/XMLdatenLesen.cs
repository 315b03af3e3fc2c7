/*
 * Turns a GRAPH .dat file held in a MemoryStream into an XmlDocument and fills a Trace from the
 * child elements of its root. XMLreaderErzeugenDat50 or XMLreaderErzeugenDat57 builds the
 * document. The public loaders then each copy one group of values through Text, Zahl and Attribut,
 * and most scalar loaders leave the trace's current value in place when an element is missing or
 * not a number. The order of calls matters: device data comes before MessModusLaden, whose
 * returned trace must be used from then on. The mode must be set before MesspunkteAuslesen, and
 * StartStopFrequenzen must run before LängeAuslesen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using VnaImportHelfer;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// Reads the XML .dat files (GRAPH 5.0, 5.7, 6.0): after the version line follows one XML document.
    /// Nothing in the tree tells its element names; they are assumed from the callers' names and the
    /// Trace members they fill: Gerät, SerialNumber, SoftwareVersion, Zeit, MeasurementMode (a name of
    /// MeasurementModes), BiasTee, CableLoss, RelativePropagationVelocy, Cal, OutputPower,
    /// StartFrequency, StopFrequency, Start, End, ScaleTop, ScaleBottom, Point (one per point, in dB or,
    /// in analyzer modes, dBm), Marker (attributes Position, IsOn), Limit (attributes Start, End,
    /// StartHeight, EndHeight, IsOn) and DTFWindowingMode (a name of DTFWindowingModes).
    /// </summary>
    static class XMLdatenLesen
    {
        /// <summary>
        /// Invariant culture for every number and date read here, so a decimal point is expected
        /// whatever the machine's regional settings are.
        /// </summary>
        static CultureInfo m_culture = CultureInfo.InvariantCulture;

        public static XmlDocument XMLreaderErzeugenDat50(MemoryStream datei)
        {
            XmlDocument xml = new XmlDocument();
            // leaveOpen true keeps the MemoryStream usable after the reader is disposed; the byte
            // order mark flag lets a BOM choose the encoding, with UTF-8 otherwise.
            using (StreamReader reader = new StreamReader(datei, System.Text.Encoding.UTF8, true, 1024, true))
            {
                // Rewinds before the first read, because the stream may already have been read;
                // the reader has buffered nothing yet, so setting Position here still takes
                // effect.
                datei.Position = 0;
                // Skips the version line; everything after it must form one XML document or
                // LoadXml throws XmlException.
                reader.ReadLine();
                xml.LoadXml(reader.ReadToEnd());
            }
            return xml;
        }

        public static XmlDocument XMLreaderErzeugenDat57(MemoryStream datei, string plotName)
        {
            try
            {
                return XMLreaderErzeugenDat50(datei);
            }
            catch (XmlException e)
            {
                // Malformed XML surfaces as a FormatException whose message is plotName, a colon
                // and the XML error text, with the XmlException kept as inner exception; any other
                // exception passes through unchanged.
                throw new FormatException(plotName + ": " + e.Message, e);
            }
        }

        private static string Text(XmlDocument xml, string element)
        {
            // A relative XPath made of a plain name finds only a direct child of the root, the
            // first one if it repeats; the result is null when there is no root or no such child.
            XmlNode knoten = xml.DocumentElement == null ? null : xml.DocumentElement.SelectSingleNode(element);
            return knoten == null ? null : knoten.InnerText.Trim();
        }

        private static bool Zahl(XmlDocument xml, string element, out double wert)
        {
            wert = 0;
            string text = Text(xml, element);
            // True only when the element exists and its trimmed text parses as a number; on false
            // wert is 0 and every caller leaves the trace unchanged.
            return text != null && double.TryParse(text, NumberStyles.Float, m_culture, out wert);
        }

        private static double Attribut(XmlNode knoten, string name)
        {
            XmlAttribute attribut = knoten.Attributes[name];
            // A missing attribute counts as 0, so IsOn means off; a present but non-numeric one
            // makes double.Parse throw FormatException, which aborts the whole list being read.
            return attribut == null ? 0 : double.Parse(attribut.Value, m_culture);
        }

        public static void GeräteDatenLaden(Trace trace, XmlDocument xml)
        {
            // The ?? operator keeps the trace's existing value when the element is absent.
            trace.Gerät = Text(xml, "Gerät") ?? trace.Gerät;
            trace.SerialNumber = Text(xml, "SerialNumber") ?? trace.SerialNumber;
            trace.SoftwareVersion = Text(xml, "SoftwareVersion") ?? trace.SoftwareVersion;
            DateTime zeit;
            string text = Text(xml, "Zeit");
            // A date that does not parse leaves Zeit unchanged instead of failing.
            if (text != null && DateTime.TryParse(text, m_culture, DateTimeStyles.None, out zeit))
            {
                trace.Zeit = zeit;
            }
        }

        /// <summary>
        /// In an analyzer mode the trace is replaced by a TraceAnlyzer with the same device data.
        /// </summary>
        public static Trace MessModusLaden(Trace trace, XmlDocument xml, Datensatz datensatz)
        {
            MeasurementModes mode;
            string text = Text(xml, "MeasurementMode");
            // With no mode or an unknown name, the same trace is returned and its MeasurementMode
            // is left as it was; this Enum.TryParse overload is case-sensitive.
            if (text == null || !Enum.TryParse(text, out mode))
            {
                return trace;
            }
            MeasurementMode measurementMode = new MeasurementMode(mode);
            if (measurementMode.IsAnalyzerMode)
            {
                // Only the name and the four device values are carried over to the new object, so
                // any other value loaded onto the old trace before this call is lost.
                TraceAnlyzer analyzer = new TraceAnlyzer(datensatz);
                analyzer.Name = trace.Name;
                analyzer.Gerät = trace.Gerät;
                analyzer.SerialNumber = trace.SerialNumber;
                analyzer.SoftwareVersion = trace.SoftwareVersion;
                analyzer.Zeit = trace.Zeit;
                trace = analyzer;
            }
            trace.MeasurementMode = measurementMode;
            return trace;
        }

        public static void BiasTeeAuslesen(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "BiasTee", out wert))
            {
                // Any non-zero number means on, for example 1 or -1; text such as "true" is not a
                // number and leaves BiasTee unchanged.
                trace.BiasTee = wert != 0;
            }
        }

        public static void DTFkabelDatenAuslesen(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "CableLoss", out wert))
            {
                trace.CableLoss = wert;
            }
            if (Zahl(xml, "RelativePropagationVelocy", out wert))
            {
                trace.RelativePropagationVelocy = wert;
            }
        }

        public static void KalibrierungAuslesen(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "Cal", out wert))
            {
                // As with BiasTee, any non-zero number turns Cal on.
                trace.Cal = wert != 0;
            }
        }

        public static void PimParameterLaden(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "OutputPower", out wert))
            {
                trace.OutputPower = wert;
            }
        }

        public static void StartStopFrequenzen(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "StartFrequency", out wert))
            {
                trace.StartFrequency = wert;
            }
            if (Zahl(xml, "StopFrequency", out wert))
            {
                trace.StopFrequency = wert;
            }
            // Start and End are always reset to the frequencies, even when neither element was
            // present, so LängeAuslesen has to run afterwards to override them.
            trace.Start = trace.StartFrequency;
            trace.End = trace.StopFrequency;
        }

        /// <summary>
        /// Start and End given in the file (the length in distance modes) replace the frequencies.
        /// </summary>
        public static void LängeAuslesen(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "Start", out wert))
            {
                trace.Start = wert;
            }
            if (Zahl(xml, "End", out wert))
            {
                trace.End = wert;
            }
        }

        public static void TopBottomAuslesen(Trace trace, XmlDocument xml)
        {
            double wert;
            if (Zahl(xml, "ScaleTop", out wert))
            {
                trace.ScaleTop = wert;
            }
            if (Zahl(xml, "ScaleBottom", out wert))
            {
                trace.ScaleBottom = wert;
            }
        }

        public static void MesspunkteAuslesen(Trace trace, XmlDocument xml)
        {
            // Taken from the mode set by MessModusLaden, so that call must come first; a trace
            // without a mode has its values treated as dB.
            bool analyzer = trace.MeasurementMode != null && trace.MeasurementMode.IsAnalyzerMode;
            // Needs a root element. Points are appended, so reading the same document twice
            // doubles the list.
            foreach (XmlNode punkt in xml.DocumentElement.SelectNodes("Point"))
            {
                // double.Parse with only a culture also allows surrounding white space and
                // thousands separators, so "1,5" reads as 15; non-numeric text throws.
                double wert = double.Parse(punkt.InnerText, m_culture);
                // Analyzer values (dBm) are stored as read; all other values go through
                // DBnachGamma.
                trace.GammaPoints.Add(analyzer ? wert : Umrechnungen.DBnachGamma(wert));
            }
        }

        public static void MarkerZuweisen(Trace trace, XmlDocument xml)
        {
            // Numbering restarts at M1 on every call and counts Marker elements in document order,
            // whatever markers the trace already has.
            int nummer = 0;
            foreach (XmlNode knoten in xml.DocumentElement.SelectNodes("Marker"))
            {
                nummer++;
                Marker marker = new Marker("M" + nummer, trace);
                marker.PositionUnChecked = Umrechnungen.WertNachPoint(trace, Attribut(knoten, "Position"));
                marker.IsOn = Attribut(knoten, "IsOn") != 0;
                trace.Markers.Add(marker);
            }
        }

        public static void LimitsZuweisen(Trace trace, XmlDocument xml)
        {
            foreach (XmlNode knoten in xml.DocumentElement.SelectNodes("Limit"))
            {
                // Limit names continue from the trace's current count: with two limits already
                // present, the first one read becomes L3.
                Limit limit = new Limit("L" + (trace.Limits.Count + 1), trace);
                limit.StartOhneCheck = Attribut(knoten, "Start");
                limit.EndOhneCheck = Attribut(knoten, "End");
                limit.StartHeight = Attribut(knoten, "StartHeight");
                limit.EndHeight = Attribut(knoten, "EndHeight");
                limit.IsOn = Attribut(knoten, "IsOn") != 0;
                trace.Limits.Add(limit);
            }
        }

        public static void WindowingZuweisen(Trace trace, XmlDocument xml)
        {
            DTFWindowingModes windowing;
            string text = Text(xml, "DTFWindowingMode");
            // A missing or unknown name keeps the current windowing mode.
            if (text != null && Enum.TryParse(text, out windowing))
            {
                trace.DTFWindowingMode = windowing;
            }
        }

        public static bool IsTraceFehlerhaft(Trace trace)
        {
            // A trace without a measurement mode counts as faulty before the shared checks in
            // Helfer run.
            return trace.MeasurementMode == null || Helfer.IsTraceFehlerhaft(trace);
        }
    }
}
