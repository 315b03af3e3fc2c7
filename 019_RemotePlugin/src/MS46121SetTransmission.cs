/*
 * Prepares the device for transmission measurement by creating one trace on each of CH1 and CH2
 * with opposite port order. It then sets CH1's trace to log magnitude and puts CH1's trigger on
 * hold.
 */
namespace Remote_Plugin
{
    internal static class MS46121SetTransmission
    {
        public static void SetTransmission(uint sessionId)
        {
            ANVNA.ChannelMeasurementCreate(sessionId, "CH1:Trace1", 2, 1);        //s21, s. bereichsdatenblatt trans 1 registriereintragen
            ANVNA.ChannelMeasurementCreate(sessionId, "CH2:Trace1", 1, 2);        //s12, s221 wird bei 1-path-kal aktiviert     
            ANVNA.SetAttributeViUInt32(sessionId, "CH1:Trace1", (uint)ANVNA.ATTR_CHANNEL_MEASUREMENT_FORMAT, (uint)ANVNA.VAL_ANRITSU_VNA_MEASUREMENT_LOG_MAG);
            ANVNA.SetAttributeViUInt32(sessionId, "CH1:", (uint)ANVNA.ATTR_CHANNEL_TRIGGER_MODE, (uint)ANVNA.VAL_TRIGGER_MODE_HOLD);
        }
    }
}
