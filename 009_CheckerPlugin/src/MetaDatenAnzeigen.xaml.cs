/*
 * Shows in one text block the checker results stored under the CheckerPrüfung metadata key of all
 * passed traces, with empty and repeated lines removed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls;


namespace Checker_Plugin
{
    /// <summary>
    /// Interaction logic for MetaDatenAnzeigen.xaml
    /// </summary>
    public partial class MetaDatenAnzeigen : CalvitroWindow
    {
        public MetaDatenAnzeigen(List<Trace> traces)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            textBlock.Text = MetadatenAufbereiten(traces);
        }
        /// <summary>
        /// Joins all values with CRLF, splits on LF and strips CR so that mixed line endings give
        /// the same lines. It then drops empty lines and keeps only the first occurrence of each
        /// line. Example: "A\r\nB" and "B" give "\r\nA\r\nB", so a non-empty result always starts
        /// with a line break.
        /// </summary>
        private string MetadatenAufbereiten(List<Trace> traces)
        {
            string text = "";
            foreach (var trace in traces)
            {
                var t = trace.MetaData.Get("CheckerPrüfung");

                text += "\r\n" + t;
            }

            
            string[] lines = text.Split('\n');

            
            List<string> uniqueLines1 = new List<string>();
            // Every split piece is checked; empty lines are dropped.
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Replace("\r", "");
                if (lines[i] != "")
                    uniqueLines1.Add(lines[i]);
            }


            // Create a new string without the duplicate lines
            string outputText = "";
            // Used only as a set of lines already seen; the stored values are never read.
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            
            foreach (var uniqueline in uniqueLines1)
            {
                if (dictionary.ContainsKey(uniqueline))
                {
                    continue;
                }
                dictionary.Add(uniqueline, 0);
                outputText += "\r\n" + uniqueline;
            }

            return outputText;
        }
    }
}
