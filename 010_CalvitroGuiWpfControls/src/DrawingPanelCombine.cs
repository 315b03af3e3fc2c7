/*
 * An element that paints several Drawing layers stacked in one box, each fitted to the panel
 * separately. For each entry in Children, CalculateTransform centres the drawing's bounds on the
 * origin and normalises its longer side to 1. It then applies the entry's own transformers, scales
 * the result up to fit the padded render area with its aspect ratio kept, and moves it to the
 * centre of that area. Entries and their transformers raise Invalidated when they change, and the
 * panel hooks those events through its collection-change handler, so edits to layers, their
 * transforms or the panel's own properties all end in InvalidateVisual. The desired size is the
 * content size plus padding, unless a positive Width or Height is set explicitly.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// DrawingPanelCombine
    /// <para>描画結合</para>
    /// </summary>
    [ContentProperty("Children")]
    public class DrawingPanelCombine : FrameworkElement
    {
        /// <summary>
        /// Created once and owned for the panel's lifetime; the constructor subscribes to its
        /// CollectionChanged so entries are hooked as they are added.
        /// </summary>
        private readonly DrawingPanelCombineEntryCollection m_children = new DrawingPanelCombineEntryCollection();

        //Normal: 17 x 17
        public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register(
            "ContentWidth",
            typeof(double),
            typeof(DrawingPanelCombine),
            new PropertyMetadata(
                17.0, 
                (d, e) => { var v = d as DrawingPanelCombine; v.InvalidateVisual(); }
            )
        );

        /// <summary>
        /// Height of the content box before padding; like the other panel properties, a change only
        /// calls InvalidateVisual.
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(
            "ContentHeight",
            typeof(double),
            typeof(DrawingPanelCombine),
            new PropertyMetadata(
                17.0,
                (d, e) => { var v = d as DrawingPanelCombine; v.InvalidateVisual(); }
            )
        );

        /// <summary>
        /// Added to ContentWidth and ContentHeight when measuring, and subtracted from the render
        /// size when fitting each drawing.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register(
            "Padding",
            typeof(Thickness),
            typeof(DrawingPanelCombine),
            new PropertyMetadata(
                new Thickness(0.0),
                (d, e) => { var v = d as DrawingPanelCombine; v.InvalidateVisual(); }
            )
        );

        /// <summary>
        /// A null Background skips the fill, so nothing is painted behind the drawings.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background",
            typeof(Brush),
            typeof(DrawingPanelCombine),
            new PropertyMetadata(
                null,
                (d, e) => { var v = d as DrawingPanelCombine; v.InvalidateVisual(); }
            )
        );

        #region constructor

        public DrawingPanelCombine()
        {
            m_children.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// A Move keeps the same items, so subscriptions are left untouched. For other actions,
        /// removed or replaced entries are unhooked and added ones are hooked, so only entries in
        /// the list redraw this panel. A redraw is requested in every case, because the content or
        /// the drawing order has changed.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                if (e.OldItems != null)
                {
                    foreach (DrawingPanelCombineEntry ch in e.OldItems)
                    {
                        if (ch != null)
                        {
                            ch.Invalidated -= Entry_Inavidated;
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (DrawingPanelCombineEntry ch in e.NewItems)
                    {
                        if (ch != null)
                        {
                            ch.Invalidated += Entry_Inavidated;
                        }
                    }
                }
            }

            InvalidateVisual();
        }

        private void Entry_Inavidated()
        {
            InvalidateVisual();
        }
        #endregion

        #region properties

        /// <summary>
        /// Read-only because the instance is fixed; XAML content fills it through the
        /// ContentProperty attribute.
        /// </summary>
        public DrawingPanelCombineEntryCollection Children
        {
            get
            {
                return m_children;
            }
        }

        public double ContentWidth
        {
            get
            {
                return (double)GetValue(ContentWidthProperty);
            }
            set
            {
                SetValue(ContentWidthProperty, value);
            }
        }

        public double ContentHeight
        {
            get
            {
                return (double)GetValue(ContentHeightProperty);
            }
            set
            {
                SetValue(ContentHeightProperty, value);
            }
        }

        public Thickness Padding
        {
            get
            {
                return (Thickness)GetValue(PaddingProperty);
            }
            set
            {
                SetValue(PaddingProperty, value);
            }
        }

        public Brush Background
        {
            get
            {
                return (Brush)GetValue(BackgroundProperty);
            }
            set
            {
                SetValue(BackgroundProperty, value);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// The desired size is computed without using availableSize. For example, ContentWidth 17
        /// with a padding of 2 on each side gives a width of 21, while an explicit Width of 30
        /// replaces that with 30.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var p = Padding;
            var measureSize = new Size(
                    ContentWidth + p.Left + p.Right,
                    ContentHeight + p.Top + p.Bottom
                    );
            if (!double.IsNaN(Width) && Width > 0)
            {
                measureSize.Width = Width;
            }
            if (!double.IsNaN(Height) && Height > 0)
            {
                measureSize.Height = Height;
            }
            return measureSize;
        }

        //Generate transformer
        private Transform CalculateTransform(DrawingPanelCombineEntry drawingEntry, Size renderSize)
        {
            // The method returns null when the entry, its drawing or the fit scale is missing or
            // unusable, and OnRender then skips that entry.
            if (drawingEntry != null)
            {
                var drawing = drawingEntry.Drawing;
                if (drawing != null)
                {
                    var padding = Padding;

                    var bounds = drawing.Bounds;
                    // An empty or zero-area bounds rectangle would divide by zero when the fit
                    // ratios are computed, so such a drawing is not drawn.
                    if (bounds.Width > 0 && bounds.Height > 0)
                    {
                        // The smaller of the horizontal and vertical fit ratios keeps the aspect
                        // ratio. For example, a render size of 21 by 21 with padding 2 leaves 17
                        // by 17; bounds of 10 by 5 give min(1.7, 3.4) = 1.7.
                        double rate = Math.Min(
                                        (renderSize.Width - padding.Left - padding.Right) / bounds.Width, 
                                        (renderSize.Height - padding.Top - padding.Bottom) / bounds.Height
                                        );

                        // The ratio is zero or negative when the padding uses up the whole render
                        // width or height, and then the entry is not drawn.
                        if (rate <= 0)
                        {
                            return null;
                        }

                        var transform = new TransformGroup();
                        //Move center of object to center of view
                        transform.Children.Add(
                            new TranslateTransform(
                                -bounds.Left - bounds.Width * 0.5, 
                                -bounds.Top - bounds.Height * 0.5
                            )
                        );
                        //Scale object to view scale smaller selector
                        double s = Math.Max(bounds.Width, bounds.Height);
                        // Dividing by s, the longer bounds side, maps the drawing to unit size, so
                        // 10 by 5 becomes 1 by 0.5 centred on the origin. The entry's transformers
                        // act in this unit space, and the later scale by rate * s (1.7 × 10 = 17)
                        // maps it back to 17 by 8.5.
                        transform.Children.Add(
                            new ScaleTransform(
                                1 / s, 1 / s
                            )
                        );

                        // Transformers are applied in collection order; null items and null
                        // results from Generate are skipped.
                        foreach (var scaler in drawingEntry.Transforms)
                        {
                            var tr = scaler?.Generate();
                            if (tr != null)
                            {
                                transform.Children.Add(tr);
                            }
                        }
                        //Scale the object to draw
                        transform.Children.Add(
                            new ScaleTransform(
                                rate * s, rate * s
                            )
                        );
                        //Move center of object to center of draw
                        transform.Children.Add(
                            new TranslateTransform(
                                (renderSize.Width + padding.Left - padding.Right) * 0.5,
                                (renderSize.Height + padding.Top - padding.Bottom) * 0.5
                            )
                        );

                        // The last step in the group puts the origin at the centre of the padded
                        // area. For example, a width of 21 with left padding 2 and right padding 4
                        // gives (21 + 2 - 4) / 2 = 9.5, the midpoint of 2 to 17.
                        return transform;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Nothing is painted until the panel has a positive render size. The background covers the
        /// full RenderSize, padding included, and entries are drawn in list order, so later entries
        /// appear on top of earlier ones.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var size = RenderSize;
            if (size.Width > 0 && size.Height > 0)
            {
                var background = Background;
                if (background != null)
                {
                    dc.DrawRectangle(background, null, new Rect(size));
                }

                //Draw from child list
                foreach (var drawingEntry in m_children)
                {
                    if (drawingEntry != null && drawingEntry.Drawing != null)
                    {
                        var transform = CalculateTransform(drawingEntry, size);
                        if (transform != null)
                        {
                            // Each PushTransform is matched by a Pop, so one entry's transform
                            // never carries over to the next entry.
                            dc.PushTransform(transform);
                            dc.DrawDrawing(drawingEntry.Drawing);
                            dc.Pop();
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// One layer of the panel: a Drawing plus an ordered list of transformers. It raises
    /// Invalidated when the Drawing changes, when the transformer list changes, or when any hooked
    /// transformer reports a change, and the owning panel relays this into a redraw.
    /// </summary>
    [ContentProperty("Drawing")]
    public class DrawingPanelCombineEntry : DependencyObject
    {
        private readonly DrawingPanelCombineTransformerCollection m_transformers = new DrawingPanelCombineTransformerCollection();

        public static readonly DependencyProperty DrawingProperty = DependencyProperty.Register(
             "Drawing",
             typeof(Drawing),
             typeof(DrawingPanelCombineEntry),
            new PropertyMetadata(
                 null,
                    (d, e) => { var v = d as DrawingPanelCombineEntry; v.OnInvalidateVisual(); }
            )
        );

        #region constructor

        public DrawingPanelCombineEntry()
        {
            m_transformers.CollectionChanged += Transformers_CollectionChanged;
        }

        /// <summary>
        /// Uses the same hook-and-unhook pattern as the panel's Children handler, so a transformer
        /// removed or replaced in the list stops invalidating this entry.
        /// </summary>
        private void Transformers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                if (e.OldItems != null)
                {
                    foreach (IDrawingPanelCombineEntryTransformer oi in e.OldItems)
                    {
                        if (oi != null)
                        {
                            oi.Invalidated -= Transformer_Inavidated;
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (IDrawingPanelCombineEntryTransformer oi in e.NewItems)
                    {
                        if (oi != null)
                        {
                            oi.Invalidated += Transformer_Inavidated;
                        }
                    }
                }
            }

            OnInvalidateVisual();
        }

        private void Transformer_Inavidated()
        {
            OnInvalidateVisual();
        }
        #endregion

        #region properties

        public DrawingPanelCombineTransformerCollection Transforms
        {
            get
            {
                return m_transformers;
            }
        }

        public Drawing Drawing
        {
            get { return (Drawing)GetValue(DrawingProperty); }
            set { SetValue(DrawingProperty, value); }
        }

        #endregion

        #region events

        /// <summary>
        /// A parameterless event with no sender; the owning panel hooks it when the entry is added
        /// to Children.
        /// </summary>
        public event Action Invalidated;

        private void OnInvalidateVisual()
        {
            // The null check covers an entry that is not yet in any panel and so has no
            // subscribers.
            if (Invalidated != null) Invalidated();
        }

        #endregion
    }
}
