using Calvitro.Gamma;

namespace NeuronalesNetzwerk
{
    /// <summary>
    /// Gibt Informationen zu der Anzahl der Ebenen im Perceptron zurück
    /// </summary>
    public class EbenenInfo
    {
        /// <summary>
        /// Maximum neuron count per layer for up to four layers, plus the index of the current
        /// layer.
        /// </summary>
        public int AnzahlMaxNeuronenEbene1 = 0;
        public int AnzahlMaxNeuronenEbene2 = 0;
        public int AnzahlMaxNeuronenEbene3 = 0;
        public int AnzahlMaxNeuronenEbene4 = 0;
        public int AktuellerEbene = 0;
    }
}
