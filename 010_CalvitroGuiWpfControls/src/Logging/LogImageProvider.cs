/*
 * Maps the Error, Warning and Info log types to built-in icons, each converted into a WPF
 * ImageSource.
 */
using Calvitro.Logging;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls.Logging
{
    internal static class LogImageProvider
    {
        public static ImageSource GetStandardImage(LogType logtype)
        {
            switch (logtype)
            {
                case LogType.Error: return ResourcesCached.Error.ToImageSource();
                case LogType.Warning: return ResourcesCached.Warning.ToImageSource();
                case LogType.Info: return ResourcesCached.Info.ToImageSource();
            }

            // Any other LogType value falls through the switch and ends here.
            throw new System.Exception("unbekannter Logtype");
        }
    }
}
