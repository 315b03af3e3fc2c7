/*
 * Splits a comma-separated identification reply and stores field 0 as the device type and field 6
 * as the serial number, both in Data and on the window label.
 */
using System;
using Calvitro.Gamma;

namespace Remote_Plugin
{
    static class SerienNummerRauspulen
    {
        public static void Rauspulen(string antwort, Data data, Window window)
        {
            string[] trennZeichen = new string[] { "," };
            string[] bausteine;
            
            bausteine = antwort.Split(trennZeichen, StringSplitOptions.None);
            data.Messgerät.SetGerätetyp(bausteine[0]);
            window.seriennummerLabel.Content = "SN " + bausteine[6] + " " + bausteine[0];
            data.Messgerät.SetSeriennummer(bausteine[6]);
            // Only a reply of exactly nine fields carries a second serial number, and a ninth
            // field of "2" sets the device count to two.
            if (bausteine.Length == 9)
            {
                if ("2" == bausteine[8])
                {
                    data.Messgerät.SetAnzahlMessgeräte(2);
                }
                data.Messgerät.SetSeriennummer2(bausteine[7]);
            }
        }
    }
}
