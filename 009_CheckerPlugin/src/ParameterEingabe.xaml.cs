/*
 * Dialog that lets the user set checker parameters before an evaluation. On construction it
 * analyses the traces, shows only the band check boxes for bands that some trace covers, and shows
 * the multi-RTL group only when the customer data enables it. On OK it validates the RTL limit
 * text, then fills a CheckerParameter object with the limit, the options, the remarks and the
 * chosen bands' middle frequencies. It attaches that object to the customer data and closes;
 * closing any other way assigns no parameter object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls;

namespace Checker_Plugin
{
    public partial class ParameterEingabe : CalvitroWindow
    {
        /// <summary>
        /// The customer data passed in is modified in place: the constructor may switch off
        /// RtlMultiBereiche, and OK replaces CheckerParameterDaten.
        /// </summary>
        private Kundendaten m_kundendaten;
        /// <summary>
        /// Created together with the window, so each dialog instance fills its own parameter
        /// object, which okButton_Click hands to the customer data.
        /// </summary>
        private CheckerParameter m_expertDaten = new CheckerParameter();
        private CheckBoxSammlung m_checkBoxen;

        public ParameterEingabe(Kundendaten kundendaten, IList<Trace> traces)
        {
            InitializeComponent();
            // The limit field starts at "0", which okButton_Click keeps as 0, and setting limits
            // and markers is on by default.
            rtlLimitZahleneingabe.Text = "0";
            this.checkBoxLimitsUndMarkerSetzen.IsChecked = true;
            m_kundendaten = kundendaten;

            // The analysis must run before both configuration calls, because they read
            // m_checkBoxen and the RtlMultiBereiche flag that the first of them may reset.
            m_checkBoxen = MessungenAnalysieren.Analyse(traces, kundendaten);
            CheckBoxenKonfigurieren();
            // Runs after CheckBoxenKonfigurieren, so if that method cleared RtlMultiBereiche the
            // group box stays hidden; otherwise this flag alone decides the group box's
            // visibility.
            FrequenzenAusblenden();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Checked and Unchecked share one handler, which copies the current state to every
            // visible band box; hidden boxes are left unchecked.
            checkBoxAlleAuswählen.Checked += CheckBoxAlleAuswählen_Checked;
            checkBoxAlleAuswählen.Unchecked += CheckBoxAlleAuswählen_Checked;
        }

        private void CheckBoxAlleAuswählen_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecking 'select all' clears every band box, whether it is visible or not.
            bool check = checkBoxAlleAuswählen.IsChecked.Value;
            checkBox450MHz.IsChecked = check && checkBox450MHz.Visibility == Visibility.Visible;
            checkBox700MHz.IsChecked = check && checkBox700MHz.Visibility == Visibility.Visible;
            checkBox800MHz.IsChecked = check && checkBox800MHz.Visibility == Visibility.Visible;
            checkBox900MHz.IsChecked = check && checkBox900MHz.Visibility == Visibility.Visible;
            checkBox1500MHz.IsChecked = check && checkBox1500MHz.Visibility == Visibility.Visible;
            checkBox1800MHz.IsChecked = check && checkBox1800MHz.Visibility == Visibility.Visible;
            checkBox2100MHz.IsChecked = check && checkBox2100MHz.Visibility == Visibility.Visible;
            checkBox2600MHz.IsChecked = check && checkBox2600MHz.Visibility == Visibility.Visible;
            checkBox3600MHz.IsChecked = check && checkBox3600MHz.Visibility == Visibility.Visible;
            checkBox3800MHz.IsChecked = check && checkBox3800MHz.Visibility == Visibility.Visible;
        }

        private void CheckBoxenKonfigurieren()
        {
            // When the traces contain none of the six measurement kinds, the multi-RTL group is
            // hidden and multi-range RTL is switched off in the customer data itself.
            if (m_checkBoxen.GetRTLvorhanden() == false &&
                m_checkBoxen.GetDTFvorhanden() == false &&
                m_checkBoxen.GetCLvorhanden() == false &&
                m_checkBoxen.GetVSWRvorhanden() == false &&
                m_checkBoxen.GetPIMvorhanden() == false &&
                m_checkBoxen.GetTransVorhanden() == false)
            {
                rtlBox.Visibility = Visibility.Hidden;
                m_kundendaten.RTLdaten.RtlMultiBereiche = false;
            }

            // Each band box is shown only when MessungenAnalysieren found a trace spanning that
            // band's middle frequency.
            Visible(checkBox450MHz, m_checkBoxen.Get450MHzVorhanden());
            Visible(checkBox700MHz, m_checkBoxen.Get700MHzVorhanden());
            Visible(checkBox800MHz, m_checkBoxen.Get800MHzVorhanden());
            Visible(checkBox900MHz, m_checkBoxen.Get900MHzVorhanden());
            Visible(checkBox1500MHz, m_checkBoxen.Get1500MHzVorhanden());
            Visible(checkBox1800MHz, m_checkBoxen.Get1800MHzVorhanden());
            Visible(checkBox2100MHz, m_checkBoxen.Get2100MHzVorhanden());
            Visible(checkBox2600MHz, m_checkBoxen.Get2600MHzVorhanden());
            Visible(checkBox3600MHz, m_checkBoxen.Get3600MHzVorhanden());
            Visible(checkBox3800MHz, m_checkBoxen.Get3800MHzVorhanden());
        }

        private void Visible(CheckBox box, bool isVisible)
        {
            // Hidden, rather than Collapsed, keeps the box's space in the layout, so the remaining
            // boxes do not move.
            if (isVisible)
            {
                box.Visibility = Visibility.Visible;
            }
            else
            {
                box.Visibility = Visibility.Hidden;
            }
        }

        private void FrequenzenAusblenden()
        {
            if (m_kundendaten.RTLdaten.RtlMultiBereiche == true)
            {
                rtlBox.Visibility = Visibility.Visible;
            }
            else
            {
                rtlBox.Visibility = Visibility.Hidden;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Double.TryParse uses the current culture; on empty or non-numeric text the dialog
            // stays open.
            double limit;
            if (!Double.TryParse(rtlLimitZahleneingabe.Text, out limit)) return;
            // Set before the fields are filled. The parameter object is the same reference that
            // the next line assigns to the customer data, so the writes that follow still reach
            // it.
            DialogResult = true;
            m_kundendaten.CheckerParameterDaten = m_expertDaten;
            m_expertDaten.NeuesRTLlimitFürAlle = limit;
            m_expertDaten.LimitsUndMarkerSetzen = checkBoxLimitsUndMarkerSetzen.IsChecked.Value;
            m_expertDaten.BemerkungDTF = DTFTextBox.Text;
            m_expertDaten.BemerkungRTL = RTLTextBox.Text;
            m_expertDaten.BemerkungCL = CLTextBox.Text;
            m_expertDaten.BemerkungTransmission = TMTextBox.Text;
            m_expertDaten.BemerkungPIM = PIMTextBox.Text;
            // Stores the limit as a non-positive value: an entry of 3 becomes -3, while 0 and -3
            // are kept as they are.
            if (m_expertDaten.NeuesRTLlimitFürAlle > 0) m_expertDaten.NeuesRTLlimitFürAlle = 0 - m_expertDaten.NeuesRTLlimitFürAlle;
            // Bands are added in ascending order from 450 to 3800, using the RTL middle values.
            // The next block repeats the same checks for the CL middle values, so both lists
            // receive the bands in the same order.
            if (checkBox450MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit450MHz);
            if (checkBox700MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit700MHz);
            if (checkBox800MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit800MHz);
            if (checkBox900MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit900MHz);
            if (checkBox1500MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit1500MHz);
            if (checkBox1800MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit1800MHz);
            if (checkBox2100MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit2100MHz);
            if (checkBox2600MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit2600MHz);
            if (checkBox3600MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit3600MHz);
            if (checkBox3800MHz.IsChecked.Value) m_expertDaten.MultiRTLLimitMittenFrequenzListe.Add(m_kundendaten.RTLdaten.RtlMultiMitteLimit3800MHz);
            if (checkBox450MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich450MHz);
            if (checkBox700MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich700MHz);
            if (checkBox800MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich800MHz);
            if (checkBox900MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich900MHz);
            if (checkBox1500MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich1500MHz);
            if (checkBox1800MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich1800MHz);
            if (checkBox2100MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich2100MHz);
            if (checkBox2600MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich2600MHz);
            if (checkBox3600MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich3600MHz);
            if (checkBox3800MHz.IsChecked.Value) m_expertDaten.MultiCLLimitMittenFrequenzListe.Add(m_kundendaten.CLdaten.CLmitteBereich3800MHz);
            // Because DialogResult is already true when the dialog closes here, the caller can
            // tell OK apart from other ways of closing the window.
            Close();
        }
    }
}
