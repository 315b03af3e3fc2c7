/*
 * Forwards a DialogLoggerTreeview's selection events to caller callbacks while the dialog is open.
 * The constructor subscribes, and the handlers are removed again on Dispose or as soon as the
 * dialog closes, so the dialog's events stop referring to this object.
 */
using System;
using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls.Logging
{
  public class DialogLoggerTreeviewSelectionChangedHandler
    : IDisposable
  {
    private readonly DialogLoggerTreeview m_dialog;
    private readonly Action<IValidierGroup> m_groupSelectedCallback;
    private readonly Action<IEnumerable<object>> m_itemSelectedCallback;

    /// <summary>
    /// The item callback may be null as well as the group callback; each is invoked only when
    /// present.
    /// </summary>
    public DialogLoggerTreeviewSelectionChangedHandler(DialogLoggerTreeview dialog, Action<IEnumerable<object>> itemSelectedCallback, Action<IValidierGroup> groupSelectedCallback = null)
    {
      m_dialog = dialog;
      m_groupSelectedCallback = groupSelectedCallback;
      m_itemSelectedCallback = itemSelectedCallback;

      m_dialog.ItemSelected += Dialog_ItemSelected;
      m_dialog.GroupSelected += Dialog_GroupSelected;
      m_dialog.Closed += Dialog_Closed;
    }

    /// <summary>
    /// Calling this again after the dialog has closed only removes handlers that are already gone,
    /// which has no effect.
    /// </summary>
    public void Dispose()
    {
      m_dialog.ItemSelected -= Dialog_ItemSelected;
      m_dialog.GroupSelected -= Dialog_GroupSelected;
      m_dialog.Closed -= Dialog_Closed;
    }

    private void Dialog_Closed(object sender, EventArgs e)
    {
      Dispose();
    }

    private void Dialog_GroupSelected(IValidierGroup group)
    {
      m_groupSelectedCallback?.Invoke(group);
    }

    private void Dialog_ItemSelected(IEnumerable<object> datas)
    {
      m_itemSelectedCallback?.Invoke(datas);
    }
  }
}
