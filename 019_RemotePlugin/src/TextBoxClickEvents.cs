/*
 * Routes thirteen input boxes of the main window through one mouse handler and blocks their
 * keyboard input, so their values change only through the ZehnerTastaturAufruf calls. The handler
 * picks a call by the clicked box's Name and passes the shared Data and window. After the call,
 * limit and marker boxes copy Data into the active MarkerLimit slot, and the f1, f2, top, bott,
 * d2, verk and dbm boxes push Data with MessDatenSetzen_Async. Every click then clears focus,
 * sends parameters and F1/F2 through BackgroundService and redraws AnzeigePanel. ClickEventsInit
 * must run after the window's controls exist.
 */
using Calvitro.Gamma;
using System.Windows;

namespace Remote_Plugin
{
    /// <summary>
    /// Data and MarkerLimit are changed in place by the handlers, so other holders of the same
    /// instances see the new values.
    /// </summary>
    class TextBoxClickEvents
    {
        public TextBoxClickEvents(Data data, MarkerLimit markerLimit, ThemeDark systemFarben, Window window, MessgeräteTyp.BenutztesGerät messgeräteTypEnum, BackgroundService backgroundService)
        {
            m_data = data;
            m_systemFarben = systemFarben;
            m_window = window;
            m_markerLimit = markerLimit;
            m_backgroundService = backgroundService;
            m_messgeräteTypEnum = messgeräteTypEnum;
        }
        private Data m_data;
        private ThemeDark m_systemFarben;
        private Window m_window;
        private MarkerLimit m_markerLimit;
        private BackgroundService m_backgroundService;
        private MessgeräteTyp.BenutztesGerät m_messgeräteTypEnum;
        /// <summary>
        /// Replaces the theme handed to later ZehnerTastaturAufruf calls, so boxes clicked after a
        /// theme switch use the new value without rewiring events.
        /// </summary>
        public ThemeDark FarbeÄndern { set => m_systemFarben = value; }
        /// <summary>
        /// Each box gets the same two handlers; since += adds another subscription, a second call
        /// would run every handler twice per press.
        /// </summary>
        public void ClickEventsInit()
        {
            m_window.clMittelungF1textBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.clMittelungF1textBox.PreviewKeyDown += Handled_KeyDown;

            m_window.clMittelungF2textBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.clMittelungF2textBox.PreviewKeyDown += Handled_KeyDown;

            m_window.f1TextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.f1TextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.f2TextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.f2TextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.topTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.topTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.bottTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.bottTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.d2TextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.d2TextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.verkTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.verkTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.dbmTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.dbmTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.markerPosTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.markerPosTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.limitHöheTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.limitHöheTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.limitStartTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.limitStartTextBox.PreviewKeyDown += Handled_KeyDown;

            m_window.limitStopTextBox.PreviewMouseDown += TextBox_PreviewMouseDown;
            m_window.limitStopTextBox.PreviewKeyDown += Handled_KeyDown;
        }

