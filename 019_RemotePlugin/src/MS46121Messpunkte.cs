
/*
 * Reads and writes the CH1 point count on the device session: KalLaden and KalOpenAsync set it,
 * and KalLaden reads the actual count after a recall.
 */
namespace Remote_Plugin
{
    internal static class MS46121Messpunkte
    {
        public static int MesspunkteAnzahlAuslesen(uint sessionId)
        {           
            ANVNA.GetAttributeViUInt32(sessionId, "CH1:", (uint)ANVNA.ATTR_CHANNEL_POINTS, out uint punkte);
            return (int)punkte;
        }    

        public static void AnzahlMesspunkteSetzen(uint anzahlPunkte, uint sessionId)
        {
            ANVNA.SetAttributeViUInt32(sessionId, "CH1:", (uint)ANVNA.ATTR_CHANNEL_POINTS, anzahlPunkte);
        }
    }
}
