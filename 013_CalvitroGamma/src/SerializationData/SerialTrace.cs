/*
 * Serialized form of one measured trace. It holds device and measurement identification, the
 * range, frequency and scale settings, the measured gamma and phase values, and owned lists of
 * markers and limits. Subclasses for analyzer, OTDR and PIM traces add the settings of their mode.
 * The measurement mode is kept behind ISerialMeasurementMode, so either a SerialMeasurementMode or
 * a SerialMeasurementModeOTDR can be stored there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Die Klasse hält den Punkte-Scan eines der Ports des Geräts. 
    /// </summary>
    [Serializable]
    internal class SerialTrace : SerialChangedEventBasisClass
    {
        public int m_index;
        public string m_name;
        public string m_gerät;
        public string m_softwareVersion;
        public string m_serialNumber;


        /// <summary>
        /// Because the field is interface-typed, the formatter records the concrete class of the
        /// stored object and restores that class.
        /// </summary>
        public ISerialMeasurementMode m_measurementMode;

        public delegate void LimitEventhandler(SerialTrace trace, SerialLimit limit);
        public delegate void MarkerEventhandler(SerialTrace trace, SerialMarker marker);
        public delegate void TraceEventhandler(SerialTrace trace);
        public DateTime m_zeit;
        public double m_start;
        public double m_end;
        public double m_startFrequency;
        public double m_stopFrequency;
        public double m_minimumStepSize;
        public double m_scaleTop;
        public double m_scaleBottom;

        public static event MarkerEventhandler MarkerAdded;
        public static event MarkerEventhandler MarkerDisposed;
        public SerialMyList<SerialMarker> m_markers;

        public static event LimitEventhandler LimitAdded;
        public static event LimitEventhandler LimitDisposed;
        public SerialMyList<SerialLimit> m_limits;

        public double m_relativePropagationVelocy;
        public double m_cableLoss;
        public bool m_cal;

        public bool m_CWMode;
        public bool m_biasTee;
        public double m_outputPower;
        public bool m_unitMetric;
        /// <summary>
        /// Uses SerialDoubleRef, which pairs the value with an m_isUsed flag so that an unset
        /// cut-off can be stored.
        /// </summary>
        public SerialDoubleRef m_cutOff;

        /// <summary>
        /// The gamma and phase values are two separate lists; their pairing by index is not checked
        /// here.
        /// </summary>
        public List<double> m_gamma;
        public List<double> m_phase;
        /// <summary>
        /// Stored as SerialVektor2D; the formatter writes its x and y components together with its
        /// private cached length fields.
        /// </summary>
        public SerialVektor2D m_maxGamma;
        public SerialVektor2D m_minGamma;
        public event EventHandler GraphicChanged;
        public Color m_color;
        public string m_bemerkung;
        public string m_operator;

        public SerialDTFWindowingModes m_dtfWindowingMode;

        public bool m_isVorlage;

        public static event TraceEventhandler TraceNameChanged;
        public static event TraceEventhandler TraceIsVorlageChanged;
        public static event TraceEventhandler TraceMeasurementModeChanged;
        private void AnyValue_Changed(object sender)
        {
        }

        protected void m_limits_ItemRemoved(object sender, SerialMyListChangedEventArgs e)
        {
        }

        protected void m_limits_ItemAdded(object sender, SerialMyListChangedEventArgs e)
        {
        }

        protected void m_markers_ItemRemoved(object sender, SerialMyListChangedEventArgs e)
        {
        }

        protected void MyList_ItemChanged(object sender, object item)
        {
        }

        protected void Markers_ItemAdded(object sender, SerialMyListChangedEventArgs e)
        {
        }

        /// <summary>
        /// These are nullable and start as null, so a value that was never set stays distinct from
        /// a stored 0.
        /// </summary>
        public Nullable<double> m_impedance = null;
        public Nullable<double> m_biasTeeVoltage = null;
        public Nullable<double> m_biasTeeCurrent = null;
        public string m_cableType;

    }
}
