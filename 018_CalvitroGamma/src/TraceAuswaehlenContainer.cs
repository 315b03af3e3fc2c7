/*
 * Carries the read-only values shown for one trace row: Name, F1F2, Modus and Datum, all under the
 * same translatable category key. Tag holds an arbitrary object that links the row back to its
 * source.
 */
using System;
using System.ComponentModel;

namespace Calvitro.Gamma
{
   class TraceAuswählenContainer
    {
        public object Tag;

        [Gui.Wpf.Controls.CategoryTranslateable("0__Messplot")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("0__Name")]
        [ReadOnly(true)]
        public string Name { get; set; }

        [Gui.Wpf.Controls.CategoryTranslateable("0__Messplot")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("1__F1F2")]
        [ReadOnly(true)]
        public string F1F2 { get; set; }

        [Gui.Wpf.Controls.CategoryTranslateable("0__Messplot")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("2__Modus")]
        [ReadOnly(true)]
        public string Modus { get; set; }

        [Gui.Wpf.Controls.CategoryTranslateable("0__Messplot")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("3__Datum")]
        [ReadOnly(true)]
        public DateTime Datum { get; set; }
    }
}
