/*
 * Hosts child elements as movable, resizable document windows inside one WPF control. Attached
 * properties on each child hold its edges as fractions of the container's size, its stacking order
 * and its window state. Changes to these properties reach the owning container through a static
 * child-to-container map, and either request a new arrange or discard the cached, sorted list of
 * child records. That list drives visual-child order, layout, drag hit priority and active-window
 * marking, and minimized children are swapped for small buttons laid out along the bottom edge. A
 * left press over a region that a child's drag callback claims starts a captured drag, whose
 * nested service rewrites the edge fractions on each move, snapping to container edges and
 * neighbouring windows, until the left button is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Calvitro.Gui.Wpf.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Children is the XAML content property, so elements written inside the tag arrive through
    /// IAddChild.AddChild and land in Children.
    /// </summary>
    [ContentProperty("Children")]
    public class MdiContainer : System.Windows.Controls.Control, IAddChild
    {
        /// <summary>
        /// When true, releasing the mouse over a child brings that child to the front, unless the
        /// event is already handled; defaults to true.
        /// </summary>
        public static readonly DependencyProperty ReorderZPositionsProperty =
            DependencyProperty.Register("ReorderZPositions", typeof(bool), typeof(MdiContainer), new PropertyMetadata(true));

        /// <summary>
        /// Attached stacking order of a child: among non-minimized children, higher values are
        /// drawn above lower ones. Changing it discards the cached child order.
        /// </summary>
        public static readonly DependencyProperty ZPositionProperty =
            DependencyProperty.RegisterAttached("ZPosition", typeof(int), typeof(MdiContainer),
                new FrameworkPropertyMetadata(0, OnZPositionChanged));

        /// <summary>
        /// Attached left edge as a fraction of the container width. Left, Top, Right and Bottom
        /// default to the full area 0,0,1,1; in a container 800 wide, Left 0.25 places the child at
        /// 200 pixels. Changes only request a new arrange.
        /// </summary>
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(MdiContainer),
                new FrameworkPropertyMetadata(0.0, OnPositionChanged));

        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(MdiContainer),
                new FrameworkPropertyMetadata(0.0, OnPositionChanged));

        /// <summary>
        /// Right is a fraction measured from the container's left side, not a distance from its
        /// right side, so the default 1 reaches the far edge; Bottom works the same way from the
        /// top.
        /// </summary>
        public static readonly DependencyProperty RightProperty =
            DependencyProperty.RegisterAttached("Right", typeof(double), typeof(MdiContainer),
                new FrameworkPropertyMetadata(1.0, OnPositionChanged));

        public static readonly DependencyProperty BottomProperty =
            DependencyProperty.RegisterAttached("Bottom", typeof(double), typeof(MdiContainer),
                new FrameworkPropertyMetadata(1.0, OnPositionChanged));

        /// <summary>
        /// Attached window state. Minimized swaps the child's visual for a button, Maximized makes
        /// it fill the container, and any change rebuilds the child order and raises the static
        /// StateChanged event.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State", typeof(WindowState), typeof(MdiContainer),
                new FrameworkPropertyMetadata(WindowState.Normal, OnStateChanged));

        /// <summary>
        /// Attached callback the container asks which drag mode applies, passing a point relative
        /// to the child's bounds and the child's size. Children without one cannot be moved or
        /// resized by the container.
        /// </summary>
        public static readonly DependencyProperty MdiChildDragCallbackProperty =
            DependencyProperty.RegisterAttached("MdiChildDragCallback", typeof(MdiChildDragHandler), typeof(MdiContainer),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Title and Icon are shown by the button that stands in for a minimized child.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(MdiContainer),
                new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon", typeof(ImageSource), typeof(MdiContainer),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Shared by all containers so the static property-changed callbacks can find the container
        /// that owns a child. Entries are added when children arrive or the container loads, and
        /// removed when children leave or the container unloads.
        /// </summary>
        static readonly Dictionary<UIElement, MdiContainer> m_childParentDict = new Dictionary<UIElement, MdiContainer>();

        /// <summary>
        /// Per-child record in the cached order: the element actually shown (the child itself or
        /// its minimized button), its ZPosition and state when the cache was built, and the bounds
        /// it last received in ArrangeOverride.
        /// </summary>
        class ChildInfo
        {
            readonly UIElement m_child;
            readonly int m_index;
            readonly WindowState m_state;
            /// <summary>
            /// Stays null for minimized entries and for any entry built after the last arrange, so
            /// drag hit tests and snapping skip such entries.
            /// </summary>
            Rect? m_currentBounds;

            public ChildInfo(UIElement child, int index, WindowState state)
            {
                m_child = child;
                m_index = index;
                m_state = state;
            }

            public UIElement VisualChild { get { return this.m_child; } }
            public int Index { get { return this.m_index; } }
            public WindowState State { get { return this.m_state; } }
            public Rect? CurrentBounds { get { return m_currentBounds; } set { m_currentBounds = value; } }
        }
                
        /// <summary>
        /// Elements currently attached as visual and logical children. Each cache rebuild is
        /// compared against this list, so stale elements, such as the buttons of children that were
        /// restored, get detached.
        /// </summary>
        readonly List<UIElement> m_visualChilds = new List<UIElement>();
        readonly ObservableCollection<UIElement> m_children;
        /// <summary>
        /// Null means out of date: InvalidateZOrder clears it and ChildInfos rebuilds it on next
        /// use.
        /// </summary>
        List<ChildInfo> m_childInfosCache;

        public bool ReorderZPositions
        {
            get { return (bool)GetValue(ReorderZPositionsProperty); }
            set { SetValue(ReorderZPositionsProperty, value); }
        }

        public MdiContainer()
        {
            m_children = new ObservableCollection<UIElement>();
            m_children.CollectionChanged += Children_CollectionChanged;
            // Mappings are dropped on Unloaded, so loading again must register every child and
            // rebuild the order.
            Loaded += (s, e) =>
            {
                foreach(var item in m_children)
                    m_childParentDict[item] = this;
                InvalidateZOrder();
            };
            Unloaded += (s, e) => RemoveChildMappings();
            
            // set default background brush
            Background = FindResource("BackgroundNormal") as Brush;
            // Clipping keeps children whose fractions reach beyond 0..1, as a horizontal move can
            // leave them, from drawing outside the container.
            ClipToBounds = true;
        }

        /// <summary>
        /// Keeps the static map in step with Children and discards the cached order on every
        /// change.
        /// </summary>
        void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no old items, so every mapping to this container is dropped and the
            // children still present are registered again.
            if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                RemoveChildMappings();
                foreach(var item in m_children)
                    m_childParentDict[item] = this;
            }
            if(e.OldItems != null)
            {
                foreach(UIElement item in e.OldItems)
                {
                    MdiContainer parent;
                    // The entry is removed only if it still names this container, so a child
                    // already added to another container keeps that mapping.
                    if(m_childParentDict.TryGetValue(item, out parent) && parent == this)
                    {
                        m_childParentDict.Remove(item);
                    }
                }
            }
            if(e.NewItems != null)
            {
                foreach(UIElement item in e.NewItems)
                {
                    m_childParentDict[item] = this;
                }
            }
            InvalidateZOrder();
        }

        public static void SetTitle(UIElement element, string value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(TitleProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static string GetTitle(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (string) element.GetValue(TitleProperty);
        }

        public static void SetIcon(UIElement element, ImageSource value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IconProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static ImageSource GetIcon(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (ImageSource) element.GetValue(IconProperty);
        }

        public static void SetZPosition(UIElement element, int zPos)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(ZPositionProperty, zPos);
        }

        [AttachedPropertyBrowsableForChildren]
        public static int GetZPosition(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (int) element.GetValue(ZPositionProperty);
        }

        public static void SetLeft(UIElement element, double value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(LeftProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static double GetLeft(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (double) element.GetValue(LeftProperty);
        }

        public static void SetTop(UIElement element, double value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(TopProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static double GetTop(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (double) element.GetValue(TopProperty);
        }

        public static void SetRight(UIElement element, double value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(RightProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static double GetRight(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (double) element.GetValue(RightProperty);
        }

        public static void SetBottom(UIElement element, double value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(BottomProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static double GetBottom(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (double) element.GetValue(BottomProperty);
        }

        public static void SetState(UIElement element, WindowState value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(StateProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static WindowState GetState(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (WindowState) element.GetValue(StateProperty);
        }

        public static void SetMdiChildDragCallback(UIElement element, MdiChildDragHandler value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(MdiChildDragCallbackProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static MdiChildDragHandler GetMdiChildDragCallback(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (MdiChildDragHandler) element.GetValue(MdiChildDragCallbackProperty);
        }
        
        #region IAddChild Member
        /// <summary>
        /// Holds the windows in insertion order. Display order comes from ZPosition and state
        /// through the cache, not from this list.
        /// </summary>
        public ObservableCollection<UIElement> Children { get { return m_children; } }

        /// <summary>
        /// Anything that isn't a UIElement, null included, is rejected with an ArgumentException.
        /// </summary>
        void IAddChild.AddChild(object value)
        {
            if(value is UIElement)
                m_children.Add(value as UIElement);
            else
                throw new ArgumentException("is not an UIElement");
        }

        /// <summary>
        /// Whitespace between XAML elements is ignored; any other text throws.
        /// </summary>
        void IAddChild.AddText(string text)
        {
            if(!string.IsNullOrWhiteSpace(text))
                throw new NotSupportedException("cannot add text");
        }
        #endregion
        
        #region visual children
        /// <summary>
        /// The counts match because the cache holds exactly one entry per child, either the child
        /// or its minimized button.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return m_children.Count; }
        }

        /// <summary>
        /// Index 0 is the bottom of the stack and the last index the top. Visual children are drawn
        /// in index order, and the cache is sorted by ZPosition with minimized buttons last.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return ChildInfos()[index].VisualChild;
        }

        /// <summary>
        /// Yields the same elements as the visual children, so minimized children appear through
        /// their buttons.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                foreach(var info in ChildInfos())
                    yield return info.VisualChild;
            }
        }
        #endregion

        #region measure / arrange / render
        /// <summary>
        /// Builds the sorted child records on demand and attaches or detaches visuals to match.
        /// Each MdiWindow child first has IsActive cleared, and minimized children get a fresh
        /// 24-pixel-high MinimizedButton. After sorting, a walk from the top down sets IsActive on
        /// MdiWindow entries until it reaches the first non-minimized entry, so only the topmost
        /// visible window ends up active. Elements attached earlier but not reached in this pass
        /// are detached at the end.
        /// </summary>
        List<ChildInfo> ChildInfos()
        {
            if(m_childInfosCache == null)
            {
                var notUsedChildren = m_visualChilds.ToList();
                m_childInfosCache = new List<ChildInfo>(m_children.Count);
                foreach(var child in m_children)
                {
                    var visualChild = (UIElement) child;
                    var windowState = GetState(child);
                    if(windowState == WindowState.Minimized)
                    {
                        // A new button is made on each rebuild, so the previous button is not
                        // found in m_visualChilds and is detached below.
                        visualChild = new MinimizedButton(child, this) { Height = 24 };
                    }
                    
                    if(child is MdiWindow)
                        (child as MdiWindow).IsActive = false;

                    m_childInfosCache.Add(new ChildInfo(visualChild, GetZPosition(child), windowState));
                    if(m_visualChilds.Contains(visualChild))
                    {
                        notUsedChildren.Remove(visualChild);
                    }
                    else
                    {
                        m_visualChilds.Add(visualChild);
                        AddLogicalChild(visualChild);
                        AddVisualChild(visualChild);
                    }
                }
                // Minimized entries sort after all others, and the rest go by ascending ZPosition.
                // Example: ZPositions 2 and 0 plus a minimized child with 5 give the order 0, 2,
                // then the minimized button.
                m_childInfosCache.Sort((x, y) =>
                {
                    if(x.State == WindowState.Minimized && x.State != y.State)
                        return 1;
                    if(y.State == WindowState.Minimized && x.State != y.State)
                        return -1;
                    return x.Index - y.Index;
                });

                // mark top child as active
                for(int i = m_childInfosCache.Count - 1; i >= 0; i--)
                {
                    var info = m_childInfosCache[i];
                    if (info.VisualChild is MdiWindow)
                        (info.VisualChild as MdiWindow).IsActive = true;

                    // Minimized entries sit at the end and hold buttons rather than windows, so
                    // the walk passes them and stops at the highest non-minimized entry.
                    if (info.State != WindowState.Minimized)
                        break;
                }

                // remove not used children
                foreach(var child in notUsedChildren)
                {
                    m_visualChilds.Remove(child);
                    RemoveVisualChild(child);
                    RemoveLogicalChild(child);
                }
            }
            return m_childInfosCache;
        }
        
        /// <summary>
        /// Fills the full render area with Background; children draw above it as visual children.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var background = this.Background;
            if(background != null)
            {
                var size = this.RenderSize;
                drawingContext.DrawRectangle(background, null, new Rect(0, 0, size.Width, size.Height));
            }
        }

        /// <summary>
        /// Base hit testing finds nothing where no brush was drawn. Any point inside the actual
        /// size therefore counts as a hit on the container itself, so it still gets mouse events
        /// and sets cursors over empty areas.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // hit test background
            var result = base.HitTestCore(hitTestParameters);
            if(result == null)
            {
                if(hitTestParameters.HitPoint.X >= 0 &&
                    hitTestParameters.HitPoint.X <= this.ActualWidth &&
                    hitTestParameters.HitPoint.Y >= 0 &&
                    hitTestParameters.HitPoint.Y <= this.ActualHeight)
                {
                    result = new GeometryHitTestResult(this, IntersectionDetail.Empty);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Claims the whole offered size. Children are measured in ArrangeOverride, once their
        /// rectangles are known.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return constraint;
        }

        /// <summary>
        /// Lays out entries in cache order. Minimized buttons go left to right along the bottom,
        /// each measured against the width still free; maximized entries fill the container; normal
        /// entries convert their edge fractions to pixels. Bounds are stored on each entry for drag
        /// hit tests and snapping.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var minimizedButtonWidth = 0.0;
            foreach(var info in ChildInfos())
            {
                var child = info.VisualChild;
                switch(info.State)
                {
                    case WindowState.Minimized:
                        var btn = child as MinimizedButton;
                        btn.Measure(new Size(arrangeBounds.Width - minimizedButtonWidth, 24));

                        // Example: in a 600×400 container, buttons 150 and 120 wide land at x 0
                        // and x 150, both at y 376.
                        var rect = new Rect(minimizedButtonWidth,
                            arrangeBounds.Height - btn.Height, btn.DesiredSize.Width, btn.Height);
                        btn.Arrange(rect);
                        minimizedButtonWidth = rect.Right;

                        break;

                    case WindowState.Maximized:
                        // The rectangle covers the whole container regardless of the child's edge
                        // fractions, which stay as they were.
                        child.Measure(arrangeBounds);

                        rect = new Rect(new Point(0, 0), arrangeBounds);
                        info.CurrentBounds = rect;
                        child.Arrange(rect);
                        break;

                    default:
                        // Example: in 800×600, Left 0.25, Top 0.1, Right 0.75 and Bottom 0.5 give
                        // the rectangle at 200,60 sized 400×240. When Right lies left of Left, the
                        // width falls back to MinWidth or zero instead of going negative.
                        var left = GetLeft(child) * arrangeBounds.Width;
                        var top = GetTop(child) * arrangeBounds.Height;
                        rect = new Rect(left, top,
                            Math.Max(Math.Max(0, (child as FrameworkElement)?.MinWidth ?? 0), GetRight(child) * arrangeBounds.Width - left),
                            Math.Max(Math.Max(0, (child as FrameworkElement)?.MinHeight ?? 0), GetBottom(child) * arrangeBounds.Height - top));

                        info.CurrentBounds = rect;
                        child.Measure(rect.Size);
                        child.Arrange(rect);
                        break;
                }
            }
            return arrangeBounds;
        }
        #endregion

        #region mouse / drag handling

        /// <summary>
        /// Set only between a left press that starts a drag and the left-button release that ends
        /// mouse capture.
        /// </summary>
        private MdiContainer.DragService m_dragService;

        /// <summary>
        /// While the mouse is captured, moves feed the drag. Otherwise the cursor shows the drag
        /// mode that the children's callbacks report at the pointer.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if(IsMouseCaptured)
            {
                if(m_dragService != null)
                    m_dragService.Update(e.GetPosition(this));
            }
            else
            {
                var mousePos = e.GetPosition(this);
                UIElement dragChild;
                switch(GetChildDragMode(mousePos, out dragChild))
                {
                    case MdiChildDragMode.ResizeTop:
                    case MdiChildDragMode.ResizeBottom:
                        Cursor = Cursors.SizeNS;
                        break;
                    case MdiChildDragMode.ResizeLeft:
                    case MdiChildDragMode.ResizeRight:
                        Cursor = Cursors.SizeWE;
                        break;
                    case MdiChildDragMode.ResizeLeftTop:
                    case MdiChildDragMode.ResizeRightBottom:
                        Cursor = Cursors.SizeNWSE;
                        break;
                    case MdiChildDragMode.ResizeLeftBottom:
                    case MdiChildDragMode.ResizeRightTop:
                        Cursor = Cursors.SizeNESW;
                        break;
                    default:
                        Cursor = Cursors.Arrow;
                        break;
                }
            }
            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Searches entries from the top of the stack down, asking each child's drag callback with
        /// the point relative to that child's bounds. A non-None answer is remembered even when the
        /// point lies outside that child, and a lower entry's answer replaces it. Once the point
        /// falls inside an entry's bounds, that entry's answer is returned even when it is None, so
        /// windows underneath are not reached. Entries with no bounds or no callback are skipped
        /// and do not stop the search.
        /// </summary>
        MdiChildDragMode GetChildDragMode(Point point, out UIElement child)
        {
            var foundMode = MdiChildDragMode.None;
            child = null;

            var childInfos = ChildInfos();
            for(var i = childInfos.Count - 1; i >= 0; i--)
            {
                var info = childInfos[i];
                if(info.CurrentBounds == null)
                    continue;

                var dragCallback = GetMdiChildDragCallback(info.VisualChild);
                if(dragCallback == null)
                    continue;

                var currentBounds = info.CurrentBounds.Value;
                var mode = dragCallback(new Point(point.X - currentBounds.X, point.Y - currentBounds.Y), currentBounds.Size);
                if(mode != MdiChildDragMode.None)
                {
                    foundMode = mode;
                    child = info.VisualChild;
                }

                if(currentBounds.Contains(point))
                {
                    return mode;
                }
            }
            return foundMode;
        }

        /// <summary>
        /// A left press where a child reports a drag mode brings that child to the front, captures
        /// the mouse and starts a drag. Marking the event handled keeps the press from reaching the
        /// child.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if(IsMouseCaptured)
                return;

            var point = e.GetPosition(this);
            if(e.ChangedButton == MouseButton.Left)
            {
                UIElement child;
                var mode = GetChildDragMode(point, out child);
                if(mode != MdiChildDragMode.None && child != null)
                {
                    BringToFront(child);
                    CaptureMouse();
                    m_dragService = new DragService(this, mode, child, point);
                    e.Handled = true;
                }
            }
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Holds the state of one drag: the start point, the child's edge fractions at press time
        /// and the container size then. Each Update recomputes the edges from these start values
        /// plus the total pointer offset, rather than adding up per-move steps.
        /// </summary>
        class DragService : IDisposable
        {
            /// <summary>
            /// A candidate edge position, as a fraction of the container, with a penalty; the lower
            /// penalty wins.
            /// </summary>
            class SnapLine
            {
                public readonly double Position;
                public readonly double Penalty;
                
                public SnapLine(double position, double penalty)
                {
                    Position = position;
                    Penalty = penalty;
                }
            }
            
            readonly MdiContainer m_mdiContainer;
            readonly MdiChildDragMode m_mode;
            readonly UIElement m_child;
            readonly Point m_startPoint;

            readonly double m_startLeft, m_startTop, m_startRight, m_startBottom;
            readonly Size m_containerSize;
            /// <summary>
            /// Snap range in pixels: candidates 20 or more pixels from the proposed edge are
            /// ignored.
            /// </summary>
            const double m_snaplineDistance = 20;

            public DragService(MdiContainer mdiContainer, MdiChildDragMode mode, UIElement child, Point startPoint)
            {
                m_mdiContainer = mdiContainer;
                m_mode = mode;
                m_child = child;
                m_startPoint = startPoint;

                // A maximized child starts from the full area 0,0,1,1, so the drag begins from the
                // rectangle it visibly covered.
                var windowState = GetState(child);
                m_startLeft = windowState == WindowState.Maximized ? 0 : GetLeft(child);
                m_startRight = windowState == WindowState.Maximized ? 1 : GetRight(child);
                m_startTop = windowState == WindowState.Maximized ? 0 : GetTop(child);
                m_startBottom = windowState == WindowState.Maximized ? 1 : GetBottom(child);
                m_containerSize = mdiContainer.RenderSize;
            }

            /// <summary>
            /// The pointer is clamped to the container size captured at press time. All property
            /// writes happen while dispatcher processing is disabled, so the edge changes land
            /// together before the next layout. Setting the state to Normal turns a maximized child
            /// into a normal one placed by the computed fractions.
            /// </summary>
            public void Update(Point point)
            {
                point.X = Math.Max(Math.Min(point.X, m_containerSize.Width), 0);
                point.Y = Math.Max(Math.Min(point.Y, m_containerSize.Height), 0);

                using(m_mdiContainer.Dispatcher.DisableProcessing())
                {
                    SetState(m_child, WindowState.Normal);

                    if(m_mdiContainer.ActualWidth > 0)
                    {
                        // The offset is a fraction of the width: in a 1000-pixel container, a
                        // 100-pixel move gives 0.1.
                        var leftRightDelta = (point.X - m_startPoint.X) / m_mdiContainer.ActualWidth;

                        if(m_mode == MdiChildDragMode.ResizeLeft ||
                            m_mode == MdiChildDragMode.ResizeLeftTop ||
                            m_mode == MdiChildDragMode.ResizeLeftBottom)
                        {
                            var left = m_startLeft + leftRightDelta;
                            if(m_containerSize.Width > 0)
                            {
                                var minWidth = (m_child as FrameworkElement)?.MinWidth ?? 0;
                                // Stops the left edge where the width would drop below MinWidth.
                                // With Right 0.8, MinWidth 200 and width 1000, Left can't pass
                                // 0.6. Snapping afterwards may still move it.
                                left = Math.Min(left, m_startRight - minWidth / m_containerSize.Width);
                                // Snap candidates are searched in pixels, and the chosen position
                                // comes back as a fraction.
                                var bestLine = GetBestSnapline(left * m_containerSize.Width, GetSnaplinesLeft);
                                if (bestLine != null)
                                    left = bestLine.Position;
                            }
                            SetLeft(m_child, Math.Max(0, left));
                        }

                        if(m_mode == MdiChildDragMode.ResizeRight ||
                            m_mode == MdiChildDragMode.ResizeRightTop ||
                            m_mode == MdiChildDragMode.ResizeRightBottom)
                        {
                            // The right edge has no MinWidth limit here; ArrangeOverride keeps the
                            // drawn width at least MinWidth.
                            var right = m_startRight + leftRightDelta;
                            if(m_containerSize.Width > 0)
                            {
                                var bestLine = GetBestSnapline(right * m_containerSize.Width, GetSnaplinesRight);
                                if (bestLine != null)
                                    right = bestLine.Position;
                            }
                            SetRight(m_child, Math.Min(1, right));
                        }

                        // A move shifts both edges by the same offset, so the width is kept.
                        if(m_mode == MdiChildDragMode.Move)
                        {
                            var left = m_startLeft + leftRightDelta;
                            var right = m_startRight + leftRightDelta;
                            if(m_containerSize.Width > 0)
                            {
                                var bestLineLeft = GetBestSnapline(left * m_containerSize.Width, GetSnaplinesLeft);
                                var bestLineRight = GetBestSnapline(right * m_containerSize.Width, GetSnaplinesRight);
                                // Whichever edge has the lower-penalty snap line snaps, and the
                                // other edge moves by the same amount; on equal penalties the
                                // right edge wins. Example: left lands 5 pixels from the container
                                // side (penalty 5) while right is 12 pixels from a neighbour's
                                // left edge (penalty 18), so left snaps to 0 and right shifts with
                                // it.
                                if(bestLineLeft != null && (bestLineRight == null ||
                                    bestLineRight.Penalty > bestLineLeft.Penalty))
                                {
                                    var rightOffset = bestLineLeft.Position - left;
                                    left = bestLineLeft.Position;
                                    right += rightOffset;
                                }
                                else if(bestLineRight != null)
                                {
                                    var leftOffset = bestLineRight.Position - right;
                                    right = bestLineRight.Position;
                                    left += leftOffset;
                                }
                            }
                            // Unlike resizing, a horizontal move writes the fractions without
                            // limiting them to 0..1, so part of the child can sit outside the
                            // visible area.
                            SetLeft(m_child, left);
                            SetRight(m_child, right);
                        }
                    }
                    
                    if(m_mdiContainer.ActualHeight > 0)
                    {
                        // Same conversion as horizontally, relative to the container height.
                        var topBottomDelta = (point.Y - m_startPoint.Y) / m_mdiContainer.ActualHeight;
                        if(m_mode == MdiChildDragMode.ResizeTop ||
                            m_mode == MdiChildDragMode.ResizeLeftTop ||
                            m_mode == MdiChildDragMode.ResizeRightTop)
                        {
                            var top = m_startTop + topBottomDelta;
                            if(m_containerSize.Height > 0)
                            {
                                var bestLine = GetBestSnapline(top * m_containerSize.Height, GetSnaplinesTop);
                                if (bestLine != null)
                                    top = bestLine.Position;
                            }
                            SetTop(m_child, Math.Max(0, top));
                        }

                        if(m_mode == MdiChildDragMode.ResizeBottom ||
                            m_mode == MdiChildDragMode.ResizeLeftBottom ||
                            m_mode == MdiChildDragMode.ResizeRightBottom)
                        {
                            var bottom = m_startBottom + topBottomDelta;
                            if(m_containerSize.Height > 0)
                            {
                                var bestLine = GetBestSnapline(bottom * m_containerSize.Height, GetSnaplinesBottom);
                                if (bestLine != null)
                                    bottom = bestLine.Position;
                            }
                            SetBottom(m_child, Math.Min(1, bottom));
                        }

                        if(m_mode == MdiChildDragMode.Move)
                        {
                            var top = Math.Max(0, m_startTop + topBottomDelta); // do not allow child to leave the top edge
                            // Bottom keeps the start height below the clamped top.
                            var bottom = top + m_startBottom - m_startTop;
                            if(m_containerSize.Height > 0)
                            {
                                var bestLineTop = GetBestSnapline(top * m_containerSize.Height, GetSnaplinesTop);
                                var bestLineBottom = GetBestSnapline(bottom * m_containerSize.Height, GetSnaplinesBottom);
                                // Same choice rule as the horizontal move, with bottom winning
                                // ties.
                                if(bestLineTop != null && (bestLineBottom == null ||
                                    bestLineBottom.Penalty > bestLineTop.Penalty))
                                {
                                    var bottomOffset = bestLineTop.Position - top;
                                    top = bestLineTop.Position;
                                    bottom += bottomOffset;
                                }
                                else if(bestLineBottom != null)
                                {
                                    var topOffset = bestLineBottom.Position - bottom;
                                    bottom = bestLineBottom.Position;
                                    top += topOffset;
                                }
                            }
                            SetTop(m_child, top);
                            SetBottom(m_child, bottom);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the candidate with the lowest penalty, or null when none is within range. On
            /// ties the first candidate yielded is kept.
            /// </summary>
            private SnapLine GetBestSnapline(double destination, Func<double, IEnumerable<SnapLine>> getSnapLinesCallback)
            {
                SnapLine currentBest = null;
                foreach (var snapline in getSnapLinesCallback.Invoke(destination))
                    if (currentBest == null || currentBest.Penalty > snapline.Penalty)
                        currentBest = snapline;

                return currentBest;
            }

            /// <summary>
            /// Candidates for a left edge at the given pixel position: the container's left side at
            /// its raw distance, and each other arranged window's right edge (penalty ×1.5) and
            /// left edge (penalty ×2). Butting against a neighbour is therefore preferred over
            /// lining up with it. Example: destination 310 near a neighbour's right edge at 300
            /// yields that edge with penalty 15.
            /// </summary>
            private IEnumerable<SnapLine> GetSnaplinesLeft(double destination)
            {
                double absoffset;
                if ((absoffset = Math.Abs(destination)) < m_snaplineDistance)
                    yield return new SnapLine(0, absoffset);

                // ChildInfos may rebuild the cache here, and freshly built entries have no bounds
                // until the next arrange, so only the container edge can match then. This happens,
                // for instance, on the first move of a maximized child, whose state change clears
                // the cache.
                foreach(var child in m_mdiContainer.ChildInfos())
                {
                    if(child.VisualChild == m_child)
                        continue;

                    if(child.VisualChild is MinimizedButton)
                        continue;

                    if(child.CurrentBounds != null)
                    {
                        var bounds = child.CurrentBounds.Value;

                        if((absoffset = Math.Abs(destination - bounds.Right)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Right / m_containerSize.Width, absoffset * 1.5);

                        if((absoffset = Math.Abs(destination - bounds.Left)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Left / m_containerSize.Width, absoffset * 2);
                    }
                }
            }

            /// <summary>
            /// Vertical counterpart of the left case: the container's top, a neighbour's bottom
            /// edge at ×1.5 and its top edge at ×2.
            /// </summary>
            private IEnumerable<SnapLine> GetSnaplinesTop(double destination)
            {
                double absoffset;
                if ((absoffset = Math.Abs(destination)) < m_snaplineDistance)
                    yield return new SnapLine(0, absoffset);

                foreach(var child in m_mdiContainer.ChildInfos())
                {
                    if(child.VisualChild == m_child)
                        continue;

                    if(child.VisualChild is MinimizedButton)
                        continue;

                    if(child.CurrentBounds != null)
                    {
                        var bounds = child.CurrentBounds.Value;

                        if((absoffset = Math.Abs(destination - bounds.Bottom)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Bottom / m_containerSize.Height, absoffset * 1.5);

                        if((absoffset = Math.Abs(destination - bounds.Top)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Top / m_containerSize.Height, absoffset * 2);
                    }
                }
            }

            /// <summary>
            /// Mirror of the left case: the container's right side, a neighbour's left edge at ×1.5
            /// and its right edge at ×2.
            /// </summary>
            private IEnumerable<SnapLine> GetSnaplinesRight(double destination)
            {
                double absoffset;
                if ((absoffset = Math.Abs(destination - m_containerSize.Width)) < m_snaplineDistance)
                    yield return new SnapLine(1, absoffset);

                foreach(var child in m_mdiContainer.ChildInfos())
                {
                    if(child.VisualChild == m_child)
                        continue;

                    if(child.VisualChild is MinimizedButton)
                        continue;

                    if(child.CurrentBounds != null)
                    {
                        var bounds = child.CurrentBounds.Value;

                        if((absoffset = Math.Abs(destination - bounds.Right)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Right / m_containerSize.Width, absoffset * 2);

                        if((absoffset = Math.Abs(destination - bounds.Left)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Left / m_containerSize.Width, absoffset * 1.5);
                    }
                }
            }

            /// <summary>
            /// Mirror of the top case: the container's bottom, a neighbour's top edge at ×1.5 and
            /// its bottom edge at ×2.
            /// </summary>
            private IEnumerable<SnapLine> GetSnaplinesBottom(double destination)
            {
                double absoffset;
                if ((absoffset = Math.Abs(destination - m_containerSize.Height)) < m_snaplineDistance)
                    yield return new SnapLine(1, absoffset);

                foreach(var child in m_mdiContainer.ChildInfos())
                {
                    if(child.VisualChild == m_child)
                        continue;

                    if(child.VisualChild is MinimizedButton)
                        continue;

                    if(child.CurrentBounds != null)
                    {
                        var bounds = child.CurrentBounds.Value;

                        if((absoffset = Math.Abs(destination - bounds.Bottom)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Bottom / m_containerSize.Height, absoffset * 2);

                        if((absoffset = Math.Abs(destination - bounds.Top)) < m_snaplineDistance)
                            yield return new SnapLine(bounds.Top / m_containerSize.Height, absoffset * 1.5);
                    }
                }
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Raises the element above every other non-minimized child. When another child's ZPosition
        /// is at least the element's, the element is restored to Normal if minimized. The other
        /// children are then renumbered 0 to n−1 by ascending value and the element gets n, keeping
        /// values compact. Example: others at 3 and 7 with the element at 5 become 0 and 1, and the
        /// element becomes 2. Null or foreign elements are ignored, and nothing changes when the
        /// element is already strictly highest.
        /// </summary>
        public void BringToFront(UIElement element)
        {
            if(element == null || !m_children.Contains(element))
                return;

            var topZPos = int.MinValue;
            var visualZPosList = new List<Tuple<UIElement, int>>();
            foreach(var child in Children)
            {
                if(child != element && GetState(child) != WindowState.Minimized)
                {
                    var zPos = GetZPosition(child);
                    topZPos = Math.Max(topZPos, zPos);
                    visualZPosList.Add(new Tuple<UIElement, int>(child, zPos));
                }
            }

            if(topZPos >= GetZPosition(element))
            {
                // Every ZPosition change clears the cached order; disabling dispatcher processing
                // lets them all land before the next layout.
                using(this.Dispatcher.DisableProcessing())
                {
                    if(GetState(element) == WindowState.Minimized)
                    {
                        SetState(element, WindowState.Normal);
                    }

                    visualZPosList.Sort((x, y) => x.Item2 - y.Item2);
                    for(int i = 0; i < visualZPosList.Count; i++)
                    {
                        SetZPosition(visualZPosList[i].Item1, i);
                    }
                    SetZPosition(element, visualZPosList.Count);
                }
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Clicking anywhere on a window raises it. The hit test walks up from the hit visual to
        /// the first ancestor that is a direct child of the container. A minimized button ends the
        /// search, since its own click restores its window.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if(ReorderZPositions && !e.Handled)
            {
                var mousePos = e.GetPosition(this);
                UIElement foundElement = null;
                VisualTreeHelper.HitTest(this, null, (hitTestResult) =>
                {
                    for(DependencyObject obj = hitTestResult.VisualHit; obj != null; obj = VisualTreeHelper.GetParent(obj))
                    {
                        if(obj is MinimizedButton)
                            return HitTestResultBehavior.Stop;

                        var element = obj as UIElement;
                        if(element != null && m_children.Contains(element))
                        {
                            foundElement = element;
                            return HitTestResultBehavior.Stop;
                        }
                    }
                    return HitTestResultBehavior.Continue;
                }, new PointHitTestParameters(mousePos));

                if(foundElement != null)
                {
                    BringToFront(foundElement);
                }
            }
            base.OnPreviewMouseUp(e);
        }

        /// <summary>
        /// Ending a left-button drag releases capture and drops the drag service. Marking the event
        /// handled hides this release from handlers further along the route.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if(IsMouseCaptured && e.ChangedButton == MouseButton.Left)
            {
                ReleaseMouseCapture();
                
                if(m_dragService != null)
                    m_dragService.Dispose();
                m_dragService = null;
                e.Handled = true;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Stands in for a minimized child and shows its icon, title and a close button. Clicking
        /// the button restores the child and brings it to the front; the close button removes the
        /// child from Children.
        /// </summary>
        class MinimizedButton : Button
        {
            readonly UIElement m_child;
            readonly MdiContainer m_container;

            public MinimizedButton(UIElement child, MdiContainer container)
            {
                m_child = child;
                m_container = container;
            }

            /// <summary>
            /// Content is built in code after the template is applied. Icon and title are bound to
            /// the child's attached Icon and Title, so later changes show up on the button.
            /// FindResource throws when a key can't be resolved.
            /// </summary>
            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();
                
                Style = FindResource("StandardButton") as Style;
                // Caps each button at 200 pixels, which bounds the space ArrangeOverride gives it
                // along the bottom row.
                MaxWidth = 200;
                Background = FindResource("WindowTitleBackground") as Brush;

                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var image = new Image { Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
                image.SetBinding(Image.SourceProperty, new Binding { Source = m_child, Path = new PropertyPath(IconProperty) });
                grid.Children.Add(image);

                var textBlock = new TextBlock { Margin = new Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
                Grid.SetColumn(textBlock, 1);
                textBlock.SetBinding(TextBlock.TextProperty, new Binding { Source = m_child, Path = new PropertyPath(TitleProperty) });
                grid.Children.Add(textBlock);

                var button = new Button();
                button.Style = FindResource("MdiCloseButtonStyle") as Style;
                button.Margin = new Thickness(2, 0, 0, 0);
                button.Click += CloseButton_Click;
                Grid.SetColumn(button, 2);
                grid.Children.Add(button);

                Content = grid;
            }
            
            private void CloseButton_Click(object sender, RoutedEventArgs e)
            {
                // Removing the child fires CollectionChanged, which drops its mapping and clears
                // the cached order; the next rebuild detaches this button.
                m_container.Children.Remove(m_child);
            }

            protected override void OnClick()
            {
                using(m_container.Dispatcher.DisableProcessing())
                {
                    SetState(m_child, WindowState.Normal);
                    m_container.BringToFront(m_child);
                }
            }
        }
        #endregion

        #region notify change events

        /// <summary>
        /// Raised for every element whose State attached value changes, after the owning container,
        /// if any, has been told; the sender is the element.
        /// </summary>
        public static event PropertyChangedCallback StateChanged;

        /// <summary>
        /// Only FrameworkElements can be traced to a container; for other elements this path
        /// changes no layout.
        /// </summary>
        private static void OnZPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;

            if (element != null)
            {
                MdiContainer parent = MdiContainer.GetParentMdiContainer(element);
                if (parent != null)
                    parent.InvalidateZOrder();
            }
        }

        /// <summary>
        /// Position changes keep the cached order and only request a new arrange, which refreshes
        /// each entry's bounds.
        /// </summary>
        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;

            if (element != null)
            {
                MdiContainer parent = MdiContainer.GetParentMdiContainer(element);
                if (parent != null)
                    parent.InvalidateArrange();
            }
        }

        /// <summary>
        /// State changes take the z-order path because switching to or from Minimized swaps the
        /// visual and moves the entry in the order.
        /// </summary>
        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnZPositionChanged(d, e);
            if (StateChanged != null)
                StateChanged(d, e);
        }
        #endregion

        #region private methods

        /// <summary>
        /// The next use of ChildInfos, at the latest during arrange, rebuilds the order.
        /// </summary>
        private void InvalidateZOrder()
        {
            m_childInfosCache = null;
            InvalidateArrange();
        }

        /// <summary>
        /// Keys are copied to a list first because removing from a Dictionary while enumerating it
        /// throws.
        /// </summary>
        private void RemoveChildMappings()
        {
            foreach(var item in m_childParentDict.Where(p => p.Value == this).Select(p => p.Key).ToList())
                m_childParentDict.Remove(item);
        }

        /// <summary>
        /// Looks up the static map first. Failing that, it walks logical parents until a container
        /// is found and returns null at the top; an element that is itself an MdiContainer is
        /// returned as is.
        /// </summary>
        private static MdiContainer GetParentMdiContainer(FrameworkElement item)
        {
            MdiContainer parent;
            if (MdiContainer.m_childParentDict.TryGetValue(item, out parent))
                return parent;

            while (!(item is MdiContainer))
            {
                item = item.Parent as FrameworkElement;
                if (item == null)
                    return null;
            }

            return item as MdiContainer;
        }
        #endregion

    };
}
