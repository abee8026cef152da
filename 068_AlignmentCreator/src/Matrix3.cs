internal readonly partial struct Matrix3
{
    /// <summary>
    /// Entries are named by row, then column: M11 to M13 form the first row and M31 to M33 the
    /// last.
    /// </summary>
    public readonly double M11;
    public readonly double M12;
    public readonly double M13;
    public readonly double M21;
    public readonly double M22;
    public readonly double M23;
    public readonly double M31;
    public readonly double M32;
    public readonly double M33;

    /// <summary>
    /// The arguments fill the entries row by row: xx, xy and xz go to M11, M12 and M13, then yx to
    /// M21, and so on, so the nine values read like the matrix written out.
    /// </summary>
    public Matrix3(double xx, double xy, double xz, double yx, double yy, double
    yz, double zx, double zy, double zz)
    {
        M11 = xx;
        M12 = xy;
        M13 = xz;
        M21 = yx;
        M22 = yy;
        M23 = yz;
        M31 = zx;
        M32 = zy;
        M33 = zz;
    }

    /// <summary>
    /// The matrix product hands its operands to Multiply in the order written, because matrix
    /// multiplication is not commutative.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.
CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Matrix3 operator *(Matrix3 mat1, Matrix3 mat2)
    {
        return Multiply(mat1, mat2);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.
CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator *(Matrix3 mat, Point2 vec)
    {
        return Multiply(mat, vec);
    }

    /// <summary>
    /// Both point orders call Multiply with the matrix first, so vec * m gives the same point as m
    /// * vec.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.
CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator *(Point2 vec, Matrix3 m)
    {
        return Multiply(m, vec);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.
CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Matrix3 operator *(Matrix3 mat1, double fValue)
    {
        return Multiply(mat1, fValue);
    }

    /// <summary>
    /// Scaling by a number works in either order: 2 * m and m * 2 both reach Multiply(m, 2).
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.
CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Matrix3 operator *(double fValue, Matrix3 mat1)
    {
        return Multiply(mat1, fValue);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.
CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Matrix3 operator /(Matrix3 mat1, double fValue)
    {
        return Divide(mat1, fValue);
    }

    /// <summary>
    /// The text form is whatever Format returns when given 2.
    /// </summary>
    public override string ToString()
    {
        return Format(2);
    }
}
