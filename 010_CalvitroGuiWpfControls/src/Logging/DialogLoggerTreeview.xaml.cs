/*
 * Shows a logger's entries in a tree view window and raises an event carrying the tag of whichever
 * node the user selects.
 */
using Calvitro.Logging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls.Logging
{
  public partial class DialogLoggerTreeview : CalvitroWindow
  {
    public event Action<IValidierGroup> GroupSelected;
    public event Action<IEnumerable<object>> ItemSelected;

    public DialogLoggerTreeview(ILoggerReadable logger, Func<LogType, ImageSource> getImage = null)
    {
      InitializeComponent();
      LoggerTreeviewBinder.Bind(logger, tv_items, getImage);
      tv_items.SelectedItemChanged += Items_SelectedItemChanged;
    }

    private void Items_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // Only a TreeViewItem selection is read. A tag that is an IValidierGroup raises
      // GroupSelected alone, even if it is also an IEnumerable<object>, and any other tag raises
      // nothing.
      var treeviewItem = (tv_items.SelectedItem as TreeViewItem);
      var data = treeviewItem?.Tag;
      if (data is IValidierGroup)
        GroupSelected?.Invoke(data as IValidierGroup);
      else if (data is IEnumerable<object>)
        ItemSelected?.Invoke(data as IEnumerable<object>);
    }

    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
