/*
 * Draws a line sketch of a handheld measuring device while a device is being searched for, with
 * the caption "Gerät wird gesucht". Every shape is given in small grid units that are multiplied
 * by größe (8) and shifted by the x and y offsets. Body, foot and display are drawn first through
 * VieleckFüllen. After them come the grid, a sample curve, a knob and keypad dots, and the
 * caption. The collected outline segments are drawn last, so they lie on top of everything else.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
	class S331ESiteMasterZeichnen : IMessgerätZeichnen
	{
		public void Zeichnen(IGraphics graphics, int width, int height, ThemeDark systemFarben)
		{
			// The passed height is overwritten, and width is not read.
			height = 460;
			var größe = 8.0f;
			var xOffset = 130;
			var yOffset = 60;

			// Segments gathered here are only drawn in the final loop.
			var strichliste = new List<Strich>();
			strichliste.Add(new Strich(1, 0, 0, 6));
			strichliste.Add(new Strich(0, 6, 54, 6));
			strichliste.Add(new Strich(54, 6, 54, 6));
			strichliste.Add(new Strich(54, 6, 53, 0));
			strichliste.Add(new Strich(53, 0, 47, 0));
			strichliste.Add(new Strich(47, 0, 44, 2));
			strichliste.Add(new Strich(44, 2, 9, 2));
			strichliste.Add(new Strich(9, 2, 7, 0));
			strichliste.Add(new Strich(7, 0, 1, 0));

			// Same outline as the segments above, passed to VieleckFüllen, which scales this array
			// in place. A new array is therefore built for each shape.
			var points = new PointF[9]
			  {
					new PointF(1,0),
					new PointF(0,6),
					new PointF(54,6),
					new PointF(53,0),
					new PointF(47,0),
					new PointF(44,2),
					new PointF(9,2),
					new PointF(7,0),
					new PointF(1,0),
			  };
			VieleckFüllen.Füllen(graphics, points, systemFarben.ButtonHintergrundFarbe, größe, xOffset, yOffset);


			//Hinten
			strichliste.Add(new Strich(10, 2, 10, 0));
			strichliste.Add(new Strich(10, 0, 15, 0));
			strichliste.Add(new Strich(15, 0, 15, 2));

			strichliste.Add(new Strich(36, 2, 36, 0));
			strichliste.Add(new Strich(36, 0, 41, 0));
			strichliste.Add(new Strich(41, 0, 41, 2));

			//Rest
			strichliste.Add(new Strich(01, 6, 53, 6));
			strichliste.Add(new Strich(53, 6, 53, 36));
			strichliste.Add(new Strich(53, 36, 1, 36));
			strichliste.Add(new Strich(1, 36, 1, 6));

			// Foot strip from y 36 to 40, narrowing by one unit on each side.
			strichliste.Add(new Strich(0, 36, 54, 36));
			strichliste.Add(new Strich(54, 36, 53, 40));
			strichliste.Add(new Strich(53, 40, 1, 40));
			strichliste.Add(new Strich(1, 40, 0, 36));

			points = new PointF[5]
			  {
					new PointF(0,36),
					new PointF(54,36),
					new PointF(53,40),
					new PointF(1,40),
					new PointF(0,36)
			  };
			VieleckFüllen.Füllen(graphics, points, systemFarben.ButtonHintergrundFarbe, größe, xOffset, yOffset);

			//Display
			strichliste.Add(new Strich(04, 8, 38, 8));
			strichliste.Add(new Strich(38, 8, 38, 34));
			strichliste.Add(new Strich(38, 34, 4, 34));
			strichliste.Add(new Strich(4, 34, 4, 8));

			points = new PointF[4]
			  {
					new PointF(04,8),
					new PointF(38,8),
					new PointF(38,34),
					new PointF(04,34)
			  };
			VieleckFüllen.Füllen(graphics, points, systemFarben.ButtonHintergrundFarbe, größe, xOffset, yOffset);


			// Start point of the first curve segment, which joins it to the first sample at x = 4.
			float alterX = 4;
			float alterY = 2 * (float)(Math.Sin(2) - Math.Cos(2)) + 19;
			//Vertikale Gitterlinien
			for (float x = 4; x < 38; x = x + 3.1f)
			{
				GraphicsHelper.DrawLine(
					graphics,
					new DPen(systemFarben.SchriftFarbe, 1),
					x * größe + xOffset,
					8 * größe + yOffset,
					x * größe + xOffset,
					34 * größe + yOffset);
			}

			//Horizontale Gitterlinien
			for (float y = 8; y < 34; y = y + 3)
			{
				GraphicsHelper.DrawLine(
					graphics,
					new DPen(systemFarben.SchriftFarbe, 1),
					4 * größe + xOffset,
					y * größe + yOffset,
					38 * größe + xOffset,
					y * größe + yOffset);
			}


			// The curve is sampled every 0.1 unit and drawn as short segments back to the previous
			// sample. Its shape is 19 + 2·cos x − 2·sin(x−1). Two sinusoids of amplitude 2 stay
			// within ±4, so y stays between 15 and 23, inside the display.
			for (float x = 4; x < 38; x = x + 0.1f)
			{
				float y = 2 * (float)Math.Cos(x) + 19;
				y = y - 2 * (float)Math.Sin(x - 1);
				GraphicsHelper.DrawLine(
					graphics,
					new DPen(systemFarben.SchriftFarbe, 2),
					x * größe + xOffset,
					y * größe + yOffset,
					alterX * größe + xOffset,
					alterY * größe + yOffset
				);

				alterX = x;
				alterY = y;
			}
			//Drehknopf
			GraphicsHelper.DrawEllipse(
				graphics,
				new DPen(systemFarben.ButtonHintergrundFarbe, 4),
				xOffset + 45 * größe,
				yOffset + 8 * größe,
				7 * größe,
				7 * größe);
			// One brush is shared by every keypad and knob dot.
			var bodenbrush = new DSolidBrush(systemFarben.SchriftFarbe);
			//Drehknopfverzierungen
			GraphicsHelper.FillEllipse(
				graphics,
				bodenbrush,
				xOffset + 43 * größe,
				yOffset + 18 * größe,
				3 * größe,
				3 * größe);
			GraphicsHelper.FillEllipse(
				graphics,
				bodenbrush,
				xOffset + 43.5f * größe,
				yOffset + 14.6f * größe,
				1.9f * größe,
				2.5f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 43.5f * größe,
					yOffset + 21.5f * größe,
					1.9f * größe,
					2.5f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 40 * größe,
					yOffset + 18.5f * größe,
					2.5f * größe,
					1.9f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 46.5f * größe,
					yOffset + 18.5f * größe,
					2.5f * größe,
					1.9f * größe);

			//3.Spalte
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 47.5f * größe,
					yOffset + 24*größe,
					2.5f * größe,
					1.9f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 47.5f * größe,
					yOffset + 27 *größe,
					2.5f * größe,
					1.9f * größe);

			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 47.5f * größe,
					yOffset + 30*größe,
					2.5f * größe,
					1.9f * größe);

			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 47.5f * größe,
					yOffset + 33 *größe,
					2.5f * größe,
					1.9f * größe);

			//2. Spalte

			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 43.5f * größe,
					yOffset + 24*größe,
					2.5f * größe,
					1.9f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 43.5f * größe,
					yOffset + 27 *größe,
					2.5f * größe,
					1.9f * größe);

			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 43.5f * größe,
					yOffset + 30*größe,
					2.5f * größe,
					1.9f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 43.5f * größe,
					yOffset + 33 *größe,
					2.5f * größe,
					1.9f * größe);

			//1.Spalte
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 39.5f * größe,
					yOffset + 24*größe,
					2.5f * größe,
					1.9f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 39.5f * größe,
					yOffset + 27 *größe,
					2.5f * größe,
					1.9f * größe);

			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 39.5f * größe,
					yOffset + 30*größe,
					2.5f * größe,
					1.9f * größe);
			
			GraphicsHelper.FillEllipse(
					graphics,
					bodenbrush,
					xOffset + 39.5f * größe,
					yOffset + 33 *größe,
					2.5f * größe,
					1.9f * größe);
			

			DFont fontDefault = new DFont("Arial", 22, FontStyle.Regular);
			var italicesführungsbrush = new DSolidBrush(systemFarben.SchriftFarbe);

			// Fixed pixel position, not scaled by größe.
			Point Position = new Point(220, 5); // Positionsmarker in der oberen Mitte

			graphics.DrawString(
				GlobalTranslatorService.Translate("Gerät wird gesucht"),
				fontDefault,
				italicesführungsbrush,
				Position);


			// Outline segments drawn with a 2-pixel pen in the text colour, after all fills.
			foreach (var Strich in strichliste)
			{
				GraphicsHelper.DrawLine(
				graphics,
				new DPen(systemFarben.SchriftFarbe, 2),
				Strich.X1 * größe + xOffset,
				Strich.Y1 * größe + yOffset,
				Strich.X2 * größe + xOffset,
				Strich.Y2 * größe + yOffset
			);

			}
		}
	}
}
