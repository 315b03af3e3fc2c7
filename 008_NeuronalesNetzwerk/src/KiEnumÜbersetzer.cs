/*
 * Turns one numeric network output into a label from one of three enums, one static method per
 * enum type, with no shared state. Each method converts the double to its string form and matches
 * it against powers of two, so only whole values print as "1", "2", "4" and so on; 4.0 prints as
 * "4" and matches, while 3 or 4.2 fall through to the default case.
 */
namespace NeuronalesNetzwerk
{
    public static class KiEnumÜbersetzerDTF
    {
        public static DtfKiEnum Übersetzen(double kiAntwort)
        {
            // This start value is always overwritten, because every branch of the switch,
            // including default, assigns ret.
            DtfKiEnum ret = DtfKiEnum.AVV;

            switch (kiAntwort.ToString())
            {
                case "1":
                    ret = DtfKiEnum.AVV;
                    break;
                case "2":
                    ret = DtfKiEnum.ANT;
                    break;
                case "4":
                    ret = DtfKiEnum.OffenesEnde;
                    break;
                case "8":
                    ret = DtfKiEnum.Peak;
                    break;
                case "16":
                    ret = DtfKiEnum.Sonstiges;
                    break;
                case "32":
                    ret = DtfKiEnum.DoppelterPeak;
                    break;
                case "64":
                    ret = DtfKiEnum.LoserStecker;
                    break;
                // Any value other than the seven listed, such as 0, 3 or 128, gives
                // NichtsGefunden.
                default:
                    ret = DtfKiEnum.NichtsGefunden;
                    break;
            }


            return ret;
        }
    }



    public class KiEnumÜbersetzerRTL
    {
        public static RtlKIEnum.RTLKiEnum Übersetzen(double kiAntwort)
        {
            RtlKIEnum.RTLKiEnum ret = RtlKIEnum.RTLKiEnum.Antenne;

            switch (kiAntwort.ToString())
            {
                case "1":
                    ret = RtlKIEnum.RTLKiEnum.Antenne;
                    break;
                // The outputs 2, 4, 8 and 16 all map to the same AVV label, so the caller cannot
                // tell them apart.
                case "2":
                    ret = RtlKIEnum.RTLKiEnum.AVV;
                    break;
                case "4":
                    ret = RtlKIEnum.RTLKiEnum.AVV;
                    break;
                case "8":
                    ret = RtlKIEnum.RTLKiEnum.AVV;
                    break;
                case "16":
                    ret = RtlKIEnum.RTLKiEnum.AVV;
                    break;
                case "32":
                    ret = RtlKIEnum.RTLKiEnum.AVVulDef;
                    break;
                case "64":
                    ret = RtlKIEnum.RTLKiEnum.AVVdlDef;
                    break;
                case "128":
                    ret = RtlKIEnum.RTLKiEnum.Kurzschluss;
                    break;
                case "256":
                    ret = RtlKIEnum.RTLKiEnum.Unbenutz1;
                    break;
                case "512":
                    ret = RtlKIEnum.RTLKiEnum.Unbenutzt2;
                    break;
                // Unknown outputs return Unbenutz1, the same label as 256, so 256 and an unmatched
                // value look identical to the caller.
                default:
                    ret = RtlKIEnum.RTLKiEnum.Unbenutz1;
                    break;
            }


            return ret;
        }
    }




    public class KiEnumÜbersetzerTransmission
    {
        public static TransmissionKIEnum.TransmissionKiEnum Übersetzen(double kiAntwort)
        {
            TransmissionKIEnum.TransmissionKiEnum ret = TransmissionKIEnum.TransmissionKiEnum.AVVmitBetriebsSpannung;

            switch (kiAntwort.ToString())
            {
                case "1":
                    ret = TransmissionKIEnum.TransmissionKiEnum.AVVmitBetriebsSpannung;
                    break;
                case "2":
                    ret = TransmissionKIEnum.TransmissionKiEnum.AVVohneBetriebsSpannung;
                    break;
                case "4":
                    ret = TransmissionKIEnum.TransmissionKiEnum.Antenne;
                    break;
                // Only 1, 2 and 4 have labels; every other value yields KeineAntwort.
                default:
                    ret = TransmissionKIEnum.TransmissionKiEnum.KeineAntwort;
                    break;
            }


            return ret;
        }
    }
}
