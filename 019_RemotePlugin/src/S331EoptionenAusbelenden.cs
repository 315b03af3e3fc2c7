/*
 * For the S331E device type, hides limit buttons 2 to 6 and the F1/F2 labels and averaging text
 * boxes on the given window; for any other type it changes nothing. Hidden keeps the controls'
 * layout space reserved, unlike Collapsed.
 */
using System.Management;
using System.Windows;

namespace Remote_Plugin;

internal static class S331EoptionenAusbelenden
    {
        public static void Do(Window window, MessgeräteTyp.BenutztesGerät gerätTyp)
        {
            if (gerätTyp == MessgeräteTyp.BenutztesGerät.S331E)
            {
                
                window.limit2Button.Visibility = Visibility.Hidden;
                window.limit3Button.Visibility = Visibility.Hidden;
                window.limit4Button.Visibility = Visibility.Hidden;
                window.limit5Button.Visibility = Visibility.Hidden;
                window.limit6Button.Visibility = Visibility.Hidden;

                window.label_F1.Visibility = Visibility.Hidden;
                window.label_F2.Visibility = Visibility.Hidden;
                window.clMittelungF1textBox.Visibility = Visibility.Hidden;
                window.clMittelungF2textBox.Visibility = Visibility.Hidden;

            }
        }
    }
