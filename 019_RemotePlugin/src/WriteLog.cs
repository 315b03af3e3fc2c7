namespace Remote_Plugin
{
    /// <summary>
    /// Debug output of the MS46121 calibration code.
    /// </summary>
    internal static class WriteLog
    {
        public static void Debug(string text)
        {
            System.Diagnostics.Debug.WriteLine(text);
        }
    }
}
