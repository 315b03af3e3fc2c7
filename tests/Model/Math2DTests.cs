/*
 * Checks Matrix3x3 inversion, and how a Vektor2D is mapped by a translate-then-scale matrix from
 * either side.
 */
using Calvitro.Gamma.Math2D;
using Xunit;

namespace Calvitro.Tests.Model
{
    public class Math2DTests
    {
        [Fact]
        public void MatrixMalInverseIstEinheitsmatrix()
        {
            Matrix3x3 m = Matrix3x3.Translationsmatrix(new Vektor2D(-1.5, 4)) * Matrix3x3.Skalierungsmatrix(200, -50);
            m._12 = 0.25;
            Matrix3x3 inverse = Matrix3x3.Translationsmatrix(new Vektor2D(-1.5, 4)) * Matrix3x3.Skalierungsmatrix(200, -50);
            inverse._12 = 0.25;
            // Both matrices are built the same way, so once one is inverted their product must be
            // the identity to nine decimals, including the off-diagonal _12 set to 0.25.
            inverse.Invertieren();

            Matrix3x3 e = m * inverse;
            Assert.Equal(1, e._11, 9); Assert.Equal(0, e._12, 9); Assert.Equal(0, e._13, 9);
            Assert.Equal(0, e._21, 9); Assert.Equal(1, e._22, 9); Assert.Equal(0, e._23, 9);
            Assert.Equal(0, e._31, 9); Assert.Equal(0, e._32, 9); Assert.Equal(1, e._33, 9);
        }

        [Fact]
        public void BildschirmpunktWirdÜberDieInverseZumDatenpunkt()
        {
            // Wie 003 und 018: erst verschieben, dann skalieren; 018 liest X zurück als _11 * x + _31.
            Matrix3x3 m = Matrix3x3.Translationsmatrix(new Vektor2D(-1.0, -10.0));
            m *= Matrix3x3.Skalierungsmatrix(100, 2);

            // The point (1.5, 20) is shifted by (-1, -10) to (0.5, 10) and then scaled by (100, 2)
            // to (50, 20).
            Vektor2D bild = new Vektor2D(1.5, 20) * m;
            Assert.Equal(50, bild.X, 9);
            Assert.Equal(20, bild.Y, 9);
            // With the matrix on the left, the same shift and scale apply here: (1.03, 12) becomes
            // (3, 4), whose length is 5.
            Assert.Equal(5, (m * new Vektor2D(1.03, 12.0)).Lenght, 9);

            m.Invertieren();
            // The inverse has _11 = 0.01 and _31 = 1, so 0.01 * 50 + 1 gives back x = 1.5.
            Assert.Equal(1.5, m._11 * bild.X + m._31, 9);
        }
    }
}
