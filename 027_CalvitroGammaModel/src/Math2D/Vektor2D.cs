using System;

namespace Calvitro.Gamma.Math2D
{
    /// <summary>
    /// Ein Punkt bzw. Vektor der Ebene. Mit einer <see cref="Matrix3x3"/> multipliziert wird er als Zeilenvektor
    /// (X, Y, 1) transformiert.
    /// </summary>
    public class Vektor2D
    {
        public Vektor2D()
        {
        }

        public Vektor2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Lenght { get { return Math.Sqrt(X * X + Y * Y); } }

        public static Vektor2D operator *(Vektor2D v, Matrix3x3 m)
        {
            return new Vektor2D(
                v.X * m._11 + v.Y * m._21 + m._31,
                v.X * m._12 + v.Y * m._22 + m._32);
        }

        public static Vektor2D operator *(Matrix3x3 m, Vektor2D v)
        {
            return v * m;
        }

        /// <summary>
        /// Skalarprodukt.
        /// </summary>
        public static double operator *(Vektor2D a, Vektor2D b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vektor2D operator *(Vektor2D v, double faktor)
        {
            return new Vektor2D(v.X * faktor, v.Y * faktor);
        }

        public static Vektor2D operator +(Vektor2D a, Vektor2D b)
        {
            return new Vektor2D(a.X + b.X, a.Y + b.Y);
        }

        public static Vektor2D operator -(Vektor2D a, Vektor2D b)
        {
            return new Vektor2D(a.X - b.X, a.Y - b.Y);
        }
    }
}
