/*
 * Prompts for an operator name in a centered window. Pressing Return in the text box or clicking
 * the button closes it, and the caller then reads the typed text through OperatorName.
 */
using Calvitro.Gui.Wpf.Controls;
using System.Windows;
using System.Windows.Input;

namespace Calvitro.Gamma
{
    public partial class Operator : CalvitroWindow
    {
        public Operator()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            textBox.Text = string.Empty;
            textBox.Focus();
            // Return closes the window without checking the text, so OperatorName can come back
            // empty.
            textBox.KeyDown += TextBox_KeyDown;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string OperatorName
        {
            get
            {
                return textBox.Text.ToString();
            }
        }
    }
}
