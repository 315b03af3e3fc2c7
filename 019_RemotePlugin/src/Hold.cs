/*
 * Toggles the hold state in the given status object: entering hold stops the running measurement
 * and leaving it resumes it. The save-abort flag is cleared in both cases, so MessungLäuft always
 * ends up as the inverse of Hold.
 */
namespace Remote_Plugin
{
    /// <summary>
    /// Hold
    /// </summary>
    static class Hold
    {
        /// <summary>
        /// Hold setzen
        /// </summary>
        /// <param name="fenster"></param>
        /// <param name="anzeigeBoolwerte"></param>
        public static void Setzen(Window fenster, AnzeigeStatus anzeigeBoolwerte)
        {
            if (anzeigeBoolwerte.Hold == false)
            {
                anzeigeBoolwerte.HoldSaveAbbruch = false;
                anzeigeBoolwerte.Hold = true;
                anzeigeBoolwerte.MessungLäuft = false;
            }
            else
            {
                anzeigeBoolwerte.HoldSaveAbbruch = false;
                anzeigeBoolwerte.Hold = false;
                anzeigeBoolwerte.MessungLäuft = true;
            }
        }
    }
}
