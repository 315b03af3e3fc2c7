namespace Calvitro.Gamma.Math2D
{
    /// <summary>
    /// Affine Transformation der Ebene für Zeilenvektoren (X, Y, 1): die Verschiebung steht in _31 und _32.
    /// A * B wendet erst A, dann B an.
    /// </summary>
    public class Matrix3x3
    {
        public double _11 = 1, _12, _13;
        public double _21, _22 = 1, _23;
        public double _31, _32, _33 = 1;

        public static Matrix3x3 Translationsmatrix(Vektor2D verschiebung)
        {
            Matrix3x3 m = new Matrix3x3();
            m._31 = verschiebung.X;
            m._32 = verschiebung.Y;
            return m;
        }

        public static Matrix3x3 Skalierungsmatrix(double x, double y)
        {
            Matrix3x3 m = new Matrix3x3();
            m._11 = x;
            m._22 = y;
            return m;
        }

        /// <summary>
        /// This uses the row-vector convention: (v·A)·B = v·(A·B). For example,
        /// Translationsmatrix(5, 0) * Skalierungsmatrix(2, 2) has _11 = 2 and _31 = 10 and sends
        /// (1, 0) to (12, 0).
        /// </summary>
        public static Matrix3x3 operator *(Matrix3x3 a, Matrix3x3 b)
        {
            Matrix3x3 m = new Matrix3x3();
            m._11 = a._11 * b._11 + a._12 * b._21 + a._13 * b._31;
            m._12 = a._11 * b._12 + a._12 * b._22 + a._13 * b._32;
            m._13 = a._11 * b._13 + a._12 * b._23 + a._13 * b._33;
            m._21 = a._21 * b._11 + a._22 * b._21 + a._23 * b._31;
            m._22 = a._21 * b._12 + a._22 * b._22 + a._23 * b._32;
            m._23 = a._21 * b._13 + a._22 * b._23 + a._23 * b._33;
            m._31 = a._31 * b._11 + a._32 * b._21 + a._33 * b._31;
            m._32 = a._31 * b._12 + a._32 * b._22 + a._33 * b._32;
            m._33 = a._31 * b._13 + a._32 * b._23 + a._33 * b._33;
            return m;
        }

        /// <summary>
        /// Ersetzt die Matrix durch ihre Inverse (Adjunkte durch Determinante).
        /// </summary>
        public void Invertieren()
        {
            // The c values are the adjugate entries, already transposed. det expands along the
            // first row.
            double c11 = _22 * _33 - _23 * _32;
            double c12 = _13 * _32 - _12 * _33;
            double c13 = _12 * _23 - _13 * _22;
            double c21 = _23 * _31 - _21 * _33;
            double c22 = _11 * _33 - _13 * _31;
            double c23 = _13 * _21 - _11 * _23;
            double c31 = _21 * _32 - _22 * _31;
            double c32 = _12 * _31 - _11 * _32;
            double c33 = _11 * _22 - _12 * _21;
            // For example, Skalierungsmatrix(2, 4) inverts to 0.5 and 0.25, and
            // Translationsmatrix(3, -1) inverts to (-3, 1).
            double det = _11 * c11 + _12 * c21 + _13 * c31;

            // For det = 0 the divisions give infinities or NaN without an exception, and the
            // matrix keeps those values.
            _11 = c11 / det; _12 = c12 / det; _13 = c13 / det;
            _21 = c21 / det; _22 = c22 / det; _23 = c23 / det;
            _31 = c31 / det; _32 = c32 / det; _33 = c33 / det;
        }
    }
}
