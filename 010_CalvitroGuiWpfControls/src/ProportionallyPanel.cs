/*
 * Lays out every child in the same centered rectangle with a fixed width-to-height ratio, the
 * largest that fits the space given, and reports a desired size with that same ratio when
 * measured.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    public class ProportionallyPanel : Panel
    {
        /// <summary>
        /// Width divided by height of the child rectangle; the default 1.0 makes it square.
        /// </summary>
        private double m_aspactRatio = 1.0;

        public double AspectRatio
        {
            get { return m_aspactRatio; }
            set
            {
                m_aspactRatio = value;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Height is limited by whichever side is tighter: for 300 x 100 and ratio 2, height is
            // min(100, 150) = 100, width is 200, and the rectangle starts at (50, 0).
            double eleHeight = System.Math.Min(finalSize.Height, finalSize.Width / m_aspactRatio);
            var eleSize = new Size(m_aspactRatio * eleHeight, eleHeight);
            var eleRect = new Rect(new Point((finalSize.Width - eleSize.Width) * 0.5, (finalSize.Height - eleSize.Height) * 0.5), eleSize);
            foreach (var visual in this.Children)
            {
                (visual as FrameworkElement)?.Arrange(eleRect);
            }

            return base.ArrangeOverride(finalSize);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            double availableWidth = availableSize.Width;
            double availableHeight = availableSize.Height;

            bool widthIsInfinity = double.IsInfinity(availableWidth);
            bool heightIsInfinity = double.IsInfinity(availableHeight);
            // With one side unbounded, the bounded side alone sets the size; with both unbounded
            // the panel asks for nothing.
            if (widthIsInfinity)
            {
                if (heightIsInfinity)
                {
                    return new Size(0, 0);
                }
                else
                {
                    return (new Size(availableHeight * m_aspactRatio, availableHeight));
                }
            }
            else
            {
                if (heightIsInfinity)
                {
                    return (new Size(availableWidth, availableWidth / m_aspactRatio));
                }
            }

            double eleHeight = System.Math.Min(availableSize.Height, availableSize.Width / m_aspactRatio);
            return new Size(m_aspactRatio * eleHeight, eleHeight);
        }
    }
}
