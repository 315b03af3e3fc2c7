/*
 * Bundles a stopwatch and a timer as public fields for callers to start, configure and read.
 */
using System.Timers;

namespace Remote_Plugin
{
    public class Uhr
    {
        public System.Diagnostics.Stopwatch Stopuhr = new System.Diagnostics.Stopwatch();
        public System.Timers.Timer Timer = new System.Timers.Timer();
    }
}
