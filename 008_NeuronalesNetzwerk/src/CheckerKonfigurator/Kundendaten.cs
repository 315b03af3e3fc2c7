/*
 * Holds a whole customer project as one object graph, made of one object per part plus the device
 * list. Every part is created by a property initializer, so a new Kundendaten is complete and the
 * configurator can build a group for each part without null checks. Clonen copies the whole graph
 * through BinaryFormatter. This works only while every type reachable from it, including list
 * elements and the enum, stays [Serializable].
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CheckerKonfigurator
{
    /// <summary>
    /// Ein Kundenprojekt: was der Checker prüft und mit welchen Grenzen, Frequenzen und Geräten.
    /// </summary>
    [Serializable]
    public class Kundendaten
    {
        /// <summary>
        /// A setter can still replace a part with null; KonfiguratorFenster would then fail when it
        /// reads that part's type.
        /// </summary>
        public ProjektDaten Projektdaten { get; set; } = new ProjektDaten();
        public CheckerDaten CheckerDaten { get; set; } = new CheckerDaten();
        public CheckerParameter CheckerParameterDaten { get; set; } = new CheckerParameter();
        public RTLDaten RTLdaten { get; set; } = new RTLDaten();
        public DTFDaten DTFdaten { get; set; } = new DTFDaten();
        public CLDaten CLdaten { get; set; } = new CLDaten();
        public PIMDaten Pimdaten { get; set; } = new PIMDaten();
        public TimeBaseDaten TimeBasedaten { get; set; } = new TimeBaseDaten();
        public GeräteListe GeräteListe { get; set; } = new GeräteListe();

        /// <summary>
        /// Tiefe Kopie des Projekts.
        /// </summary>
        public Kundendaten Clonen(Kundendaten kundendaten)
        {
            // Clonen copies the argument, not this instance. Serialize writes the full graph into
            // memory, and Deserialize builds new objects, so the lists and parts of the copy share
            // nothing with the source.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, kundendaten);
                // Serialize leaves the stream at its end. Without rewinding, Deserialize would
                // find no data and throw.
                stream.Position = 0;
                return (Kundendaten)formatter.Deserialize(stream);
            }
        }
    }

    [Serializable]
    public class ProjektDaten
    {
        public string Projektname { get; set; } = string.Empty;
        public System.Drawing.Color ProjektFarbe { get; set; } = System.Drawing.Color.Black;
        public bool ProjektAnzeigen { get; set; } = true;
    }

    /// <summary>
    /// Welche Messarten geprüft werden.
    /// </summary>
    [Serializable]
    public class CheckerDaten
    {
        public bool CheckerDtfTesten { get; set; }
        public bool CheckerRTLTesten { get; set; }
        public bool CheckerClTesten { get; set; }
        public bool CheckerTransmissionTesten { get; set; }
        public bool CheckerPimTesten { get; set; }
    }

    [Serializable]
    public class TimeBaseDaten
    {
        public double TimeBaseTop { get; set; }
        public double TimeBaseBottom { get; set; }
    }

    public enum LimitTyp
    {
        avv,
        ant,
        undefined
    }
}
