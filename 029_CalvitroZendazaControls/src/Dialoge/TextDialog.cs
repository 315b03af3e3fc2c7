/*
 * Builds a modal Windows Forms window with a wrapping text label and either one OK button or a
 * yes/no pair, sizes it from the label's preferred size and the font height, colours it from the
 * palette when one is given, and turns the closing button's DialogResult into true, false or null.
 * Zeigen creates the form and font in using blocks, so both are disposed once ShowDialog returns.
 * Knopf only makes the flat buttons, whose DialogResult closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Calvitro.Gamma;

namespace ZendazaControls
{
    /// <summary>
    /// The modal window behind the message and yes/no dialogs, in Windows Forms so that code
    /// without WPF can show it.
    /// </summary>
    internal static class TextDialog
    {
        /// <summary>
        /// Margin in pixels, used above and left of the text, between text and buttons, and right
        /// of and below the buttons.
        /// </summary>
        private const int Rand = 20;

        /// <summary>
        /// True for OK or Ja, false for Nein, null when the window is closed otherwise.
        /// </summary>
        internal static bool? Zeigen(string text, int schriftGröße, ThemeDark farben, bool jaNein)
        {
            // Math.Max(1, …) keeps the size positive because the Font constructor rejects sizes of
            // zero or less.
            using (Form form = new Form())
            using (Font schrift = new Font(SystemFonts.MessageBoxFont.FontFamily, Math.Max(1, schriftGröße), GraphicsUnit.Pixel))
            {
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.Font = schrift;

                Label label = new Label()
                {
                    Text = text,
                    AutoSize = true,
                    MaximumSize = new Size(700, 0),
                    Location = new Point(Rand, Rand),
                };
                form.Controls.Add(label);

                // The positive choice comes first, so it is both the left button and the
                // AcceptButton.
                Button[] knöpfe = jaNein
                    ? new[] { Knopf(Calvitro.GlobalTranslatorService.Translate("Ja", "", "de"), DialogResult.Yes), Knopf(Calvitro.GlobalTranslatorService.Translate("Nein", "", "de"), DialogResult.No) }
                    : new[] { Knopf("OK", DialogResult.OK) };
                // Enter presses the first button: OK, or Ja in the yes/no layout.
                form.AcceptButton = knöpfe[0];

                // Example with a font height of 20 and two buttons: knopfHöhe 34, knopfBreite
                // max(90, 80) = 90, knöpfeBreite 2 * 100 - 10 = 190; with a text width of 300 the
                // width is 340 and the first button starts at x = 340 - 20 - 190 = 130, so the
                // buttons are right-aligned.
                Size textGröße = label.GetPreferredSize(new Size(700, 0));
                int knopfHöhe = schrift.Height + 14;
                int knopfBreite = Math.Max(90, schrift.Height * 4);
                int knöpfeBreite = knöpfe.Length * (knopfBreite + 10) - 10;
                int breite = Math.Max(textGröße.Width, knöpfeBreite) + 2 * Rand;
                int y = Rand + textGröße.Height + Rand;
                int x = breite - Rand - knöpfeBreite;
                foreach (Button knopf in knöpfe)
                {
                    knopf.Bounds = new Rectangle(x, y, knopfBreite, knopfHöhe);
                    form.Controls.Add(knopf);
                    x += knopfBreite + 10;
                }
                // The client height runs from the button row's top down to the buttons plus one
                // more margin.
                form.ClientSize = new Size(breite, y + knopfHöhe + Rand);

                // Without a palette the system's default colours stay.
                if (farben != null)
                {
                    form.BackColor = farben.FensterHintergrundFarbe;
                    form.ForeColor = farben.SchriftFarbe;
                    foreach (Button knopf in knöpfe)
                    {
                        knopf.BackColor = farben.ButtonHintergrundFarbe;
                        knopf.ForeColor = farben.SchriftFarbe;
                    }
                }

                // Closing by the title bar's close box gives Cancel, which reaches the final
                // return null.
                DialogResult ergebnis = form.ShowDialog();
                if (ergebnis == DialogResult.OK || ergebnis == DialogResult.Yes)
                {
                    return true;
                }
                if (ergebnis == DialogResult.No)
                {
                    return false;
                }
                return null;
            }
        }

        /// <summary>
        /// The button's DialogResult makes a click close the modal form with that result.
        /// </summary>
        private static Button Knopf(string text, DialogResult ergebnis)
        {
            return new Button() { Text = text, DialogResult = ergebnis, FlatStyle = FlatStyle.Flat };
        }
    }
}
