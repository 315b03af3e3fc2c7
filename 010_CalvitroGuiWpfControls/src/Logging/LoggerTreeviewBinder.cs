/*
 * Fills a WPF TreeView from the items a readable logger replays, grouping them first by category
 * and log type and then by message text. Bind collects each message's tags into nested
 * dictionaries keyed by LogGroupkey. It then wraps every entry in a ValidierGroup that holds
 * sorted ValidierGroupItem entries. Each group becomes an expanded tree node with an optional icon
 * header and one child node per distinct message.
 */
using Calvitro.Collections;
using Calvitro.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls.Logging
{
    public static class LoggerTreeviewBinder
    {
        /// <summary>
        /// getImage picks the icon for each log type, and the standard icons are used when it is
        /// omitted. A delegate that returns null leaves that group's header as plain text. New
        /// nodes are appended and existing TreeView items stay.
        /// </summary>
        public static void Bind(
            ILoggerReadable logger,
            TreeView treeview,
            Func<LogType, ImageSource> getImage = null)
        {
            getImage = getImage ?? LogImageProvider.GetStandardImage;

            // The outer key is category plus type and the inner key is the message, so the same
            // message logged by many items yields one child node that carries the tags gathered
            // for it.
            var groups = new Dictionary<LogGroupkey, Dictionary<string, List<object>>>();
            foreach (var i in logger.PlayItems())
            {
                var item = groups.GetOrCreateAndAdd(new LogGroupkey(i.Category, i.Type), () => new Dictionary<string, List<object>>()).GetOrCreateAndAdd(i.Message, () => new List<object>());
                item.AddIfNotContainsAndNotDefaultValue<object>(i.Tag);
            }
            var l = new List<IValidierGroup>(groups.Count);
            foreach (var kv in groups)
            {
                var items = new List<IValidierGroupItem>(kv.Value.Count);
                foreach (var kv2 in kv.Value)
                {
                    items.Add(new ValidierGroupItem(kv2.Key, kv2.Value));
                }
                items.Sort((x, y) => StringExtensions.CompareByNumber(x.Message, y.Message, StringComparison.InvariantCulture));
                l.Add(new ValidierGroup(kv.Key.Name, kv.Key.LogType, items));
            }
            l.Sort((x, y) =>
            {
                // Groups sort by the numeric LogType value first, e.g. a type with value 0 comes
                // before one with value 2, then by name using the default culture-sensitive string
                // comparison.
                var c = (int)x.Type - (int)y.Type;
                if (c != 0) return c;
                return string.Compare(x.Name, y.Name);
            });
            foreach (var g in l)
            {
                var grid = new Grid();
                var imagesource = getImage.Invoke(g.Type);
                Image img = null;
                FrameworkElement header;
                var t = new TextBlock()
                {
                    Text = g.Name,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // With an icon, the header is a two-column grid: an Auto column holds the 16x16
                // image (column 0 by default) and a star column holds the name.
                if (imagesource != null)
                {
                    img = new Image()
                    {
                        Source = imagesource,
                        Width = 16,
                        Height = 16,
                        Margin = new Thickness(2),
                    };
                    var g2 = new Grid()
                    {
                        ColumnDefinitions = { new ColumnDefinition() { Width = GridLength.Auto }, new ColumnDefinition() },
                        Children = { img },
                    };
                    Grid.SetColumn(t, 1);
                    g2.Children.Add(t);
                    header = g2;
                }
                else
                {
                    header = t;
                }
                // The group node's Tag carries the IValidierGroup, while each child's Tag carries
                // the tags collected for that message.
                var gridtvi = new TreeViewItem() { Header = header, Tag = g, IsExpanded = true };
                treeview.Items.Add(gridtvi);
                foreach (var i in g.Items)
                {
                    var tvi = new TreeViewItem() { Header = new TextBlock() { Text = i.Message, }, Tag = i.Datas };
                    gridtvi.Items.Add(tvi);
                }
            }
        }

        #region private class LogGroupkey
        /// <summary>
        /// A fresh key instance is created for every log item, so Equals compares Name and the
        /// LogType's int value. With reference equality, every item would land in its own group.
        /// </summary>
        private class LogGroupkey
        {
            public readonly string Name;
            public readonly LogType LogType;
            public LogGroupkey(string name, LogType logType)
            {
                this.Name = name;
                this.LogType = logType;
            }

            private System.Collections.IEnumerable EqualityItems()
            {
                yield return this.Name;
                yield return (int)this.LogType;
            }

            public override bool Equals(object obj)
            {
                var item = obj as LogGroupkey;
                if (item == null) return false;
                return EqualityHelper.ItemsEquals(this.EqualityItems(), item.EqualityItems());
            }

            /// <summary>
            /// Hashes the same values in the same order as Equals, so equal keys land in the same
            /// dictionary bucket.
            /// </summary>
            public override int GetHashCode()
            {
                return HashHelper.CombineHashcodesInOrder(this.EqualityItems());
            }
        }
        #endregion
        #region private class ValidierGroup : IValidierGroup
        /// <summary>
        /// Items refers to the already sorted list passed in by Bind and is stored without copying.
        /// </summary>
        private class ValidierGroup : IValidierGroup
        {
            private readonly string m_name;
            private readonly LogType m_type;
            private readonly IEnumerable<IValidierGroupItem> m_items;

            public ValidierGroup(string name, LogType type, IEnumerable<IValidierGroupItem> items)
            {
                m_name = name;
                m_type = type;
                m_items = items;
            }
            public string Name { get { return m_name; } }
            public LogType Type { get { return m_type; } }
            public IEnumerable<IValidierGroupItem> Items { get { return m_items; } }
        }
        #endregion
        #region private class ValidierGroupItem : IValidierGroupItem
        private class ValidierGroupItem : IValidierGroupItem
        {
            private readonly string m_message;
            private readonly IEnumerable<object> m_datas;

            public ValidierGroupItem(string message, IEnumerable<object> datas)
            {
                m_message = message;
                m_datas = datas;
            }

            public string Message { get { return m_message; } }
            public IEnumerable<object> Datas { get { return m_datas; } }
        }
        #endregion
    }
}
