using ZendazaControls;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Calvitro.Collections;
using Calvitro.Drawing;
using Calvitro.Drawing.PdfSharp;
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma.Math2D;

namespace Calvitro.Gamma
{
	/// <summary>
	/// Exportiert Datensätze als PDF, eine Seite pro Datensatz.
	/// </summary>
	class PdfHelper
	{
		public static void CreatePdf(string dokumentName, IEnumerable<Datensatz> datensätze)
		{
			// Sorting by name is ordinal-free string.Compare on a copy, so the caller's sequence
			// is left unchanged.
			if (Properties.Settings.Default.DruckerSortiert)
			{
				List<Datensatz> list = new List<Datensatz>(datensätze);

				list.Sort((x, y) => { return string.Compare(x.Name, y.Name); });

				datensätze = list;
			}

			// Im Demo Mode steht der Export nicht zur Verfügung.
			if (Controller.Instance.IsDemoMode)
			{
				var demoModeMessageBox = new MyMessageBox(GlobalTranslatorService.Translate("Steht im Demo Mode nicht zur Verfügung"));
				demoModeMessageBox.ShowDialog();
				return;
			}

			// Open Save Dialog
			var sfd = new SaveFile();
			sfd.Filter = new string[] { "*.pdf" };
			sfd.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.LetzterOpenSavePfad;
			sfd.ShowDialog();
			// Nothing is written or saved if the dialog is cancelled.
			if (sfd.DialogResult.Value)
			{
				// Letzten Speicherort der Datei aktualisieren.
				Properties.Settings.Default.LetzterOpenSavePfad = sfd.PfadMitDateinameFürSettingsSpeicherung;
				Properties.Settings.Default.Save();

				// Dokument erstellen
				PdfDocument pdfDoc = CreatePdfDocument();

				// Datensätze umfärben lassen
				foreach (Datensatz kopiertesDatensatz in ColorManagerFürExport.DatensatzUmfärben(new List<Datensatz>(datensätze), new ThemeDark(!Properties.Settings.Default.ExportImmerHell), Properties.Settings.Default.ExportImmerHell))
				{
					// Umgefärbtes Datensatzumfärben und Seiten erzeugen
					PdfPage pdfPage = CreatePdfPage(pdfDoc);

					// Messungsart herausfinden und die Measurement Mode Ausschau halten
					IMeasurementMode measurementMode = null;
					// The first trace with a measurement mode decides the mode for the whole page.
					foreach (Trace trace in kopiertesDatensatz.Traces)
					{
						if (measurementMode == null && trace.MeasurementMode != null)
						{
							measurementMode = trace.MeasurementMode;
							break;
						}
					}

					// Namen einfügen
					if (datensätze.Count() > 1)
					{
						StringBuilder strBuild = new StringBuilder();

						foreach (Trace trace in kopiertesDatensatz.Traces)
						{
							if (strBuild.Length > 0) { strBuild.Append("; "); }

							strBuild.Append(trace.Name);
						}

						// Measurement Mode wenn möglich hinzufügen
						if (measurementMode != null)
						{
							strBuild.Append(" - ");
							strBuild.Append(measurementMode.Kürzel);
						}

						// Schreibe das Lesezeichen
						pdfDoc.Outlines.Add(strBuild.ToString(), pdfPage, true, PdfOutlineStyle.Bold, XColors.Black);
					}

					//Seitenspezifische Variabeln

					XGraphics graph = XGraphics.FromPdfPage(pdfPage);
					IGraphics g = GraphicsPdfSharp.Create(graph);
					// The theme is built from the setting, matching the one passed to the
					// recolouring step above.
					var systemfarben = new ThemeDark(!Properties.Settings.Default.ExportImmerHell);
					g.Clear(systemfarben.PlotHintergrund);

					KurveZeichnen.Zeichnen(
						kopiertesDatensatz,
						g,
						new RectangleF(0, 0, (float)graph.PageSize.Width, (float)graph.PageSize.Height),
						new Vektor2D(1, 1),
						new Vektor2D(0, 0),
						Controller.Instance.KurveZeichnenParamaterFromSettings(),
						null,
						Controller.Instance.IsDemoMode,
						systemfarben);

					// ImageInfo zeichnen
					if (measurementMode is MeasurementModeOTDR)
					{
						// Pictures go on extra pages after the curve page; the curve page itself
						// is never drawn over.
						PdfPage pagePDF = null;
						int pagePDFImageY = 0;
						int pagePDFImageX = 0;

						// Bilder sollten an Anzahl der Traces angepasst werden 
						int imageColumns = 1;
						int imageRows = 1;

						// iteriere alle TraceOTDR die sich in "kopiertesDatensatz" befinden.
						foreach (TraceOTDR traceOTDR in kopiertesDatensatz.Traces)
						{
							// iteriere alle Bilder eines TraceOTDR
							foreach (var bild in traceOTDR.Bilder)
							{
								// Wenn noch keine Page zugewiesen wurde, weil es das erste Bild ist, dann erstelle eine PDF Page
								if (pagePDF == null)
								{
									// Page als default Querformat hinzufügen
									pagePDF = CreatePdfPage(pdfDoc);

									// Graph und IGraphics Instance für diese Page
									graph = XGraphics.FromPdfPage(pagePDF);
									g = GraphicsPdfSharp.Create(graph);

									pagePDFImageX = 0;
									pagePDFImageY = 0;
								}

								var boundsZeichenfläche = new Rectangle();

								// Zeichenbereiche der Bilder neu definieren. Bereiche zählen von links nach rechts, 
								// dann in darunter liegende Reihe
								boundsZeichenfläche.Width = (int)(graph.PageSize.Width / imageColumns);
								boundsZeichenfläche.Height = (int)(graph.PageSize.Height / imageRows);
								boundsZeichenfläche.Y = pagePDFImageY * boundsZeichenfläche.Height;
								boundsZeichenfläche.X = pagePDFImageX * boundsZeichenfläche.Width;

								// Zeichne das Bild in die Fläche
								ImageInfoZeichner.Zeichnen(bild, kopiertesDatensatz, traceOTDR, boundsZeichenfläche, g);

								pagePDFImageX++;

								if (pagePDFImageX >= imageColumns)
								{
									pagePDFImageY++;
									pagePDFImageX = 0;

									if (pagePDFImageY >= imageRows)
									{
										// When the grid is full the page is dropped so the next
										// picture opens a new one.
										pagePDF = null;
										pagePDFImageY = 0;
									}
								}
							}
						}


					}
				}

				// Dokument abspeichern
				try
				{
					// Save errors are shown to the user instead of propagating; the settings path
					// was already stored.
					pdfDoc.Save(sfd.Pfad);

					// Öffnen des PDF ist eine Option
					if (Properties.Settings.Default.PdfÖffnen == true)
					{
						Process.Start(sfd.Pfad);
					}
				}
				catch (Exception ex)
				{
					var myMessageBox = new MyMessageBox(GlobalTranslatorService.Translate("Fehler") + ": " + ex.Message);
					myMessageBox.ShowDialog();
				}
			}
		}


