/*
 * Renders one Datensatz as a plot into an in-memory bitmap of the requested size and writes it in
 * the chosen image format. In demo mode, or when writing fails, it shows a translated message box
 * instead. The file name is the given base name, then the measurement mode text from
 * MessModusÜbersetzer, then an extension that matches the format. The plot is fully drawn and the
 * Graphics is disposed before the save step, so the saved bitmap holds the complete plot.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Calvitro.Gamma.Math2D;
using ZendazaControls;
using ThemeDark = Calvitro.Gamma.ThemeDark;

namespace Calvitro.Gamma.ExportBitmap
{
    static class DatensatzSaveAsPicture
    {
        public static void Speichern(string fileName,
            int bildExportBreite,
            int bildExportHöhe,
            BitmapExportTyp bitmapTyp,
            Datensatz datensatz,
            Trace trace)
        {
            if (Main.Application.IsDemoMode)
            {
                MyMessageBox meldung = new MyMessageBox(GlobalTranslatorService.Translate("Die Funktion ist in der Demo-Version nicht verfügbar", "", "de"));
                meldung.ShowDialog();
            }
            else
            {
                // A zero width or height returns without any message, because the Bitmap
                // constructor would reject that size.
                if (bildExportHöhe == 0 || bildExportBreite == 0) return;

                var parameter = new KurveZeichneneParameter();

                using (Bitmap bmp = new Bitmap(bildExportBreite, bildExportHöhe))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                        var theme = new ThemeDark(!Main.Application.ExportImmerHell);
                        // The background is filled first, so any area the plot leaves undrawn gets
                        // the theme color instead of staying transparent. The theme is built from
                        // the negated ExportImmerHell setting.
                        g.Clear(theme.PlotHintergrund);
                        var graphicsAdapter = Drawing.GraphicsAdapter.Create(g);
                        KurveZeichnen.Zeichnen(
                            datensatz,
                            graphicsAdapter,
                            new RectangleF(0, 0, bildExportBreite, bildExportHöhe),
                            new Vektor2D(1, 1),
                            new Vektor2D(0, 0),
                            Main.Application.KurveZeichnenParamaterFromSettings(),
                            null,
                            Main.Application.IsDemoMode, theme);
                    }

                    // Any exception raised while writing the file is caught, reported with one
                    // message and not rethrown. Example: base name folder/Trace1, a trace in CL
                    // mode and PNG give folder/Trace1 CL.png.
                    try
                    {
                        switch (bitmapTyp)
                        {
                            case BitmapExportTyp.JPG:
                                bmp.Save(fileName + MessModusÜbersetzer.Übersetzen(trace) + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                                break;
                            case BitmapExportTyp.GIF:
                                bmp.Save(fileName + MessModusÜbersetzer.Übersetzen(trace) + ".gif", System.Drawing.Imaging.ImageFormat.Gif);
                                break;
                            // The metafile formats go through MetafileSpeichern rather than
                            // Bitmap.Save. Its last argument is false for EMF and true for WMF.
                            case BitmapExportTyp.EMF:
                                Drawings.MetafileSpeichern.Speichern(bmp, fileName + MessModusÜbersetzer.Übersetzen(trace) + ".emf", false);
                                break;
                            case BitmapExportTyp.PNG:
                                bmp.Save(fileName + MessModusÜbersetzer.Übersetzen(trace) + ".png", System.Drawing.Imaging.ImageFormat.Png);
                                break;
                            case BitmapExportTyp.TIFF:
                                bmp.Save(fileName + MessModusÜbersetzer.Übersetzen(trace) + ".tiff", System.Drawing.Imaging.ImageFormat.Tiff);
                                break;
                            case BitmapExportTyp.WMF:
                                Drawings.MetafileSpeichern.Speichern(bmp, fileName + MessModusÜbersetzer.Übersetzen(trace) + ".wmf", true);
                                break;
                            case BitmapExportTyp.BMP:
                                bmp.Save(fileName + MessModusÜbersetzer.Übersetzen(trace) + ".bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                                break;

                            // A type outside the enum, such as 0, writes no file and shows no
                            // message.
                            default:
                                break;
                        }
                    }
                    catch
                    {
                        MyMessageBox meldung = new MyMessageBox(GlobalTranslatorService.Translate("Fehler beim Schreiben der Datei", "", "de"));
                        meldung.ShowDialog();
                    }
                }
            }
        }
    }
}
