/*
 * Renders a single dataset into a bitmap and writes it to a file the user picks, in the format
 * given by the file extension. Demo mode stops before any dialog opens. The last folder and the
 * last chosen extension are read from the application settings and written back to them, so the
 * dialog reopens with the previous choice. The dataset first passes through the export
 * recolouring, and the copy it returns is drawn instead of the original.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Calvitro.Drawing;
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma.Math2D;

namespace Calvitro.Gamma
{
	using ZendazaControls;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Text;
	using System.IO;

	static class TraceAlsBitmapExportieren
	{
		/// <summary>
		/// systemFarben is not read here; the drawing theme is rebuilt from the ExportImmerHell
		/// setting.
		/// </summary>
		public static void Do(Datensatz datensatz, ThemeDark systemFarben)
		{
			if (Controller.Instance.IsDemoMode)
			{
				var demoModeMessageBox = new MyMessageBox(GlobalTranslatorService.Translate("Steht im Demo Mode nicht zur Verfügung"));
				demoModeMessageBox.ShowDialog();
				return;
			}

			// OpenSaveDialog hinzuziehen
			var sfd = new SaveFile();
			sfd.Filter = new string[] { "*.bmp", "*.png", "*.gif", "*.jpg", "*.tiff", "*.wmf" };

			sfd.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.LetzterOpenSavePfad;

			// Letzte Dateiwahl wieder anmachen
			if(Properties.Settings.Default.BildSpeichernFilter != "")
			{
				// An empty stored filter leaves the dialog's own default extension in place.
				sfd.DateiEndung = Properties.Settings.Default.BildSpeichernFilter;
			}
			sfd.ShowDialog();

			// A null dialog result counts as cancelled, so nothing is saved and the settings stay
			// unchanged.
			if (sfd.DialogResult.GetValueOrDefault())
			{
				// Letzten Speicherort der Datei aktualisieren.
				Properties.Settings.Default.LetzterOpenSavePfad = sfd.PfadMitDateinameFürSettingsSpeicherung;

				// Speichert es die Endung
				Properties.Settings.Default.BildSpeichernFilter = sfd.DateiEndung;
				Properties.Settings.Default.Save();


				// The extension is upper-cased so the switch below matches whatever case was
				// typed. For example, "plot.Png" gives ".PNG".
				string imageType = Path.GetExtension(sfd.Pfad).ToUpper();
				// Zeichnen in Image
				using (var bitmap = new Bitmap(Properties.Settings.Default.BildExportBreite, Properties.Settings.Default.BildExportHöhe))
				{
					// This Graphics object is disposed when its block ends, before the bitmap is
					// written out below.
					using (Graphics graph = Graphics.FromImage(bitmap))
					{
						graph.SmoothingMode = SmoothingMode.AntiAlias;
						graph.TextRenderingHint = TextRenderingHint.AntiAlias;
						graph.Clear(Color.White);

						IGraphics g = GraphicsAdapter.Create(graph);

						// The recolouring takes a list and returns one copy per entry; index 0 is
						// the copy of this single dataset.
						Datensatz kopiertesDatensatz = ColorManagerFürExport.DatensatzUmfärben(new List<Datensatz>() { datensatz }, new ThemeDark(!Properties.Settings.Default.ExportImmerHell), Properties.Settings.Default.ExportImmerHell)[0];

						// The drawing fills the whole bitmap at scale 1 with no offset.
						KurveZeichnen.Zeichnen(
							kopiertesDatensatz,
							g,
							new RectangleF(0, 0, bitmap.Size.Width, bitmap.Size.Height),
							new Vektor2D(1, 1),
							new Vektor2D(0, 0),
							Controller.Instance.KurveZeichnenParamaterFromSettings(),
								null,
								Controller.Instance.IsDemoMode,
								new ThemeDark(!Properties.Settings.Default.ExportImmerHell));
					}

					///////////////////////////////////////
					// Bild im gewählten Format speichern //
					///////////////////////////////////////

					switch (imageType)
					{
						case ".BMP":
							bitmap.Save(sfd.Pfad, ImageFormat.Bmp);
							break;
						case ".JPG":
							bitmap.Save(sfd.Pfad, ImageFormat.Jpeg);
							break;
						case ".GIF":
							bitmap.Save(sfd.Pfad, ImageFormat.Gif);
							break;
						case ".EMF":
							bitmap.Save(sfd.Pfad, ImageFormat.Emf);
							break;
						case ".PNG":
							bitmap.Save(sfd.Pfad, ImageFormat.Png);
							break;
						case ".TIFF":
							bitmap.Save(sfd.Pfad, ImageFormat.Tiff);
							break;
						case ".WMF":
							// WMF goes through the metafile writer instead of Bitmap.Save.
							Drawings.MetafileSpeichern.Speichern(bitmap, sfd.Pfad, true);
							break;
						// Any extension not listed, for example ".JPEG", is written as BMP data
						// under the chosen file name.
						default:
							bitmap.Save(sfd.Pfad, ImageFormat.Bmp);
							break;
					}
				}
			}
		}
	}
}
