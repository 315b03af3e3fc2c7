/*
 * Appends a warning entry for a trace, with the translated text prefixed by the mode name and a
 * rectangle drawer given no error boxes.
 */
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    internal static class TopBottomLogger
    {
        public static void Logger(CheckerKonfigurator.Kundendaten kundenDaten, ILogger logger, Trace trace, string text)
        {
            TraceDrawer osciDrawer = new TraceDrawer(new TraceDrawerRechteck(trace, null, null));
            logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate(text), LogType.Warning, osciDrawer));
        }
    }
}
