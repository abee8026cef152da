using System;
using System.Globalization;
using System.Linq;

/// <summary>
/// 2D point with a weight and a break flag; equality and hashing use X and Y only.
/// </summary>
internal readonly partial struct Point2 : IEquatable<Point2>
{
    public readonly double X;
    public readonly double Y;
    public readonly double Weight;
    public readonly bool IsBreak;

    /// <summary>
    /// Weight defaults to 1 and IsBreak to false.
    /// </summary>
    public Point2(double x, double y, double w = 1, bool v = false)
    {
        X = x;
        Y = y;
        Weight = w;
        IsBreak = v;
    }

    /// <summary>
    /// Add two vectors together and return the result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator +(Point2 a, Point2 b)
    {
        // Weight and IsBreak are dropped: the result gets weight 1 and no break.
        return new Point2(a.X + b.X, a.Y + b.Y);
    }

    /// <summary>
    /// Subtract one vector from another and return the result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator -(Point2 a, Point2 b)
    {
        // Like addition, the result resets weight to 1 and clears the break flag.
        return new Point2(a.X - b.X, a.Y - b.Y);
    }

    /// <summary>
    /// Fast negation specialization
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator -(Point2 v)
    {
        // Negation alone keeps Weight and IsBreak.
        return new Point2(-v.X, -v.Y, v.Weight, v.IsBreak);
    }

    /// <summary>
    /// Multiply a vector by a scalar.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator *(Point2 v, double f)
    {
        // Scaling resets weight and break, e.g. (2,3) with weight 5 times 2 gives (4,6) with
        // weight 1.
        return new Point2(v.X * f, v.Y * f);
    }

    /// <summary>
    /// Multiply a vector by a scalar.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator *(double f, Point2 v)
    {
        return new Point2(v.X * f, v.Y * f);
    }

    /// <summary>
    /// Divide a vector by a scalar.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Point2 operator /(Point2 v, double f)
    {
        // Dividing by zero gives infinities or NaN rather than throwing.
        return new Point2(v.X / f, v.Y / f);
    }

    /// <summary>
    /// Compare vectors for equality of X and Y.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(Point2 v1, Point2 v2)
    {
        // Exact floating comparison with no tolerance; a NaN coordinate never compares equal.
        return v1.X == v2.X && v1.Y == v2.Y;
    }

    /// <summary>
    /// Compare vectors for inequality of X or Y.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(Point2 v1, Point2 v2)
    {
        return v1.X != v2.X || v1.Y != v2.Y;
    }

    /// <summary>
    /// Compare two vectors for equality of X and Y.
    /// Does not check W.
    /// </summary>
    public bool Equals(Point2 other)
    {
        bool isEqual = this.X == other.X &&
                       this.Y == other.Y;
        return isEqual;
    }

    public override bool Equals(object that)
    {
        // Only a boxed Point2 can be equal.
        bool isEqual = that is Point2 && Equals((Point2)that);
        return isEqual;
    }

    public override int GetHashCode()
    {
        // XOR hash: (a,b) and (b,a) get the same hash, as do points with X equal to Y.
        int result = this.X.GetHashCode() ^ this.Y.GetHashCode();
        return result;
    }

    public override string ToString()
    {
        // Invariant culture keeps the decimal separator fixed whatever the user's locale.
        CultureInfo formatter = System.Globalization.
CultureInfo.InvariantCulture;
        return string.Concat(new object[] {
            StringTable.Get(-1649595880),
            this.X.ToString(formatter),
            StringTable.Get(-1649596040),
            this.Y.
ToString(formatter),
            StringTable.Get(-1649595896)
        });
    }
}
