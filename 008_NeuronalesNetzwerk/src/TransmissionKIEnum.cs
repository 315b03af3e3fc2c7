/*
 * Nests four response classes with fixed values 0 to 3, named
 * TransmissionKIEnum.TransmissionKiEnum.
 */
namespace NeuronalesNetzwerk
{
    public class TransmissionKIEnum
    {
        public enum TransmissionKiEnum
        {
            AVVmitBetriebsSpannung = 0,
            AVVohneBetriebsSpannung = 1,
            Antenne = 2,
            KeineAntwort = 3
        }
    }
}
