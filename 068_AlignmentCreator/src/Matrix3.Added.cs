using System;
using System.Globalization;

/// <summary>
/// The products, quotient, inverse and text of the 3x3 matrix that its operators and the circumcircle call.
/// </summary>
internal readonly partial struct Matrix3
{
    public static Matrix3 Multiply(Matrix3 a, Matrix3 b)
    {
        return new Matrix3(
            a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32, a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33,
            a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32, a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33,
            a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32, a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33);
    }

    /// <summary>
    /// The point is a column (X, Y, Weight).
    /// </summary>
    public static Point2 Multiply(Matrix3 m, Point2 v)
    {
        return new Point2(
            m.M11 * v.X + m.M12 * v.Y + m.M13 * v.Weight,
            m.M21 * v.X + m.M22 * v.Y + m.M23 * v.Weight,
            m.M31 * v.X + m.M32 * v.Y + m.M33 * v.Weight,
            v.IsBreak);
    }

    public static Matrix3 Multiply(Matrix3 m, double f)
    {
        return new Matrix3(m.M11 * f, m.M12 * f, m.M13 * f, m.M21 * f, m.M22 * f, m.M23 * f, m.M31 * f, m.M32 * f, m.M33 * f);
    }

    public static Matrix3 Divide(Matrix3 m, double f)
    {
        return new Matrix3(m.M11 / f, m.M12 / f, m.M13 / f, m.M21 / f, m.M22 / f, m.M23 / f, m.M31 / f, m.M32 / f, m.M33 / f);
    }

    public double Determinant()
    {
        return M11 * (M22 * M33 - M23 * M32) - M12 * (M21 * M33 - M23 * M31) + M13 * (M21 * M32 - M22 * M31);
    }

    /// <summary>
    /// False, with a zero matrix, when the matrix is singular.
    /// </summary>
    public bool TryInvert(out Matrix3 inverse)
    {
        double det = Determinant();
        if (Math.Abs(det) < 1e-12 || double.IsNaN(det))
        {
            inverse = default;
            return false;
        }
        inverse = new Matrix3(
            M22 * M33 - M23 * M32, M13 * M32 - M12 * M33, M12 * M23 - M13 * M22,
            M23 * M31 - M21 * M33, M11 * M33 - M13 * M31, M13 * M21 - M11 * M23,
            M21 * M32 - M22 * M31, M12 * M31 - M11 * M32, M11 * M22 - M12 * M21) / det;
        return true;
    }

    /// <summary>
    /// The rows, each value rounded to the given number of decimals.
    /// </summary>
    public string Format(int decimals)
    {
        string f(double v) => Math.Round(v, decimals).ToString(CultureInfo.InvariantCulture);
        return $"[{f(M11)}, {f(M12)}, {f(M13)}; {f(M21)}, {f(M22)}, {f(M23)}; {f(M31)}, {f(M32)}, {f(M33)}]";
    }
}
