/*
 * Builds an old-format document file by reflection and checks that the plugin's repository opens
 * it, and that it refuses files holding a foreign type or plain text. Helpers create the plugin's
 * Serial* types by name, set their public fields and nest them into a document, data set, trace
 * and marker graph. AlteNamenBinder then makes BinaryFormatter write those types under old type
 * and assembly names. Each test loads through Main.Load on a FakeApplication and the single
 * repository it registers, with a LoggerCollector recording what TryOpen reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Calvitro.Gamma;
using Calvitro.Logging;
using Xunit;

namespace Calvitro.Tests.Serialization
{
    public class AEsmdTests
    {
        /// <summary>
        /// Assembly name written for every renamed plugin type and for the element types inside
        /// rewritten list names.
        /// </summary>
        private const string AltesAssembly = "AE-Gamma, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        /// <summary>
        /// Typ looks types up in this assembly, and the binder renames only types from it or lists
        /// of them.
        /// </summary>
        private static readonly Assembly Plugin = typeof(Calvitro.Gamma.DataSerialization.Main).Assembly;

        /// <summary>
        /// Writes 013's Serial* objects under the type names of the old program.
        /// </summary>
        private class AlteNamenBinder : SerializationBinder
        {
            /// <summary>
            /// Keyed by Type.Name, the short name without namespace; nested types use their own
            /// short name as key and a plus-joined old name as value.
            /// </summary>
            private static readonly Dictionary<string, string> Namen = new Dictionary<string, string>
            {
                { "SerialDokument", "AE.Messtechnik.Dokument" },
                { "SerialDatensatz", "AE.Messtechnik.Datensatz" },
                { "SerialTrace", "AE.Messtechnik.Trace" },
                { "SerialTraceOTDR", "AE.Messtechnik.TraceOTDR" },
                { "SerialMarker", "AE.Messtechnik.Marker" },
                { "SerialMarkerOTDRDelta", "AE.Messtechnik.MarkerOTDRDelta" },
                { "SerialMarkerOTDRNonReflectionVariabel", "AE.Messtechnik.MarkerOTDRNonReflectionVariabel" },
                { "SerialLimit", "AE.Messtechnik.Limit" },
                { "SerialImageInfo", "AE.Messtechnik.ImageInfo" },
                { "SerialDoubleRef", "AE.Messtechnik.DoubleRef" },
                { "SerialMeasurementMode", "AE.Messtechnik.MeasurementMode" },
                { "SerialMeasurementModeDaten", "AE.Messtechnik.MeasurementMode+MeasurementModeDaten" },
                { "SerialMeasurementModes", "AE.Messtechnik.MeasurementModes" },
                { "SerialDTFWindowingModes", "AE.Messtechnik.DTFWindowingModes" },
                { "SerialDeltaMethod", "AE.Messtechnik.MarkerOTDRDelta+DeltaMethod" },
                { "SerialWertReferenzMarker", "AE.Messtechnik.WertRefenenzMarker" },
            };

            public static string AlterName(Type type)
            {
                // Dictionary indexer, so a type missing from Namen throws KeyNotFoundException
                // instead of being written under a wrong name.
                return Namen[type.Name];
            }

            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                // Leaving both outputs null keeps BinaryFormatter's default names, which is what
                // happens for any type matching none of the cases below.
                assemblyName = null;
                typeName = null;
                if (serializedType.Assembly == Plugin)
                {
                    // The generic list wrapper is written as the old list type in its own assembly
                    // with its element renamed: SerialMyList<SerialMarker> gets the old marker
                    // name plus AltesAssembly inside the brackets.
                    if (serializedType.IsGenericType && serializedType.GetGenericTypeDefinition() == Typ("SerialMyList`1"))
                    {
                        assemblyName = "MyList, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
                        typeName = "AE.MyList`1[[" + AlterName(serializedType.GetGenericArguments()[0]) + ", " + AltesAssembly + "]]";
                    }
                    else if (Namen.ContainsKey(serializedType.Name))
                    {
                        assemblyName = AltesAssembly;
                        typeName = AlterName(serializedType);
                    }
                }
                else if (serializedType.IsGenericType && serializedType.GetGenericTypeDefinition() == typeof(List<>) && serializedType.GetGenericArguments()[0].Assembly == Plugin)
                {
                    assemblyName = serializedType.Assembly.FullName;
                    typeName = "System.Collections.Generic.List`1[[" + AlterName(serializedType.GetGenericArguments()[0]) + ", " + AltesAssembly + "]]";
                }
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The binder only renames on writing; reading with it throws
                // NotSupportedException.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// throwOnError is true, so a misspelled name fails here with TypeLoadException; generic
        /// definitions need their arity suffix, as in SerialMyList`1.
        /// </summary>
        private static Type Typ(string name)
        {
            return Plugin.GetType("Calvitro.Gamma.SerializationData." + name, true);
        }

        /// <summary>
        /// Creates the instance through a constructor that may be non-public, then sets each named
        /// field in order; GetField(string) finds public fields only, so an unknown name gives null
        /// and a NullReferenceException.
        /// </summary>
        private static object Neu(string name, params (string Feld, object Wert)[] felder)
        {
            object o = Activator.CreateInstance(Typ(name), true);
            foreach (var f in felder)
            {
                o.GetType().GetField(f.Feld).SetValue(o, f.Wert);
            }
            return o;
        }

        private static object Enum(string typ, string wert)
        {
            // A name such as SerialMarkerOTDRDelta+SerialDeltaMethod is split at the plus: the
            // outer type comes from Typ, the enum is its nested type.
            Type t = typ.Contains("+") ? Typ(typ.Split('+')[0]).GetNestedType(typ.Split('+')[1]) : Typ(typ);
            // Enum.Parse throws for a value name the enum does not define.
            return System.Enum.Parse(t, wert);
        }

        /// <summary>
        /// Builds a List of the element type and stores it in the wrapper's m_list; with no items,
        /// as for the OTDR limits, the wrapper holds an empty list.
        /// </summary>
        private static object MyList(string elementTyp, params object[] items)
        {
            Type element = Typ(elementTyp);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in items)
            {
                list.Add(item);
            }
            object myList = Activator.CreateInstance(Typ("SerialMyList`1").MakeGenericType(element), true);
            myList.GetType().GetField("m_list").SetValue(myList, list);
            return myList;
        }

        private static object Modus(string mode)
        {
            // The mode enum sits in the nested SerialMeasurementModeDaten object, which is then
            // stored in m_modeDaten.
            object daten = Activator.CreateInstance(Typ("SerialMeasurementMode").GetNestedType("SerialMeasurementModeDaten"), true);
            daten.GetType().GetField("Mode").SetValue(daten, Enum("SerialMeasurementModes", mode));
            return Neu("SerialMeasurementMode", ("m_modeDaten", daten));
        }

        /// <summary>
        /// Sets the fields every trace needs; weitere is appended after them, and since Neu applies
        /// fields in order, an entry there for a field already listed would replace the default.
        /// </summary>
        private static object Trace(string typ, string name, object modus, double[] gamma, object markers, object limits, params (string, object)[] weitere)
        {
            var felder = new List<(string, object)>
            {
                ("m_name", name), ("m_gerät", "SiteMaster"), ("m_zeit", new DateTime(2011, 5, 3, 9, 30, 0)),
                ("m_start", 0.0), ("m_end", 100.0), ("m_scaleTop", 0.0), ("m_scaleBottom", -50.0),
                ("m_measurementMode", modus), ("m_dtfWindowingMode", Enum("SerialDTFWindowingModes", "NominalSideLobe")),
                ("m_gamma", new List<double>(gamma)), ("m_phase", new List<double>()),
                ("m_markers", markers), ("m_limits", limits), ("m_color", Color.Red), ("m_impedance", 50.0),
            };
            felder.AddRange(weitere);
            return Neu(typ, felder.ToArray());
        }

        private static void AlteDateiSchreiben(string datei)
        {
            // referenz is both the first marker in the list and marker2's m_referenceMarker;
            // BinaryFormatter writes one object for both, which the test later checks with
            // Assert.Same.
            object referenz = Neu("SerialMarker", ("m_name", "M1"), ("m_position", 1), ("m_isOn", true), ("m_color", Color.Blue));
            // m_referenzDurchschnitt true is expected back as ZeigeWert Durchschnitt.
            object marker2 = Neu("SerialMarker", ("m_name", "M2"), ("m_position", 3), ("m_isOn", true), ("m_referenceMarker", referenz), ("m_referenzDurchschnitt", (bool?)true));
            object limit = Neu("SerialLimit", ("m_name", "L1"), ("m_start", 10.0), ("m_end", 90.0), ("m_startHeight", -15.0), ("m_endHeight", -15.0), ("m_isOn", true), ("m_isUpperLimit", true));
            // The mode name RL_Frequency is expected to load as MeasurementModes.RL.
            object rl = Trace("SerialTrace", "RL Sektor 1", Modus("RL_Frequency"), new[] { 0.1, 0.2, 0.3, 0.25, 0.15 },
                MyList("SerialMarker", referenz, marker2), MyList("SerialLimit", limit),
                ("m_cutOff", Neu("SerialDoubleRef", ("m_isUsed", true), ("m_value", 1.25))));

            object delta = Neu("SerialMarkerOTDRDelta", ("m_name", "D1"), ("m_position", 2), ("m_deltaPos", 2), ("m_messMethode", Enum("SerialMarkerOTDRDelta+SerialDeltaMethod", "LSA")));
            object variabel = Neu("SerialMarkerOTDRNonReflectionVariabel", ("m_name", "V1"), ("m_position", 4), ("m_deltaPosAnkommendStart", 1), ("m_deltaPosAnkommendStop", 3), ("m_deltaPosAbgehendStart", 5), ("m_deltaPosAbgehendStop", 7));
            // The OTDR trace gets null as its measurement mode and carries the fields only its
            // type has.
            object otdr = Trace("SerialTraceOTDR", "OTDR Faser 2", null, new[] { -10.0, -10.2, -10.4, -13.0, -13.2, -13.4, -13.6, -13.8 },
                MyList("SerialMarker", delta, variabel), MyList("SerialLimit"),
                ("m_brechungsindex", 1.4682), ("m_bsc", (double?)-81.0), ("m_bilder", MyList("SerialImageInfo")));

            // One data set holding both traces, matching the counts asserted in the first test.
            object datensatz = Neu("SerialDatensatz", ("m_name", "Standort Nord"), ("m_traces", MyList("SerialTrace", rl, otdr)));
            object dokument = Neu("SerialDokument", ("m_datensätze", MyList("SerialDatensatz", datensatz)));

            using (var stream = File.Create(datei))
            {
                // The binder is set only for writing; reading happens inside the plugin.
                new BinaryFormatter { Binder = new AlteNamenBinder() }.Serialize(stream, dokument);
            }
        }

        private static IDataIORespository LadePlugin()
        {
            var application = new FakeApplication();
            new Calvitro.Gamma.DataSerialization.Main().Load(application);
            // Main.Load must register exactly one repository on the fake application;
            // Assert.Single fails otherwise and returns it.
            return Assert.Single(application.Respositories);
        }

        [Fact]
        public void OldDocumentOpensWithTracesAndMarkers()
        {
            string datei = Path.Combine(Path.GetTempPath(), "alt_" + Guid.NewGuid().ToString("N") + ".AEsmd");
            try
            {
                AlteDateiSchreiben(datei);
                // The old type name must appear in the raw bytes, showing the binder's renaming
                // reached the file; BinaryFormatter stores type names as UTF-8 text, so decoding
                // the bytes finds it.
                Assert.Contains("AE.Messtechnik.Dokument", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(datei)));
                var logger = new LoggerCollector(false);

                Assert.True(LadePlugin().TryOpen(datei, false, logger, out Dokument dokument));

                // A successful open must log nothing.
                Assert.Empty(logger.PlayItems());
                Assert.Equal(datei, dokument.StorageInfo);
                var datensatz = Assert.Single(dokument.Datensätze);
                Assert.Equal("Standort Nord", datensatz.Name);
                Assert.True(datensatz.ZeigeMesswerte);
                Assert.Equal(2, datensatz.Traces.Count);

                var rl = datensatz.Traces[0];
                Assert.Equal("RL Sektor 1", rl.Name);
                Assert.Equal(MeasurementModes.RL, rl.MeasurementMode.Mode);
                Assert.Equal(DTFWindowingModes.NominalSideLobe, rl.DTFWindowingMode);
                Assert.Equal(new[] { 0.1, 0.2, 0.3, 0.25, 0.15 }, rl.GammaPoints);
                Assert.Equal(50.0, rl.Impedance);
                Assert.True(rl.CutOff.IsUsed);
                Assert.Equal(1.25, rl.CutOff.Value);
                var limit = Assert.Single(rl.Limits);
                Assert.Equal(10.0, limit.Start);
                Assert.Equal(90.0, limit.End);
                Assert.True(limit.IsUpperLimit);
                // The old limit was written without a NiemalsRot field, so it is expected false;
                // IsReflectiv on the delta marker below is expected false the same way.
                Assert.False(limit.NiemalsRot);
                Assert.Equal(2, rl.Markers.Count);
                Assert.Equal(1, rl.Markers[0].Position);
                Assert.Equal(Color.Blue.ToArgb(), rl.Markers[0].Farbe.ToArgb());
                // The reference must be the same loaded object as the first marker, not an equal
                // copy.
                Assert.Same(rl.Markers[0], rl.Markers[1].ReferenceMarker);
                Assert.Equal(WertReferenzMarker.Durchschnitt, rl.Markers[1].ZeigeWert);

                var otdr = Assert.IsType<TraceOTDR>(datensatz.Traces[1]);
                Assert.Equal(1.4682, otdr.Brechungsindex);
                Assert.Equal(-81.0, otdr.Bsc);
                var delta = Assert.IsType<MarkerOTDRDelta>(otdr.Markers[0]);
                Assert.Equal(2, delta.DeltaPos);
                Assert.Equal(MarkerOTDRDelta.DeltaMethod.LSA, delta.Messmethode);
                Assert.False(delta.IsReflectiv);
                var variabel = Assert.IsType<MarkerOTDRNonReflectionVariabel>(otdr.Markers[1]);
                Assert.Equal(4, variabel.Position);
                Assert.Equal(3, variabel.DeltaPosAnkommendStop);
                Assert.Equal(7, variabel.DeltaPosAbgehendStop);
            }
            finally
            {
                File.Delete(datei);
            }
        }

        [Fact]
        public void FileWithATypeOutsideTheOldDocumentIsNotRead()
        {
            string datei = Path.Combine(Path.GetTempPath(), "fremd_" + Guid.NewGuid().ToString("N") + ".AEsmd");
            try
            {
                using (var stream = File.Create(datei))
                {
                    // After the failed open, Erzeugt false shows the foreign type was never
                    // constructed while reading, and exactly one entry is logged.
                    FremderTyp.Schreiben(stream);
                }
                var logger = new LoggerCollector(false);

                Assert.False(LadePlugin().TryOpen(datei, false, logger, out Dokument dokument));

                Assert.False(FremderTyp.Erzeugt);
                Assert.Single(logger.PlayItems());
            }
            finally
            {
                File.Delete(datei);
            }
        }

        [Fact]
        public void FileThatIsNoDocumentIsRefusedAndLogged()
        {
            string datei = Path.Combine(Path.GetTempPath(), "kein_" + Guid.NewGuid().ToString("N") + ".AEsmd");
            // Plain text is written before the try; TryOpen must reject it, give a null document
            // and log one entry under AEsmd-Dateien naming the file.
            File.WriteAllText(datei, "Frequenz;Wert\r\n1000000;-12,5\r\n");
            try
            {
                var logger = new LoggerCollector(false);

                Assert.False(LadePlugin().TryOpen(datei, false, logger, out Dokument dokument));

                Assert.Null(dokument);
                var eintrag = Assert.Single(logger.PlayItems());
                Assert.Equal("AEsmd-Dateien", eintrag.Category);
                Assert.Contains(datei, eintrag.Message);
            }
            finally
            {
                File.Delete(datei);
            }
        }
    }
}
