/*
 * Shows a fixed-size window with one text box that can be filled from the on-screen keyboard. The
 * caller reads Text after the window closes, and Return closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gamma;
using ZendazaControls;


namespace Remote_Plugin
{
    public partial class TextEingabe : CalvitroWindow
    {
        /// <summary>
        /// Replaced by the constructor argument. The default instance only covers the time before
        /// that assignment.
        /// </summary>
        ThemeDark m_systemFarben = new ThemeDark();

        public TextEingabe(ThemeDark systemFarben)
        {
            InitializeComponent();
            ResizeMode = ResizeMode.NoResize;
            textBox1.KeyDown += TextBox_KeyDown;
            textBox1.Init(tastatur);

            m_systemFarben = systemFarben;

            ResizeMode = ResizeMode.NoResize;
            ContentRendered += TextEingabe_ContentRendered;

        }

        private void TextEingabe_ContentRendered(object sender, EventArgs e)
        {
            FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
        }

        public string Text { get => textBox1.Text; set { textBox1.Text = value; textBox1.Text = textBox1.Text; } }


        /// <summary>
        /// Closes the window without recording a result, so the caller cannot tell Return apart
        /// from another way of closing.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Close();
            }
        }
    }
}
