using System;

namespace Calvitro.Gamma.Lizensierung
{
    /// <summary>
    /// The licence state of the program, from one licence check.
    /// </summary>
    internal sealed class Lizenz
    {
        private readonly bool m_gültig;

        private Lizenz(bool gültig)
        {
            m_gültig = gültig;
        }

        public static Lizenz Prüfen()
        {
            return new Lizenz(LizenzPrüfen(LizensHelper.GenerateID()));
        }

        /// <summary>
        /// Stand-in for the licence validation, which is not in the program: it finds no licence
        /// for any installation, so the program runs as the demo version.
        /// </summary>
        private static bool LizenzPrüfen(string installationsId)
        {
            return false;
        }

        public bool IsDemoMode
        {
            get { return !m_gültig; }
        }

        public bool IsSaleVersion
        {
            get { return m_gültig; }
        }

        /// <summary>
        /// Null without a licence, so Info shows no expiry line.
        /// </summary>
        public DateTime? ExpiryDate
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the licence carries the named option (e.g. "Readout": read-out only); without
        /// a licence it carries none.
        /// </summary>
        public bool LicenceHasInfo(string info)
        {
            return false;
        }
    }
}
