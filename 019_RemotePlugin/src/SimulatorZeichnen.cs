/*
 * Draws a line sketch of a simulator box, scaled by größe (20) and offset by 40/100 pixels, while
 * the simulator starts. It shows a screen with grid and sample curve, tabs on top and buttons
 * below, and two panels of squares on the right. All outline segments are collected in strichliste
 * and drawn last, after the grid, the curve and the caption.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
	class SimulatorZeichnen : IMessgerätZeichnen
	{
		public void Zeichnen(IGraphics graphics, int width, int height, ThemeDark systemFarben)
		{
			var brush = DBrushes.DarkGray;
			var größe = 20f;
			var xOffset = 40;
			var yOffset = 100;

			var strichliste = new List<Strich>();
			// Outer box, 25 by 16 units.
			strichliste.Add(new Strich(0,             0,              25,        0));
			strichliste.Add(new Strich(25,            0,              25,        16));
			strichliste.Add(new Strich(25,            16,             0,         16));
			strichliste.Add(new Strich(0,             16,              0,        0));

			var lastPoint = new PointF(0 * größe + xOffset, 0 * größe + yOffset);
			var points = new PointF[4]
			  {
				lastPoint,
				new PointF(25 * größe+xOffset, 0 * größe + yOffset),
				new PointF(25 * größe+xOffset, 16*größe + yOffset),
				new PointF(0 * größe+xOffset, 16 * größe + yOffset)
			  };

			// Screen area, x 2–15 and y 2–12.
			strichliste.Add(new Strich(2, 2, 15, 2));
			strichliste.Add(new Strich(15, 2, 15, 12));
			strichliste.Add(new Strich(15, 12, 2, 12));
			strichliste.Add(new Strich(2, 12, 2, 2));
			points = new PointF[] 
			  { 
				new PointF(2 * größe + xOffset, 2 * größe + yOffset), 
				new PointF(15 * größe + xOffset, 2 * größe + yOffset), 
				new PointF(15 * größe + xOffset, 12 * größe + yOffset), 
				new PointF(2 * größe + xOffset, 12 * größe + yOffset)};

			//Vertikale Gitterlinien
			for (float x = 2; x < 15; x = x + 1.3f)
			{
				GraphicsHelper.DrawLine(
					graphics,
					new DPen(Color.White, 1),
					x * größe + xOffset,
					2 * größe + yOffset,
					x * größe + xOffset,
					12 * größe + yOffset);
			}

			//Horizontale Gitterlinien
			for (float y = 2; y < 12; y = y + 1)
			{
				GraphicsHelper.DrawLine(
					graphics,
					new DPen(Color.White, 1),
					2 * größe + xOffset,
					y * größe + yOffset,
					15 * größe + xOffset,
					y * größe + yOffset);
			}

			float alterX = 2;
			float alterY = 2 * (float)(Math.Sin(2) - Math.Cos(2)) + 7;

			// The curve is 7 + 2·cos x − 2·sin(x−1), sampled every 0.1 unit and joined to the
			// previous sample. The sinusoids stay within ±4, so y stays between 3 and 11, inside
			// the screen.
			for (float x = 2; x < 15; x = x + 0.1f)
			{
				float y = 2 * (float)Math.Cos(x) + 7;
				y = y - 2 * (float)Math.Sin(x - 1);
				GraphicsHelper.DrawLine(
					graphics,
					new DPen(systemFarben.SchriftFarbe,2),
					x * größe + xOffset,
					y * größe + yOffset,
					alterX * größe + xOffset,
					alterY * größe + yOffset
				);

				alterX = x;
				alterY = y;
			}

			//Dioptrie
			strichliste.Add(new Strich(11, 0, 11, -2));
			strichliste.Add(new Strich(11, -2, 13, -2));
			strichliste.Add(new Strich(13, -2, 13, 0));

			strichliste.Add(new Strich(15, 0, 15, -2));
			strichliste.Add(new Strich(15, -2, 17, -2));
			strichliste.Add(new Strich(17, -2, 17, 0));

			strichliste.Add(new Strich(11, -1.8f, 13, -1.8f));
			strichliste.Add(new Strich(11, -1.6f, 13, -1.6f));
			strichliste.Add(new Strich(11, -1.4f, 13, -1.4f));

			strichliste.Add(new Strich(15, -1.8f, 17, -1.8f));
			strichliste.Add(new Strich(15, -1.6f, 17, -1.6f));
			strichliste.Add(new Strich(15, -1.4f, 17, -1.4f));


			//Unterkassung
			strichliste.Add(new Strich(3, 13, 5, 13));
			strichliste.Add(new Strich(5, 13, 5, 14));
			strichliste.Add(new Strich(5, 14, 3, 14));
			strichliste.Add(new Strich(3, 14, 3, 13));

			strichliste.Add(new Strich(6, 13, 8, 13));
			strichliste.Add(new Strich(8, 13, 8, 14));
			strichliste.Add(new Strich(8, 14, 6, 14));
			strichliste.Add(new Strich(6, 14, 6, 13));
			
			strichliste.Add(new Strich(9, 13, 11, 13));
			strichliste.Add(new Strich(11, 13, 11, 14));
			strichliste.Add(new Strich(11, 14, 9, 14));
			strichliste.Add(new Strich(9, 14, 9, 13));

			strichliste.Add(new Strich(12, 13, 14, 13));
			strichliste.Add(new Strich(14, 13, 14, 14));
			strichliste.Add(new Strich(14, 14, 12, 14));
			strichliste.Add(new Strich(12, 14, 12, 13));

			//DIP - Schalter
			float DiScha = 0;
			// Six 1×1 squares at x 16–17, stepped 1.5 down: y 3, 4.5 … 10.5.
			for (var i = 0;i < 6;i++ )
			{
				strichliste.Add(new Strich(16, 3 + DiScha, 17, 3 + DiScha));
				strichliste.Add(new Strich(17, 3 + DiScha, 17, 4 + DiScha));
				strichliste.Add(new Strich(17, 4 + DiScha, 16, 4 + DiScha));
				strichliste.Add(new Strich(16, 4 + DiScha, 16, 3 + DiScha));
				DiScha += 1.5f;
			}
			//Displayanzeige
			float Dis = 0;
			float Pos = 2;
			// Three columns (Pos 2, 4, 6 give x 18, 20, 22) of six 1.5×1.5 squares stepped 2 down
			// from y 2. The last row is y 12–13.5, inside the box.
			for (var j = 0; j < 3; j++)
			{
				for (var i = 0; i < 6; i++)
				{
					// 3 + Dis − 1 equals 2 + Dis, so this is the top edge of the square.
					strichliste.Add(new Strich(16 + Pos, 3 + Dis - 1, 17.5f + Pos, 2 + Dis));
					strichliste.Add(new Strich(17.5f + Pos, 2 + Dis, 17.5f + Pos, 3.5f + Dis));
					strichliste.Add(new Strich(17.5f + Pos, 3.5f + Dis, 16 + Pos, 3.5f + Dis));
					strichliste.Add(new Strich(16 + Pos, 3.5f + Dis, 16 + Pos, 2 + Dis));
					Dis += 2;
				}
				// Dis resets so each column starts again at the top.
				Dis = 0;
				Pos += 2;

			}

			DFont fontDefault = new DFont("Arial", 22, FontStyle.Regular);
			var italicesführungsbrush = new DSolidBrush(systemFarben.SchriftFarbe);

			Point Position = new Point(120, 5); // Positionsmarker in der oberen Mitte

			graphics.DrawString(
				GlobalTranslatorService.Translate(@"             Simulator wird gestartet"),
				fontDefault,
				italicesführungsbrush,
				Position);

			Position = new Point(270, 120);
			// All collected segments are drawn here, after the curve and caption, with a 2-pixel
			// pen.
			foreach (var Strich in strichliste)
			{
				GraphicsHelper.DrawLine(
				graphics,
				new DPen(systemFarben.SchriftFarbe,2),
				Strich.X1 * größe + xOffset,
				Strich.Y1 * größe + yOffset,
				Strich.X2 * größe + xOffset,
				Strich.Y2 * größe + yOffset
			);
			}
		}
	}
}
