/*
 * Modal dialog in which the user picks the export width, height and image format. On opening, the
 * values stored in the working-folder file are loaded into the application settings and then shown
 * in the controls. The button writes the chosen values back to the settings and closes the window.
 * Closing, by any route, writes the settings to the working-folder file. Callers read ExportBreite
 * and ExportHöhe after ShowDialog returns and read the format from the settings.
 */
using System.ComponentModel;
using Calvitro.Gui.Wpf.Controls;

namespace Calvitro.Gamma.ExportBitmap
{
    /// <summary>
    /// Interaktionslogik für ExportKonfiguration.xaml
    /// </summary>
    public partial class ExportKonfiguration : CalvitroWindow
    {
        /// <summary>
        /// Set only by Button_Click, so both sizes stay 0 if the window is closed any other way.
        /// </summary>
        int m_exportBreite;
        int m_exportHöhe;


        public ExportKonfiguration()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Must run before Init, because Init reads the settings that Laden overwrites.
            SettingsImArbeitsOrdnerSichern.Laden();
            Init();

            this.Closing += ExportKonfiguration_Closing;
        }

        /// <summary>
        /// This also runs after Button_Click, so the file receives the values that were just saved.
        /// </summary>
        private void ExportKonfiguration_Closing(object sender, CancelEventArgs e)
        {
            SettingsImArbeitsOrdnerSichern.Speichern();
        }

        public int ExportBreite
        {
            get
            {
                return m_exportBreite;
            }
            set
            {
                m_exportBreite = value;
            }
        }

        public int ExportHöhe
        {
            get
            {
                return m_exportHöhe;
            }
            set
            {
                m_exportHöhe = value;
            }
        }

        /// <summary>
        /// A stored type that matches no case, such as the default 0, leaves the radio buttons as
        /// the layout defines them.
        /// </summary>
        void Init()
        {
            this.numericUpDownBreite.Text = Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.ExportBreite.ToString();
            this.numericUpDownHöhe.Text = Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.ExportHöhe.ToString();
            int switch_on = Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.BitMappTyp;

            switch (switch_on)
            {
                case (int)BitmapExportTyp.JPG:
                    this.radioButtonJPG.IsChecked = true;
                    break;
                case (int)BitmapExportTyp.GIF:
                    this.radioButtonGIF.IsChecked = true;
                    break;
                case (int)BitmapExportTyp.EMF:
                    this.radioButtonEMF.IsChecked = true;
                    break;
                case (int)BitmapExportTyp.PNG:
                    this.radioButtonPNG.IsChecked = true;
                    break;
                case (int)BitmapExportTyp.TIFF:
                    this.radioButtonTIFF.IsChecked = true;
                    break;
                case (int)BitmapExportTyp.WMF:
                    this.radioButtonWMF.IsChecked = true;
                    break;
                case (int)BitmapExportTyp.BMP:
                    this.radioButtonBMP.IsChecked = true;
                    break;
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // If several buttons are checked, the later checks win. With none checked, the type
            // stays 0, which no enum member has.
            BitmapExportTyp BitmapTyp = 0;
            if (radioButtonJPG.IsChecked == true) BitmapTyp = BitmapExportTyp.JPG;
            if (radioButtonGIF.IsChecked == true) BitmapTyp = BitmapExportTyp.GIF;
            if (radioButtonEMF.IsChecked == true) BitmapTyp = BitmapExportTyp.EMF;
            if (radioButtonPNG.IsChecked == true) BitmapTyp = BitmapExportTyp.PNG;
            if (radioButtonTIFF.IsChecked == true) BitmapTyp = BitmapExportTyp.TIFF;
            if (radioButtonWMF.IsChecked == true) BitmapTyp = BitmapExportTyp.WMF;
            if (radioButtonBMP.IsChecked == true) BitmapTyp = BitmapExportTyp.BMP;

            // If either field is empty, both fields are reset, so 800 by 600 replaces even a field
            // that was filled.
            if (numericUpDownBreite.Text == "" || numericUpDownHöhe.Text == "")
            {
                numericUpDownBreite.Text = "800";
                numericUpDownHöhe.Text = "600";
            }

            // Both texts must be valid integers at this point, or int.Parse throws.
            m_exportBreite = int.Parse(numericUpDownBreite.Text);
            m_exportHöhe = int.Parse(numericUpDownHöhe.Text);
            Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.BitMappTyp = (int)BitmapTyp;
            Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.ExportBreite = m_exportBreite;
            Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.ExportHöhe = m_exportHöhe;
            Calvitro.Gamma.ExportBitmap.Properties.Settings.Default.Save();

            this.Close();
        }
    }
}
