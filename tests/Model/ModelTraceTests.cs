/*
 * Tests Trace, Marker and Limit on small hand-made traces. TraceMitAnzeige stores each given
 * display value through the mode's reverse conversion, so the trace shows exactly the listed
 * values and each expected result can be read straight off them. The tests cover peak search,
 * marker interpolation and clamping, limit bounds and height, the cut-off flag on cloning, how
 * cloning remaps markers, and the two line fits of an OTDR marker.
 */
using System.Collections.Generic;
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.Model
{
    public class ModelTraceTests
    {
        /// <summary>
        /// A trace whose displayed values (after the conversion of its mode) are the given ones.
        /// </summary>
        private static Trace TraceMitAnzeige(Trace trace, IMeasurementMode mode, double start, double end, params double[] anzeige)
        {
            trace.MeasurementMode = mode;
            trace.Start = start;
            trace.End = end;
            foreach (double wert in anzeige)
            {
                // Umrechnung with true turns a display value back into a stored gamma point; the
                // modes tests show it as the inverse of the false direction.
                trace.GammaPoints.Add(mode.Umrechnung(wert, true, trace));
            }
            return trace;
        }

        [Fact]
        public void PeakSucheFindetSpitzenUndTälerNachHöhe()
        {
            var trace = TraceMitAnzeige(new Trace(new Datensatz(new Dokument())), new MeasurementMode(MeasurementModes.RL), 1, 2,
                1, 5, 2, 8, 3, 3, 7, 0);

            // In 1,5,2,8,3,3,7,0 the peaks are 8, 7 and 5, at indices 3, 6 and 1, ranked by
            // height; there is no fourth peak, so rank 4 yields -1.
            Assert.Equal(3, trace.GetPeak(1, true));
            Assert.Equal(6, trace.GetPeak(2, true));
            Assert.Equal(1, trace.GetPeak(3, true));
            Assert.Equal(-1, trace.GetPeak(4, true));
            // With false the search looks for valleys, and the lowest one, the 0 at the last
            // index, ranks first.
            Assert.Equal(7, trace.GetPeak(1, false));
            // Within indices 0 to 2 the only peak is the 5 at index 1.
            Assert.Equal(1, trace.GetPeak(1, 0, 2, true));
            // From index 3 the next peak to the right is at 6 and the next to the left at 1; the
            // next valley to the right of index 2 is the first of the two equal 3s, at index 4.
            Assert.Equal(6, trace.GetNextPeak(3, true, true));
            Assert.Equal(1, trace.GetNextPeak(3, false, true));
            Assert.Equal(4, trace.GetNextPeak(2, true, false));
        }

        [Fact]
        public void MarkerWertWirdZwischenPunktenInterpoliertUndPositionBegrenzt()
        {
            var trace = TraceMitAnzeige(new Trace(new Datensatz(new Dokument())), new MeasurementMode(MeasurementModes.RL), 1, 2,
                0, 1, 4, 9, 16, 25, 36, 49, 64, 81, 100);
            var marker = new Marker("M1", trace, 3);
            trace.Markers.Add(marker);

            // Eleven points span 1 to 2, 0.1 apart, and point i holds i squared, so point 3 holds
            // 9.
            Assert.Equal(9, marker.Wert, 6);
            // 1.23 lies 2.3 points past Start, so Position becomes 2 while Wert interpolates 30 %
            // of the way from 4 to 9.
            marker.PositionErrechnet = 1.23;
            Assert.Equal(2, marker.Position);
            Assert.Equal(4 + 0.3 * 5, marker.Wert, 6);

            // Position is clamped to 0..10 and PositionErrechnet follows it, point 10 mapping to
            // End = 2. A computed position beyond End is clamped too; only PositionUnChecked keeps
            // 11.
            marker.Position = 50;
            Assert.Equal(10, marker.Position);
            Assert.Equal(2, marker.PositionErrechnet, 9);
            marker.Position = -3;
            Assert.Equal(0, marker.Position);
            marker.PositionErrechnet = 7;
            Assert.Equal(10, marker.Position);
            marker.PositionUnChecked = 11;
            Assert.Equal(11, marker.PositionUnChecked);
        }

        [Fact]
        public void LimitStartUndEndBleibenImTraceUndInDerReihenfolge()
        {
            var trace = new Trace(new Datensatz(new Dokument())) { Start = 1, End = 2 };
            var limit = new Limit("L1", trace);

            // Start and End are held inside the trace's range 1..2 and may not cross: with End at
            // 1.5, Start set to 1.8 stops at 1.5, and End set to 1.2 stops at Start.
            limit.Start = 0.5;
            Assert.Equal(1, limit.Start);
            limit.End = 3;
            Assert.Equal(2, limit.End);
            limit.End = 1.5;
            limit.Start = 1.8;
            Assert.Equal(1.5, limit.Start);
            limit.End = 1.2;
            Assert.Equal(1.5, limit.End);

            // The OhneCheck setters bypass both the trace bounds and the ordering.
            limit.StartOhneCheck = 0.5;
            limit.EndOhneCheck = 3;
            Assert.Equal(0.5, limit.Start);
            Assert.Equal(3, limit.End);
        }

        [Fact]
        public void LimitHöheIstDieMitteUndVerschiebtDieGanzeLinie()
        {
            var limit = new Limit("L1", new Trace(new Datensatz(new Dokument()))) { StartHeight = -20, EndHeight = -10 };
            Assert.Equal(-15, limit.Height);

            // Height is the mean of -20 and -10; setting it to -12 shifts both ends by +3, so the
            // slope stays the same.
            limit.Height = -12;
            Assert.Equal(-17, limit.StartHeight);
            Assert.Equal(-7, limit.EndHeight);
        }

        [Fact]
        public void GesetzterCutOffGiltUndEinUngenutzterBleibtBeimKlonenUngenutzt()
        {
            var trace = new Trace(new Datensatz(new Dokument()));
            Assert.False(trace.CutOff.IsUsed);
            // Giving the cut-off a value switches it on; once switched off again, the clone keeps
            // it off but still copies the value.
            trace.CutOff.Value = 1.25;
            Assert.True(trace.CutOff.IsUsed);

            trace.CutOff.IsUsed = false;
            var kopie = trace.Clone(new Datensatz(new Dokument()), new Dictionary<Marker, Marker>());
            Assert.False(kopie.CutOff.IsUsed);
            Assert.Equal(1.25, kopie.CutOff.Value);
        }

        [Fact]
        public void TraceCloneLässtDeltaMarkerAufDenKopiertenReferenzmarkerZeigen()
        {
            var datensatz = new Datensatz(new Dokument());
            var trace = TraceMitAnzeige(new Trace(datensatz), new MeasurementMode(MeasurementModes.RL), 1, 2, 10, 12, 14, 16);
            var referenz = new Marker("M1", trace, 1);
            // The delta marker is added before its reference, so their copies sit in that order,
            // at indices 0 and 1.
            var delta = new Marker("M2", trace, 3) { ReferenceMarker = referenz, ZeigeWert = WertReferenzMarker.Delta };
            trace.Markers.Add(delta);
            trace.Markers.Add(referenz);

            var neuerDatensatz = new Datensatz(new Dokument());
            var map = new Dictionary<Marker, Marker>();
            // Clone fills map with each original marker and its copy, and points each copy's
            // ReferenceMarker at the copied reference; the original delta still points to the
            // original reference.
            var kopie = trace.Clone(neuerDatensatz, map);

            Assert.Same(neuerDatensatz, kopie.GetDatensatz());
            Marker deltaKopie = kopie.Markers[0];
            Assert.Same(map[delta], deltaKopie);
            Assert.Same(kopie.Markers[1], deltaKopie.ReferenceMarker);
            Assert.Same(kopie, deltaKopie.ReferenceMarker.Trace);
            // Delta is 16 at point 3 minus 12 at point 1.
            Assert.Equal(4, deltaKopie.Delta.Value, 6);
            Assert.Same(referenz, delta.ReferenceMarker);
        }

        [Fact]
        public void OtdrLsaAufPunktenEinerGeradenGibtIhreSteigung()
        {
            var trace = new TraceOTDR(new Datensatz(new Dokument())) { Start = 0, End = 10000 };
            var anzeige = new double[101];
            for (int i = 0; i < anzeige.Length; i++)
            {
                // Two straight lines, both with slope -0.02 per point; from index 50 on the second
                // line lies 1.5 lower.
                anzeige[i] = i < 50 ? -3 - 0.02 * i : -4.5 - 0.02 * i;
            }
            TraceMitAnzeige(trace, trace.MeasurementMode, 0, 10000, anzeige);
            // The windows lie 40 to 5 points before the marker at 50 and 5 to 40 points after it,
            // that is points 10..45 and 55..90. Each window falls wholly on one line, so both fits
            // are exact.
            var marker = new MarkerOTDRNonReflectionVariabel("G1", trace, 50)
            {
                DeltaPosAnkommendStart = -40,
                DeltaPosAnkommendStop = -5,
                DeltaPosAbgehendStart = 5,
                DeltaPosAbgehendStop = 40,
            };

            LSA ankommend = marker.LsaAnkommend;
            LSA abgehend = marker.LsaAbgehend;
            Assert.Equal(-0.02, ankommend.B, 9);
            Assert.Equal(-3, ankommend.A, 9);
            // Pos1 is the first point of the incoming window, index 10, whose value is -3 - 0.2.
            Assert.Equal(-3 - 0.02 * 10, ankommend.Pos1.Wert, 9);
            Assert.Equal(-0.02, abgehend.B, 9);
            Assert.Equal(-4.5, abgehend.A, 9);
            // Without window offsets set, no incoming fit is made.
            Assert.Null(new MarkerOTDRNonReflectionVariabel("G2", trace, 50).LsaAnkommend);
        }
    }
}
