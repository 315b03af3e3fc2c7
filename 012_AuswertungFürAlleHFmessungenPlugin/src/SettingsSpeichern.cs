/*
 * Copies the evaluation options between the application's user settings and a serializable
 * container that is stored along with the window size. Speichern takes the seven bool settings
 * plus the plot-name flag passed in and hands the container to FensterGrößeSpeichern under a fixed
 * file name. Laden reads the same file back, restores the settings and returns the flag.
 */
using Calvitro.Gamma;
using ZendazaControls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// Serializable because it is stored as the extra data of the window-size file; each field
    /// mirrors one user setting except plotnameKürzen, which is passed in separately.
    /// </summary>
    [Serializable]
    public class SettingsContainer
    {
        public bool maxWertAusblenden;
        public bool markerAbstände;
        public bool rtlEimnzelWerteAusblenden;
        public bool gesamtLängeAnzeigen;
        public bool durchschnittDurch2;
        public bool dtfEimnzelWerteAusblenden;
        public bool nurDTFlängen;
        public bool plotnameKürzen;
    }

    public static class SettingsSpeichern
    {
        public static void Speichern(IApplication application, string dateiName, AuswertungsWindow window, bool plotnamenKürzen)
        {
            SettingsContainer container = new SettingsContainer();
            container.maxWertAusblenden = Properties.Settings.Default.Maxwert;
            container.markerAbstände = Properties.Settings.Default.Markerabstände;
            container.rtlEimnzelWerteAusblenden = Properties.Settings.Default.Einzelwerte;
            container.gesamtLängeAnzeigen = Properties.Settings.Default.Gesamtlänge;
            container.durchschnittDurch2 = Properties.Settings.Default.Durchnitt_d2;
            container.dtfEimnzelWerteAusblenden = Properties.Settings.Default.DTFEinzelwerte;
            container.nurDTFlängen = Properties.Settings.Default.NurDTFLängen;
            container.plotnameKürzen = plotnamenKürzen;

            // Laden reads this same file name, so the two must stay in step.
            FensterGrößeSpeichern.Speichern(window, container, application, "auswertungFürAlleHFmessungen.bin");
        }

        public static void Laden(IApplication application, string dateiName, AuswertungsWindow window, out bool plotnamenKürzen)
        {
            // Set first because an out parameter must be assigned even when no container is found.
            plotnamenKürzen = false;

            var d = FensterGrößeSpeichern.Laden(application, "auswertungFürAlleHFmessungen.bin", 625, 860, window) ;
            var sonstigeDaten = d.SonstigeDaten;
            SettingsContainer container = sonstigeDaten as SettingsContainer;
            // If the stored extra data is missing or of another type, the settings keep their
            // current values and the flag stays false.
            if (container == null) return;

            Properties.Settings.Default.Maxwert = container.maxWertAusblenden;
            Properties.Settings.Default.Markerabstände = container.markerAbstände;
            Properties.Settings.Default.Einzelwerte = container.rtlEimnzelWerteAusblenden;
            Properties.Settings.Default.Gesamtlänge = container.gesamtLängeAnzeigen;
            Properties.Settings.Default.Durchnitt_d2 = container.durchschnittDurch2;
            Properties.Settings.Default.DTFEinzelwerte = container.dtfEimnzelWerteAusblenden;
            Properties.Settings.Default.NurDTFLängen = container.nurDTFlängen;

            plotnamenKürzen = container.plotnameKürzen;
        }
    }
}
