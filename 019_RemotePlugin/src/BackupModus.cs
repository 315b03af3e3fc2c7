/*
 * Fixed numeric codes for six backup modes; CL is 4, VSWR 5.
 */
using System.Windows;
using Remote_Plugin.Properties;

namespace Remote_Plugin
{
    public enum BackupModus
    {
        DTF = 0,
        Time = 1,
        Transmission = 2,
        RTL = 3,
        VSWR = 5,
        CL = 4
    }
}
