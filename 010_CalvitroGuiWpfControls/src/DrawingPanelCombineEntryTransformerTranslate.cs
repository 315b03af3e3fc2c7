/*
 * A transformer that shifts an entry by X and Y, both 0 unless set, in the panel's unit space,
 * where 1 equals the drawing's longer bounds side before the final fit. A change to either
 * property raises Invalidated, which the owning entry forwards to the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DrawingPanelCombineEntryTransformerTranslate : DependencyObject, IDrawingPanelCombineEntryTransformer
    {
        public event Action Invalidated;

        public static readonly DependencyProperty XProperty = DependencyProperty.Register(
            "X",
             typeof(double),
             typeof(DrawingPanelCombineEntryTransformerTranslate),
            new PropertyMetadata(
                0.0,
                (d, e) => { var v = d as DrawingPanelCombineEntryTransformerTranslate; v.OnInvalidate(); }
            )
        );

        public static readonly DependencyProperty YProperty = DependencyProperty.Register(
            "Y",
             typeof(double),
             typeof(DrawingPanelCombineEntryTransformerTranslate),
            new PropertyMetadata(
                0.0,
                (d, e) => { var v = d as DrawingPanelCombineEntryTransformerTranslate; v.OnInvalidate(); }
            )
        );

        public double X
        {
            get
            {
                return (double)GetValue(XProperty);
            }
            set
            {
                SetValue(XProperty, value);
            }
        }

        public double Y
        {
            get
            {
                return (double)GetValue(YProperty);
            }
            set
            {
                SetValue(YProperty, value);
            }
        }

        /// <summary>
        /// Continuing the 10 by 5 bounds example with a fit scale of 17, X = 0.5 moves the drawing
        /// 8.5 units to the right, provided no scale transformer follows this one in the list.
        /// </summary>
        public Transform Generate()
        {
            return new TranslateTransform(X, Y);
        }

        private void OnInvalidate()
        {
            if (Invalidated != null) Invalidated();
        }
    }
}
