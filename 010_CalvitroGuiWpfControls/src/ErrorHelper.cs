using System;
using System.Text;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ErrorHelper
    {
        /// <summary>
        /// The report of an exception: application and version, then type, message and, when
        /// asked for, the stack trace, for the exception and each inner one.
        /// </summary>
        public static string CreateErrorText(Exception exception, string application, string version, bool withStackTrace)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(application + " " + version);
            sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                sb.AppendLine();
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                if (withStackTrace && e.StackTrace != null)
                {
                    sb.AppendLine(e.StackTrace);
                }
            }
            return sb.ToString();
        }
    }
}
