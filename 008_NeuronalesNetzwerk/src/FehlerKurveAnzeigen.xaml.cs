/*
 * Shows a curve of error values in a window. The constructor hands the list to zeichenPanel, and
 * each size change calls Refresh so the curve is drawn again at the new size. KI.Lernen opens it
 * with the training error sums.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NeuronalesNetzwerk
{
    /// <summary>
    /// Interaktionslogik für FehlerKurveAnzeigen.xaml
    /// </summary>
    public partial class FehlerKurveAnzeigen : CalvitroWindow
    {
        List<double> m_fehlerkurve = new List<double>();

        public FehlerKurveAnzeigen(List<double> fehlerkurve)
        {
            InitializeComponent();

            m_fehlerkurve = fehlerkurve;
            zeichenPanel.FehlerkurveZeichnen = m_fehlerkurve;

            this.SizeChanged += FehlerKurveAnzeigen_SizeChanged;
        }

        private void FehlerKurveAnzeigen_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            zeichenPanel.Refresh();
        }
    }
}
