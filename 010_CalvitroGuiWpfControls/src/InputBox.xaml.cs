using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
  /// <summary>
  /// Interaction logic for InputBox.xaml
  /// </summary>
  public partial class InputBox : Window
  {
    /// <summary>
    /// Uses the translated "Eingabe" as the window title.
    /// </summary>
    public static InputBoxResult Show(string caption)
    {
      return InputBox.Show(caption, GlobalTranslatorService.Translate("Eingabe"));
    }

    /// <summary>
    /// Single-line mode shrinks the text box to 1.5 times the font size; Enter still adds a new
    /// line since AcceptsReturn is set in XAML.
    /// </summary>
    public static InputBoxResult Show(string caption, string title, string defaultValue = "", bool multilineText = true)
    {
      InputBox ib = new InputBox();
      ib.Title = title;
      ib.lbl_Message.Content = caption;
      ib.txt_input.Text = defaultValue;
      if (!multilineText)
        ib.txt_input.Height = ib.FontSize * 1.5;
      // The text is read after the dialog closes, so it is returned even on cancel; check
      // DialogResult first.
      return new InputBoxResult() { DialogResult = ib.ShowDialog(), InputText = ib.txt_input.Text };
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InputBox"/> class.
    /// </summary>
    public InputBox()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Handles the Click event of the btn_cancel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btn_cancel_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes the modal window and is what ShowDialog returns.
      this.DialogResult = false;
    }

    /// <summary>
    /// Handles the Click event of the btn_OK control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btn_OK_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
    }

    public class InputBoxResult
    {
      public bool? DialogResult;
      public string InputText;
    }
  }
}
