// Stand-in for NationalInstruments.VisaNS.ResourceManager (NI-VISA .NET): finds and opens the instruments of the
// simulated bus (SimulierterBus) instead of real VISA resources. Only the members 019 calls.
using System.Linq;
using System.Text.RegularExpressions;
using NationalInstruments.VisaNS.Simulation;

namespace NationalInstruments.VisaNS
{
    public class ResourceManager
    {
        private static readonly ResourceManager m_lokal = new ResourceManager();

        private ResourceManager()
        {
        }

        public static ResourceManager GetLocalManager()
        {
            return m_lokal;
        }

        /// <summary>
        /// VISA search expression: '?' one character, '*' any number, '[..]' a class; case is ignored.
        /// An empty result throws, as VISA does (VI_ERROR_RSRC_NFOUND).
        /// </summary>
        public string[] FindResources(string expression)
        {
            Regex muster = new Regex("^" + Regex.Escape(expression).Replace("\\?", ".").Replace("\\*", ".*").Replace("\\[", "[") + "$", RegexOptions.IgnoreCase);
            string[] gefunden = SimulierterBus.Geräte.Where(g => g.Angeschlossen).Select(g => g.Ressourcenname).Where(n => muster.IsMatch(n)).ToArray();
            if (gefunden.Length == 0)
            {
                throw new VisaException(VisaException.ResourceNotFound, "Insufficient location information or the device or resource is not present in the system.");
            }
            return gefunden;
        }

        public Session Open(string resourceName)
        {
            SimuliertesS331E gerät = SimulierterBus.Geräte.FirstOrDefault(g => g.Angeschlossen && string.Equals(g.Ressourcenname, resourceName, System.StringComparison.OrdinalIgnoreCase));
            if (gerät == null)
            {
                throw new VisaException(VisaException.ResourceNotFound, "Insufficient location information or the device or resource is not present in the system.");
            }
            return new MessageBasedSession(resourceName, gerät);
        }
    }
}
