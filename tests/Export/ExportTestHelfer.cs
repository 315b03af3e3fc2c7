using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Calvitro.Gamma;

namespace Calvitro.Tests.Exporter
{
    /// <summary>
    /// An exported instrument text file: its lines, the first value of each key and the P_ lines in order.
    /// </summary>
    internal class ExportDatei
    {
        public readonly string[] Zeilen;
        public readonly Dictionary<string, string> Werte = new Dictionary<string, string>();
        public readonly List<string> Punkte = new List<string>();
        public readonly List<string> PunktSchlüssel = new List<string>();

        public ExportDatei(string datei)
        {
            Zeilen = File.ReadAllText(datei).Split(new[] { "\r\n" }, StringSplitOptions.None);
            foreach (string zeile in Zeilen)
            {
                int gleich = zeile.IndexOf('=');
                if (gleich <= 0)
                {
                    continue;
                }
                string schlüssel = zeile.Substring(0, gleich);
                string wert = zeile.Substring(gleich + 1);
                if (schlüssel.StartsWith("P_"))
                {
                    PunktSchlüssel.Add(schlüssel);
                    Punkte.Add(wert);
                }
                else if (!Werte.ContainsKey(schlüssel))
                {
                    Werte[schlüssel] = wert;
                }
            }
        }

        /// <summary>
        /// The columns of point i (tabs, commas and the unit removed).
        /// </summary>
        public string[] Spalten(int i)
        {
            return Punkte[i].Split(new[] { '\t', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    internal static class ExportTestHelfer
    {
        /// <summary>
        /// Loads the plug-in as the host does (by its assembly, type Main).
        /// </summary>
        public static IPlugin PluginLaden(string assembly, string mainTyp, FakeApplication application)
        {
            Type typ = Assembly.Load(assembly).GetType(mainTyp, true);
            var plugin = (IPlugin)Activator.CreateInstance(typ);
            plugin.Load(application);
            return plugin;
        }

        /// <summary>
        /// Loads the plug-in and returns the exporter it registers.
        /// </summary>
        public static IExport Exporter(string assembly, string mainTyp, FakeApplication application)
        {
            PluginLaden(assembly, mainTyp, application);
            return application.Exporte.Count == 0 ? null : application.Exporte[0];
        }

        public static string NeuerOrdner()
        {
            string ordner = Path.Combine(Path.GetTempPath(), "CalvitroExportTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            return ordner;
        }
    }
}
