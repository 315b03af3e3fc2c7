/*
 * Hosts content that is drawn on its own STA render thread and shown through a
 * HostVisual/VisualTarget pair. The constructor blocks until that thread has created the
 * VisualTarget. DrawAsync then runs a caller's drawing callback on the render thread and swaps in
 * the finished visual as the new root. Pan, wheel zoom and fit-to-size happen on the UI thread and
 * only change RenderTransform, so they never redraw. Domain and Background are dependency
 * properties that the render thread reads through the UI dispatcher; Background is frozen so the
 * brush can be used across threads.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Calvitro.Gui.Wpf.Controls
{
    public class AsyncRenderingCanvas : FrameworkElement
    {
        public static readonly DependencyProperty DomainProperty;
        public static readonly DependencyProperty BackgroundProperty;
        /// <summary>
        /// The only visual child of this element; m_visualTarget fills it with content from the
        /// render thread.
        /// </summary>
        private readonly HostVisual m_visual;

        /// <summary>
        /// Assigned on the render thread before the VisualTarget exists, so it is set once the
        /// constructor returns.
        /// </summary>
        private Dispatcher m_renderDispatcher;
        private readonly VisualTarget m_visualTarget;
        /// <summary>
        /// Set and read on the thread that calls DrawAsync, with no lock. A call made while another
        /// draw is still running returns at once and is not queued.
        /// </summary>
        private bool m_isDrawing;
        /// <summary>
        /// Press position in this element's local coordinates while a left-button drag is under
        /// way; null when no drag is in progress.
        /// </summary>
        private Point? m_draggingPoint;


        /// <summary>
        /// Always 1, which matches GetVisualChild accepting only index 0.
        /// </summary>
        protected override int VisualChildrenCount { get; } = 1;

        static AsyncRenderingCanvas()
        {
            // Both properties are registered without metadata, so Domain starts as the all-zero
            // Rect and Background starts as null; the Loaded handler replaces both defaults.
            DomainProperty = DependencyProperty.Register("Domain", typeof(Rect), typeof(AsyncRenderingCanvas));
            BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(AsyncRenderingCanvas));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(AsyncRenderingCanvas), new FrameworkPropertyMetadata(typeof(AsyncRenderingCanvas)));
        }

        public AsyncRenderingCanvas()
        {
            m_visual = new HostVisual();
            AddVisualChild(m_visual);
            SizeChanged += AsyncRenderingCanvas_SizeChanged;
            Loaded += AsyncRenderingCanvas_Loaded;

            var tcs = new TaskCompletionSource<VisualTarget>();

            // VisualTarget must be created on the thread that will own it, so the thread builds it
            // through its own dispatcher and then runs the message loop that serves later
            // InvokeAsync calls from DrawAsync.
            var thread = new Thread(() => {
                m_renderDispatcher = Dispatcher.CurrentDispatcher;
                m_renderDispatcher.Invoke(() => tcs.TrySetResult(new VisualTarget(m_visual)));
                Dispatcher.Run();
            });
            // The WPF dispatcher needs an STA thread. As a background thread, it does not keep the
            // process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Name = "ZoomCanvas";
            thread.IsBackground = true;
            thread.Start();

            // Blocks the constructing thread until the render thread has produced the
            // VisualTarget.
            m_visualTarget = tcs.Task.Result;
        }


        public Rect Domain
        {
            get
            {
                // Marshals to the UI dispatcher so the render thread can read the value; the
                // callback does nothing because Rect is a value type.
                return GetValueInDispacther<Rect>(DomainProperty, (t) => { });
            }
            set
            {
                SetValueInDispacther(DomainProperty, value, (t) => { });
            }
        }

        public Brush Background
        {
            get
            {
                // The brush is frozen on the UI thread before it is handed to the render thread,
                // which could not use an unfrozen brush owned by another thread.
                return GetValueInDispacther<Brush>(BackgroundProperty, (r) => r?.Freeze());
            }
            set
            {
                SetValueInDispacther(BackgroundProperty, value, (r) => r?.Freeze());
            }
        }

        public void ZoomFit()
        {
            // An empty or negative domain would make the scale infinite or zero, so the view falls
            // back to the identity transform.
            if (Domain.Width <= 0 || Domain.Height <= 0)
            {
                RenderTransform = Transform.Identity;
                return;
            }

            // Example: an element of 400x300 and Domain (0,0,200,100) give scale min(2,3)=2. The
            // scaled domain center (100,50) becomes (200,100), and the element center is
            // (200,150), so the translation is (0,50).
            var scale = Math.Min(ActualWidth / Domain.Width, ActualHeight / Domain.Height);

            var matrix = new Matrix();
            matrix.Scale(scale, scale);
            var center = matrix.Transform(new Point(Domain.Width / 2 + Domain.Left, Domain.Height / 2 + Domain.Top));
            var pt = new Point(ActualWidth / 2, ActualHeight / 2);
            matrix.Translate(pt.X - center.X, pt.Y - center.Y);

            RenderTransform = new MatrixTransform(matrix);
        }

        /// <summary>
        /// The callback gets a DrawingContext on the render thread that already holds a background
        /// rectangle over Domain. The result replaces the whole root visual. The Background and
        /// Domain reads inside block on the UI dispatcher, so the UI thread must keep pumping while
        /// this runs.
        /// </summary>
        public async Task DrawAsync(Func<DrawingContext, Task> drawing)
        {
            if (m_isDrawing) return;
            m_isDrawing = true;


            try
            {
                // The lambda is async, so InvokeAsync completes at its first await. The inner task
                // is awaited as well, so RootVisual is set before m_isDrawing is cleared and this
                // method returns.
                await await m_renderDispatcher.InvokeAsync(async () =>
                {
                    var visual = new DrawingVisual();

                    using (var context = visual.RenderOpen())
                    {
                        // The pen is transparent with zero thickness, so only the fill is drawn.
                        // The rectangle makes the drawing's bounds cover the whole Domain.
                        context.DrawRectangle(Background, new Pen { Brush = Brushes.Transparent, Thickness = 0.0 }, Domain);
                        // The context is closed only after the callback's task completes, so
                        // everything the callback draws lands in this visual.
                        await drawing(context);
                    }

                    // Set on the render thread, which owns m_visualTarget.
                    m_visualTarget.RootVisual = visual;
                });
            }
            finally
            {
                m_isDrawing = false;
            }

        }


        protected override Visual GetVisualChild(int index)
        {
            if (index != 0 ) throw new ArgumentOutOfRangeException("index");
            return m_visual;
        }

        /// <summary>
        /// Every point reports a hit, so the whole element receives mouse input even where nothing
        /// is drawn.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            var point = hitTestParameters.HitPoint;
            return new PointHitTestResult(this, point);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A double-click refits the view. A single press starts a drag and captures the mouse
            // so the release still arrives outside the element.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    ZoomFit();
                }
                else
                {
                    m_draggingPoint = e.GetPosition(this);
                    CaptureMouse();
                }
            }

        }
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && m_draggingPoint != null)
            {
                var pt = e.GetPosition(this);
                ReleaseMouseCapture();

                // The drag vector is in local coordinates; transforming it by the matrix
                // (translation ignored for vectors) converts it to parent space. Example: at scale
                // 2, a drag from (10,10) to (20,10) gives (-10,0), then (-20,0), so the content
                // moves 20 to the right.
                var vector = m_draggingPoint.Value - pt;
                var matrix = RenderTransform.Value;
                vector = matrix.Transform(vector);

                matrix.Translate(-vector.X, -vector.Y);

                RenderTransform = new MatrixTransform(matrix);
                m_draggingPoint = null;

            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Each wheel event zooms by a fixed 4% in or out, whatever the size of Delta.
            var delta = (e.Delta > 0) ? 1.04 : 0.96;
            var matrix = RenderTransform.Value;
            // ScaleAt appends the scaling in output space, so the pointer is first mapped through
            // the current matrix. That keeps the content under the cursor fixed.
            var pt = matrix.Transform(e.GetPosition(this));
            matrix.ScaleAt(delta, delta, pt.X, pt.Y);

            RenderTransform = new MatrixTransform(matrix);

        }

        /// <summary>
        /// Reads the property synchronously on the element's UI dispatcher and runs the freeze
        /// callback there. When Invoke returns, the task is already complete, so Result does not
        /// wait.
        /// </summary>
        private T GetValueInDispacther<T>(DependencyProperty dependencyProperty, Action<T> freeze)
        {
            var tcs = new TaskCompletionSource<T>();

            Dispatcher.Invoke(() =>
            {
                var r = (T)GetValue(dependencyProperty);
                freeze(r);
                tcs.SetResult(r);
            });

            return tcs.Task.Result;
        }

        /// <summary>
        /// The freeze callback runs on the calling thread before the value is marshalled to the UI
        /// dispatcher.
        /// </summary>
        private void SetValueInDispacther<T>(System.Windows.DependencyProperty  dp, T value, Action<T> freeze)
        {
            freeze(value);
            Dispatcher.Invoke(() =>
            {
                SetValue(dp, value);
            });
        }
        /// <summary>
        /// Fills in defaults once loaded. Example: at 800x600, a Domain still at the all-zero Rect
        /// becomes (0,0,800,600), and a null Background becomes transparent.
        /// </summary>
        private void AsyncRenderingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (Domain == default(Rect))
                Domain = new Rect(0, 0, ActualWidth, ActualHeight);

            if (Background == null)
                Background = Brushes.Transparent;
        }
        /// <summary>
        /// Every resize refits the domain and discards any pan or zoom.
        /// </summary>
        private void AsyncRenderingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ZoomFit();
        }
    }
}
