/*
 * Resets the instrument over the given session and zeroes every cached field in the shared
 * MS46121Messparameter, so later setter calls write any nonzero value.
 */
namespace Remote_Plugin
{
    static class MS46121AReset
    {
        public static void Reset(uint sessionId, MS46121Messparameter messparameter)
        {
            ANVNA.reset(sessionId);
            messparameter.F1 = 0;
            messparameter.F2 = 0;
            messparameter.F1Transmission = 0;
            messparameter.F2Transmission = 0;
            messparameter.PropVel = 0;
            messparameter.D2 = 0;
            messparameter.Bandbreite = 0;
        }
    }
}
