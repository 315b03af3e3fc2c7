/*
 * Holds the plugin's measurement parameters as strings bound to text boxes. Each one also has a
 * double view that parses and formats with German culture. Both the string and the double setter
 * raise PropertyChanged with the text-box property name, so bindings update whichever way a value
 * is written. Device parameters live in the readonly Messgerät and are copied through its setter
 * methods. Clone builds a new instance from the raw fields, while Kopieren writes into an existing
 * one through the setters, so its listeners are notified. SettingsEinlesen is set to true while
 * such bulk writes run, here and in Backup.Setzen.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Remote_Plugin
{
    [Serializable()]
    public class Data : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// True only while Kopieren or Backup.Setzen is writing many values at once.
        /// </summary>
        public bool SettingsEinlesen = false;
        public bool KeinMessgeräteParameter = false;
        private Enumsammlung m_enums = new Enumsammlung();
        /// <summary>
        /// Because the reference is readonly, Clone and Kopieren copy device values through its Set
        /// methods instead of replacing it.
        /// </summary>
        public readonly Messgerät Messgerät = new Messgerät();

        /// <summary>
        /// These five fields are copied by Kopieren but not by Clone.
        /// </summary>
        public double VswrZwischenspeichern = 0;
        public double ClMittelungF1alt = 0;
        public double ClMittelungF2alt = 0;
        public double F1alt = 0;
        public double F2alt = 0;

        /// <summary>
        /// Every backing string starts as "0", so each double property reads 0 until it is set.
        /// </summary>
        private String m_f1string = "0";
        private String m_f2string = "0";
        private String m_topString = "0";
        private String m_bottomString = "0";
        private String m_d2string = "0";
        private String m_verkString = "0";
        private String m_dBmString = "0";
        private String m_limitString = "0";
        private String m_markerPositionString = "0";
        private String m_limitStartString = "0";
        private String m_LimitStopString = "0";
        private String m_clMittelungF1String = "0";
        private String m_clMittelungF2String = "0";
        /// <summary>
        /// Cleared whenever the F1 or F2 text box gets a different string. The double setters F1
        /// and F2 leave it unchanged.
        /// </summary>
        private bool m_kalOn;

        /// <summary>
        /// Stores the given Enumsammlung reference, so this object and the caller share one
        /// instance.
        /// </summary>
        public Data(Enumsammlung Enum)
        {
            m_enums = Enum;
        }

        public Data()
        {

        }

        public bool KalOn { get => m_kalOn; set => m_kalOn = value; }
        public Enumsammlung Enums { get => m_enums; set => m_enums = value; }

        #region Data

        /// <summary>
        /// Raises the event and clears KalOn only when the text actually changes, so writing the
        /// same string does nothing.
        /// </summary>
        public string F1textBox
        {
            get
            {
                return m_f1string;
            }
            set
            {
                if (m_f1string != value)
                {
                    m_f1string = value;
                    OnPropertyChanged("F1textBox");
                    KalOn = false;
                }
            }
        }
        /// <summary>
        /// The getter parses the string on every read. The setter always raises the event and
        /// writes a comma decimal, for example 2.5 becomes "2,5".
        /// </summary>
        public double F1
        {
            get
            {
                return TryParser(m_f1string);
            }
            set
            {
                m_f1string = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("F1textBox");
            }
        }

        public string F2textBox
        {
            get
            {
                return m_f2string;
            }
            set
            {
                if (m_f2string != value)
                {
                    m_f2string = value;
                    OnPropertyChanged("F2textBox");
                    KalOn = false;
                }
            }
        }
        public double F2
        {
            get
            {
                return TryParser(m_f2string);
            }
            set
            {
                m_f2string = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("F2textBox");
            }
        }

        /// <summary>
        /// Same pattern as F1textBox, except that KalOn is not touched. All the text boxes below
        /// work the same way.
        /// </summary>
        public string TopTextBox
        {
            get
            {
                return m_topString;
            }
            set
            {
                if (m_topString != value)
                {
                    m_topString = value;
                    OnPropertyChanged("TopTextBox");
                }
            }
        }
        /// <summary>
        /// Writing a double replaces the text-box string, so any text the user typed is lost. For
        /// example, "-0,50" comes back as "-0,5".
        /// </summary>
        public double Top
        {
            get
            {
                return TryParser(m_topString);
            }
            set
            {
                m_topString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("TopTextBox");
            }
        }

        public string BottomTextBox
        {
            get
            {
                return m_bottomString;
            }
            set
            {
                if (m_bottomString != value)
                {
                    m_bottomString = value;
                    OnPropertyChanged("BottomTextBox");
                }
            }
        }
        public double Bottom
        {
            get
            {
                return TryParser(m_bottomString);
            }
            set
            {
                m_bottomString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("BottomTextBox");
            }
        }

        public string D2textBox
        {
            get
            {
                return m_d2string;
            }
            set
            {
                if (m_d2string != value)
                {
                    m_d2string = value;
                    OnPropertyChanged("D2textBox");
                }
            }
        }
        public double D2
        {
            get
            {
                return TryParser(m_d2string);
            }
            set
            {
                m_d2string = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("D2textBox");
            }
        }

        public string VerkTextBox
        {
            get
            {
                return m_verkString;
            }
            set
            {
                if (m_verkString != value)
                {
                    m_verkString = value;
                    OnPropertyChanged("VerkTextBox");
                }
            }
        }
        public double Verk
        {
            get
            {
                return TryParser(m_verkString);
            }
            set
            {
                m_verkString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("VerkTextBox");
            }
        }

        public string DBmTextBox
        {
            get
            {
                return m_dBmString;
            }
            set
            {
                if (m_dBmString != value)
                {
                    m_dBmString = value;
                    OnPropertyChanged("DBmTextBox");
                }
            }
        }
        public double DBM
        {
            get
            {
                return TryParser(m_dBmString);
            }
            set
            {
                m_dBmString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("DBmTextBox");
            }
        }

        public string LimitHöheTextBox
        {
            get
            {
                return m_limitString;
            }
            set
            {
                if (m_limitString != value)
                {
                    m_limitString = value;
                    OnPropertyChanged("LimitHöheTextBox");
                }
            }
        }
        public double LimitHöhe
        {
            get
            {
                return TryParser(m_limitString);
            }
            set
            {
                m_limitString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("LimitHöheTextBox");
            }
        }

        public string MarkerPositionTextBox
        {
            get
            {
                return m_markerPositionString;
            }
            set
            {
                if (m_markerPositionString != value)
                {
                    m_markerPositionString = value;
                    OnPropertyChanged("MarkerPositionTextBox");
                }
            }
        }
        public double MarkerPosition
        {
            get
            {
                return TryParser(m_markerPositionString);
            }
            set
            {
                m_markerPositionString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("MarkerPositionTextBox");
            }
        }

        public string LimitStartTextBox
        {
            get
            {
                return m_limitStartString;
            }
            set
            {
                if (m_limitStartString != value)
                {
                    m_limitStartString = value;
                    OnPropertyChanged("LimitStartTextBox");
                }
            }
        }
        public double LimitStart
        {
            get
            {
                return TryParser(m_limitStartString);
            }
            set
            {
                m_limitStartString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("LimitStartTextBox");
            }
        }

        public string LimitStopTextBox
        {
            get
            {
                return m_LimitStopString;
            }
            set
            {
                if (m_LimitStopString != value)
                {
                    m_LimitStopString = value;
                    OnPropertyChanged("LimitStopTextBox");
                }
            }
        }
        public double LimitStop
        {
            get
            {
                return TryParser(m_LimitStopString);
            }
            set
            {
                m_LimitStopString = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("LimitStopTextBox");
            }
        }

        public string F1ClMittelungTextBox
        {
            get
            {
                return m_clMittelungF1String;
            }
            set
            {
                if (m_clMittelungF1String != value)
                {
                    m_clMittelungF1String = value;
                    OnPropertyChanged("F1ClMittelungTextBox");
                }
            }
        }
        public double CLMittelungF1
        {
            get
            {
                return TryParser(m_clMittelungF1String);
            }
            set
            {
                m_clMittelungF1String = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("F1ClMittelungTextBox");
            }
        }

        public string F2ClMittelungTextBox
        {
            get
            {
                return m_clMittelungF2String;
            }
            set
            {
                if (m_clMittelungF2String != value)
                {
                    m_clMittelungF2String = value;
                    OnPropertyChanged("F2ClMittelungTextBox");
                }
            }
        }
        public double CLMittelungF2
        {
            get
            {
                return TryParser(m_clMittelungF2String);
            }
            set
            {
                m_clMittelungF2String = value.ToString(new CultureInfo("de-DE"));
                OnPropertyChanged("F2ClMittelungTextBox");
            }
        }

        /// <summary>
        /// Text that cannot be parsed gives 0, because TryParse sets the out value to 0 on failure;
        /// "" or "abc" both read as 0. Under de-DE, "." is a group separator, so "1.234,5" reads
        /// 1234.5 and "2.5" reads 25.
        /// </summary>
        private double TryParser(string text)
        {
            Double.TryParse(text, NumberStyles.Number, new CultureInfo("de-DE"), out double value);
            return value;
        }
        #endregion

        /// <summary>
        /// With no subscribers, the null-conditional call makes this a no-op.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the private strings directly, so no parsing or formatting happens and no event is
        /// raised. The new object shares the same Enumsammlung and has no PropertyChanged
        /// subscribers.
        /// </summary>
        public Data Clone()
        {
            Data dataNew = new Data(m_enums)
            {
                SettingsEinlesen = this.SettingsEinlesen,
                m_f1string = this.m_f1string,
                m_bottomString = this.m_bottomString,
                m_d2string = this.m_d2string,
                m_dBmString = this.m_dBmString,
                m_f2string = this.m_f2string,
                m_limitString = this.m_limitString,
                m_markerPositionString = this.m_markerPositionString,
                m_topString = this.m_topString,
                m_verkString = this.m_verkString,
                m_limitStartString = this.m_limitStartString,
                m_LimitStopString = this.m_LimitStopString,
                m_clMittelungF1String = this.m_clMittelungF1String,
                m_clMittelungF2String = this.m_clMittelungF2String,
                m_enums = this.m_enums,
                KalOn = this.KalOn
            };
            // Messgerät is readonly, so its values are copied one by one through the setter
            // methods.
            dataNew.Messgerät.SetBandbreiteInHz(this.Messgerät.BandbreiteInHz);
            dataNew.Messgerät.SetBottom(this.Messgerät.Bottom);
            dataNew.Messgerät.SetF1(this.Messgerät.F1);
            dataNew.Messgerät.SetF2(this.Messgerät.F2);
            dataNew.Messgerät.SetGerätetyp(this.Messgerät.Gerätetyp);
            dataNew.Messgerät.SetMesspunkte(this.Messgerät.Messpunkte);
            dataNew.Messgerät.SetMesspunkteTransmission(this.Messgerät.MesspunkteTransmission);
            dataNew.Messgerät.SetOutputPower(this.Messgerät.OutputPower);
            dataNew.Messgerät.SetSeriennummer(this.Messgerät.SerienNummer);
            dataNew.Messgerät.SetTop(this.Messgerät.Top);
            dataNew.Messgerät.SetRBWBandbreiteTransmission(this.Messgerät.RBWBandbreiteTransmission);
            dataNew.Messgerät.SetAnzahlMessgeräte(this.Messgerät.AnzahlMessgeräte);
            return dataNew;
        }

        /// <summary>
        /// Every value goes through the double setters, so the target raises PropertyChanged for
        /// each text box and stores normalised text. For example, a source "abc" arrives as "0".
        /// </summary>
        public void Kopieren(Data ziel)
        {
            ziel.SettingsEinlesen = true;
            ziel.F1 = this.F1;
            ziel.Bottom = this.Bottom;
            ziel.D2 = this.D2;
            ziel.DBM = this.DBM;
            ziel.F2 = this.F2;
            ziel.LimitHöhe = this.LimitHöhe;
            ziel.MarkerPosition = this.MarkerPosition;
            ziel.Top = this.Top;
            ziel.Verk = this.Verk;
            ziel.LimitStart = this.LimitStart;
            ziel.LimitStop = this.LimitStop;
            ziel.CLMittelungF1 = this.CLMittelungF1;
            ziel.CLMittelungF2 = this.CLMittelungF2;
            // Assigns the same Enumsammlung instance, so changes to the mode affect both objects.
            ziel.Enums = m_enums;
            ziel.ClMittelungF1alt = this.ClMittelungF1alt;
            ziel.ClMittelungF2alt = this.ClMittelungF2alt;
            ziel.F1alt = this.F1alt;
            ziel.F2alt = this.F2alt;
            ziel.KalOn = this.KalOn;

            ziel.Messgerät.SetBandbreiteInHz(this.Messgerät.BandbreiteInHz);
            ziel.Messgerät.SetBottom(this.Messgerät.Bottom);
            ziel.Messgerät.SetF1(this.Messgerät.F1);
            ziel.Messgerät.SetF2(this.Messgerät.F2);
            ziel.Messgerät.SetGerätetyp(this.Messgerät.Gerätetyp);
            ziel.Messgerät.SetMesspunkte(this.Messgerät.Messpunkte);
            ziel.Messgerät.SetMesspunkteTransmission(this.Messgerät.MesspunkteTransmission);
            ziel.Messgerät.SetOutputPower(this.Messgerät.OutputPower);
            ziel.Messgerät.SetSeriennummer(this.Messgerät.SerienNummer);
            ziel.Messgerät.SetTop(this.Messgerät.Top);
            ziel.Messgerät.SetRBWBandbreiteTransmission(this.Messgerät.RBWBandbreiteTransmission);
            ziel.Messgerät.SetAnzahlMessgeräte(this.Messgerät.AnzahlMessgeräte);
            ziel.SettingsEinlesen = false;
        }
    }
}
