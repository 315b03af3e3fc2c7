/*
 * Handles the copy shortcut for a plotted data set. With left Ctrl and C held, it renders the data
 * set as an image at the export size from the settings and puts it on the clipboard. In demo mode
 * it shows a message instead. The data set is first passed through the export colour manager so
 * its colours match the export theme, and that theme also supplies the background.
 */
using Calvitro.Gamma.Drawings;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Input;

namespace Calvitro.Gamma
{
    static class CopyAndPaste 
    {
        public static void Do(KeyEventArgs e, Datensatz datenSatz)
        {
            if(datenSatz == null)
            {
                return;
            }

            if (Controller.Instance.IsDemoMode && e.Key == Key.C && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                new ZendazaControls.MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Steht im Demo Mode nicht zur Verfügung", "", "de")).ShowDialog();
                return;
            }

            // This runs for every key passed in, before the key is checked. The ExportImmerHell
            // setting both picks the theme and goes to the colour manager, and only the first data
            // set of the returned list is used.
            List<Datensatz> datenSätze = ColorManagerFürExport.DatensatzUmfärben(new List<Datensatz>() { datenSatz }, new ThemeDark(!Properties.Settings.Default.ExportImmerHell), Properties.Settings.Default.ExportImmerHell);

            Datensatz datenSatzExport = datenSätze[0];

            if (e.Key == Key.C && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                System.Windows.Clipboard.Clear();

                using (Bitmap Bild = new Bitmap(Properties.Settings.Default.BildExportBreite, Properties.Settings.Default.BildExportHöhe))
                {
                    using (Graphics graph = Graphics.FromImage(Bild))
                    {
                        graph.SmoothingMode = SmoothingMode.AntiAlias;
                        graph.TextRenderingHint = TextRenderingHint.AntiAlias;

                        ThemeDark theme = new ThemeDark(!Properties.Settings.Default.ExportImmerHell);

                        graph.Clear(theme.PlotHintergrund);
                        
                        KurveZeichnen.Zeichnen(datenSatzExport,
                                Calvitro.Drawing.GraphicsAdapter.Create(graph),
                                new RectangleF(0, 0, Bild.Size.Width, Bild.Size.Height),
                                new Gamma.Math2D.Vektor2D(1.0, 1.0),
                                new Gamma.Math2D.Vektor2D(),
                                Controller.Instance.KurveZeichnenParamaterFromSettings(),
                                Controller.Instance.GetTraceDrawer,
                                Controller.Instance.IsDemoMode,
                                theme);
                    }
                    // Called after the Graphics is disposed but while the bitmap is still alive,
                    // so the converted image holds the finished drawing.
                    System.Windows.Clipboard.SetImage(WpfBitMapHelper.BitMapToBitmapSource(Bild));
                }
            }
        }
    }
}
