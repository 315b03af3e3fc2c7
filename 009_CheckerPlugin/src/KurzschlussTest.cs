/*
 * Tells the limit setters whether a named range was rated KeinLimit (short circuit), so that no
 * limit is created for it. When the short-circuit warning is enabled, it always answers false, and
 * limits are created as usual.
 */
namespace Checker_Plugin
{
    using System.Collections.Generic;
    using static NeuronalesNetzwerk.RtlKIEnum;

    internal static class KurzschlussTest
    {
        public static bool BereichAufKurzschlussTesten(List<MultiRTLFrequenzbereich> frequenzListe, string bereich, bool kurzschlussWarnung)
        {
            if (kurzschlussWarnung)
                return false;

            // Returns true at the first range with this name that is rated KeinLimit. Unknown
            // names and empty lists give false.
            foreach (MultiRTLFrequenzbereich frequenzbereich in frequenzListe)
            {
                if (frequenzbereich.Bereichsname == bereich && frequenzbereich.KiErgebnis == RTLKiEnum.KeinLimit)
                    return true;
            }

            return false;
        }
    }
}
