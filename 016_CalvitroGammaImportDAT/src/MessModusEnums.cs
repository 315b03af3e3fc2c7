/*
 * Nested enums for the point value unit and for frequency versus distance sweeps.
 */
namespace Calvitro.Gamma.Import_DAT
{
    class MessModusEnums
    {
        public enum Messmodus
        {
            DB, VSWR, DBtransmission
        }
        public enum Messtyp
        {
            Frequency, Distance
        }
    }
}
