/*
 * Imports XML-based DAT files of type Graph50, Graph57 or Graph60 into one Trace inside a new
 * Datensatz. Endungen, Name and Priorität describe the importer to its caller. Importieren builds
 * an XmlDocument suited to the given type and passes it, together with the trace, through a fixed
 * sequence of XMLdatenLesen readers.
 */
using Calvitro.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using VnaImportHelfer;

namespace Calvitro.Gamma.Import_DAT
{
    class ImportLstXML5xx
    {
        static CultureInfo m_cultureCalvitro = CultureInfo.InvariantCulture;

        public string[] Endungen
        {
            get
            {
                return new string[] { "dat" };
            }
        }
        public string Name
        {
            get
            {
                return "DAT V5.00 LST ";
            }
        }

        public int Priorität
        {
            get
            {
                return 18;
            }
        }

        public ImportLstXML5xx()
        { }
        /// <summary>
        /// Unlike the text importers, a faulty trace raises an exception here instead of returning
        /// false. A datTyp other than the three handled ones leaves xmlDatei as a new, empty
        /// document.
        /// </summary>
        public void Importieren(MemoryStream datei, Dokument dokument, string plotName, DatTypEnum.Dattyp datTyp)
        {
            Datensatz datensatz = new Datensatz(dokument);
            Trace trace = new Trace(datensatz);
            trace = new Trace(datensatz);
            trace.Name = plotName;
           

            XmlDocument xmlDatei = new XmlDocument();
            if (datTyp == DatTypEnum.Dattyp.Graph50)
            {
                xmlDatei = XMLdatenLesen.XMLreaderErzeugenDat50(datei);
            }
            if (datTyp == DatTypEnum.Dattyp.Graph57 || datTyp == DatTypEnum.Dattyp.Graph60)
            {
                xmlDatei = XMLdatenLesen.XMLreaderErzeugenDat57(datei, plotName);
            }
            XMLdatenLesen.GeräteDatenLaden(trace, xmlDatei);
            // MessModusLaden returns the trace to use from here on, so every later reader works on
            // the returned object, which need not be the one created above.
            trace = XMLdatenLesen.MessModusLaden(trace, xmlDatei, datensatz);
            XMLdatenLesen.BiasTeeAuslesen(trace, xmlDatei);
            XMLdatenLesen.DTFkabelDatenAuslesen(trace, xmlDatei);
            XMLdatenLesen.KalibrierungAuslesen(trace, xmlDatei);
            XMLdatenLesen.PimParameterLaden(trace, xmlDatei);
            XMLdatenLesen.StartStopFrequenzen(trace, xmlDatei);
            XMLdatenLesen.LängeAuslesen(trace, xmlDatei);
            XMLdatenLesen.TopBottomAuslesen(trace, xmlDatei);
            XMLdatenLesen.MesspunkteAuslesen(trace, xmlDatei);
            XMLdatenLesen.MarkerZuweisen(trace, xmlDatei);
            XMLdatenLesen.LimitsZuweisen(trace, xmlDatei);
            XMLdatenLesen.WindowingZuweisen(trace, xmlDatei);

            if (XMLdatenLesen.IsTraceFehlerhaft(trace))
                throw new System.Exception("Falsches Format");

            // The document is changed only after validation passes.
            datensatz.Name = trace.Name;
            dokument.Datensätze.Add(datensatz);
            datensatz.Traces.Add(trace);
        }
    }
}
