/*
 * Provides a window with a custom title bar taken from the WindowCustomTitelbar style. The
 * constructor applies the theme and subscribes to Loaded once. OnApplyTemplate runs before Loaded:
 * it records the requested SizeToContent and forces Manual, wires the close, minimize, restore and
 * maximize buttons, and moves queued title controls into the template panel. Loaded then restores
 * the recorded SizeToContent and, for CenterOwner, places the window over its owner or the main
 * window. Title controls added before the template exists are kept in a list and inserted once the
 * panel is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
  public class CalvitroWindow : System.Windows.Window
  {
    #region fields
    /// <summary>
    /// Keeps every added title control so that each template application can place them again in
    /// its new pnl_titleButtons panel.
    /// </summary>
    private readonly List<FrameworkElement> m_customTitleControls = new List<FrameworkElement>();
    private System.Windows.Controls.StackPanel m_panelTitleControls;

    private bool m_minimizeBox = true;
    private System.Windows.Controls.Button m_minimizeButton;
    protected System.Windows.Controls.Grid m_titleBar;
    /// <summary>
    /// Stays null until the first OnApplyTemplate, so only the caller's original value is stored
    /// and not the Manual value set afterward.
    /// </summary>
    private SizeToContent? m_sizeToContentAtAtart = null;
    #endregion //fields


    #region constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="CalvitroWindow"/> class.
    /// </summary>
    public CalvitroWindow()
    {
      ThemeResources.Apply(this);
      this.Loaded += this_Loaded;
    }

    private void this_Loaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing makes the restore and centering run on the first load only.
      this.Loaded -= this_Loaded;

      #region SizeToContent reset
      if (m_sizeToContentAtAtart.HasValue && m_sizeToContentAtAtart.Value != SizeToContent.Manual)
        this.SizeToContent = m_sizeToContentAtAtart.Value;
      #endregion

      #region center owner
      if (this.WindowStartupLocation == WindowStartupLocation.CenterOwner)
      {
        var owner = this.Owner ?? Application.Current.MainWindow;
        if (owner != null)
        {
          // Centers along each axis and clamps at 0. Example: owner Left 100, width 800 and this
          // width 400 give 100 + 200 = 300. With owner Left 0, width 300 and this width 400 the
          // value is -50, which is clamped to 0.
          this.Left = Math.Max(0, owner.Left + (owner.ActualWidth - this.ActualWidth) / 2);
          this.Top = Math.Max(0, owner.Top + (owner.ActualHeight - this.ActualHeight) / 2);
        }
      }
      #endregion
    }

    #endregion //constructor


    #region titlebar properties / methods

    public void AddTitleControl(FrameworkElement control, bool? setHitTestVisible)
    {
      // A null argument leaves the chrome hit-test setting unchanged. True lets the control
      // receive clicks inside the title-bar area.
      if (setHitTestVisible.HasValue)
      {
        System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome(control, setHitTestVisible.Value);
      }

      // Inserting at index 0 puts the newest control first. The replay in OnApplyTemplate inserts
      // the list at 0 in order, which gives the same order.
      if (m_panelTitleControls != null)
        m_panelTitleControls.Children.Insert(0, control);
      m_customTitleControls.Add(control);
    }

    public void ClearTitleControls()
    {
      if (m_panelTitleControls != null)
        m_panelTitleControls.Children.Clear();
      m_customTitleControls.Clear();
    }

    public bool MinimizeBox
    {
      get { return m_minimizeBox; }
      set
      {
        m_minimizeBox = value;

        if (m_minimizeButton != null)
          m_minimizeButton.Visibility = (value) ? Visibility.Visible : Visibility.Hidden;
      }
    }

    #endregion //titlebar properties / methods

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate()
    {
      this.Style = this.FindResource("WindowCustomTitelbar") as System.Windows.Style;

      if (m_sizeToContentAtAtart == null)
        m_sizeToContentAtAtart = this.SizeToContent;
      // SizeToContent stays Manual until Loaded restores the recorded value, unless that value was
      // Manual.
      this.SizeToContent = SizeToContent.Manual; //avoid error if child of type data-grid is sized

      Button btn_close = GetRequiredTemplateChild<Button>("btn_close");
      if (btn_close != null)
      {
        btn_close.Click += delegate(object sender, RoutedEventArgs arg)
        {
          this.Close();
        };
      }

      this.m_minimizeButton = GetRequiredTemplateChild<Button>("btn_minimize");
      if (m_minimizeButton != null)
      {
      m_minimizeButton.Click += delegate(object sender, RoutedEventArgs arg)
        {
          this.WindowState = WindowState.Minimized;
        };
        this.m_minimizeButton.Visibility = (this.m_minimizeBox) ? Visibility.Visible : Visibility.Hidden;
      }

      Button btn_restore = GetRequiredTemplateChild<Button>("btn_restore");
      if (btn_restore != null)
      {
        btn_restore.Click += delegate(object sender, RoutedEventArgs arg)
        {
          this.ToggleWindowState();
        };
      }

      Button btn_maximize = GetRequiredTemplateChild<Button>("btn_maximize");
      if (btn_maximize != null)
      {
        btn_maximize.Click += delegate(object sender, RoutedEventArgs arg)
        {
          this.WindowState = WindowState.Maximized;
        };
      }


      this.m_panelTitleControls = GetRequiredTemplateChild<StackPanel>("pnl_titleButtons");
      if (m_panelTitleControls != null)
      {
        foreach (var ctrl in m_customTitleControls)
          m_panelTitleControls.Children.Insert(0, ctrl);
      }

      this.m_titleBar = GetRequiredTemplateChild<Grid>("titleBar");
      base.OnApplyTemplate();
    }

    private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
    {
      // GetTemplateChild returns null for a missing name, so the null checks above handle absent
      // parts. A part of a different type throws InvalidCastException.
      return (T)GetTemplateChild(childName);
    }

    protected void ToggleWindowState()
    {
      // Any state other than Maximized, including Minimized, switches to Maximized.
      if (WindowState == WindowState.Maximized)
        WindowState = System.Windows.WindowState.Normal;
      else
        WindowState = WindowState.Maximized;
    }
  }
}
