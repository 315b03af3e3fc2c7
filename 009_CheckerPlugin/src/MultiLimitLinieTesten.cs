namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using NeuronalesNetzwerk;

    /// <summary>
    /// Factories for flat, single-height limit lines. The three public methods differ only in the
    /// label. Two of them append the frequency span, for example "Limit 1710-1880 MHz" after
    /// translation. LimitErzeugen uses the translated text alone.
    /// </summary>
    internal static class LimitsErzeugen
    {
        public static Limit SingleLimitErzeugen(double startFrequenz, double stopFrequenz, Trace trace, double limitHöheInDB, string text)
        {
            Limit limit = new Limit(Calvitro.GlobalTranslatorService.Translate(text, "", "de") + " " + startFrequenz + "-" + stopFrequenz + " MHz", trace);

            return StartStopZuweisen(limit, startFrequenz, stopFrequenz, limitHöheInDB);
        }

        public static Limit MultiLimitErzeugen(double startFrequenz, double stopFrequenz, Trace trace, double limitHöheInDB)
        {
            Limit limit = new Limit(Calvitro.GlobalTranslatorService.Translate("Limit", "", "de") + " " + startFrequenz + "-" + stopFrequenz + " MHz", trace);

            return StartStopZuweisen(limit, startFrequenz, stopFrequenz, limitHöheInDB);
        }

        public static Limit LimitErzeugen(double startFrequenz, double stopFrequenz, Trace trace, double limitHöheInDB, string text)
        {
            Limit limit = new Limit(Calvitro.GlobalTranslatorService.Translate(text, "", "de"), trace);
            return StartStopZuweisen(limit, startFrequenz, stopFrequenz, limitHöheInDB);
        }

        /// <summary>
        /// Sets start and end through the OhneCheck properties and gives both ends the same height,
        /// so the line is horizontal. Returns the same instance for chaining.
        /// </summary>
        private static Limit StartStopZuweisen(Limit limit, double startFrequenz, double stopFrequenz, double limitHöhe)
        {
            limit.StartOhneCheck = startFrequenz;
            limit.EndOhneCheck = stopFrequenz;
            limit.StartHeight = limitHöhe;
            limit.EndHeight = limitHöhe;

            return limit;
        }
    }
}
