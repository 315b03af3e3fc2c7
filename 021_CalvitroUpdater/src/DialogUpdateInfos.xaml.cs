/*
 * Shows the pending file changes in a list. For each IUpdateInfo it builds a horizontal row
 * holding a 16-pixel icon and the file name, and adds that row to lv_infos. The icon is the "Add"
 * drawing resource for UpdateType.NewFile and the "Delete" resource for any other type. Both
 * images are created once and shared by every row.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calvitro.Updater 
  {
  /// <summary>
  /// Interaktionslogik für DialogUpdateInfos.xaml
  /// </summary>
  internal partial class DialogUpdateInfos : Window {
    public DialogUpdateInfos(IEnumerable<IUpdateInfo> infos)  {
      InitializeComponent();

      DrawingImage Plus = new DrawingImage(FindResource("Add") as Drawing);
      DrawingImage Minus = new DrawingImage(FindResource("Delete") as Drawing);

      foreach(var info in infos)  {
        var sp = new StackPanel() { Orientation = Orientation.Horizontal };

        sp.Children.Add(new Image() { Source = info.Type == UpdateType.NewFile ? Plus : Minus, Width=16, Height=16, Margin=new Thickness(3), VerticalAlignment = VerticalAlignment.Center});
        sp.Children.Add(new TextBlock() { Text = info.Filename, VerticalAlignment = VerticalAlignment.Center});

        var item = new ListViewItem() { Content = sp };
        this.lv_infos.Items.Add(item);
        }
      }

    private void ButtonClose_Click(object sender, RoutedEventArgs e)  {
      this.Close();
      }

    }
  }
