namespace Remote_Plugin
{
    /// <summary>
    /// Counts exported measurements per measuring mode. MessungExport increments the counter for
    /// each finished export, and the export dialog's button resets all counters to zero.
    /// </summary>
    public class ExportMessungenZähler
    {
        private int m_dtf;
        private int m_rtl;
        private int m_vswr;
        private int m_cl;
        private int m_transmission;
        private int m_time;
        public int Time => m_time;
        public int Transmission => m_transmission;
        public int CL => m_cl;
        public int VSWR => m_vswr;
        public int DTF => m_dtf;
        public int RTL => m_rtl;

        public void MessungenZählen(Enumsammlung Modus)
        {
            // Aliases of DTF land in the DTF case; Keiner falls to default and is not counted.
            switch (Modus.MessModus)
            {
              
                case MessmodusEnums.Modus.DTF:
                    m_dtf++;
                    break;
                case MessmodusEnums.Modus.RTL:
                    m_rtl++;
                    break;
                case MessmodusEnums.Modus.VSWR:
                    m_vswr++;
                    break;
                case MessmodusEnums.Modus.CL:
                    m_cl++;
                    break;
                case MessmodusEnums.Modus.Transmission:
                    m_transmission++;
                    break;
                case MessmodusEnums.Modus.Time:
                    m_time++;
                    break;
                default:
                    break;
            }
        }
         
        public void MessungenZählerReset()
        {
            m_dtf = 0;
            m_rtl = 0;
            m_vswr = 0;
            m_cl = 0;
            m_transmission = 0;
            m_time = 0;
        }
    }
}
