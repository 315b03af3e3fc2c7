using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
	/// <summary>
	/// Draws the picture shown while the MS46121 is searched for: the USB box with its test port on
	/// the right and the USB cable on the left. Coordinates are grid units times größe plus the
	/// offsets; the window keeps its size for this device, so the picture is centred in it.
	/// </summary>
	class MS46121Zeichnen : IMessgerätZeichnen
	{
		public void Zeichnen(IGraphics graphics, int width, int height, ThemeDark systemFarben)
		{
			var größe = 10f;
			var xOffset = width / 2 - 20 * größe;
			var yOffset = height / 2 - 6 * größe;

			var strichliste = new List<Strich>();
			// Housing with bevelled corners, 32 x 12 units.
			strichliste.Add(new Strich(1, 0, 31, 0));
			strichliste.Add(new Strich(31, 0, 32, 1));
			strichliste.Add(new Strich(32, 1, 32, 11));
			strichliste.Add(new Strich(32, 11, 31, 12));
			strichliste.Add(new Strich(31, 12, 1, 12));
			strichliste.Add(new Strich(1, 12, 0, 11));
			strichliste.Add(new Strich(0, 11, 0, 1));
			strichliste.Add(new Strich(0, 1, 1, 0));
			// Cooling ribs on the top side.
			for (float x = 4; x < 26; x += 2)
			{
				strichliste.Add(new Strich(x, 2, x, 4));
			}
			// USB socket and cable on the left.
			strichliste.Add(new Strich(0, 5, -2, 5));
			strichliste.Add(new Strich(-2, 5, -2, 7));
			strichliste.Add(new Strich(-2, 7, 0, 7));
			strichliste.Add(new Strich(-2, 5.5f, -8, 5.5f));
			strichliste.Add(new Strich(-2, 6.5f, -8, 6.5f));
			// Connector body of the test port on the right.
			strichliste.Add(new Strich(32, 4, 35, 4));
			strichliste.Add(new Strich(35, 4, 35, 8));
			strichliste.Add(new Strich(35, 8, 32, 8));

			var stift = new DPen(systemFarben.SchriftFarbe, 2);
			foreach (var strich in strichliste)
			{
				GraphicsHelper.DrawLine(
					graphics,
					stift,
					strich.X1 * größe + xOffset,
					strich.Y1 * größe + yOffset,
					strich.X2 * größe + xOffset,
					strich.Y2 * größe + yOffset);
			}

			// Port face: outer thread and inner conductor.
			GraphicsHelper.DrawEllipse(graphics, stift, 35 * größe + xOffset, 4 * größe + yOffset, 4 * größe, 4 * größe);
			GraphicsHelper.FillEllipse(graphics, new DSolidBrush(systemFarben.SchriftFarbe), 36.5f * größe + xOffset, 5.5f * größe + yOffset, 1 * größe, 1 * größe);
			// Status lamp on the front.
			GraphicsHelper.FillEllipse(graphics, new DSolidBrush(systemFarben.ButtonHintergrundFarbeEingeschaltet), 27 * größe + xOffset, 8 * größe + yOffset, 2 * größe, 2 * größe);

			DFont schrift = new DFont("Arial", 16, FontStyle.Bold);
			var schriftFarbe = new DSolidBrush(systemFarben.SchriftFarbe);
			GraphicsHelper.DrawString(graphics, "MS46121", schrift, schriftFarbe, 4 * größe + xOffset, 6 * größe + yOffset);

			graphics.DrawString(
				GlobalTranslatorService.Translate("Gerät wird gesucht"),
				new DFont("Arial", 22, FontStyle.Regular),
				schriftFarbe,
				new Point((int)xOffset, 5));
		}
	}
}
