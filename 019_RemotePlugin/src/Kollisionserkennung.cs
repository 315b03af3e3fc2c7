using System;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
    /// <summary>
    /// Kollisionserkennung
    /// </summary>
    static class Kollisionserkennung
    {
        /// <summary>
        /// Moves the rectangle upward by the height of the box it hits until it no longer overlaps
        /// any listed rectangle, and returns its final corner. fensterHöhe is not used.
        /// </summary>
        public static Point Erkennen(List<Rectangle> kollisionsliste, Rectangle zuZeichnen, int fensterHöhe)
        {
            //  Schnittpunktkoordinaten
            Point schnittpunkt = new Point();
            //  Wahrheitswert für die Stoppung der Kollisionsanzeige
            bool kollision = true;
            //  Indexvariable die die Position zum gefundenen Wert in der Liste sagt
            int i = 0;
            //  ignorierungsvariable
            int ignorierung = 0;

            while (kollision)
            {
                //  Variable um fast unendliche schleifen zu vermeiden
                ignorierung++;

                //  Kollisionsvariable
                kollision = false;

                //  Index der Kollisionsvariable
                int j = 0;

                //  Komisionsprüfung zwischen dem neu gezeichneten Rechteck und der schon gezeichneten rechtecke
                foreach (Rectangle l in kollisionsliste)
                {
                    // Only the first overlapping rectangle is taken in each pass.
                    if (l.IntersectsWith(zuZeichnen))
                    {
                        i = j;
                        kollision = true;
                        break;
                    }
                    j++;
                }

                //  Setzt das neue zu zeichnende Rechteck  auf eine neue Y Position wenn es kollision gab
                if (kollision)
                {
                    zuZeichnen.Y = zuZeichnen.Y - kollisionsliste[i].Height;
                }

                //um eine Endlose schleife zu vermeiden
                if (ignorierung > 10)
                {
                    kollision = false;
                }
            }
            schnittpunkt.X = zuZeichnen.X;
            schnittpunkt.Y = zuZeichnen.Y;
            return schnittpunkt;
        }
    }
}