        /// <summary>
        /// Marking every preview key event handled keeps typed characters, Backspace and Delete
        /// from reaching the box, so the mouse path is the only way to edit these fields.
        /// </summary>
        private void Handled_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void TextBox_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // Matching is by the XAML Name string; a renamed control falls through every case yet
            // still runs the common steps after the switch.
            switch ((sender as System.Windows.Controls.TextBox).Name)
            {
                case "limitStopTextBox":        //Limit StopWert
                    ZehnerTastaturAufruf.LimitStopTextBox(m_data, m_window, m_systemFarben);
                    LimitParameterSetzen();
                    break;
                case "limitStartTextBox":   //Limit StartWert
                    ZehnerTastaturAufruf.LimitStartTextBox(m_data, m_window, m_systemFarben);
                    LimitParameterSetzen();
                    break;
                case "limitHöheTextBox":    //Limit höhe
                    ZehnerTastaturAufruf.LimitHöheTextBox(m_data, m_window, m_systemFarben);
                    LimitParameterSetzen();
                    break;
                case "markerPosTextBox":        //manuelle Markersetzung
                    ZehnerTastaturAufruf.MarkerPositionTextBox(m_data, m_window, m_markerLimit, m_systemFarben);
                    MarkerPosManuellSetzen();
                    break;
                case "dbmTextBox":
                    ZehnerTastaturAufruf.DbmTextBox(m_data, m_window, m_systemFarben);
                    // Runs after the ZehnerTastaturAufruf call has returned, so it sends Data as
                    // that call left it; the cases down to f1TextBox keep this order.
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                case "verkTextBox":
                    ZehnerTastaturAufruf.VerkTextBox(m_data, m_window, m_systemFarben);
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                case "d2TextBox":
                    ZehnerTastaturAufruf.D2TextBox(m_data, m_window, m_systemFarben);
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                case "bottTextBox":
                    ZehnerTastaturAufruf.BottomTextBox(m_data, m_window, m_systemFarben);
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                case "topTextBox":
                    ZehnerTastaturAufruf.TopTextBox(m_data, m_window, m_systemFarben);
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                case "f2TextBox":
                    ZehnerTastaturAufruf.F2TextBox(m_data, m_window, m_systemFarben, m_messgeräteTypEnum);
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                case "f1TextBox":
                    ZehnerTastaturAufruf.F1TextBox(m_data, m_window, m_systemFarben, m_messgeräteTypEnum);
                    m_backgroundService.MessDatenSetzen_Async(m_data);
                    break;
                // The two clMittelung boxes skip MessDatenSetzen_Async; here their values reach
                // the service only through SetParameterAsync and SetF1F2 below.
                case "clMittelungF2textBox":
                    ZehnerTastaturAufruf.CLMittelungF2TextBox(m_data, m_window, m_systemFarben);
                    break;
                case "clMittelungF1textBox":
                    ZehnerTastaturAufruf.CLMittelungF1TextBox(m_data, m_window, m_systemFarben);
                    break;
            }
            // This step and everything after the switch run for every click, whether a name
            // matched or not.
            System.Windows.Input.Keyboard.ClearFocus();
            // Handled stops the press from reaching the TextBox itself, so it doesn't take focus
            // or place a caret.
            e.Handled = true;
            // Both calls get the full Data after any case's changes, so a limit or marker click
            // still sends the current parameters and F1/F2.
            m_backgroundService.SetParameterAsync(m_data);
            m_backgroundService.SetF1F2(m_data);
            m_window.AnzeigePanel.InvalidateVisual();
        }


        /// <summary>
        /// Copies height, start and stop from Data into the arrays at index AktivesLimit, so only
        /// the selected limit changes; AktivesLimit must be a valid index for all three arrays,
        /// e.g. 2 writes the third entries.
        /// </summary>
        private void LimitParameterSetzen()
        {
            int i = m_markerLimit.LimitDaten.AktivesLimit;
            m_markerLimit.LimitDaten.LimitHöhe[i] = m_data.LimitHöhe;
            m_markerLimit.LimitDaten.LimitStart[i] = m_data.LimitStart;
            m_markerLimit.LimitDaten.LimitStop[i] = m_data.LimitStop;
        }
        /// <summary>
        /// Turns the number in markerPosTextBox into a point index over Messgerät.Messpunkte points
        /// and stores it in the active marker's slot.
        /// </summary>
        private void MarkerPosManuellSetzen()
        {
            int i = m_markerLimit.MarkerDaten.AktiverMarker;
            int posPoint = 0;
            double entfKap;
            double markerWert;
            // On unparsable text the method returns before writing, so the active marker keeps its
            // old point.
            if (!double.TryParse(m_window.markerPosTextBox.Text, out markerWert))
                return;
            // The mode picks the span the number is mapped across: 0 to a time value in Time, 0 to
            // D2 in Dist, and F1 to F2 in every other mode.
            switch (m_data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.Time:
                    // D2 divided by Verk times the speed of light, scaled by 1e9; with D2 = 30 and
                    // Verk = 0.5 that is 30 / 1.49896229E8 ≈ 2.0014E-7, times 1e9 ≈ 200.14.
                    entfKap = m_data.D2 / (m_data.Verk * 2.99792458E8) * 1000000000;
                    // double.Parse uses the current culture; an empty or non-numeric field, e.g.
                    // when the keypad was closed without input, is rejected before the switch.
                    posPoint = RemoteUmrechner.WertNachPoint(0, entfKap, double.Parse(m_window.markerPosTextBox.Text), (int)m_data.Messgerät.Messpunkte);
                    break;
                case MessmodusEnums.Modus.Dist:
                    posPoint = RemoteUmrechner.WertNachPoint(0, m_data.D2, double.Parse(m_window.markerPosTextBox.Text), (int)m_data.Messgerät.Messpunkte);
                    break;
                default:
                    posPoint = RemoteUmrechner.WertNachPoint(m_data.F1, m_data.F2, double.Parse(m_window.markerPosTextBox.Text), (int)m_data.Messgerät.Messpunkte);
                    break;
            }
            // MarkerPointPosition receives the point index from WertNachPoint, not the typed
            // number.
            m_markerLimit.MarkerDaten.MarkerPointPosition[i] = posPoint;
        }
    }
}
