using System.Windows.Controls;
using System.Windows.Media;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The members of the main program that name WPF types; the main program implements it
    /// together with <see cref="IApplication"/>.
    /// </summary>
    public interface IApplicationWpf
    {
        void MenuPlugins(MenuItem menuItem);

        SolidColorBrush ModusFarbeSetzen(Trace trace);

        Brush HintergundfarbeSetzen();
    }

    public static class ApplicationWpfExtensions
    {
        /// <summary>
        /// Adds the menu item of a plug-in to the plug-in menu of the main window.
        /// </summary>
        public static void MenuPlugins(this IApplication application, MenuItem menuItem)
        {
            ((IApplicationWpf)application).MenuPlugins(menuItem);
        }

        /// <summary>
        /// The colour that stands for the measurement mode of the trace.
        /// </summary>
        public static SolidColorBrush ModusFarbeSetzen(this IApplication application, Trace trace)
        {
            return ((IApplicationWpf)application).ModusFarbeSetzen(trace);
        }

        public static Brush HintergundfarbeSetzen(this IApplication application)
        {
            return ((IApplicationWpf)application).HintergundfarbeSetzen();
        }
    }
}
