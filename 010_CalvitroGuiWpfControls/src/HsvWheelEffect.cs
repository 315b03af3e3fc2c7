using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// The hue/saturation wheel at one value (brightness), drawn into a bitmap in place of the
    /// pixel shader it once was: the angle counterclockwise from the right is the hue, the
    /// distance from the centre relative to the radius the saturation.
    /// </summary>
    public class HsvWheelEffect
    {
        private const int Size = 256;
        private readonly WriteableBitmap m_bitmap = new WriteableBitmap(Size, Size, 96, 96, PixelFormats.Bgra32, null);
        private double m_value = -1.0;

        public HsvWheelEffect()
        {
            Brush = new ImageBrush(m_bitmap) { Stretch = Stretch.Fill };
            Value = 1.0;
        }

        public ImageBrush Brush { get; }

        public double Value
        {
            get { return m_value; }
            set
            {
                if (m_value != value)
                {
                    m_value = value;
                    Render();
                }
            }
        }

        private void Render()
        {
            byte[] pixels = new byte[Size * Size * 4];
            double radius = Size * 0.5;
            for (int y = 0; y < Size; y++)
            {
                for (int x = 0; x < Size; x++)
                {
                    double dx = x + 0.5 - radius;
                    double dy = radius - (y + 0.5);
                    double saturation = Math.Sqrt(dx * dx + dy * dy) / radius;
                    if (saturation > 1.0)
                    {
                        continue;
                    }
                    double hue = Math.Atan2(dy, dx);
                    if (hue < 0)
                    {
                        hue += 2 * Math.PI;
                    }
                    Color color = ColorViewModel.HsvToColor(hue, saturation, m_value);
                    int index = (y * Size + x) * 4;
                    pixels[index] = color.B;
                    pixels[index + 1] = color.G;
                    pixels[index + 2] = color.R;
                    pixels[index + 3] = 255;
                }
            }
            m_bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, Size, Size), pixels, Size * 4, 0);
        }
    }
}
