/*
 * Loads an RTL limit table from RTL_Tabelle.txt in a Plugins folder below the application base
 * directory. The first line becomes Info, and each later line becomes a value-limit pair. A
 * missing file gives an empty table, and any read or parse error ends loading with the rows read
 * so far.
 */
using System;

namespace Remote_Plugin
{
    public class RtlKundentabelleLaden
    {
        public RtlTabelle WerteLaden()
        {
            //Wir müssen deutsche Kultur nutzen, da US (ohne Kommas, Punkte werden interpretiert)
            System.Globalization.CultureInfo CiDeutsch = System.Globalization.CultureInfo.CreateSpecificCulture("de-de");
            RtlTabelle Tabelle = new RtlTabelle();
            try
            {
                //Bestimmen des Dateispeicherorts 
                String PfadDatei = System.AppDomain.CurrentDomain.BaseDirectory + System.IO.Path.DirectorySeparatorChar + "Plugins" + System.IO.Path.DirectorySeparatorChar + "RTL_Tabelle.txt";

                //Prüfen ob Datei existiert
                if (System.IO.File.Exists(PfadDatei))
                {
                    //Datei einlesen
                    using (System.IO.StreamReader Sr = new System.IO.StreamReader(PfadDatei))
                    {
                        //Lesen der Info-Spalte
                        Tabelle.Info = Sr.ReadLine().Trim().ToUpper();

                        while (!Sr.EndOfStream)
                        {
                            String[] Zeile = Sr.ReadLine().Trim().ToUpper().Split(';');
                            // German culture parses "1,5;20" as 1.5 → 20. A duplicate key or an
                            // empty line throws and stops reading.
                            Tabelle.Tabelle.Add(Double.Parse(Zeile[0], CiDeutsch), Double.Parse(Zeile[1], CiDeutsch));
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
            return Tabelle;
        }
    }
}
