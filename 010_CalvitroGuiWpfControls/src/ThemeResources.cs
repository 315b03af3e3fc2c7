using System;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// The theme of this library (src/Themes/Theme.xaml): the brushes and styles its windows and
    /// controls look up by key. It is merged into the application's resources, or into the given
    /// element's where there is no application.
    /// </summary>
    public static class ThemeResources
    {
        private static ResourceDictionary s_dictionary;

        public static ResourceDictionary Dictionary
        {
            get
            {
                if (s_dictionary == null)
                {
                    s_dictionary = (ResourceDictionary)Application.LoadComponent(new Uri("/Gui.Wpf.Controls;component/src/Themes/Theme.xaml", UriKind.Relative));
                }
                return s_dictionary;
            }
        }

        public static void Apply(FrameworkElement element)
        {
            ResourceDictionary resources = Application.Current?.Resources ?? element.Resources;
            if (!resources.MergedDictionaries.Contains(Dictionary))
            {
                resources.MergedDictionaries.Add(Dictionary);
            }
        }
    }
}
