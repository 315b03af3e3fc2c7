/*
 * Arranges the UIElements in Children into a docking layout. Each child's attached Dock,
 * IsCollapsed, IsForcedTab, HeaderText, HeaderIcon and IsCloseable values drive the layout: side
 * regions with draggable splitters, a central content region, and strips of buttons for collapsed
 * children. A child add or remove, or a change to a relevant attached value, marks the structure
 * dirty and tears down the current visuals. The next measure, arrange or child query rebuilds a
 * LayoutPanel from scratch through CollectElements, CreateContentControl (a single presenter or a
 * TabControl) and CreateCollapsedControl, and registers each undo step in m_cleanupActions.
 * Dragging a header moves its elements into a new DockContentPanel inside a floating
 * DockingWindow. DragWindwowOver then shows a DragOverPanel overlay, whose DragService reports the
 * drop position. A static map from element to owning panel lets the attached-property callbacks
 * find which panel to invalidate.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Shapes;
using System.Linq.Expressions;
using Calvitro.Collections;

namespace Calvitro.Gui.Wpf.Controls.Docking
{
    [ContentProperty("Children")]
    public sealed partial class DockContentPanel : Control, IAddChild, IDockContentPresenter, IDisposable
    {
        public delegate void DockingWindowCreatedEventHandler(DockingWindow dockingWindow);
        public delegate void HeaderChangedEventHandler(DockContentPanel panel);
        /// <summary>
        /// Callback that builds extra header controls for a given height;
        /// DockContentPresenter.UpdateHeader calls it with 16 and shows whatever it yields between
        /// the title and the pin button.
        /// </summary>
        public delegate IEnumerable<FrameworkElement> GetCreateCustumHeaderControlsEventHandler(double height);

        #region DependencyProperty
        /// <summary>
        /// The six attached properties all share OnDockAttachedPropertyChanged, so changing any of
        /// them on a child finds the owning panel through GetParentDockPanel and forces a full
        /// rebuild. A child with no Dock set lands in the content region.
        /// </summary>
        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached("Dock", typeof(DockPosition), typeof(DockContentPanel), new FrameworkPropertyMetadata(DockPosition.Content, OnDockAttachedPropertyChanged));
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.RegisterAttached("IsCollapsed", typeof(bool), typeof(DockContentPanel), new FrameworkPropertyMetadata(false, OnDockAttachedPropertyChanged));
        public static readonly DependencyProperty IsForcedTabProperty = DependencyProperty.RegisterAttached("IsForcedTab", typeof(bool), typeof(DockContentPanel), new FrameworkPropertyMetadata(false, OnDockAttachedPropertyChanged));
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.RegisterAttached("HeaderText", typeof(string), typeof(DockContentPanel), new FrameworkPropertyMetadata(null, OnDockAttachedPropertyChanged));
        public static readonly DependencyProperty HeaderIconProperty = DependencyProperty.RegisterAttached("HeaderIcon", typeof(ImageSource), typeof(DockContentPanel), new FrameworkPropertyMetadata(null, OnDockAttachedPropertyChanged));
        public static readonly DependencyProperty IsCloseableProperty = DependencyProperty.RegisterAttached("IsCloseable", typeof(bool), typeof(DockContentPanel), new FrameworkPropertyMetadata(true, OnDockAttachedPropertyChanged));

        /// <summary>
        /// Registered without a change callback, so changing it alone does not call
        /// InvalidateStructure; the new value is read at the next rebuild.
        /// </summary>
        public static readonly DependencyProperty CreateContentHeaderProperty = DependencyProperty.Register("CreateContentHeader", typeof(bool), typeof(DockContentPanel), new PropertyMetadata(true));
        /// <summary>
        /// Read by DragOverPanel.SetDragPosition to hide the centre drop button while hovering this
        /// panel's content region.
        /// </summary>
        public static readonly DependencyProperty CanDragToContentProperty = DependencyProperty.Register("CanDragToContent", typeof(bool), typeof(DockContentPanel), new PropertyMetadata(true));
        /// <summary>
        /// Registered with OnDockAttachedPropertyChanged. For a panel itself, GetParentDockPanel
        /// returns the panel that owns it as a child if one is mapped, and otherwise the panel
        /// itself. That panel is the one that gets invalidated.
        /// </summary>
        public static readonly DependencyProperty ForceContentTabPagesProperty = DependencyProperty.Register("ForceContentTabPages", typeof(bool), typeof(DockContentPanel), new FrameworkPropertyMetadata(false, OnDockAttachedPropertyChanged));
        public static readonly DependencyProperty FillLastDockToContentProperty = DependencyProperty.Register("FillLastDockToContent", typeof(bool), typeof(DockContentPanel), new FrameworkPropertyMetadata(true, OnDockAttachedPropertyChanged));
        /// <summary>
        /// Each splitter position is a fraction of the space still free when LayoutPanel reaches
        /// that side; 0.5 gives half. A change only re-arranges the existing layout and does not
        /// rebuild it.
        /// </summary>
        public static readonly DependencyProperty SplitterPositionLeftProperty = DependencyProperty.Register("SplitterPositionLeft", typeof(double), typeof(DockContentPanel), new FrameworkPropertyMetadata(0.5, OnSplitterPositionPropertyChanged));
        public static readonly DependencyProperty SplitterPositionTopProperty = DependencyProperty.Register("SplitterPositionTop", typeof(double), typeof(DockContentPanel), new FrameworkPropertyMetadata(0.5, OnSplitterPositionPropertyChanged));
        public static readonly DependencyProperty SplitterPositionRightProperty = DependencyProperty.Register("SplitterPositionRight", typeof(double), typeof(DockContentPanel), new FrameworkPropertyMetadata(0.5, OnSplitterPositionPropertyChanged));
        public static readonly DependencyProperty SplitterPositionBottomProperty = DependencyProperty.Register("SplitterPositionBottom", typeof(double), typeof(DockContentPanel), new FrameworkPropertyMetadata(0.5, OnSplitterPositionPropertyChanged));

        /// <summary>
        /// Plain values stored on the panel for floating windows; nothing in this class reads them
        /// while building the layout.
        /// </summary>
        public static readonly DependencyProperty DefaultDockingWindowTitleProperty = DependencyProperty.Register("DefaultDockingWindowTitle", typeof(string), typeof(DockContentPanel), new PropertyMetadata(""));
        public static readonly DependencyProperty DefaultDockingWindowIconProperty = DependencyProperty.Register("DefaultDockingWindowIcon", typeof(ImageSource), typeof(DockContentPanel), new PropertyMetadata(null));

        /// <summary>
        /// Attached per element; the presenter showing that element reads it in UpdateHeader and
        /// OnHeaderChanged passes it upward.
        /// </summary>
        public static readonly DependencyProperty CreateCustumHeaderControlsProperty = DependencyProperty.RegisterAttached("CreateCustumHeaderControls", typeof(GetCreateCustumHeaderControlsEventHandler), typeof(DockContentPanel), new FrameworkPropertyMetadata(null));

        #endregion


        /// <summary>
        /// Static and shared by every panel: maps each element to the panel that most recently
        /// added it. An entry is dropped only by that same panel, and only once the element is no
        /// longer in its Children.
        /// </summary>
        private static Dictionary<UIElement, DockContentPanel> m_parentDockpanelDict = new Dictionary<UIElement, DockContentPanel>();

        /// <summary>
        /// Undo steps recorded while building the layout and run in list order by CleanUp. Items
        /// inserted at the front run before everything else.
        /// </summary>
        private readonly List<Action> m_cleanupActions = new List<Action>();
        private string m_currentHeaderText = string.Empty;
        /// <summary>
        /// Most-recently-selected order of children: the last entry is the newest. A rebuild uses
        /// it to choose which tab to select, and GetSelectionIndex exposes positions from it.
        /// </summary>
        private readonly List<UIElement> m_lastSelectedElements = new List<UIElement>();

        public event DockingWindowCreatedEventHandler DockingWindowCrated;
        public event HeaderChangedEventHandler HeaderChanged;
        public event Action<DockContentPanel> DockAttachedChanged;

        /// <summary>
        /// Children is created here rather than inline so the change handler is attached before
        /// XAML or callers can add anything.
        /// </summary>
        public DockContentPanel()
        {
            m_children = new ObservableCollection<UIElement>();
            m_children.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// Keeps the static parent map, nested-panel wiring and selection history in step with
        /// Children, then invalidates the layout. A Move arrives with the item in both OldItems and
        /// NewItems. The Contains check keeps its map entry, but the item is still dropped from the
        /// selection history.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                if (e.NewItems != null)
                {
                    foreach (UIElement item in e.NewItems)
                    {
                        SetParentDockPanel(item, this);
                        var asDockContentPanel = item as DockContentPanel;
                        if (asDockContentPanel != null)
                        {
                            // A nested panel shares the outermost panel as its root; that root
                            // becomes the owner of any DockingWindow created when content is
                            // floated out of it.
                            asDockContentPanel.RootPanel = RootPanel ?? this;
                            asDockContentPanel.DockAttachedChanged += ChildDockContentPanel_DockAttachedChanged;
                        }
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach(UIElement item in e.OldItems)
                {
                    m_lastSelectedElements.Remove(item);
                    DockContentPanel mappedPanel;
                    // Skips removal when another panel has since claimed the element, or when the
                    // same element still occurs elsewhere in this collection (Replace with itself,
                    // Move, duplicates).
                    if (m_parentDockpanelDict.TryGetValue(item, out mappedPanel) && mappedPanel == this && !m_children.Contains(item))
                        m_parentDockpanelDict.Remove(item);
                    var asDockContentPanel = item as DockContentPanel;
                    if (asDockContentPanel != null)
                    {
                        asDockContentPanel.DockAttachedChanged -= ChildDockContentPanel_DockAttachedChanged;
                    }
                }
            }

            // Reset carries no item lists, so stale map entries are found by scanning for values
            // equal to this panel; the nested-panel handlers are not touched in this branch.
            if(e.Action == NotifyCollectionChangedAction.Reset)
            {
                m_lastSelectedElements.Clear();
                foreach (var key in m_parentDockpanelDict.Where(pair => pair.Value == this && !m_children.Contains(pair.Key)).Select(pair => pair.Key).ToArray())
                    m_parentDockpanelDict.Remove(key);
            }

            // A Reset has neither list, so it does not call InvalidateStructure here; ClearAll
            // follows its Clear with CleanUp.
            if ((e.NewItems != null && e.NewItems.Count > 0) || (e.OldItems != null && e.OldItems.Count > 0))
            {
                InvalidateStructure();
            }
        }

        /// <summary>
        /// Raised after every InvalidateStructure so an outer panel can check whether this nested
        /// panel has become fully collapsed.
        /// </summary>
        private void OnDockAttachedChanged()
        {
            DockAttachedChanged?.Invoke(this);
        }

        /// <summary>
        /// Dissolves a nested panel once none of its children is expanded; an empty nested panel
        /// also qualifies, since Any is false on an empty list. Its children are moved up here and
        /// given the nested panel's own Dock value. Example: a nested panel docked Left holding A
        /// and B, both collapsed, is removed, and A and B become Left children of this panel, shown
        /// in the left strip.
        /// </summary>
        private void ChildDockContentPanel_DockAttachedChanged(DockContentPanel panel)
        {
            if (panel != null)
            { 
                if (!panel.m_children.Any(item => !GetIsCollapsed(item)))
                {
                    var items = panel.m_children.ToArray();
                    // Removing the nested panel first unsubscribes this handler, so the SetDock
                    // calls below, which invalidate the nested panel through its map entries,
                    // cannot re-enter this method.
                    m_children.Remove(panel);
                    if (items.Length > 0)
                    {
                        var dock = GetDock(panel);
                        foreach (var item in items)
                        {
                            SetDock(item, dock);
                            m_children.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value cached by OnHeaderChanged, which is empty whenever the layout has
        /// docked side regions.
        /// </summary>
        internal string GetHeaderText()
        {
            return m_currentHeaderText;
        }

        internal ImageSource GetHeaderIcon()
        {
            return m_currentHeaderIcon;
        }

        /// <summary>
        /// Returns no controls when no callback was cached; otherwise calls the callback afresh
        /// with the given height on each call.
        /// </summary>
        public IEnumerable<FrameworkElement> GetCustomHeaderControls(double height)
        {
            if (m_currentGetHeaderControls != null)
            {
                return m_currentGetHeaderControls(height);
            }
            return Enumerable.Empty<FrameworkElement>();
        }

        /// <summary>
        /// The static Set and Get pairs below all reject a null element with ArgumentNullException
        /// before touching the dependency property.
        /// </summary>
        public static void SetDock(UIElement element, DockPosition value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(DockProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static DockPosition GetDock(UIElement element)
        {
            if (element == null
                ) throw new ArgumentNullException("element"
                    );
            return (DockPosition)element.GetValue(DockProperty);
        }

        public static void SetIsCollapsed(UIElement element, bool value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(IsCollapsedProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsCollapsed(UIElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsCollapsedProperty);
        }

        public static void SetIsForcedTab(UIElement element, bool value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(IsForcedTabProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsForcedTab(UIElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsForcedTabProperty);
        }
        
        public static void SetHeaderText(UIElement element, string value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(HeaderTextProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static string GetHeaderText(UIElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (string)element.GetValue(HeaderTextProperty);
        }

        public static void SetHeaderIcon(UIElement element, ImageSource value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(HeaderIconProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static ImageSource GetHeaderIcon(UIElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (ImageSource)element.GetValue(HeaderIconProperty);
        }

        public static void SetIsCloseable(UIElement element, bool value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(IsCloseableProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsCloseable(UIElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsCloseableProperty);
        }

        /// <summary>
        /// Overwrites any earlier mapping, so the panel that added an element last is the one
        /// invalidated by later attached-property changes.
        /// </summary>
        internal static void SetParentDockPanel(UIElement element, DockContentPanel panel)
        {
            m_parentDockpanelDict[element] = panel;
        }

        /// <summary>
        /// Tries the static map first. Failing that, it walks up the logical Parent chain starting
        /// with the item itself, so an unmapped DockContentPanel resolves to itself and an unmapped
        /// element to its nearest enclosing panel. It returns null when the chain ends without one.
        /// </summary>
        private static DockContentPanel GetParentDockPanel(FrameworkElement item)
        {
            DockContentPanel panel;
            if (item != null && m_parentDockpanelDict.TryGetValue(item, out panel))
                return panel;

            while (item != null)
            {
                var asDockContentPanel = item as DockContentPanel;
                if (asDockContentPanel != null)
                    return asDockContentPanel;
                item = item.Parent as FrameworkElement;
            }
            return null;
        }


        /// <summary>
        /// Takes a DependencyObject rather than a UIElement, so the callback can be set on any
        /// dependency object; only UIElements are read by the layout code.
        /// </summary>
        public static void SetCreateCustumHeaderControls(DependencyObject element, GetCreateCustumHeaderControlsEventHandler value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(CreateCustumHeaderControlsProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static GetCreateCustumHeaderControlsEventHandler GetCreateCustumHeaderControls(DependencyObject element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (GetCreateCustumHeaderControlsEventHandler)element.GetValue(CreateCustumHeaderControlsProperty);
        }


        #region Children
        /// <summary>
        /// Holds the docked elements in declaration order; ContentProperty makes XAML content go
        /// here via IAddChild. Order matters because it sets group order and which group
        /// FillLastDockToContent promotes.
        /// </summary>
        private readonly ObservableCollection<UIElement> m_children;
        public ObservableCollection<UIElement> Children
        {
            get { return m_children; }
        }
        #endregion

        /// <summary>
        /// Null on the outermost panel; nested and floating panels point to the outermost one so
        /// floating windows always share one owner panel.
        /// </summary>
        public DockContentPanel RootPanel { get; set; }

        #region VisualChildren

        /// <summary>
        /// Rebuilds the visual tree only when dirty. It collects groups, turns each into a control,
        /// and wraps them in a new LayoutPanel. Example: children A (Left) and B (Bottom), none
        /// Content, FillLastDockToContent true. The docked groups are [Left:A, Bottom:B]. The
        /// Bottom group is last by first appearance, so it becomes the content region with a
        /// header, and A stays a left side region.
        /// </summary>
        private void BuildStructure()
        {
            if (!m_structureDirty)
                return;
            // The flag is cleared before building so that GetVisualChild or LogicalChildren, which
            // also call BuildStructure, cannot start a nested build while this one runs.
            m_structureDirty = false;

            CleanUp();

            List<Tuple<DockPosition, IList<UIElement>>> collapsedElements, dockedElements;
            IList<UIElement> contentElements;
            CollectElements(out collapsedElements, out dockedElements, out contentElements);

            bool contentHeader = false;
            // Promotion is per build only: the elements keep their side Dock value;
            // SetLastElementsToContent is the method that rewrites the attached values.
            if (contentElements == null && FillLastDockToContent && dockedElements.Count > 0)
            {
                var tuple = dockedElements[dockedElements.Count - 1];
                dockedElements.RemoveAt(dockedElements.Count - 1);
                contentElements = tuple.Item2;
                contentHeader = true;
            }

            if (collapsedElements.Count > 0 || dockedElements.Count > 0 || contentElements != null)
            {
                // With no content elements CreateContentControl returns null, so a header-less
                // transparent presenter fills the centre. That keeps a hit-testable drop target
                // there even when only side regions exist.
                var contentElement = CreateContentControl(contentElements, DockPosition.Content, contentHeader || GetCreateContentHeader(dockedElements.Count));
                if (contentElement == null)
                    contentElement = new DockContentPresenter(this, DockPosition.Content, null, null, false)
                    {
                        Background = Brushes.Transparent,
                    };

                // Collapsed groups become button strips and docked groups become presenters that
                // always get a header; both stay in first-appearance order, which LayoutPanel
                // follows when carving space from the edges.
                var w = new LayoutPanel(this,
                     collapsedElements.Convert(item => new Tuple<DockPosition, UIElement>(item.Item1, CreateCollapsedControl(item.Item2, item.Item1))).ToList(),
                     dockedElements.Convert(item => new Tuple<DockPosition, DockContentPresenter>(item.Item1, CreateContentControl(item.Item2, item.Item1, true))).ToList(),
                     contentElement);

                m_visualChild = w;
                m_cleanupActions.Add(w.Dispose);
            }

            // When nothing was collected m_visualChild stays null after CleanUp, and the panel
            // measures to 0x0 with no visual children.
            if (m_visualChild != null)
            {
                AddVisualChild(m_visualChild);
                AddLogicalChild(m_visualChild);
            }

            // Called last because each presenter's UpdateHeader ran during construction, when
            // m_visualChild was still null, and so saw no layout.
            OnHeaderChanged();
        }

        /// <summary>
        /// A callback set through CreateContentHeaderCallback, given the number of docked side
        /// groups, overrides the CreateContentHeader property.
        /// </summary>
        private bool GetCreateContentHeader(int dockedElementsCount)
        {
            if (m_createContentHeaderCallback != null)
                return m_createContentHeaderCallback(dockedElementsCount);
            return CreateContentHeader;
        }

        /// <summary>
        /// Sorts children into three buckets and skips nulls. Collapsed elements are grouped per
        /// side, expanded side elements are grouped per side, and Content elements form one list.
        /// Groups appear in the order their side first occurs in Children, with each group's
        /// members in Children order. Content stays null when no expanded Content child exists.
        /// </summary>
        private void CollectElements(out List<Tuple<DockPosition, IList<UIElement>>> collapsedElements, out List<Tuple<DockPosition, IList<UIElement>>> dockedElements, out IList<UIElement> contentElements)
        {
            collapsedElements = new List<Tuple<DockPosition, IList<UIElement>>>();
            dockedElements = new List<Tuple<DockPosition, IList<UIElement>>>();
            contentElements = null;
            foreach (UIElement element in m_children)
            {
                if (element != null)
                {
                    var dockPos = GetDock(element);
                    if (GetIsCollapsed(element))
                    {
                        // A collapsed content element has no strip of its own, so its button goes
                        // to the right strip.
                        if (dockPos == DockPosition.Content)
                            dockPos = DockPosition.Right;

                        Tuple<DockPosition, IList<UIElement>> tpl;
                        if (!collapsedElements.TryFindFirst(tuple => tuple.Item1 == dockPos, out tpl))
                        {
                            tpl = new Tuple<DockPosition, IList<UIElement>>(dockPos, new List<UIElement>());
                            collapsedElements.Add(tpl);
                        }
                        tpl.Item2.Add(element);
                    }
                    else if (dockPos == DockPosition.Content)
                    {
                        if (contentElements == null)
                        {
                            contentElements = new List<UIElement>();
                        }
                        contentElements.Add(element);
                    }
                    else
                    {
                        Tuple<DockPosition, IList<UIElement>> tpl;
                        if (!dockedElements.TryFindFirst(tuple => tuple.Item1 == dockPos, out tpl))
                        {
                            tpl = new Tuple<DockPosition, IList<UIElement>>(dockPos, new List<UIElement>());
                            dockedElements.Add(tpl);
                        }
                        tpl.Item2.Add(element);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one strip: a vertical StackPanel for Left and Right, a horizontal one for Top and
        /// Bottom, with one button per collapsed element. Each button shows icon and text, text
        /// only, or icon only depending on which attached values are set, and stays empty when
        /// neither is.
        /// </summary>
        private UIElement CreateCollapsedControl(IList<UIElement> elements, DockPosition dockPosition)
        {
            var result = new StackPanel()
            {
                Orientation = (dockPosition == DockPosition.Left || dockPosition == DockPosition.Right) ? Orientation.Vertical : Orientation.Horizontal,
            };

            foreach (var element in elements)
            {
                var button = new Button();

                var headerText = GetHeaderText(element);
                var headerIcon = GetHeaderIcon(element);

                Func<TextBlock> createText = () => new TextBlock()
                {
                    Text = headerText,
                    Margin = new Thickness(3),
                    SnapsToDevicePixels = true,
                    VerticalAlignment = VerticalAlignment.Center,
                };

                Func<Image> createIcon = () => new Image()
                {
                    Width = 22,
                    Height = 22,
                    Source = headerIcon,
                    Margin = new Thickness(3),
                };

                if (!string.IsNullOrWhiteSpace(headerText) && headerIcon != null)
                {
                    var panel = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                    };
                    panel.Children.Add(createIcon());
                    panel.Children.Add(createText());
                    button.Content = panel;
                }
                else if (!string.IsNullOrWhiteSpace(headerText))
                {
                    button.Content = createText();
                }
                else if (headerIcon != null)
                {
                    button.Content = createIcon();
                }

                // Side strips are narrow and tall, so their buttons are turned 90 degrees to run
                // the caption along the edge.
                if (dockPosition == DockPosition.Right || dockPosition == DockPosition.Left)
                {
                    button.LayoutTransform = new RotateTransform(90);
                }

                // Moving the element to the end of the history before expanding it makes the
                // rebuild, triggered by the IsCollapsed change, select its tab when it lands in a
                // tab group.
                new ButtonClickHandler(button, () =>
                {
                    m_lastSelectedElements.Remove(element);
                    m_lastSelectedElements.Add(element);
                    SetIsCollapsed(element, false);
                });
                result.Children.Add(button);
            }

            return result;
        }

        /// <summary>
        /// Runs every recorded undo step, then detaches the LayoutPanel from both trees. It is
        /// called both when invalidating and before rebuilding, and a second call finds nothing
        /// left to do.
        /// </summary>
        private void CleanUp()
        {
            foreach (var action in m_cleanupActions)
                action();
            m_cleanupActions.Clear();

            if (m_visualChild != null)
            {
                var cc = m_visualChild;
                m_visualChild = null;

                RemoveLogicalChild(cc);
                RemoveVisualChild(cc);
            }
        }

        /// <summary>
        /// Returns null for a null list. One element that is not forced into a tab, with
        /// ForceContentTabPages off, is hosted directly. Anything else goes into a TabControl with
        /// one TabItem per element. Example: [A] alone gives a plain presenter around A, while [A,
        /// B], or [A] with IsForcedTab set, gives a presenter around a TabControl with tabs A and
        /// B.
        /// </summary>
        private DockContentPresenter CreateContentControl(IList<UIElement> elements, DockPosition dockPos, bool createContentHeader)
        {
            if (elements == null)
                return null;

            DockContentPresenter resultPanel = null;

            // Side regions always get a header; the content region gets one only when the caller
            // asks for it.
            bool createHeader = createContentHeader || dockPos != DockPosition.Content;

            foreach (var element in elements)
            {
                if (resultPanel == null && !GetIsForcedTab(element) && elements.Count == 1 && !ForceContentTabPages)
                {
                    resultPanel = new DockContentPresenter(this, dockPos, element, elements, createHeader);
                    m_cleanupActions.Add(resultPanel.Dispose);
                }
                else
                {
                    if (resultPanel == null)
                    {
                        var tabControl = new TabControl();
                        // With a header on top, tabs move to the bottom so the two strips do not
                        // stack on the same edge.
                        tabControl.TabStripPlacement = createHeader ? Dock.Bottom : Dock.Top;

                        resultPanel = new DockContentPresenter(this, dockPos, tabControl, elements, createHeader);

                        // Keeps the presenter's header showing the selected tab's element; this
                        // handler is not added to the cleanup list.
                        new HeaderUpdateHandler(tabControl, resultPanel);

                        m_cleanupActions.Add(resultPanel.Dispose);
                    }

                    TabControl m_tabControl = (TabControl)resultPanel.Element;
                    TabItem tab = CreateTabItem(element);
                    m_tabControl.Items.Add(tab);
                    // Each tab is removed from its TabControl on cleanup, after CreateTabItem's
                    // own step has already cleared the tab's content and header.
                    m_cleanupActions.Add(() => m_tabControl.Items.Remove(tab));
                }
            }

            // Restores the selection from the history, newest first, stopping at the first element
            // this TabControl holds. Example: history [A, C, B] with tabs A and C: B is skipped
            // and C is selected.
            if ((resultPanel?.Element as TabControl) != null)
            {
                var tabControl = resultPanel.Element as TabControl;
                for (int index = m_lastSelectedElements.Count - 1; index >= 0; index--)
                {
                    var selElement = m_lastSelectedElements[index];
                    bool found = false;
                    foreach (TabItem item in tabControl.Items)
                    {
                        if (item.Tag == selElement)
                        {
                            tabControl.SelectedItem = item;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        break;
                }

                // Inserted at the front so its SelectionChanged subscription is removed before any
                // tab is taken out. Otherwise removing tabs would change the selection and reorder
                // m_lastSelectedElements during cleanup.
                m_cleanupActions.Insert(0, new TabControlSelectionChangedHandler(tabControl, this).Dispose);
            }

            return resultPanel;
        }

        /// <summary>
        /// Builds a tab header containing the icon (22x22), the text when not blank, a pin button
        /// that collapses the element, and a close button when IsCloseable is set. The whole header
        /// is wrapped in a DockHeader, so dragging a tab floats only that element. Tag holds the
        /// element for selection matching.
        /// </summary>
        private TabItem CreateTabItem(UIElement element)
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;

            var icon = GetHeaderIcon(element);
            if (icon != null)
                panel.Children.Add(new Image()
                    {
                        Width = 22,
                        Height = 22,
                        Source = icon
                    });


            var text = GetHeaderText(element);
            if (!string.IsNullOrWhiteSpace(text))
            {
                panel.Children.Add(new TextBlock()
                    {
                        Text = text,
                        Margin = new Thickness(2, 0, 2, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    });
            }

            Button buttonPinExpand = new Button()
            {
                Content = ResourcesCached.Thumbtack.ToFrameworkElement(9, 13, new Thickness(1)),
                ToolTip = GlobalTranslatorService.Translate("in den Hintergrund"),
                Width = 20,
                Height = 20,
                BorderThickness = new Thickness(0),
            };

            new ButtonClickHandler(buttonPinExpand, () =>
            {
                // Setting IsCollapsed goes through the attached-property callback, which
                // invalidates the owning panel; the element then reappears as a button in a
                // collapsed strip.
                SetIsCollapsed(element, true);
            });

            Grid.SetColumn(buttonPinExpand, 1);
            panel.Children.Add(buttonPinExpand);

            if (GetIsCloseable(element))
            {
                Button b = new Button()
                {
                    Content = '\xE106'.ToString(), // kEy Segoe MDL2 Assets und Segoe UI Symbol Schriftart
                    ToolTip = GlobalTranslatorService.Translate("schließen"),
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontSize = 10,
                    FontWeight = FontWeights.Bold,
                    Width = 20,
                    Height = 20,
                    BorderThickness = new Thickness(0),
                };
                new ButtonClickHandler(b, () =>
                {
                    // Removal goes through Children, so the collection handler clears the
                    // element's map entry and selection entry and rebuilds the layout.
                    Children.Remove(element);
                });
                panel.Children.Add(b);
            }

            DockHeader m_dockHeader = new DockHeader(new[] { element }, this) { Content = panel, };

            var tabItem = new TabItem()
            {
                Header = m_dockHeader,
                Content = element,
                Tag = element,
            };
            // A WPF element can have only one parent, so the element and header are detached from
            // this tab before a later build places them in a new container.
            m_cleanupActions.Add(() =>
            {
                tabItem.Content = null;
                m_dockHeader.Content = null;
                tabItem.Header = null;
            });

            return tabItem;
        }

        /// <summary>
        /// Forwards each tab selection to the presenter so its header shows the newly selected
        /// element's text, icon and custom controls.
        /// </summary>
        private class HeaderUpdateHandler
        {
            private readonly TabControl m_tabControl;
            private readonly DockContentPresenter m_contentPresenter;

            public HeaderUpdateHandler(TabControl tabControl, DockContentPresenter contentPresenter)
            {
                m_tabControl = tabControl;
                m_contentPresenter = contentPresenter;
                m_tabControl.SelectionChanged += TabControl_SelectionChanged;
            }

            private void TabControl_SelectionChanged(object sender, RoutedEventArgs e)
            {
                m_contentPresenter.UpdateHeader((m_tabControl.SelectedItem as TabItem)?.Content as UIElement);
            }
        }

        /// <summary>
        /// Records each tab the user selects as the most recent selection, so rebuilds restore it;
        /// disposing it stops the recording.
        /// </summary>
        private class TabControlSelectionChangedHandler : IDisposable
        {
            private readonly TabControl m_tabControl;
            private readonly DockContentPanel m_dockContentPanel;

            public TabControlSelectionChangedHandler(TabControl tabControl, DockContentPanel dockContentPanel)
            {
                m_tabControl = tabControl;
                m_dockContentPanel = dockContentPanel;
                m_tabControl.SelectionChanged += TabControl_SelectionChanged;
            }

            public void Dispose()
            {
                m_tabControl.SelectionChanged -= TabControl_SelectionChanged;
            }

            private void TabControl_SelectionChanged(object sender, RoutedEventArgs e)
            {
                // Tag rather than Content is read, because Tag still names the element after
                // cleanup has cleared the tab's content.
                var element = (m_tabControl.SelectedItem as TabItem)?.Tag as UIElement;
                if (element != null)
                {
                    m_dockContentPanel.m_lastSelectedElements.Remove(element);
                    m_dockContentPanel.m_lastSelectedElements.Add(element);
                }
            }
        }
        #endregion

        #region InvalidateStructure
        /// <summary>
        /// Starts false and is set only by InvalidateStructure, which every child add or remove and
        /// every relevant property change reaches.
        /// </summary>
        private bool m_structureDirty;

        /// <summary>
        /// Ignores objects that are not FrameworkElements. Otherwise it resolves the owning panel
        /// through the static map or the parent chain and rebuilds it.
        /// </summary>
        private static void OnDockAttachedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = d as FrameworkElement;
            if (fe != null)
            {
                var panel = GetParentDockPanel(fe);
                if (panel != null)
                {
                    panel.InvalidateStructure();
                }
            }
        }

        /// <summary>
        /// Tears the old visuals down at once so the elements are free of their old containers
        /// before anything re-parents them. The new tree is built lazily by the next layout pass,
        /// and the outer panel is told so it can dissolve this panel if everything is now
        /// collapsed.
        /// </summary>
        private void InvalidateStructure()
        {
            m_structureDirty = true;
            CleanUp();

            InvalidateArrange();

            OnDockAttachedChanged();
        }
        #endregion

        /// <summary>
        /// Splitter fractions need no rebuild: re-arranging the existing LayoutPanel is enough,
        /// since its ArrangeOverride reads the four values directly.
        /// </summary>
        private static void OnSplitterPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = d as FrameworkElement;
            if (fe != null)
            {
                var panel = fe as DockContentPanel ?? GetParentDockPanel(fe);
                if (panel != null)
                {
                    panel.m_visualChild?.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Does nothing when any child is already docked to Content. Otherwise it takes the Dock of
        /// the last child and rewrites every child with that Dock to Content. Example: [A Left, B
        /// Bottom, C Left] makes A and C Content. Each SetDock invalidates the panel through the
        /// attached-property callback.
        /// </summary>
        internal void SetLastElementsToContent()
        {
            if (FillLastDockToContent && m_children.Count > 0)
            {
                DockPosition? lastDock = null;
                for (int index = m_children.Count - 1; index >= 0; index--)
                {
                    var dock = GetDock(m_children[index]);
                    if (dock == DockPosition.Content)
                        return;
                    if (!lastDock.HasValue)
                        lastDock = dock;
                }

                if (lastDock.HasValue)
                {
                    foreach (UIElement item in Children)
                    {
                        if (GetDock(item) == lastDock.Value)
                            SetDock(item, DockPosition.Content);
                    }
                }
            }
        }

        /// <summary>
        /// Builds first so the first layout pass after an invalidation measures the new tree; an
        /// empty layout asks for 0x0.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            BuildStructure();
            if (m_visualChild != null)
            {
                m_visualChild.Measure(constraint);
                return m_visualChild.DesiredSize;
            }
            return new Size(0, 0);
        }


        /// <summary>
        /// After placing the layout, an active drag overlay is arranged over the hovered control's
        /// bounds, or over the whole panel when nothing is hovered.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            BuildStructure();
            if (m_visualChild != null)
            {
                m_visualChild.Arrange(new Rect(arrangeBounds));
            }

            if (m_dragService != null && m_dragService.DragPanel != null)
            {
                if (m_dragService.DragOverControl != null)
                {
                    // The hovered control's origin goes to screen and back so the overlay
                    // rectangle is expressed in this panel's coordinates.
                    var rootPos = PointFromScreen(m_dragService.DragOverControl.PointToScreen(new Point(0, 0)));
                    var size = m_dragService.DragOverControl.RenderSize;

                    m_dragService.DragPanel.Arrange(new Rect(rootPos, size));
                }
                else
                {
                    m_dragService.DragPanel.Arrange(new Rect(arrangeBounds));
                }
            }
            return arrangeBounds;
        }

        /// <summary>
        /// On the first call it creates the DragService. Its dispose callback closes the overlay
        /// window and clears the field, so the next drag starts fresh. Each call then records the
        /// hovered control, which re-centres the overlay when the control changes, and highlights
        /// the button under the pointer. A null control counts as the content region.
        /// </summary>
        internal IDragService DragWindwowOver(Point screenPoint, DockingWindow dockingWindow, IDockContentPresenter dragOverControl)
        {
            if (m_dragService == null)
            {
                m_dragService = new DragService(this, () =>
                {
                    if (m_dragService != null)
                    {
                        m_dragService.DragPanel.Close();
                        m_dragService = null;
                    }
                });
                m_dragService.DragPanel.Owner = dockingWindow;
                m_dragService.DragOverControl = dragOverControl;

                m_dragService.DragPanel.Show();
            }
            m_dragService.DragOverControl = dragOverControl;
            m_dragService.SetDragPosition(m_dragService.DragPanel.PointFromScreen(screenPoint), dragOverControl?.DockPosition ?? DockPosition.Content);

            return m_dragService;
        }

        /// <summary>
        /// Works on a snapshot so nested panels are cleared before the collection they sit in
        /// changes. Because Clear raises a Reset with no item lists, CleanUp is called explicitly
        /// to drop the visuals.
        /// </summary>
        public void ClearAll()
        {
            foreach (UIElement item in m_children.ToArray())
            {
                var panel = item as DockContentPanel;
                panel?.ClearAll();
            }
            m_children.Clear();
            CleanUp();
        }

        #region VisualChildren
        private LayoutPanel m_visualChild;
        private DragService m_dragService;

        /// <summary>
        /// Zero or one: the only visual child is the LayoutPanel.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                int result = 0;
                if (m_visualChild != null)
                    result++;
                return result;
            }
        }

        /// <summary>
        /// Building here makes the visual-tree walk see the current layout even before the next
        /// measure; any index other than 0 returns null.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            BuildStructure();
            if (m_visualChild != null && index == 0)
            {
                return m_visualChild;
            }
            return null;
        }

        /// <summary>
        /// Also builds first, so logical-tree walkers never see a torn-down layout.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                BuildStructure();
                if (m_visualChild != null)
                {
                    yield return m_visualChild;
                }
            }
        }
        #endregion

        #region LayoutPanel
        /// <summary>
        /// Holds collapsed strips, docked presenters with one splitter each, and the content
        /// presenter. Visual indices run: strips, presenters, splitters, content. Arranging carves
        /// each strip and presenter off its edge in list order and gives the rest to the content.
        /// </summary>
        private class LayoutPanel : FrameworkElement, IDisposable
        {
            /// <summary>
            /// Thickness of each splitter bar; half of it is taken from the docked region's share
            /// and half from the rest.
            /// </summary>
            private const double m_splitterWidth = 5;
            private readonly DockContentPanel m_panel;
            private readonly IList<Tuple<DockPosition, UIElement>> m_collapsedElements;
            private readonly IList<Tuple<DockPosition, DockContentPresenter>> m_dockedElements;
            private readonly DockContentPresenter m_contentElement;
            /// <summary>
            /// Keyed by side, which works because CollectElements makes at most one docked group
            /// per side.
            /// </summary>
            private readonly Dictionary<DockPosition, SplitterHandler> m_splitters = new Dictionary<DockPosition, SplitterHandler>();

            public LayoutPanel(DockContentPanel panel, IList<Tuple<DockPosition, UIElement>> collapsedElements, IList<Tuple<DockPosition, DockContentPresenter>> dockedElements, DockContentPresenter contentElement)
            {
                m_panel = panel;
                m_collapsedElements = collapsedElements;
                m_dockedElements = dockedElements;
                m_contentElement = contentElement;

                // Strips, presenters, splitters and content are all added to both trees here;
                // Dispose undoes this for everything except the splitters.
                foreach (var item in m_collapsedElements)
                {
                    AddLogicalChild(item.Item2);
                    AddVisualChild(item.Item2);
                }

                foreach (var item in m_dockedElements)
                {
                    AddLogicalChild(item.Item2);
                    AddVisualChild(item.Item2);

                    DockContentPanelSplitter splitter = new DockContentPanelSplitter();
                    if (item.Item1 == DockPosition.Left || item.Item1 == DockPosition.Right)
                    {
                        splitter.Width = m_splitterWidth;
                        splitter.Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        splitter.Height = m_splitterWidth;
                        splitter.Cursor = Cursors.SizeNS;
                    }
                    AddLogicalChild(splitter);
                    AddVisualChild(splitter);
                    m_splitters[item.Item1] = new SplitterHandler(m_panel, item.Item1, splitter);
                }

                if (m_contentElement != null)
                {
                    AddLogicalChild(m_contentElement);
                    AddVisualChild(m_contentElement);
                }
            }

            public void Dispose()
            {
                foreach (var item in m_collapsedElements)
                {
                    RemoveLogicalChild(item.Item2);
                    RemoveVisualChild(item.Item2);
                }

                foreach (var item in m_dockedElements)
                {
                    RemoveLogicalChild(item.Item2);
                    RemoveVisualChild(item.Item2);
                }

                if (m_contentElement != null)
                {
                    RemoveLogicalChild(m_contentElement);
                    RemoveVisualChild(m_contentElement);
                }
            }

            /// <summary>
            /// Collapsed strips take their desired width or height from the free rectangle first.
            /// Docked regions then take a fraction of what is left, minus half a splitter, clamped
            /// at zero, and the content gets the remainder. Example: 1000 wide with a Left fraction
            /// of 0.3 gives a 297.5 region, a splitter at x 297.5, and a free rectangle of 697.5
            /// from x 302.5 onward.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                Rect panelRect = new Rect(finalSize);

                foreach (var item in m_collapsedElements)
                {
                    // Measuring against the whole free rectangle tells how thick the strip's
                    // buttons want it to be.
                    item.Item2.Measure(panelRect.Size);

                    Rect itemRect;
                    if (item.Item1 == DockPosition.Left)
                    {
                        var width = item.Item2.DesiredSize.Width;
                        itemRect = new Rect(panelRect.Left, panelRect.Top, width, panelRect.Height);
                        panelRect = new Rect(panelRect.Left + width, panelRect.Top, panelRect.Width - width, panelRect.Height);
                    }
                    else if (item.Item1 == DockPosition.Right)
                    {
                        var width = item.Item2.DesiredSize.Width;
                        itemRect = new Rect(panelRect.Right - width, panelRect.Top, width, panelRect.Height);
                        panelRect = new Rect(panelRect.Left, panelRect.Top, panelRect.Width - width, panelRect.Height);
                    }
                    else if (item.Item1 == DockPosition.Top)
                    {
                        var height = item.Item2.DesiredSize.Height;
                        itemRect = new Rect(panelRect.Left, panelRect.Top, panelRect.Width, height);
                        panelRect = new Rect(panelRect.Left, panelRect.Top + height, panelRect.Width, panelRect.Height - height);
                    }
                    else if (item.Item1 == DockPosition.Bottom)
                    {
                        var height = item.Item2.DesiredSize.Height;
                        itemRect = new Rect(panelRect.Left, panelRect.Bottom - height, panelRect.Width, height);
                        panelRect = new Rect(panelRect.Left, panelRect.Top, panelRect.Width, panelRect.Height - height);
                    }
                    else
                    {
                        // CollectElements maps Content away from both lists, so only a position
                        // other than the four sides reaches this.
                        throw new Exception("unerwartete DockPosition");
                    }

                    item.Item2.Arrange(itemRect);
                }


                foreach (var item in m_dockedElements)
                {
                    var splitterHandler = m_splitters[item.Item1];
                    // Stores the rectangle this region is a fraction of, so a splitter drag
                    // converts the pointer back into a fraction of the same space.
                    splitterHandler.CurrentRect = panelRect;
                    Rect itemRect;
                    if (item.Item1 == DockPosition.Left)
                    {
                        // A fraction of 0 still yields 0 rather than a negative width, and the
                        // splitter then sits at the left edge.
                        var width = Math.Max(0, panelRect.Width * m_panel.SplitterPositionLeft - m_splitterWidth * 0.5);
                        itemRect = new Rect(panelRect.Left, panelRect.Top, width, panelRect.Height);

                        splitterHandler.Splitter.Arrange(new Rect(itemRect.Right, panelRect.Top, m_splitterWidth, panelRect.Height));

                        panelRect = new Rect(panelRect.Left + width + m_splitterWidth, panelRect.Top, Math.Max(0, panelRect.Width - width - m_splitterWidth), panelRect.Height);

                    }
                    else if (item.Item1 == DockPosition.Right)
                    {
                        var width = Math.Max(0, panelRect.Width * m_panel.SplitterPositionRight - m_splitterWidth * 0.5);
                        itemRect = new Rect(panelRect.Right - width, panelRect.Top, width, panelRect.Height);

                        splitterHandler.Splitter.Arrange(new Rect(itemRect.Left - m_splitterWidth, panelRect.Top, m_splitterWidth, panelRect.Height));

                        panelRect = new Rect(panelRect.Left, panelRect.Top, Math.Max(0, panelRect.Width - width - m_splitterWidth), panelRect.Height);
                    }
                    else if (item.Item1 == DockPosition.Top)
                    {
                        var height = Math.Max(0, panelRect.Height * m_panel.SplitterPositionTop - m_splitterWidth * 0.5);
                        itemRect = new Rect(panelRect.Left, panelRect.Top, panelRect.Width, height);
                        splitterHandler.Splitter.Arrange(new Rect(panelRect.Left, itemRect.Bottom, panelRect.Width, m_splitterWidth));
                        panelRect = new Rect(panelRect.Left, panelRect.Top + height + m_splitterWidth, panelRect.Width, Math.Max(0, panelRect.Height - height - m_splitterWidth));
                    }
                    else if (item.Item1 == DockPosition.Bottom)
                    {
                        var height = Math.Max(0, panelRect.Height * m_panel.SplitterPositionBottom - m_splitterWidth * 0.5);
                        itemRect = new Rect(panelRect.Left, panelRect.Bottom - height, panelRect.Width, height);
                        splitterHandler.Splitter.Arrange(new Rect(panelRect.Left, itemRect.Top - m_splitterWidth, panelRect.Width, m_splitterWidth));
                        panelRect = new Rect(panelRect.Left, panelRect.Top, panelRect.Width, Math.Max(0, panelRect.Height - height - m_splitterWidth));
                    }
                    else
                    {
                        throw new Exception("unerwartete DockPosition");
                    }

                    // Docked presenters are measured with their final size because LayoutPanel's
                    // own measure does not measure children.
                    item.Item2.Measure(itemRect.Size);
                    item.Item2.Arrange(itemRect);
                }

                if (m_contentElement != null)
                {
                    m_contentElement.Measure(panelRect.Size);
                    m_contentElement.Arrange(panelRect);
                }

                return base.ArrangeOverride(finalSize);
            }

            /// <summary>
            /// Claims all offered space and does not consult children; the sizes that matter are
            /// set in ArrangeOverride.
            /// </summary>
            protected override Size MeasureOverride(Size availableSize)
            {
                return availableSize;
            }

            protected override int VisualChildrenCount
            {
                get
                {
                    int result = 0;
                    result += m_collapsedElements.Count;
                    // Each docked group contributes its presenter and its splitter.
                    result += m_dockedElements.Count * 2;
                    if (m_contentElement != null)
                        result++;
                    return result;
                }
            }

            /// <summary>
            /// Example with one strip, two docked groups and content: index 0 is the strip, 1 and 2
            /// are the presenters, 3 and 4 their splitters, and 5 the content.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                if (index < m_collapsedElements.Count)
                {
                    return m_collapsedElements[index].Item2;
                }
                index -= m_collapsedElements.Count;

                if (index < m_dockedElements.Count)
                {
                    return m_dockedElements[index].Item2;
                }
                index -= m_dockedElements.Count;

                if (index < m_dockedElements.Count)
                {
                    return m_splitters[m_dockedElements[index].Item1].Splitter;
                }
                index -= m_dockedElements.Count;

                if (m_contentElement != null && index == 0)
                {
                    return m_contentElement;
                }
                throw new IndexOutOfRangeException();
            }

            /// <summary>
            /// Logical order pairs each presenter with its splitter, unlike the visual index order.
            /// </summary>
            protected override IEnumerator LogicalChildren
            {
                get
                {
                    foreach (var item in m_collapsedElements)
                    {
                        yield return item.Item2;
                    }

                    foreach (var item in m_dockedElements)
                    {
                        yield return item.Item2;
                        yield return m_splitters[item.Item1].Splitter;
                    }

                    if (m_contentElement != null)
                        yield return m_contentElement;
                }
            }

            /// <summary>
            /// OnHeaderChanged reports a header upward only when this returns false, that is when
            /// the layout is content plus collapsed strips at most.
            /// </summary>
            internal bool HasDockItems()
            {
                return m_dockedElements.Count > 0;
            }

            internal string GetHeaderText()
            {
                if (m_contentElement != null)
                    return m_contentElement.GetHeaderText();
                return string.Empty;
            }

            internal ImageSource GetHeaderIcon()
            {
                if (m_contentElement != null)
                    return m_contentElement.GetHeaderIcon();
                return null;
            }

            internal GetCreateCustumHeaderControlsEventHandler GetCustomHeaderControlsCallback()
            {
                if (m_contentElement != null)
                    return m_contentElement.GetCustomHeaderControlsCallback();
                return null;
            }


            /// <summary>
            /// Turns splitter drags into new fraction values on the owning panel; the property
            /// change then re-arranges the layout.
            /// </summary>
            private class SplitterHandler
            {
                private readonly DockContentPanel m_panel;
                private readonly DockPosition m_position;
                public readonly DockContentPanelSplitter Splitter;
                public Rect CurrentRect;

                public SplitterHandler(DockContentPanel panel, DockPosition position, DockContentPanelSplitter splitter)
                {
                    m_panel = panel;
                    m_position = position;
                    Splitter = splitter;
                    Splitter.Drag += Splitter_Drag;
                }

                /// <summary>
                /// Left and Top measure from the near edge, Right and Bottom from the far edge.
                /// Example: CurrentRect from x 100, width 800, with a drag at x 340, sets Left to
                /// 0.3; the same drag on a Right splitter sets (900 - 340) / 800 = 0.7. A
                /// zero-sized rectangle is skipped, so no division by zero happens.
                /// </summary>
                private void Splitter_Drag(Point point)
                {
                    switch (m_position)
                    {
                        case DockPosition.Left:
                            if (CurrentRect.Width > 0)
                                m_panel.SplitterPositionLeft = (point.X - CurrentRect.Left) / CurrentRect.Width;
                            return;
                        case DockPosition.Right:
                            if (CurrentRect.Width > 0)
                                m_panel.SplitterPositionRight = (CurrentRect.Right - point.X) / CurrentRect.Width;
                            return;
                        case DockPosition.Top:
                            if (CurrentRect.Height > 0)
                                m_panel.SplitterPositionTop = (point.Y - CurrentRect.Top) / CurrentRect.Height;
                            return;
                        case DockPosition.Bottom:
                            if (CurrentRect.Height > 0)
                                m_panel.SplitterPositionBottom = (CurrentRect.Bottom - point.Y) / CurrentRect.Height;
                            return;
                    }
                }
            }
        }
        #endregion

        #region DockHeader
        /// <summary>
        /// Header area that floats its elements into a new window. A mouse press captures the mouse
        /// and records the start point, and moving with the left button held past the system drag
        /// distance starts the float.
        /// </summary>
        private class DockHeader : ContentControl
        {
            private readonly IEnumerable<UIElement> m_elements;
            private readonly DockContentPanel m_panel;
            private Point m_startDragPoint;

            public DockHeader(IEnumerable<UIElement> elements, DockContentPanel panel)
            {
                m_elements = elements;
                m_panel = panel;
            }

            protected override void OnMouseDown(MouseButtonEventArgs e)
            {
                if (!IsMouseCaptured)
                {
                    // Kept in header coordinates; later it becomes the offset that keeps the grab
                    // point under the cursor in the new window.
                    m_startDragPoint = e.GetPosition(this);
                    CaptureMouse();
                }
                base.OnMouseDown(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point current = e.GetPosition(this);
                    if (Math.Abs(current.X - m_startDragPoint.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(current.Y - m_startDragPoint.Y) >= SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Capture is released before the float, because the new window takes over
                        // the drag.
                        ReleaseMouseCapture();
                        try
                        {
                            StartDraging(PointToScreen(current), m_startDragPoint, m_elements);
                        }
                        catch
                        {
                        }
                    }
                }
                base.OnMouseMove(e);
            }

            /// <summary>
            /// Moves each element out of its panel (invalidating that panel), notes the largest
            /// render size, and re-docks the element as Content in a new header-less panel. The
            /// window is sized to max(size + 4, 400) by max(size + 32, 400). Example: a 600x300
            /// element gives 604x400.
            /// </summary>
            private void StartDraging(Point location, Point delta, IEnumerable<UIElement> elements)
            {
                Size maxSize = new Size(0, 0);
                var dockPanel = new DockContentPanel()
                {
                    CreateContentHeader = false,
                    RootPanel = m_panel.RootPanel ?? m_panel
                };

                foreach (var item in elements)
                {
                    m_panel.Children.Remove(item);

                    if (!double.IsNaN(item.RenderSize.Width))
                        maxSize.Width = Math.Max(maxSize.Width, item.RenderSize.Width);
                    if (!double.IsNaN(item.RenderSize.Height))
                        maxSize.Height = Math.Max(maxSize.Height, item.RenderSize.Height);

                    DockContentPanel.SetDock(item, DockPosition.Content);
                    dockPanel.Children.Add(item);
                }

                // The floating window gets the same root panel as the source, so drops can be
                // routed back into the main layout.
                DockingWindow dockingWindow = new DockingWindow(m_panel.RootPanel ?? m_panel)
                {
                    Content = dockPanel,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Left = 0,
                    Top = 0,
                    Width = Math.Max(maxSize.Width + 4, 400),
                    Height = Math.Max(maxSize.Height + 32, 400),
                };
                dockingWindow.Owner = Application.Current.MainWindow;
                // The window is shown at 0,0 first so PointFromScreen can turn the screen point
                // into the window's own units; those units then become Left and Top, minus the
                // grab offset.
                dockingWindow.Show();
                Point mousePoint = dockingWindow.PointFromScreen(location);
                dockingWindow.Left = mousePoint.X - delta.X;
                dockingWindow.Top = mousePoint.Y - delta.Y;
                dockingWindow.StartDraging();

                // Raised only after the window is shown and its drag has begun.
                m_panel.DockingWindowCrated?.Invoke(dockingWindow);
            }

            /// <summary>
            /// Ends a press that never went past the drag distance.
            /// </summary>
            protected override void OnMouseUp(MouseButtonEventArgs e)
            {
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
                base.OnMouseUp(e);
            }
        }
        #endregion

        #region DockContentPresenter
        /// <summary>
        /// Hosts one element, either a child or a TabControl of children, below an optional 23-high
        /// header. The header holds icon, title, custom controls, a pin button and a close button,
        /// and is wrapped in a DockHeader so that dragging it floats the whole group. As
        /// IDockContentPresenter it is also what DragWindwowOver receives as the hovered target.
        /// </summary>
        private class DockContentPresenter : ContentControl, IDockContentPresenter, IDisposable
        {
            private readonly DockContentPanel m_parent;
            private UIElement m_content;
            private readonly DockPosition m_dockPosition;
            private readonly Grid m_headerPanel;
            private readonly StackPanel m_customHeaderControls;
            private Image m_headerIconElement;
            private UIElement m_headerTextElement;
            private DockHeader m_dockHeader;
            private readonly Brush m_buttonMouseOverBrush;

            private ImageSource m_currentHeaderIcon;
            private string m_currentHeaderText = string.Empty;
            private GetCreateCustumHeaderControlsEventHandler m_currentGetHeaderControlsCallback;
           
            public DockContentPresenter(DockContentPanel parent, DockPosition dockPosition, UIElement content, IList<UIElement> elements, bool createHeader)
            {
                m_parent = parent;
                m_content = content;
                m_dockPosition = dockPosition;
                Elements = elements;


                if (m_content != null)
                {
                    AddVisualChild(m_content);
                    AddLogicalChild(m_content);
                }

                m_customHeaderControls = new StackPanel() { Orientation = Orientation.Horizontal };
                // Header grid columns: 0 icon, 1 title (star width), 2 custom controls, 3 pin, 4
                // close.
                Grid.SetColumn(m_customHeaderControls, 2);

                // No header is built for a nested DockContentPanel, or for the placeholder
                // presenter whose element list is null.
                if (createHeader)
                {
                    if (!(content is DockContentPanel))
                    {
                        if (elements != null)
                        {
                            // FindResource throws when a key cannot be resolved, so both brush
                            // keys must be reachable from this element.
                            m_buttonMouseOverBrush = FindResource("TitlebarButtonBackgroundHighlighted") as Brush;
                            m_headerPanel = new Grid() { Height = 23, Background = FindResource("WindowTitleBackground") as Brush };
                            m_headerPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                            m_headerPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            m_headerPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                            m_headerPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                            m_headerPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                            m_headerPanel.Children.Add(m_customHeaderControls);

                            Button buttonHide = new Button()
                            {
                                Content = ResourcesCached.Thumbtack.ToFrameworkElement(9, 13, new Thickness(1)),
                                ToolTip = GlobalTranslatorService.Translate("in den Hintergrund"),
                                Background = Brushes.Transparent,
                                Width = 20,
                                BorderBrush = null,
                            };
                            // Enter and leave share one handler, which reads IsMouseOver to decide
                            // between the highlight brush and transparent.
                            buttonHide.MouseEnter += ButtonHeader_MousEnter;
                            buttonHide.MouseLeave += ButtonHeader_MousEnter;
                            // Pins the whole group: every element shown here, including all tabs
                            // of a TabControl, collapses into the strip for this side.
                            new ButtonClickHandler(buttonHide, () =>
                            {
                                foreach (var item in elements)
                                {
                                    SetIsCollapsed(item, true);
                                }
                            });
                            Grid.SetColumn(buttonHide, 3);
                            m_headerPanel.Children.Add(buttonHide);

                            Button buttonClose = new Button()
                            {
                                Content = '\xE106', // kEy Segoe MDL2 Assets und Segoe UI Symbol Schriftart
                                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Bold,
                                FontSize = 10,
                                Background = Brushes.Transparent,
                                Width = 20,
                                BorderBrush = null,
                                ToolTip = GlobalTranslatorService.Translate("schließen")
                            };
                            buttonClose.MouseEnter += ButtonHeader_MousEnter;
                            buttonClose.MouseLeave += ButtonHeader_MousEnter;
                            // Closes every element in the group by removing it from the owning
                            // panel's Children.
                            new ButtonClickHandler(buttonClose, () =>
                            {
                                foreach (var item in elements)
                                {
                                    parent.Children.Remove(item);
                                }
                            });
                            Grid.SetColumn(buttonClose, 4);
                            m_headerPanel.Children.Add(buttonClose);

                            m_dockHeader = new DockHeader(elements, parent) { Content = m_headerPanel, Height = 23 };
                            AddVisualChild(m_dockHeader);
                            AddLogicalChild(m_dockHeader);
                        }
                    }
                }
                // Called with the hosted control itself, so a TabControl host shows the
                // TabControl's own attached values until its selection changes.
                UpdateHeader(content);
            }

            /// <summary>
            /// Treats transparent or empty parts inside its bounds as hits, so hit tests over an
            /// empty region still find this presenter.
            /// </summary>
            protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
            {
                var hit = base.HitTestCore(hitTestParameters);
                if (hit == null)
                {
                    if (hitTestParameters.HitPoint.X >= 0 && hitTestParameters.HitPoint.X <= ActualWidth)
                    {
                        if (hitTestParameters.HitPoint.Y >= 0 && hitTestParameters.HitPoint.Y <= ActualHeight)
                        {
                            return new GeometryHitTestResult(this, IntersectionDetail.Empty);
                        }
                    }
                }
                return hit;
            }

            private void ButtonHeader_MousEnter(object sender, MouseEventArgs e)
            {
                (sender as Button).Background = (sender as Button).IsMouseOver ? m_buttonMouseOverBrush : Brushes.Transparent;
            }

            #region Update Headertitle

            internal string GetHeaderText()
            {
                return m_currentHeaderText;
            }

            internal ImageSource GetHeaderIcon()
            {
                return m_currentHeaderIcon;
            }

            internal GetCreateCustumHeaderControlsEventHandler GetCustomHeaderControlsCallback()
            {
                return m_currentGetHeaderControlsCallback;
            }

            #endregion

            #region VisualChildren
            protected override int VisualChildrenCount
            {
                get
                {
                    int result = 0;
                    if (m_content != null)
                        result++;
                    if (m_dockHeader != null)
                        result++;
                    return result;
                }
            }
            /// <summary>
            /// Content takes index 0 when present, with the header at 1; without content the header
            /// moves to index 0.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                if (index == 0)
                {
                    if (m_content != null)
                        return m_content;
                    if (m_dockHeader != null)
                        return m_dockHeader;
                }
                else if (index == 1)
                {
                    if (m_content != null)
                    {
                        if (m_dockHeader != null)
                        {
                            return m_dockHeader;
                        }
                    }
                }
                throw new IndexOutOfRangeException();
            }

            protected override IEnumerator LogicalChildren
            {
                get
                {
                    if (m_content != null)
                        yield return m_content;
                    if (m_dockHeader != null)
                        yield return m_dockHeader;
                }
            }
            #endregion

            /// <summary>
            /// The header uses its fixed Height at the top and the content gets the rest. Example:
            /// with a 23-high header in a 200-high slot, the content spans y 23 to 200.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                var headerHeight = m_dockHeader?.Height ?? 0;

                m_dockHeader?.Arrange(new Rect(0, 0, finalSize.Width, headerHeight));
                m_content?.Arrange(new Rect(0, headerHeight, finalSize.Width, Math.Max(0, finalSize.Height - headerHeight)));
                return finalSize;
            }

            /// <summary>
            /// Desired size is the content's desired size plus the header height; with no content
            /// the result is 0x0 even when a header exists.
            /// </summary>
            protected override Size MeasureOverride(Size availableSize)
            {
                base.MeasureOverride(availableSize);
                var headerHeight = m_dockHeader?.Height ?? 0;

                m_dockHeader?.Measure(new Size(availableSize.Width, headerHeight));
                m_content?.Measure(new Size(availableSize.Width, Math.Max(0, availableSize.Height - headerHeight)));

                if (m_content != null)
                    return new Size(m_content.DesiredSize.Width, m_content.DesiredSize.Height + headerHeight);
                return new Size(0, 0);
            }

            /// <summary>
            /// Frees the hosted element from this presenter so the next build can give it a new
            /// parent.
            /// </summary>
            public void Dispose()
            {
                if (m_content != null)
                {
                    RemoveVisualChild(m_content);
                    RemoveLogicalChild(m_content);
                    m_content = null;
                }

                if (m_headerTextElement != null)
                {
                    m_headerPanel.Children.Remove(m_headerTextElement);
                }
                m_headerTextElement = null;
            }

            /// <summary>
            /// Removes the previous icon, title and custom controls, resets the cached values, then
            /// reads the element's attached values. The cache is filled even when there is no
            /// header grid, which is how the content presenter's title reaches OnHeaderChanged.
            /// Finally the owning panel is told to recompute its header.
            /// </summary>
            internal void UpdateHeader(UIElement element)
            {
                // A title element exists only when a header grid exists, so m_headerPanel is not
                // null inside this branch.
                if (m_headerTextElement != null)
                {
                    m_headerPanel.Children.Remove(m_headerTextElement);
                }
                m_headerTextElement = null;

                if (m_headerIconElement != null)
                {
                    m_headerPanel.Children.Remove(m_headerIconElement);
                }
                m_headerIconElement = null;

                if (m_headerPanel != null)
                {
                    m_headerPanel.Children.Remove(m_customHeaderControls);
                }

                m_currentHeaderText = string.Empty;
                m_currentHeaderIcon = null;
                m_currentGetHeaderControlsCallback = null;
                m_customHeaderControls.Children.Clear();

                if (element != null)
                {
                    m_currentHeaderText = DockContentPanel.GetHeaderText(element);
                    m_currentHeaderIcon = DockContentPanel.GetHeaderIcon(element);
                    m_currentGetHeaderControlsCallback = DockContentPanel.GetCreateCustumHeaderControls(element);
                }

                if (m_headerPanel != null)
                {
                    if (m_currentHeaderIcon != null)
                    {
                        m_headerIconElement = new Image()
                        {
                            Width = 22,
                            Height = 22,
                            Source = m_currentHeaderIcon
                        };
                        m_headerPanel.Children.Add(m_headerIconElement);
                    }

                    if (!string.IsNullOrWhiteSpace(m_currentHeaderText))
                    {
                        m_headerTextElement = new TextBlock()
                        {
                            Text = m_currentHeaderText,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(2, 0, 0, 0),
                        };
                        Grid.SetColumn(m_headerTextElement, 1);
                        m_headerPanel.Children.Add(m_headerTextElement);
                    }


                    // The custom panel joins the grid only if the callback yields at least one
                    // control.
                    if (m_currentGetHeaderControlsCallback != null)
                    {
                        bool first = true;
                        foreach (var item in m_currentGetHeaderControlsCallback(16))
                        {
                            if (first)
                            {
                                m_headerPanel.Children.Add(m_customHeaderControls);
                                first = false;
                            }

                            // Each control is inserted at the front, so the displayed order
                            // reverses the callback's order. Example: X then Y shows as Y, X.
                            m_customHeaderControls.Children.Insert(0, item);
                        }
                    }
                }
                m_parent.OnHeaderChanged();
            }

            #region IDockContentPresenter Members

            public DockContentPanel Panel
            {
                get { return m_parent; }
            }


            /// <summary>
            /// The group of children this presenter shows; it is the same list the header's drag
            /// and buttons act on.
            /// </summary>
            public readonly IList<UIElement> Elements;

            public DockPosition DockPosition
            {
                get { return m_dockPosition; }
            }

            public UIElement Element
            {
                get { return m_content; }
            }

            Size IDockContentPresenter.RenderSize
            {
                get { return RenderSize; }
            }

            Point IDockContentPresenter.PointToScreen(Point point)
            {
                return PointToScreen(point);
            }
            #endregion
        }
        #endregion

        #region DragOverPanel
        /// <summary>
        /// Borderless, transparent, taskbar-less overlay window holding five drop buttons in a
        /// cross on a 3x3 grid. Cells are 32 + 3 = 35, so the window is 105x105. A translucent
        /// polygon of the same cross shape is painted behind the buttons.
        /// </summary>
        private class DragOverPanel : Window
        {
            private readonly DragService m_dragService;

            private Button m_lastDragButton;
            private readonly Button m_buttonContent;

            public DragOverPanel(DragService dragService)
            {
                m_dragService = dragService;
                AllowsTransparency = true;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                WindowStartupLocation = WindowStartupLocation.Manual;
                WindowStyle = WindowStyle.None;

                double buttonSize = 32;
                double margin = 3;
                double gridSize = buttonSize + margin;

                Grid grid = new Grid();

                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(gridSize, GridUnitType.Pixel) });
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(gridSize, GridUnitType.Pixel) });
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(gridSize, GridUnitType.Pixel) });

                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(gridSize, GridUnitType.Pixel) });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(gridSize, GridUnitType.Pixel) });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(gridSize, GridUnitType.Pixel) });

                CreateDragButton(DockPosition.Top, ResourcesCached.DragToTop, GlobalTranslatorService.Translate("oben"), 0, 1, buttonSize, grid);
                CreateDragButton(DockPosition.Left, ResourcesCached.DragToLeft, GlobalTranslatorService.Translate("links"), 1, 0, buttonSize, grid);
                m_buttonContent = CreateDragButton(DockPosition.Content, ResourcesCached.DragToContent, GlobalTranslatorService.Translate("Inhalt"), 1, 1, buttonSize, grid);
                CreateDragButton(DockPosition.Right, ResourcesCached.DragToRight, GlobalTranslatorService.Translate("rechts"), 1, 2, buttonSize, grid);
                CreateDragButton(DockPosition.Bottom, ResourcesCached.DragToBottom, GlobalTranslatorService.Translate("unten"), 2, 1, buttonSize, grid);

                Content = grid;
                Width = gridSize * 3;
                Height = gridSize * 3;

                // Points are in cell units: the outline of the cross from the top arm clockwise,
                // with corners cut at half-cell steps between arms.
                var polygon = new Polygon()
                {
                    Fill = new SolidColorBrush(Color.FromArgb(50, 0, 0, 255)),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                };
                polygon.Points.Add(new Point(gridSize * 1, 0));
                polygon.Points.Add(new Point(gridSize * 2, 0));
                polygon.Points.Add(new Point(gridSize * 2, gridSize * 0.5));
                polygon.Points.Add(new Point(gridSize * 2.5, gridSize));
                polygon.Points.Add(new Point(gridSize * 3, gridSize));
                polygon.Points.Add(new Point(gridSize * 3, gridSize * 2));
                polygon.Points.Add(new Point(gridSize * 2.5, gridSize * 2));
                polygon.Points.Add(new Point(gridSize * 2, gridSize * 2.5));
                polygon.Points.Add(new Point(gridSize * 2, gridSize * 3));
                polygon.Points.Add(new Point(gridSize * 1, gridSize * 3));
                polygon.Points.Add(new Point(gridSize * 1, gridSize * 2.5));
                polygon.Points.Add(new Point(gridSize * 0.5, gridSize * 2));
                polygon.Points.Add(new Point(0, gridSize * 2));
                polygon.Points.Add(new Point(0, gridSize));
                polygon.Points.Add(new Point(gridSize * 0.5, gridSize));
                polygon.Points.Add(new Point(gridSize * 1, gridSize * 0.5));

                Background = new VisualBrush(polygon)
                {
                    AlignmentX = AlignmentX.Center,
                    AlignmentY = AlignmentY.Center,
                    Stretch = Stretch.None
                };
            }

            /// <summary>
            /// Buttons start at half opacity; Tag holds the DockPosition that TryDrop returns when
            /// the button is hit.
            /// </summary>
            private static Button CreateDragButton(DockPosition dockPos, Drawing buttonContent, string toolTip, int row, int column, double buttonSize, Grid grid)
            {
                Button b = new Button()
                {
                    Width = buttonSize,
                    Height = buttonSize,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Opacity = 0.5,
                    Content = buttonContent.ToFrameworkElement(24, 24),
                    ToolTip = new ToolTip() { Content = toolTip },
                    Tag = dockPos
                };

                Grid.SetColumn(b, column);
                Grid.SetRow(b, row);
                grid.Children.Add(b);
                return b;
            }

            /// <summary>
            /// Hides the centre button when the panel refuses content drops and the pointer is over
            /// a content region. It then brings the button under the point to full opacity and
            /// returns the previously highlighted one to half.
            /// </summary>
            public void SetDragPosition(Point point, DockPosition destinationPosition)
            {
                m_buttonContent.Visibility = (m_dragService.Panel.CanDragToContent || destinationPosition != DockPosition.Content) ? Visibility.Visible : Visibility.Collapsed;

                var button = HitButton(point);

                if (m_lastDragButton != button)
                {
                    if (m_lastDragButton != null)
                        m_lastDragButton.Opacity = 0.5;

                    m_lastDragButton = button;

                    if (m_lastDragButton != null)
                        m_lastDragButton.Opacity = 1;
                }
            }

            /// <summary>
            /// Hit-tests the overlay at a point and, for each visual hit, walks up visual parents
            /// until a Button is found; the first Button stops the test. A hit on a button that is
            /// not visible counts as no hit.
            /// </summary>
            private Button HitButton(Point point)
            {
                Button hitButton = null;

                VisualTreeHelper.HitTest(this, null, result =>
                {
                    DependencyObject obj = result.VisualHit;
                    while (obj != null)
                    {
                        hitButton = obj as Button;
                        if (hitButton != null)
                        {
                            return HitTestResultBehavior.Stop;
                        }
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                    return HitTestResultBehavior.Continue;
                }, new PointHitTestParameters(point));
                if (hitButton != null && hitButton.Visibility != Visibility.Visible)
                    return null;

                return hitButton;
            }

            /// <summary>
            /// Reports false with Content when no visible button is under the point.
            /// </summary>
            public bool TryDrop(Point pos, out DockPosition destinationDock)
            {
                var button = HitButton(pos);
                if (button != null)
                {
                    destinationDock = (DockPosition)button.Tag;
                    return true;
                }

                destinationDock = DockPosition.Content;
                return false;
            }
        }
        #endregion

        #region DragService
        /// <summary>
        /// Ties one drag overlay to the panel being dragged over. Disposing it runs the callback
        /// supplied by DragWindwowOver, which closes the overlay and clears the panel's reference.
        /// </summary>
        private class DragService : IDragService, IDisposable
        {
            private readonly DockContentPanel m_panel;
            private readonly Action m_disposeCallback;

            public readonly DragOverPanel DragPanel;

            private IDockContentPresenter m_dragOverControl;



            /// <summary>
            /// Setting a different hovered control re-centres the overlay on that control; setting
            /// the same or a null control leaves the overlay where it is.
            /// </summary>
            public IDockContentPresenter DragOverControl
            {
                get { return m_dragOverControl; }
                set
                {
                    if (m_dragOverControl != value)
                    {
                        m_dragOverControl = value;
                        if (m_dragOverControl != null)
                        {
                            // PointToScreen returns device pixels while Window.Left and Top use
                            // device-independent units, so the centre is divided by the display
                            // scale. Example: a centre at 1500,900 at 1.5 scale gives 1000,600,
                            // and the overlay's Left becomes 1000 - 52.5.
                            var centerPos = m_dragOverControl.PointToScreen(new Point(m_dragOverControl.RenderSize.Width * 0.5, m_dragOverControl.RenderSize.Height * 0.5));
                            var scaling = GetResolutionScale(m_dragOverControl as Visual);
                            DragPanel.Left = centerPos.X / scaling.X - DragPanel.Width * 0.5;
                            DragPanel.Top = centerPos.Y / scaling.Y - DragPanel.Height * 0.5;
                        }
                    }
                }
            }

            public DockContentPanel Panel
            {
                get { return m_panel; }
            }

            public IDockContentPresenter DragOverPanel
            {
                get { return m_dragOverControl; }
            }

            private static Point GetResolutionScale(Visual visual)
            {
                var source = PresentationSource.FromVisual(visual);
                // PresentationSource.FromVisual needs the hovered control to be shown in a window;
                // M11 and M22 are its horizontal and vertical device scale.
                return new Point(source.CompositionTarget.TransformToDevice.M11, source.CompositionTarget.TransformToDevice.M22);
            }

            public DragService(DockContentPanel panel, Action dispodeCallback)
            {
                m_panel = panel;
                m_disposeCallback = dispodeCallback;

                DragPanel = new DragOverPanel(this);
            }

            public void Dispose()
            {
                m_disposeCallback();
            }

            public void SetDragPosition(Point point, DockPosition destinationPosition)
            {
                DragPanel.SetDragPosition(point, destinationPosition);
            }

            /// <summary>
            /// Always returns the hovered presenter, even when the point misses every button and
            /// the result is false.
            /// </summary>
            public bool TryDrop(Point screenPos, out DockPosition destinationDock, out IDockContentPresenter dockContentPresenter)
            {
                dockContentPresenter = m_dragOverControl;
                return DragPanel.TryDrop(DragPanel.PointFromScreen(screenPos), out destinationDock);

            }
        }
        #endregion

        #region CreateContentHeader

        /// <summary>
        /// Setting the callback rebuilds at once, since it decides whether the content region gets
        /// a header.
        /// </summary>
        internal Func<int, bool> CreateContentHeaderCallback
        {
            get
            {
                return m_createContentHeaderCallback;
            }
            set
            {
                m_createContentHeaderCallback = value;
                InvalidateStructure();
            }
        }

        #endregion

        #region CreateContentHeader Property
        public bool CreateContentHeader
        {
            get { return (bool)GetValue(CreateContentHeaderProperty); }
            set { SetValue(CreateContentHeaderProperty, value); }
        }

        private Func<int, bool> m_createContentHeaderCallback;
        #endregion

        #region CanDragToContent Property
        public bool CanDragToContent
        {
            get { return (bool)GetValue(CanDragToContentProperty); }
            set { SetValue(CanDragToContentProperty, value); }
        }
        #endregion

        #region ForceContentTabPages Property
        /// <summary>
        /// When true, even a single content element is placed in a TabControl.
        /// </summary>
        public bool ForceContentTabPages
        {
            get { return (bool)GetValue(ForceContentTabPagesProperty); }
            set { SetValue(ForceContentTabPagesProperty, value); }
        }
        #endregion

        #region FillLastDockToContent Property
        /// <summary>
        /// When true, and no child is docked to Content, the last docked group fills the centre at
        /// build time; SetLastElementsToContent also checks it.
        /// </summary>
        public bool FillLastDockToContent
        {
            get { return (bool)GetValue(FillLastDockToContentProperty); }
            set { SetValue(FillLastDockToContentProperty, value); }
        }
        #endregion

        #region SplitterPosition Property
        public double SplitterPositionLeft
        {
            get { return (double)GetValue(SplitterPositionLeftProperty); }
            set { SetValue(SplitterPositionLeftProperty, value); }
        }
        public double SplitterPositionTop
        {
            get { return (double)GetValue(SplitterPositionTopProperty); }
            set { SetValue(SplitterPositionTopProperty, value); }
        }
        public double SplitterPositionRight
        {
            get { return (double)GetValue(SplitterPositionRightProperty); }
            set { SetValue(SplitterPositionRightProperty, value); }
        }
        public double SplitterPositionBottom
        {
            get { return (double)GetValue(SplitterPositionBottomProperty); }
            set { SetValue(SplitterPositionBottomProperty, value); }
        }
        #endregion
        #region DefaultDockingWindowTitle
        /// <summary>
        /// Default creation title of a <see cref="DockingWindow"/> when content is floated.
        /// </summary>
        public string DefaultDockingWindowTitle
        {
            get { return (string)GetValue(DefaultDockingWindowTitleProperty); }
            set { SetValue(DefaultDockingWindowTitleProperty, value); }
        }
        #endregion
        #region DefaultDockingWindowIcon
        /// <summary>
        /// Default creation icon of a <see cref="DockingWindow"/> when content is floated.
        /// </summary>
        public ImageSource DefaultDockingWindowIcon
        {
            get { return (ImageSource)GetValue(DefaultDockingWindowIconProperty); }
            set { SetValue(DefaultDockingWindowIconProperty, value); }
        }
        #endregion

        #region IAddChild Members

        /// <summary>
        /// XAML children arrive here; anything other than a UIElement is rejected with
        /// ArgumentException.
        /// </summary>
        void IAddChild.AddChild(object value)
        {
            if (value is UIElement)
            {
                m_children.Add(value as UIElement);
            }
            else
                throw new ArgumentException("is not an UIElement");
        }

        /// <summary>
        /// Whitespace between XAML elements is ignored; any other text is refused.
        /// </summary>
        void IAddChild.AddText(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
                throw new NotSupportedException("cannot add text");
        }


        #endregion

        #region HeaderChanged
        /// <summary>
        /// Exposes a header only when the layout has no docked side regions; it then copies the
        /// content presenter's text, icon and callback. Each presenter's UpdateHeader and the end
        /// of BuildStructure call this, and HeaderChanged fires every time, even when nothing
        /// changed.
        /// </summary>
        private void OnHeaderChanged()
        {
            m_currentHeaderText = string.Empty;
            m_currentHeaderIcon = null;
            m_currentGetHeaderControls = null;

            if (m_visualChild != null && !m_visualChild.HasDockItems())
            {
                m_currentHeaderText = m_visualChild.GetHeaderText();
                m_currentHeaderIcon = m_visualChild.GetHeaderIcon();
                m_currentGetHeaderControls = m_visualChild.GetCustomHeaderControlsCallback();
            }

            HeaderChanged?.Invoke(this);
        }

        private ImageSource m_currentHeaderIcon;
        private GetCreateCustumHeaderControlsEventHandler m_currentGetHeaderControls;
        #endregion

        #region lastSelectedElements
        /// <summary>
        /// No-op when the element is already the newest selection. A child is moved to the end of
        /// the history and the layout is rebuilt so its tab gets selected; a non-child is only
        /// removed from the history, with no rebuild.
        /// </summary>
        public void SetSelectedElement(UIElement element)
        {
            if (m_lastSelectedElements.Count > 0 && m_lastSelectedElements[m_lastSelectedElements.Count - 1] == element)
                return;

            m_lastSelectedElements.Remove(element);
            if (m_children.Contains(element))
            {
                m_lastSelectedElements.Add(element);
                InvalidateStructure();
            }
        }

        /// <summary>
        /// Returns -1 for an element that was never selected; higher numbers mean more recent.
        /// </summary>
        internal int GetSelectionIndex(UIElement element)
        {
            return m_lastSelectedElements.IndexOf(element);
        }

        internal void ClearLastSelectionElements()
        {
            m_lastSelectedElements.Clear();
        }
        #endregion

        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Treats empty space inside the panel's bounds as a hit, so the panel can be found under
        /// the pointer even where nothing is drawn.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            var hit = base.HitTestCore(hitTestParameters);
            if (hit == null)
            {
                if (hitTestParameters.HitPoint.X >= 0 && hitTestParameters.HitPoint.X <= ActualWidth)
                {
                    if (hitTestParameters.HitPoint.Y >= 0 && hitTestParameters.HitPoint.Y <= ActualHeight)
                    {
                        return new GeometryHitTestResult(this, IntersectionDetail.Empty);
                    }
                }
            }
            return hit;
        }

        #region IDockContentPresenter Members

        /// <summary>
        /// When the panel itself is the drop target it presents itself as a content region with no
        /// single element.
        /// </summary>
        DockPosition IDockContentPresenter.DockPosition
        {
            get { return DockPosition.Content; }
        }

        UIElement IDockContentPresenter.Element
        {
            get { return null; }
        }

        DockContentPanel IDockContentPresenter.Panel
        {
            get { return this; }
        }

        Size IDockContentPresenter.RenderSize
        {
            get { return RenderSize; }
        }

        Point IDockContentPresenter.PointToScreen(Point point)
        {
            return PointToScreen(point);
        }
        #endregion


        #region Callbacks
        /// <summary>
        /// Contract for turning an element into a string id and back, such as for saving and
        /// restoring which elements sit where.
        /// </summary>
        public interface IConfigSerialisationParameter
        {
            string ToIdentification(UIElement element);
            UIElement FromIdentification(string id);
        }
        #endregion
    }
}
