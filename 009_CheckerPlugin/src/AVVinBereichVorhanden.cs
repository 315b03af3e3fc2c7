/*
 * Reports whether any frequency range in the list has an AVV-type KI result (avv, AVVdownlink or
 * AVVuplink). MultiSegmentLimitLinieErzeugen uses it to decide whether to add the full-width
 * limit.
 */
namespace Checker_Plugin
{
    using System.Collections.Generic;
    using static NeuronalesNetzwerk.RtlKIEnum;

    internal static class AvvInBereichVorhanden
    {
        public static bool AVVvorhanden(List<MultiRTLFrequenzbereich> multiRTLFrequenzbereich)
        {
            foreach (MultiRTLFrequenzbereich frequenzbereich in multiRTLFrequenzbereich)
            {
                // Returns at the first match. An empty list falls through to false.
                if (RTLKiEnum.avv == frequenzbereich.KiErgebnis || RTLKiEnum.AVVdownlink == frequenzbereich.KiErgebnis || RTLKiEnum.AVVuplink == frequenzbereich.KiErgebnis)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
