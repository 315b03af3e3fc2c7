/*
 * Copies one configured remark onto the trace. It picks the first filled one in the fixed order
 * RTL, DTF, CL, Transmission, PIM. A remark counts as filled when it is neither null nor empty,
 * and once one matches the later sources are not looked at. If all five are null or empty,
 * trace.Bemerkung keeps whatever value it had before the call.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    internal static class BemerkungenSetzen
    {
        public static void Do(Trace trace, Kundendaten kundenDaten)
        {
            // The else-if chain sets the priority: when both the RTL and the PIM remark are
            // filled, only the RTL text reaches the trace.
            if (kundenDaten.CheckerParameterDaten.BemerkungRTL != null &&  kundenDaten.CheckerParameterDaten.BemerkungRTL != string.Empty)
            {
                trace.Bemerkung = kundenDaten.CheckerParameterDaten.BemerkungRTL;
            }
            else if(kundenDaten.CheckerParameterDaten.BemerkungDTF != null && kundenDaten.CheckerParameterDaten.BemerkungDTF != string.Empty)
            {
                trace.Bemerkung = kundenDaten.CheckerParameterDaten.BemerkungDTF;
            }
            else if (kundenDaten.CheckerParameterDaten.BemerkungCL != null && kundenDaten.CheckerParameterDaten.BemerkungCL != string.Empty)
            {
                trace.Bemerkung = kundenDaten.CheckerParameterDaten.BemerkungCL;
            }
            else if (kundenDaten.CheckerParameterDaten.BemerkungTransmission != null && kundenDaten.CheckerParameterDaten.BemerkungTransmission != string.Empty)
            {
                trace.Bemerkung = kundenDaten.CheckerParameterDaten.BemerkungTransmission;
            }
            else if (kundenDaten.CheckerParameterDaten.BemerkungPIM != null && kundenDaten.CheckerParameterDaten.BemerkungPIM != string.Empty)
            {
                trace.Bemerkung = kundenDaten.CheckerParameterDaten.BemerkungPIM;
            }
        }
    }
}
