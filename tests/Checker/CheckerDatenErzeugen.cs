/*
 * Builds the net files and the customer data file the checker reads, and checks that the copies in
 * the CheckerData folder next to the test binaries are exactly what this code produces. Erzeugen
 * writes four nets through NetzSpeichern and one Kundendaten list that holds StandardProjekt. The
 * test writes the same set into a fresh temporary folder, compares each net file as text, and
 * compares the shipped customer data with a new StandardProjekt by their serialized bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using CheckerKonfigurator;
using NeuronalesNetzwerk;
using Xunit;

namespace Calvitro.Tests.Checker
{
    /// <summary>
    /// Makes the data files the checker opens from Plugins/CheckerData with the project's own code: the four nets
    /// with 008's KI.INIT (all weights 0: untrained, every answer is the first class) and
    /// MultiEbenenPerceptron.PerceptronSpeichern, and Kundendaten.knd with KundendatenSerialisierer.IO. With the
    /// environment variable CHECKER_DATEN_SCHREIBEN set to a folder the test writes them there
    /// (009_CheckerPlugin/CheckerData).
    /// </summary>
    public class CheckerDatenErzeugen
    {
        /// <summary>
        /// Resolved against the folder of the test binaries, not the working directory;
        /// Prüflauf.Netz loads every net from here too.
        /// </summary>
        public static readonly string GelieferteDaten = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CheckerData");

        /// <summary>
        /// All five checks are on, with top and bottom bounds for RTL, DTF and CL; the test
        /// compares a newly built instance with the shipped file, so a field changed here also has
        /// to change in the shipped data.
        /// </summary>
        public static Kundendaten StandardProjekt()
        {
            var projekt = new Kundendaten();
            projekt.Projektdaten.Projektname = "Standard";
            projekt.Projektdaten.ProjektFarbe = Color.SteelBlue;
            projekt.Projektdaten.ProjektAnzeigen = true;
            projekt.CheckerDaten.CheckerDtfTesten = true;
            projekt.CheckerDaten.CheckerRTLTesten = true;
            projekt.CheckerDaten.CheckerClTesten = true;
            projekt.CheckerDaten.CheckerTransmissionTesten = true;
            projekt.CheckerDaten.CheckerPimTesten = true;
            projekt.RTLdaten.RtlTop = 0;
            projekt.RTLdaten.RtlBottom = -50;
            projekt.DTFdaten.DtfTop = 0;
            projekt.DTFdaten.DtfBottom = -60;
            projekt.CLdaten.ClTop = 0;
            projekt.CLdaten.ClBottom = -10;
            return projekt;
        }

        public static void Erzeugen(string ordner)
        {
            Directory.CreateDirectory(ordner);
            // The last layer size equals the count of output labels passed after it: 7 here, then
            // 10, 3 and 3. Only this net gets a non-zero lower bound, which also sets its DTF
            // flag.
            NetzSpeichern(Path.Combine(ordner, "DtfAvvAnt.neuro"), new[] { 64, 16, 7 }, -20, 1,
                "AVV", "ANT", "OffenesEnde", "Peak", "Sonstiges", "DoppelterPeak", "LoserStecker");
            NetzSpeichern(Path.Combine(ordner, "RtlAntAvv.neuro"), new[] { 64, 16, 10 }, 0, 0,
                "Antenne", "AVV", "AVV", "AVV", "AVV", "AVVulDef", "AVVdlDef", "Kurzschluss", "Unbenutz1", "Unbenutzt2");
            NetzSpeichern(Path.Combine(ordner, "TransmissionAVV.neuro"), new[] { 64, 16, 3 }, 0, 0,
                "AVVmitBetriebsSpannung", "AVVohneBetriebsSpannung", "Antenne");
            // Same arguments as the net above; only the file name differs.
            NetzSpeichern(Path.Combine(ordner, "TransmissionAVV800MHz.neuro"), new[] { 64, 16, 3 }, 0, 0,
                "AVVmitBetriebsSpannung", "AVVohneBetriebsSpannung", "Antenne");
            KundendatenSerialisierer.IO.KundendatenSpeichern(new List<Kundendaten> { StandardProjekt() }, Path.Combine(ordner, "Kundendaten.knd"));
        }

        /// <summary>
        /// ebenen goes both to the KI call and to the configuration saved with the net; DTF is true
        /// only for a non-zero untergrenze, so -20 gives true and 0 gives false.
        /// </summary>
        private static void NetzSpeichern(string datei, int[] ebenen, double untergrenze, double peakMultiplikator, params string[] ausgänge)
        {
            var ki = new KI();
            ki.INIT(ebenen, 0, 0);
            var konfiguration = new NeuroKonfiguration
            {
                EbenenKonfiguration = ebenen,
                DTF_Zerleger_Untergrenze = untergrenze,
                PeakMultiplikator = peakMultiplikator,
                TopBottom = true,
                MaxHold = false,
                DTF = untergrenze != 0,
            };
            konfiguration.BezeichnungAusgangsNeuronen.AddRange(ausgänge);
            ki.Perceptron.PerceptronSpeichern(datei, konfiguration);
        }

        [Fact]
        public void GelieferteDatenSindDieDesErzeugers()
        {
            // When the variable names a folder, the current output is written there first; the
            // comparison below runs in either case.
            string ziel = Environment.GetEnvironmentVariable("CHECKER_DATEN_SCHREIBEN");
            if (!string.IsNullOrEmpty(ziel))
                Erzeugen(ziel);

            // A unique folder name under the temp path keeps repeated or parallel runs from
            // reading each other's files.
            string ordner = Path.Combine(Path.GetTempPath(), "checkerdaten_" + Guid.NewGuid().ToString("N"));
            try
            {
                Erzeugen(ordner);
                foreach (string netz in new[] { "DtfAvvAnt.neuro", "RtlAntAvv.neuro", "TransmissionAVV.neuro", "TransmissionAVV800MHz.neuro" })
                {
                    // Whole texts are compared, so a change in how the nets are written fails here
                    // even with equal values.
                    Assert.Equal(File.ReadAllText(Path.Combine(ordner, netz)), File.ReadAllText(Path.Combine(GelieferteDaten, netz)));
                }
                var geliefert = KundendatenSerialisierer.IO.KundendatenLaden(Path.Combine(GelieferteDaten, "Kundendaten.knd"));
                Assert.Single(geliefert);
                // The shipped file is loaded and its single entry is serialized again, so both
                // sides go through the same BinaryFormatter path and must match byte for byte.
                Assert.Equal(Prüflauf.Bytes(StandardProjekt()), Prüflauf.Bytes(geliefert[0]));
            }
            finally
            {
                // Removes the temp folder and everything in it even when an assertion above
                // throws.
                Directory.Delete(ordner, true);
            }
        }
    }
}
