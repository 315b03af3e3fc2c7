using Calvitro.Gamma;
using DTFparameterÄndern_Plugin;
using Xunit;

namespace Calvitro.Tests.Auswertung
{
    /// <summary>
    /// 014: a DTF trace recalculated with a new velocity factor and cable loss in the steps and order
    /// of DTFWindow.Ausführen_Click.
    /// </summary>
    public class DTFparameterTests
    {
        private const int Punkte = 101;

        /// <summary>
        /// 101 points over 10 m, taken with velocity factor 0.8 and 0.1 dB/m cable loss.
        /// </summary>
        private static Trace DtfErzeugen()
        {
            var dokument = new Dokument();
            var datensatz = new Datensatz(dokument);
            dokument.Datensätze.Add(datensatz);
            var trace = new Trace(datensatz)
            {
                Name = "DTF",
                Start = 0,
                End = 10,
                RelativePropagationVelocy = 0.8,
                CableLoss = 0.1,
                MeasurementMode = new MeasurementMode(MeasurementModes.TDR),
            };
            for (int i = 0; i < Punkte; i++)
            {
                trace.GammaPoints.Add(Umrechnungen.DBnachGamma(-40 + 10 * System.Math.Sin(i / 7.0)));
            }
            datensatz.Traces.Add(trace);
            return trace;
        }

        private static void Ausführen(Trace trace, double dBproMeterNeu, double verkFaktorNeu)
        {
            KurvenParameterÄndern.KurveAuf0setzen(trace, trace.CableLoss);
            KurvenParameterÄndern.KurveNeuBerechnen(trace, dBproMeterNeu);
            trace.CableLoss = dBproMeterNeu;
            trace.End = KurvenParameterÄndern.VerkürzungsfaktorAuf1setzen(trace.End, trace.RelativePropagationVelocy);
            trace.End = KurvenParameterÄndern.Verkürzungsfaktor1nachNeu(trace.End, verkFaktorNeu);
            trace.RelativePropagationVelocy = verkFaktorNeu;
        }

        private static double[] WerteDB(Trace trace)
        {
            var werte = new double[trace.GammaPoints.Count];
            for (int i = 0; i < werte.Length; i++)
            {
                werte[i] = trace.GetWert(i);
            }
            return werte;
        }

        [Fact]
        public void NeuerVerkürzungsfaktorStrecktDieAbständeImVerhältnis()
        {
            Trace trace = DtfErzeugen();
            var marker = new Marker("M1", trace, 50);
            trace.Markers.Add(marker);
            double[] vorher = WerteDB(trace);
            Assert.Equal(5.0, marker.PositionErrechnet, 9);

            Ausführen(trace, 0.1, 0.88);

            // 0.88 / 0.8 = 1.1: the end moves from 10 to 11 m and the marker from 5 to 5.5 m.
            Assert.Equal(11.0, trace.End, 9);
            Assert.Equal(5.5, marker.PositionErrechnet, 9);
            Assert.Equal(0.88, trace.RelativePropagationVelocy);
            // The cable loss is unchanged, so the values stay (within the float the points are stored in).
            double[] nachher = WerteDB(trace);
            for (int i = 0; i < Punkte; i++)
            {
                Assert.Equal(vorher[i], nachher[i], 1e-4);
            }
        }

        [Fact]
        public void NeueKabeldämpfungÄndertDieWerteLinearÜberDieLänge()
        {
            Trace trace = DtfErzeugen();
            double[] vorher = WerteDB(trace);

            Ausführen(trace, 0.15, 0.8);

            // 0.05 dB/m more over 10 m there and back is 1 dB, spread over the 101 points.
            double steigung = 2 * 0.05 * 10 / Punkte;
            double[] nachher = WerteDB(trace);
            Assert.Equal(vorher[0], nachher[0], 1e-4);
            for (int i = 0; i < Punkte; i++)
            {
                Assert.Equal(vorher[i] + steigung * i, nachher[i], 1e-4);
            }
            Assert.Equal(0.15, trace.CableLoss);
            Assert.Equal(10.0, trace.End, 9);
        }
    }
}
