/*
 * Prints datasets one per landscape page. Print sets up a PrintDocument for the named printer and
 * shows the print dialog when asked to or when that printer is not valid. It keeps the settings
 * chosen there for later calls on the same instance. A PrintingManager copies and recolours the
 * datasets, then draws one of them per PrintPage event until none are left.
 */
using Calvitro.Drawing;
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma.Math2D;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Calvitro.Gamma
{
    class PrintHelper
    {
        /// <summary>
        /// Settings from the last confirmed dialog; null until a dialog has been confirmed.
        /// </summary>
        private PrinterSettings m_printerSettings;
        public string Print(IEnumerable<Datensatz> datensätze, string dokumentName, string printerName, bool printDialog, ThemeDark systemFarben)
        {

            var printingDocument = new PrintDocument();
            printingDocument.PrinterSettings.PrinterName = printerName;
            printingDocument.PrinterSettings.DefaultPageSettings.Landscape = true;
            printingDocument.DocumentName = dokumentName;
            printingDocument.DefaultPageSettings.Landscape = true;
            if (printDialog || !printingDocument.PrinterSettings.IsValid)
            {
                PrintDialog printDialog1 = new PrintDialog();
                if (m_printerSettings != null)
                {
                    printDialog1.PrinterSettings = m_printerSettings;
                }
                else
                {
                    printDialog1.PrinterSettings.DefaultPageSettings.Landscape = true;
                    printDialog1.PrinterSettings.PrinterName = printerName;
                }


                if (printDialog1.ShowDialog() == DialogResult.OK)
                {
                    m_printerSettings = printDialog1.PrinterSettings;
                    printingDocument.PrinterSettings = printDialog1.PrinterSettings;
                }
                else
                {
                    // Cancelling the dialog prints nothing.
                    return printerName;
                }
            }

            if (printingDocument.PrinterSettings.IsValid)
            {

                PrintingManager printingManager = new PrintingManager(datensätze, systemFarben);
                printingDocument.PrintPage += new PrintPageEventHandler(printingManager.Print_PrintPage);

                try
                {
                    // Any error thrown while printing is swallowed.
                    printingDocument.Print();
                }
                catch (Exception)
                {
                }
            }
            // Returns the name it was given, even after another printer was chosen in the dialog.
            return printerName;

        }
        private class PrintingManager
        {
            public PrintingManager(IEnumerable<Datensatz> datensätze, ThemeDark systemFarben)
            {
                // Copies the sequence, so removing printed datasets doesn't touch the caller's
                // collection; the copy is then recoloured per the export setting.
                m_datensätze = new List<Datensatz>(datensätze);
                m_systemFarben = systemFarben;
                m_datensätze = ColorManagerFürExport.DatensatzUmfärben(m_datensätze, m_systemFarben, Gamma.Properties.Settings.Default.ExportImmerHell);
            }

            private ThemeDark m_systemFarben;
            private readonly List<Datensatz> m_datensätze;

            /// <summary>
            /// The method to draw when a print occurs of the actual data sample entity.
            /// </summary>
            public void Print_PrintPage(object sender, PrintPageEventArgs e)
            {
                if (m_datensätze.Count > 0)
                {
                    // Each page takes and removes the first remaining dataset, so a manager can
                    // only serve one print run.
                    Datensatz datensatz = m_datensätze[0];
                    m_datensätze.RemoveAt(0);

                    IGraphics g = GraphicsAdapter.Create(e.Graphics);

                    // The margin is one 21st of the shorter page side. For bounds of 1100×850 it
                    // is about 40.5, giving a curve area at (40.5, 81) of about 1019×729. The top
                    // gets two margins and the other sides one each.
                    float abstand = Math.Min(e.PageBounds.Width, e.PageBounds.Height) / 21.0f;
                    RectangleF boundsForKurve = new RectangleF(
                        e.PageBounds.X + abstand,
                        e.PageBounds.Y + 2 * abstand, 
                        e.PageBounds.Width - 2 * abstand,
                        e.PageBounds.Height - 3 * abstand);

                    KurveZeichnen.Zeichnen(datensatz, g, boundsForKurve, new Vektor2D(1, 1), new Vektor2D(0, 0),
                        Controller.Instance.KurveZeichnenParamaterFromSettings(), null, Controller.Instance.IsDemoMode, m_systemFarben);
                }

                // Another page is requested while datasets remain.
                e.HasMorePages = m_datensätze.Count > 0;
            }
        }

    }
}
