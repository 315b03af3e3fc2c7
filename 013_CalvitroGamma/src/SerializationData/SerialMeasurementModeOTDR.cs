using System;

namespace Calvitro.Gamma.SerializationData
{
    [Serializable]
    internal class SerialMeasurementModeOTDR : ISerialMeasurementMode
    {


        public SerialTraceOTDR m_trace;

        /// <summary>
        /// Der Textual-Standard-Name von <see cref="Mode"/>
        /// </summary>
        public string Name { get { return "OTDR"; } }

    }
}
