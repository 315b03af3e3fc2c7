/*
 * Row type for the evaluation grid: one read-only, translatable text column holding a report line.
 */
using Calvitro.Gui.Wpf.Controls;
using System.ComponentModel;
using System.Windows;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    public class TraceContainer
    {
        [DisplayNameTranslateable("1__ Auswertung", "", "de")]
        [Category("0__")]
        [ReadOnly(true)]
        public string Auswertung { get; set; }
    }
}
