/*
 * Shows a modal dialog, owned by the application's main window, with exception details built by
 * ErrorHelper. The details include the name and version of the assembly that contains this class.
 * The title defaults to a translated prefix plus the exception message; the caption overload
 * replaces it after construction. The buttons end the process, copy the text to the clipboard, or
 * close the dialog.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
  /// <summary>
  /// Interaktionslogik für ErrorMessageBox.xaml
  /// </summary>
  public partial class ErrorMessageBox : CalvitroWindow
  {
    #region constructor

    private ErrorMessageBox(Exception exc)
    {
      InitializeComponent();
      this.Owner = Application.Current.MainWindow;
      this.Icon = new DrawingImage(ResourcesCached.Error);
      this.Title = GlobalTranslatorService.Translate("Fehler") + ": " + exc.Message;

      // GetExecutingAssembly returns the assembly containing this code, so the name and version
      // describe this controls library and not the calling application.
      var Assembly = System.Reflection.Assembly.GetExecutingAssembly();
      System.Reflection.AssemblyName assemblyName = Assembly.GetName();

      this.txt_message.Text = ErrorHelper.CreateErrorText(exc, assemblyName.Name, assemblyName.Version.ToString(), true);
    }
    #endregion //constructor

    /// <summary>
    /// Shows the specified exc.
    /// </summary>
    /// <param name="exc">The exc.</param>
    public static void Show(Exception exc)
    {
      new ErrorMessageBox(exc).ShowDialog();
    }

    /// <summary>
    /// Shows the specified exc.
    /// </summary>
    /// <param name="exc">The exc.</param>
    /// <param name="caption">The caption.</param>
    public static void Show(Exception exc, string caption)
    {
      ErrorMessageBox mb = new ErrorMessageBox(exc);
      // Setting Title after construction overrides the title built from exc.Message.
      mb.Title = caption;
      mb.ShowDialog();
    }

    #region button events

    private void Button_Exit_Click(object sender, RoutedEventArgs e)
    {
      // Ends the whole process at once with exit code 0; no other windows get a chance to close.
      Environment.Exit(0);
    }

    private void Button_CopyMessage_Click(object sender, RoutedEventArgs e)
    {
      Clipboard.SetText(this.txt_message.Text);
    }

    private void Button_Continue_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
    #endregion //button events
  }
}
