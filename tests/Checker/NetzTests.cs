/*
 * Loads the shipped nets and runs them on generated traces, checking the shape of their answers
 * and what evaluation leaves unchanged rather than particular classes, then checks the forward
 * pass of a tiny hand-written net against a direct calculation. The first two tests take nets and
 * traces from Prüflauf; the scaling test uses an RTL trace; the last test writes its own net file
 * to the temp folder and deletes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using NeuronalesNetzwerk;
using Xunit;

namespace Calvitro.Tests.Checker
{
    public class NetzTests
    {
        [Fact]
        public void GelieferteNetzeBewertenDtfUndRtlBand()
        {
            var dtf = Prüflauf.Netz("DtfAvvAnt.neuro");
            var rtl = Prüflauf.Netz("RtlAntAvv.neuro");
            // These counts match the output labels CheckerDatenErzeugen gives each net, and -20 is
            // the lower bound written only for the DTF net.
            Assert.Equal(7, dtf.Perceptron.AnzahlAusgangsNeuronen);
            Assert.Equal(10, rtl.Perceptron.AnzahlAusgangsNeuronen);
            Assert.Equal(3, Prüflauf.Netz("TransmissionAVV.neuro").Perceptron.AnzahlAusgangsNeuronen);
            Assert.Equal(3, Prüflauf.Netz("TransmissionAVV800MHz.neuro").Perceptron.AnzahlAusgangsNeuronen);
            Assert.Equal(-20, dtf.DtfBewertungsuntergrenze);

            var trace = Prüflauf.Dtf();
            DtfKiEnum bewertung = dtf.KompletteDistanceMessungenBewerten(trace, Prüflauf.Projekt());
            // Only a defined enum value is required, not a particular class.
            Assert.True(Enum.IsDefined(typeof(DtfKiEnum), bewertung));
            // The event position must lie inside the trace: above 0 and at most End, which is 50 m
            // for Prüflauf.Dtf.
            Assert.True(dtf.AntAvvEventposition > 0 && dtf.AntAvvEventposition <= trace.End);
            Assert.Empty(dtf.DTFloserStecker(trace, Prüflauf.Projekt()));

            // The net answers with a double, which KiEnumÜbersetzerRTL turns into an RTL enum
            // value before the check.
            double antwort = rtl.FrequencyMessungenBewerten(Prüflauf.Rtl(), 0, 200);
            Assert.True(Enum.IsDefined(typeof(RtlKIEnum.RTLKiEnum), KiEnumÜbersetzerRTL.Übersetzen(antwort)));
        }

        [Fact]
        public void BewertungOhneEreignisLässtDieSkalaDerMessung()
        {
            var dtf = Prüflauf.Netz("DtfAvvAnt.neuro");
            var trace = Prüflauf.Dtf();
            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                trace.GammaPoints[i] = Calvitro.Gamma.Umrechnungen.DBnachGamma(-50);
            }
            // These differ from the 0 and -60 that Prüflauf.Dtf sets, so a scale written back by
            // the evaluation would show in the asserts below.
            trace.ScaleTop = -5;
            trace.ScaleBottom = -55;

            DtfKiEnum bewertung = dtf.KompletteDistanceMessungenBewerten(trace, Prüflauf.Projekt());

            // For a flat -50 dB trace with no event either result is accepted.
            Assert.True(bewertung == DtfKiEnum.NichtsGefunden || bewertung == DtfKiEnum.Peak);
            Assert.Equal(-5, trace.ScaleTop);
            Assert.Equal(-55, trace.ScaleBottom);
        }

        [Fact]
        public void KurzerBereichGibtJedenPunktAlsEigenenEingang()
        {
            var trace = Prüflauf.Rtl();

            // 32 points between gamma points 20 and 52 into 64 inputs: each point fills two inputs
            double[] eingang = AuflösungÄndern.Scalierer(trace.GammaPoints.ToList(), 64, trace, false, 20, 52);

            // Point 20 fills inputs 0 and 1, and point 51 fills input 63, so the end index 52 is
            // not included in the range.
            Assert.Equal(trace.GammaPoints[20], eingang[0]);
            Assert.Equal(trace.GammaPoints[20], eingang[1]);
            Assert.Equal(trace.GammaPoints[51], eingang[63]);
        }

        [Fact]
        public void NetzMitBekanntenGewichtenLiefertBekannteAusgabe()
        {
            // 2 inputs, 2 hidden, 1 output; per target neuron the bias first, then its weights
            string datei = Path.Combine(Path.GetTempPath(), "netz_" + Guid.NewGuid().ToString("N") + ".neuro");
            // The first line gives the layer sizes and the next two the weights; the last four
            // lines are the values asserted below, in the same order: -25, 2, True and False.
            File.WriteAllLines(datei, new[]
            {
                "2 2 1 ",
                "0.5 1 -1 -0.5 2 0.25 ",
                "-1 1.5 -2 ",
                "",
                "1",
                "Ausgang",
                "DTF_Parameter",
                "-25",
                "2",
                "True",
                "False",
            });
            try
            {
                var ki = new KI();
                ki.NeuroNetzLaden(datei);

                double[] antwort = ki.AntwortAbfragen(new[] { 0.3, 0.8 });

                // Worked: h1 = Sigmoid(0) = 0.5, h2 = Sigmoid(0.3) ≈ 0.574, and the output is
                // Sigmoid(-1 + 0.75 - 1.149) = Sigmoid(-1.399) ≈ 0.198.
                double h1 = Sigmoid(0.5 + 1 * 0.3 - 1 * 0.8);
                double h2 = Sigmoid(-0.5 + 2 * 0.3 + 0.25 * 0.8);
                Assert.Single(antwort);
                Assert.Equal(Sigmoid(-1 + 1.5 * h1 - 2 * h2), antwort[0], 12);
                Assert.Equal(-25, ki.DtfBewertungsuntergrenze);
                Assert.Equal(2, ki.PeakBreitenMultiplikator);
                Assert.True(ki.KurveTopBottom);
                Assert.False(ki.KurvenMaxhold);
            }
            finally
            {
                File.Delete(datei);
            }
        }

        /// <summary>
        /// Logistic function; the expected values above are computed as if every layer used it.
        /// </summary>
        private static double Sigmoid(double x)
        {
            return 1.0 / (1.0 + Math.Exp(-x));
        }
    }
}
