/*
 * Holds the result of MessungenAnalysieren.Analyse: six flags for which measurement kinds occur
 * among the traces, and ten flags for which frequency bands are covered. All values are set once
 * in the constructor and only read afterwards, mainly by ParameterEingabe, which uses them to
 * decide which controls it shows.
 */
namespace Checker_Plugin
{
    public class CheckBoxSammlung
    {
        /// <summary>
        /// Every field defaults to false, but the constructor overwrites each one, so these
        /// defaults never survive construction.
        /// </summary>
        private bool m_dtf = false;
        private bool m_rtl = false;
        private bool m_vswr = false;
        private bool m_cl = false;
        private bool m_trans = false;
        private bool m_pim = false;
        private bool m_450MHz = false;
        private bool m_700MHz = false;
        private bool m_800MHz = false;
        private bool m_900MHz = false;
        private bool m_1500MHz = false;
        private bool m_1800MHz = false;
        private bool m_2100MHz = false;
        private bool m_2600MHz = false;
        private bool m_3600MHz = false;
        private bool m_3800MHz = false;

        /// <summary>
        /// Parameters are positional: the six measurement-kind flags come first, then the ten bands
        /// from 450 MHz upwards. Callers must keep this order, because a swapped argument would
        /// silently flip the wrong box.
        /// </summary>
        public CheckBoxSammlung(bool dtf, bool rtl, bool vswr, bool cl, bool trans, bool pim, bool mHz450, bool mHz700, bool mHz800, bool mHz900,
            bool mHz1500, bool mHz1800, bool mHz2100, bool mHz2600, bool mHz3600, bool mHz3800)
        {
            m_cl = cl;
            m_dtf = dtf;
            m_rtl = rtl;
            m_trans = trans;
            m_vswr = vswr;
            m_pim = pim;
            m_450MHz = mHz450;
            m_700MHz = mHz700;
            m_800MHz = mHz800;
            m_900MHz = mHz900;
            m_1500MHz = mHz1500;
            m_1800MHz = mHz1800;
            m_2100MHz = mHz2100;
            m_2600MHz = mHz2600;
            m_3600MHz = mHz3600;
            m_3800MHz = mHz3800;
        }

        /// <summary>
        /// A band getter is true when at least one RTL, CL, VSWR or transmission trace spans that
        /// band's configured middle frequency, as decided by MessungenAnalysieren.Vorhanden.
        /// </summary>
        public bool Get450MHzVorhanden()
        {
            return m_450MHz;
        }

        public bool Get700MHzVorhanden()
        {
            return m_700MHz;
        }

        public bool Get800MHzVorhanden()
        {
            return m_800MHz;
        }

        public bool Get900MHzVorhanden()
        {
            return m_900MHz;
        }

        public bool Get1500MHzVorhanden()
        {
            return m_1500MHz;
        }

        public bool Get1800MHzVorhanden()
        {
            return m_1800MHz;
        }

        public bool Get2100MHzVorhanden()
        {
            return m_2100MHz;
        }

        public bool Get2600MHzVorhanden()
        {
            return m_2600MHz;
        }

        public bool Get3600MHzVorhanden()
        {
            return m_3600MHz;
        }

        public bool Get3800MHzVorhanden()
        {
            return m_3800MHz;
        }

        public bool GetDTFvorhanden()
        {
            return m_dtf;
        }

        public bool GetRTLvorhanden()
        {
            return m_rtl;
        }

        public bool GetVSWRvorhanden()
        {
            return m_vswr;
        }

        public bool GetCLvorhanden()
        {
            return m_cl;
        }

        public bool GetTransVorhanden()
        {
            return m_trans;
        }

        public bool GetPIMvorhanden()
        {
            return m_pim;
        }
    }
}
