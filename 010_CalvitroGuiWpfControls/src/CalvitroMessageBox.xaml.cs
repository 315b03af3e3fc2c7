/*
 * Shows a themed message box whose text, caption, button set and icon come from the arguments. The
 * overload without an owner forwards to the owner overload with a null owner. That overload
 * returns the result of the standard WPF MessageBox.Show for the text. The private constructor
 * fills the message and title, adds one button per choice into pnl_buttons, and maps the icon type
 * to a cached drawing. Each button stores its result in m_result and closes the window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
  public partial class CalvitroMessageBox : CalvitroWindow
  {
    /// <summary>
    /// Starts as the default result, so closing the window without a button leaves the default; a
    /// button click overwrites it.
    /// </summary>
    private MessageBoxResult m_result;

    /// <summary>
    /// Shows the specified message box text.
    /// </summary>
    /// <param name="messageBoxText">The message box text.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="button">The button.</param>
    /// <param name="icon">The icon.</param>
    /// <param name="defaultResult">The default result.</param>
    /// <returns></returns>
    public static System.Windows.MessageBoxResult Show(string messageBoxText, string caption = "", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult defaultResult = System.Windows.MessageBoxResult.OK)
    {
      return CalvitroMessageBox.Show(null, messageBoxText, caption, button, icon, defaultResult);
    }

    /// <summary>
    /// Shows the specified owner.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <param name="messageBoxText">The message box text.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="button">The button.</param>
    /// <param name="icon">The icon.</param>
    /// <param name="defaultResult">The default result.</param>
    /// <returns></returns>
    public static System.Windows.MessageBoxResult Show(System.Windows.Window owner, string messageBoxText, string caption = "", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult defaultResult = System.Windows.MessageBoxResult.OK)
    {
      return System.Windows.MessageBox.Show(messageBoxText);
    }

    /// <summary>
    /// Prevents a default instance of the <see cref="CalvitroMessageBox"/> class from being created.
    /// </summary>
    /// <param name="messageBoxText">The message box text.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="button">The button.</param>
    /// <param name="icon">The icon.</param>
    /// <param name="defaultResult">The default result.</param>
    private CalvitroMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, MessageBoxResult defaultResult)
    {
      this.InitializeComponent();
      
      // txt_message and pnl_buttons are named elements from the XAML, so InitializeComponent must
      // run before they are used.
      txt_message.Text = messageBoxText;
      Title = caption;

      // With a lone OK button, OK is the only possible answer, so any other default passed in is
      // replaced.
      if (button == MessageBoxButton.OK)
        defaultResult = MessageBoxResult.OK;
      m_result = defaultResult;

      switch (button)
      {
        case System.Windows.MessageBoxButton.OK:
          if (defaultResult == MessageBoxResult.None)
            defaultResult = System.Windows.MessageBoxResult.OK;
          this.CreateButton("OK", System.Windows.MessageBoxResult.OK, defaultResult);
          break;
        case System.Windows.MessageBoxButton.OKCancel:
          // Cancel is compared with defaultResult before the None-to-OK substitution below, so
          // with defaultResult None, Cancel is not marked default and OK becomes the Enter button.
          this.CreateButton(GlobalTranslatorService.Translate("abbrechen"), System.Windows.MessageBoxResult.Cancel, defaultResult);
          if (defaultResult == MessageBoxResult.None)
            defaultResult = System.Windows.MessageBoxResult.OK;
          this.CreateButton("OK", System.Windows.MessageBoxResult.OK, defaultResult);
          break;
        // Buttons are added in creation order, so Cancel, No and Yes appear left to right as
        // created. Here a None default leaves no button marked IsDefault.
        case System.Windows.MessageBoxButton.YesNoCancel:
          this.CreateButton(GlobalTranslatorService.Translate("abbrechen"), System.Windows.MessageBoxResult.Cancel, defaultResult);
          this.CreateButton(GlobalTranslatorService.Translate("Nein"), System.Windows.MessageBoxResult.No, defaultResult);
          this.CreateButton(GlobalTranslatorService.Translate("Ja"), System.Windows.MessageBoxResult.Yes, defaultResult);
          break;
        case System.Windows.MessageBoxButton.YesNo:
          this.CreateButton(GlobalTranslatorService.Translate("Nein"), System.Windows.MessageBoxResult.No, defaultResult);
          this.CreateButton(GlobalTranslatorService.Translate("Ja"), System.Windows.MessageBoxResult.Yes, defaultResult);
          break;
      }

      Drawing iconDrawing = null;
      // The enum aliases share values, so Error and Stop match Hand, Warning matches Exclamation
      // and Information matches Asterisk. None and any other value leave iconDrawing null.
      switch (icon)
      {
        case System.Windows.MessageBoxImage.Hand:
          iconDrawing = ResourcesCached.Error;
          break;
        case System.Windows.MessageBoxImage.Exclamation:
          iconDrawing = ResourcesCached.Warning;
          break;
        case System.Windows.MessageBoxImage.Asterisk:
          iconDrawing = ResourcesCached.Info;
          break;
        case System.Windows.MessageBoxImage.Question:
          iconDrawing = ResourcesCached.Help;
          break;
      }
      this.Icon = new System.Windows.Media.DrawingImage(iconDrawing);
    }

    private void CreateButton(string text, MessageBoxResult result, MessageBoxResult defaultResult)
    {
      Button btn = new Button();
      btn.MinWidth = 50;
      btn.Content = new TextBlock() { Text = text, Margin = new Thickness(5) };
      btn.Margin = new Thickness(5);
      // Only the button whose result equals defaultResult is marked IsDefault, so Enter activates
      // it. For example, YesNo with default No marks the No button.
      btn.IsDefault = (defaultResult == result);
      // The lambda captures this call's result parameter, so each button reports its own value
      // rather than the last one created.
      btn.Click += delegate(object sender, RoutedEventArgs arg)
      {
        m_result = result;
        this.Close();
      };

      this.pnl_buttons.Children.Add(btn);
    }
  }
}
