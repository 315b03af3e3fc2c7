/*
 * Checks that LoggerCollector keeps entries in the order they were appended and maps every input
 * type onto Error or Info, keeping category, message and tag.
 */
using System.Linq;
using Calvitro.Logging;
using Xunit;

namespace Calvitro.Tests.Common
{
    public class LoggerCollectorTests
    {
        [Fact]
        public void CollectsEntriesInOrderWithTheSeveritiesTheLogViewKnows()
        {
            var trace = new object();
            ILogger logger = new LoggerCollector(false);

            // Erroneous maps to Error, while Information and Log both map to Info, as the expected
            // array shows.
            logger.Append(new LogItem("Trace 1", "Kurve im positiven Bereich.", LogType.Erroneous, trace));
            logger.Append(new LogItem("Trace 1", "Marker fehlen", LogType.Information, trace));
            logger.Append(new LogItem("Trace 2", "Falsche Anzahl Messpunkte.", LogType.Log, trace));
            logger.AppendError("Trace 2", "Falsches Windowing.", trace);
            // This overload takes the message first and the category second, and it stores no tag.
            logger.Append("Datei x.AEsmd konnte nicht gefunden werden", "AEsmd-Dateien");

            var items = ((ILoggerReadable)logger).PlayItems().ToList();

            Assert.Equal<LogType>(
                new[] { LogType.Error, LogType.Info, LogType.Info, LogType.Error, LogType.Info },
                items.Select(i => i.Type).ToArray());
            Assert.Equal("Trace 2", items[3].Category);
            Assert.Equal("Falsches Windowing.", items[3].Message);
            Assert.Same(trace, items[3].Tag);
            Assert.Equal("AEsmd-Dateien", items[4].Category);
            Assert.Null(items[4].Tag);
        }
    }
}
