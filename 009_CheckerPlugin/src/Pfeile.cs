/*
 * Builds red arrow shapes for marking spots on a trace, each returned as a new list of Linie
 * segments. All sizes come from the trace itself: x lengths are percentages of End - Start, and y
 * lengths are percentages of the span between ScaleTop and ScaleBottom. This keeps each arrow in
 * proportion to whatever axis range the trace has.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    public static class Pfeile
    {
        /// <summary>
        /// Draws a vertical double arrow through the horizontal middle of the trace, from ScaleTop
        /// to ScaleBottom. Its heads are 10 % of the x span wide and 20 % of the y span deep.
        /// Example: Start 0, End 100, ScaleTop 0 and ScaleBottom -60 give x = 50, with head strokes
        /// reaching from 40 to 60, to -48 at the bottom and to -12 at the top.
        /// </summary>
        public static List<Linie> TopBottomPfeil(Trace trace)
        {
            List<Linie> linienListe = new List<Linie>();
            double x = ((trace.End - trace.Start) / 2) + trace.Start;
            double yMitte = ((trace.ScaleBottom - trace.ScaleTop) / 2) + trace.ScaleTop;            
            double xPfeilSpitze = ((trace.End - trace.Start) / 100) * 10;
            // Math.Abs keeps the head depth positive whichever of ScaleTop and ScaleBottom is
            // larger; the depth is then added at the bottom and subtracted at the top.
            double yPfeilSpitze = Math.Abs((trace.ScaleBottom - trace.ScaleTop) / 100 * 20);
            Color pfeilFarbe = Color.Red;

            Linie linie = new Linie(trace, x, trace.ScaleTop, x, trace.ScaleBottom, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace,x, trace.ScaleBottom, x - xPfeilSpitze, trace.ScaleBottom + yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, x, trace.ScaleBottom, x + xPfeilSpitze, trace.ScaleBottom + yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);            
            linie = new Linie(trace, x, trace.ScaleTop, x - xPfeilSpitze, trace.ScaleTop - yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, x, trace.ScaleTop, x + xPfeilSpitze, trace.ScaleTop - yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            return linienListe;
        }


        /// <summary>
        /// Draws a horizontal double arrow at height höhe, from zielPosition to the right end of
        /// the trace. Its 5 % heads have strokes pointing back along the shaft, so the tips sit at
        /// zielPosition and at End.
        /// </summary>
        public static List<Linie> D2PfeilLinksRechts(Trace trace, double zielPosition, double höhe)
        {
            List<Linie> linienListe = new List<Linie>();                        
            double xPfeilSpitze = ((trace.End - trace.Start) / 100) * 5;
            double yPfeilSpitze = Math.Abs((trace.ScaleBottom - trace.ScaleTop) / 100 * 5);            
            Color pfeilFarbe = Color.Red;
            
            Linie linie = new Linie(trace, zielPosition, höhe, trace.End, höhe, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace,zielPosition, höhe, zielPosition + xPfeilSpitze, höhe - yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, zielPosition, höhe, zielPosition + xPfeilSpitze, höhe + yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, trace.End, höhe, trace.End - xPfeilSpitze, höhe - yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, trace.End, höhe, trace.End - xPfeilSpitze, höhe + yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            return linienListe;
        }

        /// <summary>
        /// Draws a single arrow at height höhe whose tip is at zielPosition and whose shaft runs 20
        /// % of the x span to the left. For example, a span of 100 and zielPosition 70 give a shaft
        /// from 50 to 70, with head strokes ending at 65.
        /// </summary>
        public static List<Linie> D2pfeilRL(Trace trace, double zielPosition, double höhe)
        {
            List<Linie> linienListe = new List<Linie>();
            double xPfeilSpitze = ((trace.End - trace.Start) / 100) * 5;
            double yPfeilSpitze = Math.Abs((trace.ScaleBottom - trace.ScaleTop) / 100 * 5);
            double xPfeilSpitzeReflex = ((trace.End - trace.Start) / 100) * 20;
            Color pfeilFarbe = Color.Red;

            Linie linie = new Linie(trace, zielPosition, höhe, zielPosition - xPfeilSpitzeReflex, höhe, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, zielPosition, höhe, zielPosition - xPfeilSpitze, höhe - yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, zielPosition, höhe, zielPosition - xPfeilSpitze, höhe + yPfeilSpitze, pfeilFarbe);
            linienListe.Add(linie);

            return linienListe;
        }

        /// <summary>
        /// Marks the trace's left edge at height höhe: the shaft runs from Start a further 20 % of
        /// the x span to the left, and the two head strokes run 5 % to the right of Start.
        /// </summary>
        public static List<Linie> Messübergang_Pfeil_RL(Trace trace, double höhe)
        {
            List<Linie> linienListe = new List<Linie>();
            double xPfeilSpitze = ((trace.End - trace.Start) / 100) * 20;
            double xPfeilSpitzeA = ((trace.End - trace.Start) / 100) * 5;
            double yPfeilSpitzeA = Math.Abs((trace.ScaleBottom - trace.ScaleTop) / 100 * 5);
            double x = trace.Start;
            Color pfeilFarbe = Color.Red;

            Linie linie = new Linie(trace, x, höhe, x - xPfeilSpitze, höhe, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, x, höhe, x + xPfeilSpitzeA, höhe - yPfeilSpitzeA, pfeilFarbe);
            linienListe.Add(linie);
            linie = new Linie(trace, x, höhe, x + xPfeilSpitzeA, höhe + yPfeilSpitzeA, pfeilFarbe);
            linienListe.Add(linie);            
            return linienListe;
        }

        /// <summary>
        /// Draws two arrowheads facing away from Zielposition, each set back 5 % of the x span from
        /// it, with no shaft. Example: a span of 0..100 and Zielposition 50 give right strokes from
        /// 55 to 60 and left strokes from 45 to 40.
        /// </summary>
        public static List<Linie> Doppelpfeile_DTF_KurzschlussL(Trace trace, double Zielposition)
        {
            List<Linie> linienListe = new List<Linie>();
            double y = (trace.ScaleBottom - trace.ScaleTop)/2;
            double xPfeilSpitzeA = ((trace.End - trace.Start) / 100) * 5;
            double yPfeilSpitzeA = Math.Abs((trace.ScaleBottom - trace.ScaleTop) / 100 * 5);
            double xPfeilSpitze = ((trace.End - trace.Start) / 100) * 5;
            Color pfeilFarbe = Color.Red;

            // Each head is dropped when its outer end would leave the range. With Zielposition 93
            // and a span of 0..100, 93 + 5 + 5 = 103 is not below End, so only the left head is
            // built; the left head in turn needs its outer end above 0.
            if (Zielposition + xPfeilSpitzeA + xPfeilSpitze < trace.End)
            {
                Linie linie = new Linie(trace, Zielposition + xPfeilSpitze, y, Zielposition + xPfeilSpitzeA + xPfeilSpitze, y - yPfeilSpitzeA, pfeilFarbe);
                linienListe.Add(linie);
                linie = new Linie(trace, Zielposition + xPfeilSpitze, y, Zielposition + xPfeilSpitzeA + xPfeilSpitze, y + yPfeilSpitzeA, pfeilFarbe);
                linienListe.Add(linie);
            }
            if (Zielposition - xPfeilSpitzeA - xPfeilSpitze > 0)
            {                
                Linie linie = new Linie(trace, Zielposition - xPfeilSpitze, y, Zielposition - xPfeilSpitzeA - xPfeilSpitze, y - yPfeilSpitzeA, pfeilFarbe);
                linienListe.Add(linie);
                linie = new Linie(trace, Zielposition - xPfeilSpitze, y, Zielposition - xPfeilSpitzeA - xPfeilSpitze, y + yPfeilSpitzeA, pfeilFarbe);
                linienListe.Add(linie);
            }
            return linienListe;
        }
    }
}
