/*
 * A transformer that scales an entry in the panel's normalised unit space by ScaleX and ScaleY,
 * both 1 unless set. A change to either dependency property raises Invalidated, which the owning
 * entry forwards to the panel. Scale gives a uniform view of the two factors: it reads as null
 * when they differ, and a non-null value assigned to it is written to both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DrawingPanelCombineEntryTransformerScale : DependencyObject, IDrawingPanelCombineEntryTransformer
    {
        public event Action Invalidated;

        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register(
            "ScaleX",
             typeof(double),
             typeof(DrawingPanelCombineEntryTransformerScale),
            new PropertyMetadata(
                1.0,
                (d, e) => { var v = d as DrawingPanelCombineEntryTransformerScale; v.OnInvalidate(); }
            )
        );

        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register(
            "ScaleY",
             typeof(double),
             typeof(DrawingPanelCombineEntryTransformerScale),
            new PropertyMetadata(
                1.0,
                (d, e) => { var v = d as DrawingPanelCombineEntryTransformerScale; v.OnInvalidate(); }
            )
        );

        public double ScaleX
        {
            get
            {
                return (double)GetValue(ScaleXProperty);
            }
            set
            {
                SetValue(ScaleXProperty, value);
            }
        }

        public double ScaleY
        {
            get
            {
                return (double)GetValue(ScaleYProperty);
            }
            set
            {
                SetValue(ScaleYProperty, value);
            }
        }

        /// <summary>
        /// ScaleX 2 with ScaleY 2 reads as 2, while ScaleX 2 with ScaleY 1 reads as null. Assigning
        /// null leaves both factors unchanged. Assigning a value sets ScaleX and then ScaleY, so
        /// Invalidated can fire up to twice.
        /// </summary>
        public double? Scale
        {
            get
            {
                var sx = ScaleX;
                var sy = ScaleY;
                if (sx != sy)
                {
                    return null;
                }
                return sx;
            }
            set
            {
                if (value.HasValue)
                {
                    ScaleX = value.Value;
                    ScaleY = value.Value;
                }
            }
        }

        /// <summary>
        /// The panel applies this after centring and normalising, so when no earlier transformer in
        /// the list translates, the drawing scales about its own centre.
        /// </summary>
        public Transform Generate()
        {
            return new ScaleTransform(ScaleX, ScaleY);
        }

        private void OnInvalidate()
        {
            if (Invalidated != null) Invalidated();
        }
    }
}
