using System.Collections.Generic;
using Calvitro.Gamma;

namespace ZendazaControls
{
    /// <summary>
    /// Finds how many leading characters all plot names share, so that the names can be shown
    /// without that common part.
    /// </summary>
    public static class KleinsteGemeinsameZeichenLängeInNamenFinden
    {
        /// <summary>
        /// Over the traces of all open documents.
        /// </summary>
        public static int InTrace(IApplication application)
        {
            List<string> namen = new List<string>();
            foreach (Trace trace in application.GetAllTraces())
            {
                namen.Add(trace.Name);
            }
            return GemeinsameLänge(namen);
        }

        public static int InTrace(Dokument dokument)
        {
            List<string> namen = new List<string>();
            foreach (Datensatz datensatz in dokument.Datensätze)
            {
                foreach (Trace trace in datensatz.Traces)
                {
                    namen.Add(trace.Name);
                }
            }
            return GemeinsameLänge(namen);
        }

        public static int InDatensatz(Dokument dokument)
        {
            List<string> namen = new List<string>();
            foreach (Datensatz datensatz in dokument.Datensätze)
            {
                namen.Add(datensatz.Name);
            }
            return GemeinsameLänge(namen);
        }

        /// <summary>
        /// The name without its first <paramref name="länge"/> characters; a name that would become
        /// empty stays whole.
        /// </summary>
        public static string PlotnamenKürzen(string name, int länge)
        {
            if (name == null || länge <= 0 || länge >= name.Length)
            {
                return name;
            }
            return name.Substring(länge);
        }

        /// <summary>
        /// The length of the prefix all names share; 0 for fewer than two names.
        /// </summary>
        private static int GemeinsameLänge(List<string> namen)
        {
            namen.RemoveAll(n => n == null);
            if (namen.Count < 2)
            {
                return 0;
            }
            int länge = namen[0].Length;
            for (int i = 1; i < namen.Count; i++)
            {
                int j = 0;
                while (j < länge && j < namen[i].Length && namen[i][j] == namen[0][j])
                {
                    j++;
                }
                länge = j;
            }
            return länge;
        }
    }
}
