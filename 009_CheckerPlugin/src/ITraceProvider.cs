/*
 * Exposes one Trace through a single read-only property.
 */
using Calvitro.Gamma;

namespace Checker_Plugin
{
    interface ITraceProvider
    {
        Trace Trace { get; }
    }
}
