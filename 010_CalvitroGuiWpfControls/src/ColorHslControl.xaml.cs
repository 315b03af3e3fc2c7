/*
 * Edits a ColorViewModel through seven labelled sliders (alpha, red, green, blue, hue, saturation,
 * value) and a hue/saturation wheel. Assigning ViewModel binds each slider to one model property
 * and subscribes to Changed. Every change then comes back through ViewModel_Changed, which
 * repaints the slider gradients, the wheel brightness and the preview, and moves the wheel marker.
 * Clicks and drags on the wheel are turned into hue and saturation and written back with
 * SetFromHsv, which raises Changed again. The bindings are held in m_disposeList until the model
 * is replaced or Dispose runs.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for ColorHslControl.xaml
    /// </summary>
    public partial class ColorHslControl : System.Windows.Controls.UserControl, IDisposable
    {
        HsvWheelEffect m_hsvWheelEffect;
        ColorViewModel m_viewModel;
        /// <summary>
        /// Handles returned by ColorValueControl.BindTo for the current model. They are released
        /// before switching models so the old bindings stop writing into a model that is no longer
        /// shown.
        /// </summary>
        readonly List<IDisposable> m_disposeList = new List<IDisposable>();
        public ColorViewModel ViewModel
        {
            get { return m_viewModel; }
            set
            {
                // Detach from the previous model first; otherwise it would keep repainting this
                // control and its bindings would stay alive.
                if (m_viewModel != null)
                {
                    m_viewModel.Changed -= ViewModel_Changed;
                    foreach (var item in m_disposeList)
                    {
                        item.Dispose();
                    }
                    m_disposeList.Clear();
                }
                m_viewModel = value;
                if (m_viewModel != null)
                {
                    m_viewModel.Changed += ViewModel_Changed;
                    // Channels use 0..255 with steps of 1 and snapping on, so these sliders stop
                    // on whole byte values; large steps move by 10.
                    m_disposeList.Add(cvc_a.BindTo(Databinder.FromProperty(m_viewModel, "A"), 0, 255, 1, 10, true));
                    m_disposeList.Add(cvc_r.BindTo(Databinder.FromProperty(m_viewModel, "R"), 0, 255, 1, 10, true));
                    m_disposeList.Add(cvc_g.BindTo(Databinder.FromProperty(m_viewModel, "G"), 0, 255, 1, 10, true));
                    m_disposeList.Add(cvc_b.BindTo(Databinder.FromProperty(m_viewModel, "B"), 0, 255, 1, 10, true));
                    // Hue is in radians, so the full circle 0..2π is split into 256 steps of about
                    // 0.0245 rad. Snapping is off here and for S and V, which run 0..1 in steps of
                    // 1/256.
                    m_disposeList.Add(cvc_h.BindTo(Databinder.FromProperty(m_viewModel, "H"), 0, 2.0 * Math.PI, 2.0 * Math.PI / 256, 2.0 * Math.PI / 256 * 10, false));
                    m_disposeList.Add(cvc_s.BindTo(Databinder.FromProperty(m_viewModel, "S"), 0.0, 1.0, 1.0 / 256, 1.0 / 256 * 10, false));
                    m_disposeList.Add(cvc_v.BindTo(Databinder.FromProperty(m_viewModel, "V"), 0.0, 1.0, 1.0 / 256, 1.0 / 256 * 10, false));
                }
                // Also called when value is null, so the control switches straight to its neutral
                // look instead of keeping the previous model's colours.
                ViewModel_Changed(m_viewModel);
            }
        }

        private void ViewModel_Changed(object sender)
        {
            if (m_viewModel != null)
            {
                // Each gradient shows what its slider would produce with the other components held
                // fixed. For example, with R=200, G=50 and B=0 the green slider runs from
                // (200,0,0) to (200,255,0). The trailing 0 is the gradient angle, which makes the
                // brush run left to right.
                cvc_a.SliderBackground = new LinearGradientBrush(System.Windows.Media.Colors.Transparent, System.Windows.Media.Color.FromRgb(m_viewModel.R, m_viewModel.G, m_viewModel.B), 0);
                cvc_r.SliderBackground = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(0, m_viewModel.G, m_viewModel.B), System.Windows.Media.Color.FromRgb(255, m_viewModel.G, m_viewModel.B), 0);
                cvc_g.SliderBackground = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(m_viewModel.R, 0, m_viewModel.B), System.Windows.Media.Color.FromRgb(m_viewModel.R, 255, m_viewModel.B), 0);
                cvc_b.SliderBackground = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(m_viewModel.R, m_viewModel.G, 0), System.Windows.Media.Color.FromRgb(m_viewModel.R, m_viewModel.G, 255), 0);
                cvc_s.SliderBackground = new LinearGradientBrush(ColorViewModel.HsvToColor(m_viewModel.H, 0, m_viewModel.V), ColorViewModel.HsvToColor(m_viewModel.H, 1, m_viewModel.V), 0);
                cvc_v.SliderBackground = new LinearGradientBrush(System.Windows.Media.Colors.Black, ColorViewModel.HsvToColor(m_viewModel.H, m_viewModel.S, 1), 0);
                // Feeds V into the wheel effect so the wheel's brightness follows the value
                // slider.
                m_hsvWheelEffect.Value = m_viewModel.V;
                rect_preview.Fill = new SolidColorBrush(m_viewModel.ToColor());
                grid_preview.Visibility = Visibility.Visible;
            }
            else
            {
                cvc_a.SliderBackground = new LinearGradientBrush(Colors.Transparent, Colors.Black, 0);
                cvc_r.SliderBackground = new LinearGradientBrush(Colors.Black, Colors.Red, 0);
                cvc_g.SliderBackground = new LinearGradientBrush(Colors.Black, Colors.Green, 0);
                cvc_b.SliderBackground = new LinearGradientBrush(Colors.Black, Colors.Blue, 0);
                cvc_s.SliderBackground = Brushes.Black;
                cvc_v.SliderBackground = new LinearGradientBrush(Colors.Black, Colors.White, 0);
                rect_preview.Fill = null;
                grid_preview.Visibility = Visibility.Collapsed;
            }

            // Runs in both branches, so the marker is hidden when there is no model.
            SetHsPickPos();
        }

        private void SetHsPickPos()
        {
            if (m_viewModel != null)
            {
                double rad = m_viewModel.H;
                double radius = m_viewModel.S * hs_ellipse.RenderSize.Width * 0.5;
                // Polar position: angle H, distance S times half the wheel width. Y is negated
                // because screen Y grows downward, so hue increases counter-clockwise. Example:
                // width 200, H=π/2 and S=1 give pos (0,-100), the top edge of the wheel.
                System.Windows.Point pos = new System.Windows.Point(Math.Cos(rad) * radius, -Math.Sin(rad) * radius);
                // Subtracting the marker's own size centres it on the point. RenderSize is only
                // valid after layout, which is why SizeChanged calls this method again.
                Canvas.SetLeft(colorValueEllipse1, (hs_ellipse.RenderSize.Width - colorValueEllipse1.Width) * 0.5 + pos.X);
                Canvas.SetTop(colorValueEllipse1, (hs_ellipse.RenderSize.Height - colorValueEllipse1.Height) * 0.5 + pos.Y);
                Canvas.SetLeft(colorValueEllipse2, (hs_ellipse.RenderSize.Width - colorValueEllipse2.Width) * 0.5 + pos.X);
                Canvas.SetTop(colorValueEllipse2, (hs_ellipse.RenderSize.Height - colorValueEllipse2.Height) * 0.5 + pos.Y);
                colorValueEllipse1.Visibility = Visibility.Visible;
                colorValueEllipse2.Visibility = Visibility.Visible;
            }
            else
            {
                colorValueEllipse1.Visibility = Visibility.Hidden;
                colorValueEllipse2.Visibility = Visibility.Hidden;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the bindings and the Changed subscription as the ViewModel setter does, but
        /// leaves m_viewModel assigned and the visuals unchanged.
        /// </summary>
        public void Dispose()
        {
            if (m_viewModel != null)
            {
                m_viewModel.Changed -= ViewModel_Changed;
                foreach (var item in m_disposeList)
                {
                    item.Dispose();
                }
                m_disposeList.Clear();
            }
        }

        #endregion

        public ColorHslControl()
        {
            InitializeComponent();
            // Each of the six hue sectors takes one sixth of the slider, matching the sector split
            // in ColorViewModel's HSV conversion.
            double radius = 1.0 / 6.0;
            cvc_h.SliderBackground = new LinearGradientBrush(new GradientStopCollection{
                new GradientStop(Colors.Red, 0),
                new GradientStop(Colors.Yellow, radius),
                new GradientStop(Colors.Green, radius*2),
                new GradientStop(Colors.Cyan, radius*3),
                new GradientStop(Colors.Blue, radius*4),
                new GradientStop(Colors.Magenta, radius*5),
                new GradientStop(Colors.Red, 1)
            })
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0)
            };

            hs_ellipse.Fill = (m_hsvWheelEffect = new HsvWheelEffect()).Brush;
            grid_preview.Background = new DrawingBrush(ResourcesCached.TransparentBackground) { TileMode = TileMode.Tile, Viewport = new Rect(0.0, 0.0, 1.0, 1.0), ViewboxUnits = BrushMappingMode.RelativeToBoundingBox };
            // Starts in the no-model state, with placeholder gradients and both the preview and
            // the marker hidden.
            ViewModel_Changed(null);
        }
        private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetColorHS();
        }

        private void Ellipse_MouseMove(object sender, MouseEventArgs e)
        {
            // Updating only while the left button is held turns mouse moves into a drag.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                SetColorHS();
            }
        }

        /// <summary>
        /// Does the inverse of SetHsPickPos: the angle becomes the hue and the distance over half
        /// the width becomes the saturation, while the current V is kept.
        /// </summary>
        private void SetColorHS()
        {
            if (m_viewModel == null)
            {
                return;
            }
            var pos = Mouse.GetPosition(hs_ellipse);
            var center = new Point(hs_ellipse.RenderSize.Width * 0.5, hs_ellipse.RenderSize.Height * 0.5);
            double dist = Math.Sqrt((pos.X - center.X) * (pos.X - center.X) + (pos.Y - center.Y) * (pos.Y - center.Y));
            // Y is negated to match SetHsPickPos. Example: on a 200-wide wheel, a click at
            // (200,100) gives angle 0 and distance 100, so hue 0 (red) and saturation 1.
            double angle = Math.Atan2(-(pos.Y - center.Y), pos.X - center.X);
            if (angle < 0)
            {
                angle += 2 * Math.PI;//[0 - 2 PI]
            }
            // Points outside the circle, such as the corners of the bounding box, give values
            // above 1; HsvToColorExact clamps these to 1.
            double pureness = dist / center.X;
            m_viewModel.SetFromHsv(angle, pureness, m_viewModel.V);
        }

        private void hs_ellipse_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetHsPickPos();
        }
    }
}
