/*
 * Places marker pairs on the trace for CL average markers and checks the attenuation between each
 * pair against the customer maximum. BereicheIsolieren maps the customer's center frequencies to
 * range names. Only marker definitions whose range is among those names are used, as tested by
 * BereichVorhanden. LoggerDämpfung writes at most one error entry after all pairs are processed.
 */
using Calvitro;
using Calvitro.Collections;
using Calvitro.Gamma;
using Calvitro.Logging;

using System.Collections.Generic;

namespace Checker_Plugin
{
    internal static class DämpfungsDurchschnittsMarkerSetztenUndHöheKontrollieren
    {
        public static void SetzenUndKontrollieren(Trace trace, CheckerKonfigurator.Kundendaten kundenDaten, ILogger logger)
        {
            bool dämpfungsLimitÜberschritten = false;

            // A null center-frequency list yields no ranges, so no markers are placed and nothing
            // is logged.
            List<string> bereicheIsoliert = BereicheIsolieren(kundenDaten);

            foreach (var durchschnittsMArker in kundenDaten.CLdaten.ClDurchschnitsMarker)
            {
                if(!BereichVorhanden(durchschnittsMArker, bereicheIsoliert))
                {
                    continue;
                }

                Marker m1 = new Marker("M1", trace);
                Marker m2 = new Marker("M2", trace);

                // The pair is placed only when Position1 lies within the trace's Start..End,
                // inclusive.
                if(durchschnittsMArker.Position1 >= trace.Start && durchschnittsMArker.Position1 <= trace.End)
                {
                    m1.Position = Umrechnungen.WertNachPoint(trace, durchschnittsMArker.Position1);
                    m2.Position = Umrechnungen.WertNachPoint(trace, durchschnittsMArker.Position2);

                    m1.Name = durchschnittsMArker.Bereich + "";
                    // The trailing period keeps the second marker's name distinct from the first,
                    // which carries the plain range name.
                    m2.Name = durchschnittsMArker.Bereich + ".";

                    trace.Markers.Add(m1);
                    trace.Markers.Add(m2);

                    // The limit test below reads m1.Wert only after the reference marker and the
                    // Differenz mode are set.
                    m1.ReferenceMarker = m2;
                    m1.ZeigeWert = WertReferenzMarker.Differenz;

                    //Kabeldämpfung ist zu hoch, Fehler merken
                    if (System.Math.Abs(m1.Wert) > kundenDaten.CLdaten.ClMaxDämpfung)
                        dämpfungsLimitÜberschritten = true;
                }
            }

            // This is called once per trace, so several pairs over the limit produce a single
            // entry.
            LoggerDämpfung(logger, dämpfungsLimitÜberschritten, kundenDaten, trace);
        }

        private static void LoggerDämpfung(ILogger logger, bool dämpfungsLimitÜberschritten, CheckerKonfigurator.Kundendaten kundenDaten, Trace trace)
        {
            //Fehler im LogViewer anzeigen
            if (dämpfungsLimitÜberschritten)
            {
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate($" zu hohe Kabeldämpfung"), LogType.Erroneous, trace));
            }
        }

        private static List<string> BereicheIsolieren(CheckerKonfigurator.Kundendaten kundenDaten)
        {
            List<string> bereiche = new List<string>();

            if(kundenDaten.CheckerParameterDaten.MultiCLLimitMittenFrequenzListe == null)
                return bereiche;

            // Each center frequency adds the first CL band whose inclusive F1..F2 contains it. Two
            // frequencies in one band add that name twice, which the lookup in BereichVorhanden
            // tolerates.
            foreach (var kundenFrequenzen in kundenDaten.CheckerParameterDaten.MultiCLLimitMittenFrequenzListe)
            {
                foreach (var bereichFrequenzMittig in kundenDaten.CLdaten.ClFrequenzen)
                {
                    if (kundenFrequenzen >= bereichFrequenzMittig.F1 && kundenFrequenzen <= bereichFrequenzMittig.F2)
                    {
                        bereiche.Add(bereichFrequenzMittig.Bereich);
                        break;
                    }
                }

            }
            return bereiche;
        }

        private static bool BereichVorhanden(CheckerKonfigurator.DurchschnitsmarkerDaten durchSchnittsMarker, List<string> bereiche)
        {
            // Uses string ==, which compares by value.
            foreach (var bereich in bereiche)
            {
                if (bereich == durchSchnittsMarker.Bereich)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
