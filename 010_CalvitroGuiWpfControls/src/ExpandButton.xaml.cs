/*
 * Provides a ToggleButton whose appearance is defined in ExpandButton.xaml.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calvitro.Gui.Wpf.Controls
{
  /// <summary>
  /// Interaktionslogik für ExpandButton.xaml
  /// </summary>
  public partial class ExpandButton : ToggleButton
  {
    public ExpandButton()
    {
      InitializeComponent();
    }
  }
}
