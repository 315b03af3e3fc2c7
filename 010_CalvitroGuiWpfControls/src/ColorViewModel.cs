/*
 * Holds one ARGB colour and offers it both as byte channels and as hue, saturation and value. Red,
 * green and blue are kept as doubles, so values produced by SetFromHsv are not rounded until they
 * are read through R, G, B or ToColor. H and S are derived from RGB on each read. Where they are
 * undefined (H for grey, S for black), the last known value is returned instead. Each setter that
 * changes a stored component raises Changed.
 */
using System;
using System.Linq;

namespace Calvitro.Gui.Wpf.Controls
{
    public class ColorViewModel : IChange
    {
        public event Calvitro.ChangedEventHandler Changed;

        byte m_a = 0;
        public byte A
        {
            get
            {
                return m_a;
            }
            set
            {
                if (m_a != value)
                {
                    m_a = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Stored unrounded; the getter rounds to the nearest byte, so 127.5 from SetFromHsv reads
        /// as 128.
        /// </summary>
        double m_r = 0;
        public byte R
        {
            get
            {
                return (byte)Math.Round(m_r);
            }
            set
            {
                // The byte is compared with the stored double, so assigning the rounded value over
                // a fractional one counts as a change and fires Changed.
                if (m_r != value)
                {
                    m_r = value;
                    OnChanged();
                }
            }
        }

        double m_g = 0;
        public byte G
        {
            get
            {
                return (byte)Math.Round(m_g);
            }
            set
            {
                if (m_g != value)
                {
                    m_g = value;
                    OnChanged();
                }
            }
        }

        double m_b = 0;
        public byte B
        {
            get
            {
                return (byte)Math.Round(m_b);
            }
            set
            {
                if (m_b != value)
                {
                    m_b = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Hue returned for grey colours, so the hue slider keeps its position as saturation falls
        /// to zero.
        /// </summary>
        double m_lastH = 0.0;
        [DoubleConversion("0", 15.91549431)]
        public double H
        {
            get
            {
                // Hexcone hue in radians, with a π/3 sector offset for each dominant channel.
                // Example: for (255,128,0) the maximum is R, so h = π/3·(128/255) ≈ 0.526.
                double max = Math.Max(Math.Max(m_r, m_g), m_b);
                double min = Math.Min(Math.Min(m_r, m_g), m_b);
                if (max == min)
                    return m_lastH;
                double h = 0.0;
                if (max == m_r)
                {
                    h = Math.PI / 3.0 * ((m_g - m_b) / (max - min));
                }
                else if (max == m_g)
                {
                    h = Math.PI / 3.0 * (2 + (m_b - m_r) / (max - min));
                }
                else if (max == m_b)
                {
                    h = Math.PI / 3.0 * (4 + (m_r - m_g) / (max - min));
                }
                // A red maximum with B above G gives a negative angle; adding 2π keeps the result
                // in [0, 2π). Reading H also updates m_lastH.
                if(h<0.0)
                    h += 2.0*Math.PI;
                m_lastH = h;
                return h;
            }
            set
            {
                // Setting one HSV component reuses the current values of the other two.
                SetFromHsv(value, S, V);
            }
        }

        double m_lastS = 0.0;
        [DoubleConversion("0", 100.0)]
        public double S
        {
            get
            {
                double max = Math.Max(Math.Max(m_r, m_g), m_b);
                double min = Math.Min(Math.Min(m_r, m_g), m_b);
                // Black has no defined saturation. Greys with a maximum above zero return 0.
                if (max == 0.0)
                    return m_lastS;
                return m_lastS = (max - min) / max;
            }
            set
            {
                SetFromHsv(H, value, V);
            }
        }

        [DoubleConversion("0", 100.0)]
        public double V
        {
            get
            {
                double max = Math.Max(Math.Max(m_r, m_g), m_b);
                return max / 255.0;
            }
            set
            {
                SetFromHsv(H, S, value);
            }
        }

        public System.Windows.Media.Color ToColor()
        {
            return System.Windows.Media.Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Copies all four channels and raises Changed once, even when nothing changed. m_lastH and
        /// m_lastS are left alone here and follow the new colour on the next H or S read, unless
        /// the colour is grey or black.
        /// </summary>
        public void Set(System.Windows.Media.Color color)
        {
            m_a = color.A;
            m_r = color.R;
            m_g = color.G;
            m_b = color.B;
            OnChanged();
        }

        public void Set(System.Drawing.Color color)
        {
            m_a = color.A;
            m_r = color.R;
            m_g = color.G;
            m_b = color.B;
            OnChanged();
        }

        /// <summary>
        /// Alpha is untouched. Changed fires only when the RGB result differs, and h and s are then
        /// remembered as passed, so a grey or black result still reports the requested hue and
        /// saturation.
        /// </summary>
        public void SetFromHsv(double h, double s, double v)
        {
            var color = HsvToColorExact(h, s, v);
            if (m_r != color.R || m_g != color.G || m_b != color.B)
            {
                m_r = color.R;
                m_g = color.G;
                m_b = color.B;
                m_lastH = h;
                m_lastS = s;
                OnChanged();
            }
        }

        /// <summary>
        /// Rounded, opaque version of the exact conversion, used for the slider gradients.
        /// </summary>
        public static System.Windows.Media.Color HsvToColor(double h, double s, double v)
        {
            var c = HsvToColorExact(h, s, v);
            return System.Windows.Media.Color.FromRgb((byte)Math.Round(c.R), (byte)Math.Round(c.G), (byte)Math.Round(c.B));
        }

        class ColorExact
        {
            public double R, G, B;
        }

        /// <summary>
        /// Wraps h into [0, 2π) and clamps s and v to [0, 1] first, so out-of-range input still
        /// gives a colour. Example: h=π/2, s=1 and v=1 give sector 1, f=0.5, q=0, p=0.5, t=0.5 and
        /// RGB (127.5, 255, 0).
        /// </summary>
        private static ColorExact HsvToColorExact(double h, double s, double v)
        {
            h %= 2.0 * Math.PI;
            if (h < 0)
            {
                h += 2.0 * Math.PI; //[0 - 2PI]
            }
            s = Math.Max(0.0, Math.Min(1.0, s));
            v = Math.Max(0.0, Math.Min(1.0, v));

            var ex = new ColorExact();
            byte hi = (byte)Math.Floor(h / Math.PI * 3.0);
            // Zwischenfarbe (konstant für den Farbkreis)
            double f = h / Math.PI * 3.0 - hi;
            // Helligkeitswert nach Gewichtung
            double q = v * (1.0 - s);
            // Across a sector p falls and t rises; together with v and q they supply the three
            // channel levels.
            double p = v * (1.0 - s * f);
            double t = v * (1.0 - s * (1.0 - f));

            // Floating-point rounding can make h/π·3 reach 6 for h just below 2π; wrapping maps
            // that back to sector 0, so the switch always assigns a colour.
            hi %= 6;
            switch (hi)
            {
                case 0:
                    ex.R = v * 255.0;
                    ex.G = t * 255.0;
                    ex.B = q * 255.0;
                    break;

                case 1:
                    ex.R = p * 255.0;
                    ex.G = v * 255.0;
                    ex.B = q * 255.0;
                    break;

                case 2:
                    ex.R = q * 255.0;
                    ex.G = v * 255.0;
                    ex.B = t * 255.0;
                    break;

                case 3:
                    ex.R = q * 255.0;
                    ex.G = p * 255.0;
                    ex.B = v * 255.0;
                    break;

                case 4:
                    ex.R = t * 255.0;
                    ex.G = q * 255.0;
                    ex.B = v * 255.0;
                    break;

                case 5:
                    ex.R = v * 255.0;
                    ex.G = q * 255.0;
                    ex.B = p * 255.0;
                    break;
            }
            return ex;
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this);
        }
    }
}
