/*
 * Holds date and time parts as text, filled from the ';'-separated "Date" and "Time" rows, and
 * later turns them into the trace's timestamp. DatumEinlesen and ZeitEinlesen can be called in
 * either order during the row scan. ZeitDatumZuweisen must come after both, because a part that is
 * still empty makes int.Parse throw.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Calvitro.Gamma.ImportFSH4
{
    class DatumUhrzeit
    {
        public string Jahr = string.Empty;
        public string Monat = string.Empty;
        public string Tag = string.Empty;
        public string Stunde = string.Empty;
        public string Minute = string.Empty;
        public string Sekunde = string.Empty;

        //Bekommt je nach index im Array die Datum bzw. Zeitwerte zugewiesen

        /// <summary>
        /// Setzt die Zeit des Traces aus den eingelesenen Datum- und Zeitbestandteilen
        /// </summary>
        public void ZeitDatumZuweisen(Trace trace, DatumUhrzeit datumUhrzeit, CultureInfo cultureDe)
        {
            trace.Zeit = new System.DateTime(int.Parse(datumUhrzeit.Jahr, cultureDe)
                , int.Parse(datumUhrzeit.Monat, cultureDe)
                , int.Parse(datumUhrzeit.Tag, cultureDe)
                , int.Parse(datumUhrzeit.Stunde, cultureDe)
                , int.Parse(datumUhrzeit.Minute, cultureDe)
                , int.Parse(datumUhrzeit.Sekunde, cultureDe));
        }

        /// <summary>
        /// Takes field 1 of the row and splits it at ':' into hour, minute and second, so
        /// "14:05:30" yields "14", "05" and "30". It writes into the passed instance, which the
        /// importer gives as this same object.
        /// </summary>
        public void ZeitEinlesen(List<string> plotZeilen, int index, DatumUhrzeit datumUhrzeit)
        {
            var datum = StringZerlegen.Zerlegen(plotZeilen[index], 1);
            datumUhrzeit.Stunde    = StringZerlegen.ZeitZerlegen(datum, 0);
            datumUhrzeit.Minute    = StringZerlegen.ZeitZerlegen(datum, 1);
            datumUhrzeit.Sekunde   = StringZerlegen.ZeitZerlegen(datum, 2);
        }

        /// <summary>
        /// Splits field 1 at '.' with the day in the first part and the year in the third.
        /// </summary>
        public void DatumEinlesen(List<string> plotZeilen, int index, DatumUhrzeit datumUhrzeit)
        { 
            var datum = StringZerlegen.Zerlegen(plotZeilen[index], 1);
            datumUhrzeit.Jahr  = StringZerlegen.DatumZerlegen(datum, 2);
            datumUhrzeit.Monat = StringZerlegen.DatumZerlegen(datum, 1);
            datumUhrzeit.Tag   = StringZerlegen.DatumZerlegen(datum, 0);
        }
    }
}
