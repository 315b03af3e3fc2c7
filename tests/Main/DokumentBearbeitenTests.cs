/*
 * Tests the main program's document tools: splitting a document by stop frequency, sorting
 * datasets by name, applying a template trace to target traces, and renaming a marker onto a name
 * already in use. The splitting tests add documents to the shared Controller.Instance and find
 * them by comparing against a list taken before the call. The collection attribute keeps these
 * tests from running in parallel with others in the same collection that use the controller.
 */
using System.Linq;
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.MainProgram
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, so they never touch
    /// Controller.Instance at the same time.
    /// </summary>
    [Collection("Controller")]
    public class DokumentBearbeitenTests
    {
        /// <summary>
        /// Builds a dataset with one RL trace from 1700 MHz to stopMHz, with two gamma points, and
        /// adds it to the document; only the stop frequency differs between calls.
        /// </summary>
        private static Datensatz DatensatzMitFrequenz(Dokument dokument, string name, double stopMHz)
        {
            var datensatz = new Datensatz(dokument) { Name = name };
            var trace = new Trace(datensatz) { Name = name, Start = 1700, End = stopMHz, StartFrequency = 1700, StopFrequency = stopMHz };
            trace.MeasurementMode = new MeasurementMode(MeasurementModes.RL);
            trace.GammaPoints.AddRange(new[] { 0.1, 0.2 });
            datensatz.Traces.Add(trace);
            dokument.Datensätze.Add(datensatz);
            return datensatz;
        }

        [Fact]
        public void ZerhackenNachF2GibtEinDokumentJeEndfrequenz()
        {
            var dokument = new Dokument { Name = "Messung" };
            var a = DatensatzMitFrequenz(dokument, "A", 1800);
            DatensatzMitFrequenz(dokument, "B", 2100);
            DatensatzMitFrequenz(dokument, "C", 1800);
            // A snapshot before the split; documents added by the split are then found with
            // Except.
            var vorher = Controller.Instance.Dokumente.ToList();

            DokumentZerhackenF2.Do(dokument);

            var neu = Controller.Instance.Dokumente.Except(vorher).ToList();
            // Three datasets with stop frequencies 1800, 2100 and 1800 give two new documents, one
            // per distinct stop frequency: A and C go to "F2 1800 MHz", B to "F2 2100 MHz".
            Assert.Equal(new[] { "F2 1800 MHz", "F2 2100 MHz" }, neu.Select(d => d.Name));
            Assert.Equal(new[] { "A", "C" }, neu[0].Datensätze.Select(d => d.Name));
            Assert.Equal(new[] { "B" }, neu[1].Datensätze.Select(d => d.Name));
            // The new documents hold copies, not the original datasets, and each copy points back
            // to its new document.
            Assert.NotSame(a, neu[0].Datensätze[0]);
            Assert.Same(neu[0], neu[0].Datensätze[0].GetDokument());
            // The source document still has all three datasets.
            Assert.Equal(3, dokument.Datensätze.Count);

            // Removes the added documents from the shared controller, so later tests start from
            // the same document list.
            foreach (var d in neu)
            {
                Controller.Instance.DokumentsRemove(d);
            }
        }

        [Fact]
        public void ZerhackenMitNurEinerEndfrequenzMachtNichts()
        {
            var dokument = new Dokument();
            DatensatzMitFrequenz(dokument, "A", 1800);
            DatensatzMitFrequenz(dokument, "B", 1800);
            int anzahl = Controller.Instance.Dokumente.Count();

            DokumentZerhackenF2.Do(dokument);

            // With a single stop frequency, the document count in the controller does not change.
            Assert.Equal(anzahl, Controller.Instance.Dokumente.Count());
        }

        [Fact]
        public void AbisZSortiertDieDatensätzeUndKlontIhreTraces()
        {
            // The datasets start in the order C, A, B. The asserts expect each to hold one trace
            // named after it plus " DTF", with markers M1 and M2.
            var dokument = ControllerTests.DokumentMitDtf("D", "Mast C", "Mast A", "Mast B");
            // This is dataset Mast A's trace before sorting.
            var alterTrace = dokument.Datensätze[1].Traces[0];

            DokumentSortieren.AbisZ(dokument);

            Assert.Equal(new[] { "Mast A", "Mast B", "Mast C" }, dokument.Datensätze.Select(d => d.Name));
            var trace = dokument.Datensätze[0].Traces.Single();
            // After sorting, Mast A is first and its trace is a new object. The trace points back
            // to its dataset, and its markers point back to the new trace.
            Assert.NotSame(alterTrace, trace);
            Assert.Equal("Mast A DTF", trace.Name);
            Assert.Same(dokument.Datensätze[0], trace.GetDatensatz());
            Assert.Equal(new[] { "M1", "M2" }, trace.Markers.Select(m => m.Name));
            Assert.Same(trace, trace.Markers[0].GetTrace());
        }

        [Fact]
        public void VorlageBringtMarkerLimitsUndSkalaAufDieZiele()
        {
            var dokument = ControllerTests.DokumentMitDtf("D", "Vorlage", "Ziel");
            var vorlage = dokument.Datensätze[0].Traces[0];
            vorlage.IsVorlage = true;
            vorlage.ScaleTop = -5;
            vorlage.ScaleBottom = -45;
            vorlage.Bemerkung = "Abnahme";
            // The template's limit is created with the template trace as owner; the target must
            // receive a copy that belongs to itself.
            vorlage.Limits.Add(new Limit("Grenze", vorlage) { StartHeight = -20, EndHeight = -20 });
            var ziel = dokument.Datensätze[1].Traces[0];
            var alterLimit = new Limit("alt", ziel);
            ziel.Limits.Add(alterLimit);

            VorlagenAnwenden.Anwenden(vorlage, new[] { ziel }, true, false);

            // The target gets its own copies of markers M1 and M2, none of them the template's
            // objects. The second shows a delta value, and its reference marker also lies on the
            // target.
            Assert.Equal(new[] { "M1", "M2" }, ziel.Markers.Select(m => m.Name));
            Assert.All(ziel.Markers, m => Assert.Same(ziel, m.GetTrace()));
            Assert.DoesNotContain(ziel.Markers, m => vorlage.Markers.Contains(m));
            Assert.Equal(WertReferenzMarker.Delta, ziel.Markers[1].ZeigeWert);
            Assert.Same(ziel, ziel.Markers[1].ReferenceMarker.GetTrace());
            // The template's limit is added after the target's existing "alt", which stays.
            Assert.Equal(new[] { "alt", "Grenze" }, ziel.Limits.Select(l => l.Name));
            Assert.Same(ziel, ziel.Limits[1].GetTrace());
            // The scale and the remark are copied over as well.
            Assert.Equal(-5, ziel.ScaleTop);
            Assert.Equal(-45, ziel.ScaleBottom);
            Assert.Equal("Abnahme", ziel.Bemerkung);
        }

        [Fact]
        public void TraceOhneVorlagenKennzeichenWirdNichtAngewendet()
        {
            var dokument = ControllerTests.DokumentMitDtf("D", "Keine Vorlage", "Ziel");
            var keineVorlage = dokument.Datensätze[0].Traces[0];
            keineVorlage.ScaleTop = -5;
            var ziel = dokument.Datensätze[1].Traces[0];
            var marker = ziel.Markers.ToList();

            // Both flags are true, yet nothing changes, because the trace is not marked as a
            // template.
            VorlagenAnwenden.Anwenden(keineVorlage, new[] { ziel }, true, true);

            Assert.Equal(marker, ziel.Markers.ToList());
            // ScaleTop stays 0 instead of taking -5.
            Assert.Equal(0, ziel.ScaleTop);
        }

        [Fact]
        public void UmbenennenAufEinenVorhandenenNamenVerschiebtNurDenUmbenanntenMarker()
        {
            var dokument = ControllerTests.DokumentMitDtf("D", "Mast A");
            var trace = dokument.Datensätze[0].Traces[0];
            var m1 = trace.Markers[0];
            var m2 = trace.Markers[1];

            m1.Name = "M2";
            // Renaming M1 to the existing name M2 and then applying the change.
            ChangeHelper.MarkerUndLimitNamenÄndern(m1);

            // Still two markers: the untouched m2 moves to the front, and the m1 object is gone,
            // replaced at the end by a marker named M2.
            Assert.Equal(2, trace.Markers.Count);
            Assert.Same(m2, trace.Markers[0]);
            Assert.DoesNotContain(m1, trace.Markers);
            Assert.Equal("M2", trace.Markers[1].Name);
        }
    }
}
