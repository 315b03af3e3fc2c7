/*
 * Lists one checkbox per item and keeps the caller's result list in sync, adding an item on check
 * and removing it on uncheck. The list is changed in place, so the caller sees each change as it
 * happens. Delete clears the list and then either reports a cancel through the CancelationService
 * or unchecks every box. Check all rebuilds the list in display order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
  /// <summary>
  /// Interaktionslogik für FilterWhiteListEditorControl.xaml
  /// </summary>
  public partial class FilterWhiteListEditorControl : UserControl
  {
    private readonly IList m_collection;
    private readonly CancelationService m_cancelationService;
    public FilterWhiteListEditorControl(IEnumerable allItems, IList result, CancelationService cancelationService, Func<object, string> toStringCallback = null)
    {
      this.InitializeComponent();

      // Must be assigned before the loop, because IsValueOn reads m_collection to set each box's
      // starting state.
      m_collection = result;
      m_cancelationService = cancelationService;
      //fill list
      foreach (var item in allItems)
      {
        CheckBox cb = new CheckBox();
        // Falls back from the callback to ToString and then to an empty string when the callback
        // is absent or returns null, or the item is null.
        cb.Content = toStringCallback?.Invoke(item) ?? item?.ToString() ?? string.Empty;
        // The initial state is set before the handlers are attached, so preselected items are not
        // added a second time.
        cb.IsChecked = this.IsValueOn(item);
        cb.IsThreeState = false;

        cb.Checked += delegate(object sender, RoutedEventArgs arg)
        {
          // The Contains check keeps the list free of duplicates when the same item appears more
          // than once in allItems.
          if (!result.Contains(item))
            result.Add(item);
        };
        cb.Unchecked += delegate(object sender, RoutedEventArgs arg)
        {
          result.Remove(item);
        };

        this.lb_items.Items.Add(cb);
      }
    }

    private void btn_deleteFilter_Click(object sender, RoutedEventArgs e)
    {
      this.m_collection.Clear();

      if (m_cancelationService != null)
      {
        // When a cancelation service exists, the method returns right after reporting, leaving the
        // checkboxes in their current visual state.
        m_cancelationService.OnCancel(true);
        return;
      }

      foreach (var item in this.lb_items.Items)
      {
        var cb = item as CheckBox;
        if (cb != null)
        {
          // Only checked boxes are changed. Each change fires Unchecked, which removes the item
          // from the list that is already empty.
          if (cb.IsChecked != false)
            cb.IsChecked = false;
        }
      }
    }

    private void btn_checkAll_Click(object sender, RoutedEventArgs e)
    {
      this.m_collection.Clear();

      foreach (var item in this.lb_items.Items)
      {
        var cb = item as CheckBox;
        if (cb != null)
        {
          // Setting false first makes the following true fire Checked even for boxes that were
          // already checked, so after the Clear above every item is added again once, in list
          // order.
          cb.IsChecked = false;
          cb.IsChecked = true;
        }
      }
    }

    private bool IsValueOn(object item)
    {
      return m_collection.Contains(item);
    }
  }
}
