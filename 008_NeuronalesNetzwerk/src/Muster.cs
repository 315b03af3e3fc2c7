/*
 * Holds one pattern: its input values, the top and bottom scale they were normalized against
 * (Button takes the bottom, as Musteraufbereitung sets it), an assignment list, an index and a
 * comment.
 */
using System.Collections.Generic;

namespace NeuronalesNetzwerk
{
    public class Muster
    {
        public int Index { get; set; }
        public string Kommentar { get; set; }
        public double Button { get; set; }
        public double Top { get; set; }
        public List<double> EingangsMuster { get; set; }
        public List<double> Zuordnung { get; set; }

        public Muster()
        {
        }
    }
}
