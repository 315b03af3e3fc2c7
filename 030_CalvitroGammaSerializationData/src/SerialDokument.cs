/*
 * Serializable data classes for a stored document. A SerialDokument holds SerialDatensatz entries,
 * each SerialDatensatz holds SerialTrace objects, and both levels carry a string-to-string
 * MetaData dictionary. SerialDoubleRef, SerialLimit and SerialImageInfo are parts that traces
 * hold. The classes have only auto-properties, and each list and dictionary starts empty through
 * its initializer, so a newly constructed object has no null collections.
 */
using System;
using System.Collections.Generic;

namespace Calvitro.Gamma.Serialization.Data
{
    [Serializable]
    public class SerialDokument
    {
        public string Name { get; set; }

        public List<SerialDatensatz> Datensätze { get; set; } = new List<SerialDatensatz>();

        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();
    }

    [Serializable]
    public class SerialDatensatz
    {
        public string Name { get; set; }

        public bool ZeigeMesswerte { get; set; }

        public List<SerialTrace> Traces { get; set; } = new List<SerialTrace>();

        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();
    }

    [Serializable]
    public class SerialDoubleRef
    {
        /// <summary>
        /// IsUsed and Value are separate properties, and Value keeps its number even while IsUsed
        /// is false.
        /// </summary>
        public bool IsUsed { get; set; }

        public double Value { get; set; }
    }

    [Serializable]
    public class SerialLimit
    {
        public string Name { get; set; }

        public double Start { get; set; }

        public bool UseStart { get; set; }

        public double End { get; set; }

        public bool UseEnd { get; set; }

        public double StartHeight { get; set; }

        public double EndHeight { get; set; }

        public bool IsOn { get; set; }

        public bool IsUpperLimit { get; set; }

        public bool NiemalsRot { get; set; }
    }

    [Serializable]
    public class SerialImageInfo
    {
        public System.Drawing.Image Image { get; set; }

        public string Bemerkung { get; set; }

        public string FileName { get; set; }
    }
}
