/*
 * Checks the static Umrechnungen conversions between gamma, dB, VSWR and cable loss, between point
 * index and x value, and for marker position and height. NeueTrace stores the given numbers as raw
 * gamma points, unlike the display values used in ModelTraceTests.
 */
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.Model
{
    public class UmrechnungenTests
    {
        private static Trace NeueTrace(MeasurementModes mode, double start, double end, params double[] gamma)
        {
            var trace = new Trace(new Datensatz(new Dokument()));
            trace.MeasurementMode = new MeasurementMode(mode);
            trace.Start = start;
            trace.End = end;
            trace.GammaPoints.AddRange(gamma);
            return trace;
        }

        [Fact]
        public void RückflussdämpfungGammaUndVswrPassenZusammen()
        {
            Assert.Equal(-20.0, Umrechnungen.GammaNachDB(0.1), 9);
            Assert.Equal(0.1, Umrechnungen.DBnachGamma(-20.0), 12);
            Assert.Equal(11.0 / 9.0, Umrechnungen.GammaNachVSWR(0.1), 12);
            Assert.Equal(-20.0, Umrechnungen.VSWRnachdB(11.0 / 9.0), 9);
            Assert.Equal(11.0 / 9.0, Umrechnungen.DBnachVswrUmrechner(-20.0), 9);
            // 0.06 + 0.08i has magnitude 0.1, hence the same -20 as gamma 0.1.
            Assert.Equal(-20.0, Umrechnungen.RealImaginärNachdB(0.06, 0.08), 9);
        }

        [Fact]
        public void KabeldämpfungIstDieHalbeRückflussdämpfung()
        {
            // 016 liest die Kabeldämpfung als DBnachGamma(2 * dB) ein, 006 und 009 lesen sie mit GammaNachCL.
            double gamma = Umrechnungen.DBnachGamma(2.0 * -3.5);
            // A cable loss of -3.5 gives the same gamma as a return loss of -7.
            Assert.Equal(gamma, Umrechnungen.CLnachGamma(-3.5), 12);
            Assert.Equal(-3.5, Umrechnungen.GammaNachCL(gamma), 9);

            var cl = NeueTrace(MeasurementModes.CL, 1, 2, 0.1);
            var dtf = NeueTrace(MeasurementModes.DTF, 0, 100, 0.1);
            // The same gamma 0.1 reads -10 for CL and -20 for DTF; only cable loss is halved.
            Assert.Equal(-10.0, Umrechnungen.GammaNachDBalleMessmodi(0.1, cl), 9);
            Assert.Equal(-20.0, Umrechnungen.GammaNachDBalleMessmodi(0.1, dtf), 9);
        }

        [Fact]
        public void PunktUndWertDerXAchseEntsprechenSich()
        {
            // Eleven points over 0..100 lie 10 apart, so the value 31 falls on point 3, and point
            // 3 maps back to 30.
            Assert.Equal(3, Umrechnungen.WertNachPoint(11, 0, 100, 31));
            Assert.Equal(30.0, Umrechnungen.PointNachWertUmrechner(3, 11, 0, 100), 9);
            // Nicht begrenzt: 009 zieht selbst einen Punkt ab, wenn ein Limit über die Trace hinausreicht.
            Assert.Equal(11, Umrechnungen.WertNachPoint(11, 0, 100, 110));

            // Five points over 1..2 lie 0.25 apart, so 1.5 is point 2 and point 1 is 1.25.
            var trace = NeueTrace(MeasurementModes.RTL, 1.0, 2.0, 0.5, 0.1, 0.2, 0.3, 0.4);
            Assert.Equal(2, Umrechnungen.WertNachPoint(trace, 1.5));
            Assert.Equal(1.25, Umrechnungen.PointNachWertUmrechner(trace, 1), 9);
        }

        [Fact]
        public void MarkerpositionUndHöheKommenVomMesspunktDesMarkers()
        {
            var trace = NeueTrace(MeasurementModes.RTL, 1.0, 2.0, 0.5, 0.1, 0.2, 0.3, 0.4);
            trace.Markers.Add(new Marker("M1", trace, 3));
            trace.Markers.Add(new Marker("M2", trace, 1));

            // Both calls pick the marker by its list index: M1 sits at point 3, which is 1.75, and
            // M2 sits at point 1, which holds gamma 0.1, that is -20.
            Assert.Equal(1.75, Umrechnungen.Markerposition(0, trace), 9);
            Assert.Equal(-20.0, Umrechnungen.MarkerhöheInDB(1, trace), 9);
        }
    }
}
