namespace Calvitro.Gamma
{
    using Calvitro.Gui.Wpf.Controls;
    using System.Reflection;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// Interaction logic for Info.xaml
    /// </summary>
    public partial class Info : CalvitroWindow
    {
        public Info()
        {
            InitializeComponent();
            // Converts the bitmap resource into a BitmapSource for the WPF image.
            this.logo.Source = Drawings.WpfBitMapHelper.BitMapToBitmapSource(Properties.Resources.FENTEMEX_Kommunikation_Logo);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InfoTextExterneKomponenten();
            this.InfoText();
        }

        private void InfoText()
        {
            StringBuilder sb = new StringBuilder();

            // Applikation, Version
            string[] versionStrings = Assembly.GetAssembly(GetType()).ToString().Split(',');
            // An assembly's full name has the form "Name, Version=…, Culture=…, PublicKeyToken=…".
            // The first two comma-separated pieces are therefore the name and " Version=…", the
            // latter with its leading space, which leaves two spaces between them.
            sb.AppendLine(versionStrings[0] + " " + versionStrings[1]);

            sb.AppendLine(GlobalTranslatorService.Translate("Author: Max Mustermann und Erika Musterfrau"));
            sb.AppendLine(GlobalTranslatorService.Translate("Ansprechpartner für technische Fragen: Erika Musterfrau Erika.Musterfrau@hersteller.example"));
            sb.AppendLine(GlobalTranslatorService.Translate("Dieses Programm ist urheberrechtlich geschützt. Unbefugte Vervielfältigung oder unbefugter Vertrieb dieses Programms sind strafbar."));
            sb.AppendLine(GlobalTranslatorService.Translate("Copyright © FENTEMEX Kommunikation"));
            sb.AppendLine();
           
            // Lizenz
            if (Controller.Instance.IsDemoMode)
            {
                sb.AppendLine(GlobalTranslatorService.Translate("Demoversion"));
            }
            else
            {
                // Demo mode shows only the demo line, and a licensed copy without an expiry date
                // gets no licence line at all. ToShortDateString formats the date in the current
                // culture.
                if (Controller.Instance.ExpiryDate != null)
                {
                    sb.AppendLine(" - " + GlobalTranslatorService.Translate("Lizenz gültig bis") + ": " + Controller.Instance.ExpiryDate.Value.ToShortDateString());
                }
            }

            this.infoText2.Text = sb.ToString();
        }

        private void InfoTextExterneKomponenten()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(GlobalTranslatorService.Translate("Eingebundene Softwarekomponenten"));
            sb.AppendLine("------------------------------------------");
            sb.AppendLine();

            sb.AppendLine("ANVNA_IVI_CSHARP_LIB - Copyright © 2014 Anritsu");
            sb.AppendLine();

            sb.AppendLine("PdfSharp - Copyright © 2005-2014 empira Software GmbH, Troisdorf (Germany) (http://www.empira.de/)");
            sb.AppendLine();

            sb.AppendLine("SharpDX - Copyright © 2010-2014 SharpDX - Alexandre Mutel");
            sb.AppendLine();

            sb.AppendLine("Svg - Copyright © 2006 Microsoft Corporation");
            sb.AppendLine();

            // Anzeigen
            this.infoText.Text = sb.ToString();
        }
    }
}
