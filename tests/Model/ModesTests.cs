/*
 * Checks the units and conversions of MeasurementMode for one frequency mode and one distance
 * mode, that each mode name picks out one mode, and that mode values survive SaveMapper followed
 * by LoadMapper.
 */
using System;
using System.Collections.Generic;
using Calvitro.Gamma;
using Calvitro.Gamma.DataSerialization;
using Xunit;

namespace Calvitro.Tests.Model
{
    public class ModesTests
    {
        [Fact]
        public void FrequenzmessungZeigtRückflussdämpfungÜberMHz()
        {
            var mode = new MeasurementMode(MeasurementModes.RTL);

            Assert.True(mode.IsFrequency);
            Assert.False(mode.IsAnalyzerMode);
            Assert.Equal("MHz", mode.EinheitX);
            Assert.Equal("dB", mode.EinheitY);
            // Gamma 0.1 is 20 * log10(0.1) = -20 in this mode and half that, -10, in CL; true
            // converts back.
            Assert.Equal(-20.0, mode.Umrechnung(0.1, false, null), 9);
            Assert.Equal(0.1, mode.Umrechnung(-20.0, true, null), 12);
            Assert.Equal(-10.0, new MeasurementMode(MeasurementModes.CL).Umrechnung(0.1, false, null), 9);
        }

        [Fact]
        public void LängenmessungZeigtVswrÜberMetern()
        {
            var mode = MeasurementMode.GetMeasurementMode(MeasurementModes.DTF_VSWR);

            Assert.False(mode.IsFrequency);
            Assert.Equal("m", mode.EinheitX);
            Assert.Equal("VSWR", mode.EinheitY);
            // For gamma 0.1 the VSWR is (1 + 0.1) / (1 - 0.1) = 11/9.
            Assert.Equal(11.0 / 9.0, mode.Umrechnung(0.1, false, null), 9);
            Assert.Equal(0.1, mode.Umrechnung(11.0 / 9.0, true, null), 12);
            Assert.Equal("m", new MeasurementMode(MeasurementModes.TDR).EinheitX);
        }

        [Fact]
        public void JedeMessartHatEinenEigenenNamen()
        {
            // 009 stellt Traces über Trace.SetMeasurementMode(name) um; der Name muss die Messart eindeutig nennen.
            var namen = new Dictionary<string, MeasurementModes>();
            // Enum.GetValues also lists members that share a value, so a repeated name is accepted
            // only when Assert.Equal finds the two enum values equal.
            foreach (MeasurementModes mode in Enum.GetValues(typeof(MeasurementModes)))
            {
                string name = new MeasurementMode(mode).Name;
                MeasurementModes vorhanden;
                if (namen.TryGetValue(name, out vorhanden))
                {
                    Assert.Equal(vorhanden, mode);
                }
                namen[name] = mode;
            }

            var trace = new Trace(new Datensatz(new Dokument()));
            // Setting the mode by the name of PIM_Freq_IMx_DBm must give a mode equal to PIMdBm.
            trace.SetMeasurementMode(new MeasurementMode(MeasurementModes.PIM_Freq_IMx_DBm).Name);
            Assert.Equal(MeasurementModes.PIMdBm, trace.MeasurementMode.Mode);
        }

        [Theory]
        [InlineData(MeasurementModes.DTF)]
        [InlineData(MeasurementModes.PIM)]
        [InlineData(MeasurementModes.SweepPIM)]
        [InlineData(MeasurementModes.SpectrumAnalyzer)]
        [InlineData(MeasurementModes.OTDR)]
        public void AliaseÜberstehenSpeichernUndLaden(MeasurementModes mode)
        {
            // Each listed mode is turned into its stored form and back, and must come out equal.
            var gespeichert = new SaveMapper().Transform(mode);

            Assert.Equal(mode, new LoadMapper().Transform(gespeichert));
        }
    }
}