		/// <summary>
		/// Creates a PdfDocument with the settings of the program.
		/// </summary>
		public static PdfDocument CreatePdfDocument()
		{
			// Dokument erstellen
			PdfDocument pdfDoc = new PdfSharp.Pdf.PdfDocument();

			// Zugriffsberechtigungen handeln
			PdfSecuritySettings permissions = pdfDoc.SecuritySettings;
			// A random owner password with no user password lets the file open freely while the
			// permissions below apply.
			permissions.OwnerPassword = ErzeugeZufallString(20);

			permissions.PermitAnnotations = true;
			permissions.PermitAssembleDocument = false;
			permissions.PermitExtractContent = false;
			permissions.PermitFormsFill = false;
			permissions.PermitFullQualityPrint = false;
			permissions.PermitModifyDocument = false;
			permissions.PermitPrint = true;

			return pdfDoc;
		}

		/// <summary>
		/// Creates and Returns a Landscape PdfPage set up with all option from the settings.
		/// </summary>
		/// <param name="document">The document for the smart creation of the page.</param>
		public static PdfPage CreatePdfPage(PdfDocument document)
		{
			PdfPage pdfPage = document.AddPage();

			// Size is set before Orientation so A4 is then turned to landscape.
			pdfPage.Size = PageSize.A4;
			pdfPage.TrimMargins.Top = new XUnit(Properties.Settings.Default.PdfRandOben, XGraphicsUnit.Centimeter);
			pdfPage.TrimMargins.Bottom = new XUnit(Properties.Settings.Default.PdfRandUnten, XGraphicsUnit.Centimeter);
			pdfPage.TrimMargins.Left = new XUnit(Properties.Settings.Default.PdfRandLinks, XGraphicsUnit.Centimeter);
			pdfPage.TrimMargins.Right = new XUnit(Properties.Settings.Default.PdfRandRechts, XGraphicsUnit.Centimeter);

			// Querformat
			pdfPage.Orientation = PageOrientation.Landscape;

			return pdfPage;
		}

		/// <summary>
		/// Erzeugt einen zufälligen String der angegebenen Länge.
		/// </summary>
		/// <param name="länge">A simple length of the string.</param>
		public static string ErzeugeZufallString(int länge)
		{
			// Zeichenvorrat für den Zufallsstring
			char[] zeichen = new char[]
			{ 
				'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
				'a', 'q', 'w', 'e', 'r', 't', 'z', 'u', 'i', 'o', 'p', 'ü', '+',
				'a', 's', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'ö', 'ä', '#', '<',
				'y', 'x', 'c', 'v', 'b', 'n', 'm', ',', '.', '-',
				'Q', 'W', 'E', 'R', 'T', 'Z', 'U', 'I', 'O', 'P', 'Ü', '*',
				'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', 'Ö', 'Ä', '<',
				'Y', 'X', 'C', 'V', 'B', 'N', 'M', ';', ':', '-'
			};

			// Erzeuge einen StringBuilder
			StringBuilder sb = new StringBuilder();

			// Kryptografisch sicherer Zufallsgenerator
			using (var zufällig = RandomNumberGenerator.Create())
			{
				byte[] puffer = new byte[4];

				// Each character takes four random bytes modulo the alphabet length, which leaves
				// a small bias toward early entries.
				for (int i = 0; i < länge; i++)
				{
					// Aus zeichen ein Zeichen zufällig wählen und in StringBuilder einfügen
					zufällig.GetBytes(puffer);
					sb.Append(zeichen[BitConverter.ToUInt32(puffer, 0) % (uint)zeichen.Length]);
				}
			}

			return sb.ToString();
		}

	}
}
