/*
 * Checks a set of traces against one customer's settings and reports what it finds to a logger.
 */
using System.Collections.Generic;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    interface IValidierer
    {
        void Validate(IEnumerable<Trace> traces, ILogger logger, Kundendaten kundendaten);
    }
}
