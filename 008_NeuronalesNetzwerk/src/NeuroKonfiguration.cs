/*
 * Holds the settings saved with a net: the output neuron labels, a layer-size array and the DTF
 * splitter settings. PerceptronSpeichern writes the labels and four of the DTF settings, and the
 * PerceptronLaden overload taking a configuration returns a new instance with only the labels
 * filled.
 */
using System;
using System.Collections.Generic;

namespace NeuronalesNetzwerk
{
    [Serializable()]
    public class NeuroKonfiguration
    {

        public List<string> BezeichnungAusgangsNeuronen { get { return m_bezeichnungAusgangsNeuronen; } set { m_bezeichnungAusgangsNeuronen = value; } }
        public int[] EbenenKonfiguration { get { return m_ebenenKonfiguration; } set { m_ebenenKonfiguration = value; } }

        //<<<< DTF Zerleger Einstellungen <<<<<<<<<<<<<<
        public double DTF_Zerleger_Untergrenze { get { return m_dtfZerlegerUntergrenze; } set { m_dtfZerlegerUntergrenze = value; } }
        public double PeakMultiplikator { get { return m_peakMultiplikator; } set { m_peakMultiplikator = value; } }
        public bool TopBottom { get { return m_topBottom; } set { m_topBottom = value; } }
        public bool MaxHold { get { return m_maxHold; } set { m_maxHold = value; } }
        /// <summary>
        /// PerceptronSpeichern writes neither this flag nor EbenenKonfiguration.
        /// </summary>
        public bool DTF { get { return m_dtf; } set { m_dtf = value; } }
        //<<<< DTF Zerleger Einstellungen <<<<<<<<<<<<<<

        List<string> m_bezeichnungAusgangsNeuronen = new List<string>();
        int[] m_ebenenKonfiguration = new int[1];

        double m_dtfZerlegerUntergrenze = 0;
        double m_peakMultiplikator = 0;
        bool m_topBottom = false;
        bool m_maxHold = false;
        bool m_dtf = false;

        public NeuroKonfiguration()
        {

        }
    }
}
