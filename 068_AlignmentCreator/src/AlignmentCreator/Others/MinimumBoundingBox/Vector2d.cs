/*
 * Mutable 2D point and vector type with arithmetic, products and ordering. Arithmetic methods and
 * operators return new instances and leave the receiver unchanged. Equals and CompareTo both judge
 * coordinates through GeoAlgos.IsDoubleEqual, so points closer than its tolerance count as equal
 * and sort as ties. CompareTo orders by X first, then by Y.
 */
using System;

namespace AlignmentCreator.Others.MinimumBoundingBox;

public class Vector2d : IComparable
{
    public Vector2d()
    {
    }

    /// <summary>
    /// Copy constructor, giving the same result as Copy().
    /// </summary>
    public Vector2d(Vector2d v) : this()
    {
        X = v.X;
        Y = v.Y;
    }

    public Vector2d(double x, double y) : this()
    {
        X = x;
        Y = y;
    }

    public double X { get; set; }
    public double Y { get; set; }

    /// <summary>
    /// Index 0 is X; any other index, negative ones included, is Y.
    /// </summary>
    public double this[int i]
    {
        get
        {
            return i == 0 ? X : Y;
        }
        set
        {
            if (i == 0) X = value;
            else Y = value;
        }
    }

    public Vector2d Copy()
    {
        return new Vector2d(X, Y);
    }

    public override string ToString()
    {
        return $"({X}; {Y})";
    }

    public override bool Equals(object obj)
    {
        // Null or an object that is not a Vector2d is never equal.
        var b = obj as Vector2d;

        if (b == null)
            return false;

        if (!(GeoAlgos.IsDoubleEqual(X, b.X) && GeoAlgos.IsDoubleEqual(Y, b.Y)))
            return false;

        return true;
    }

    /// <summary>
    /// Mixes the high four bytes (sign, exponent and leading mantissa bits) of each coordinate's
    /// byte representation, so values differing only in low-order bits hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = 1;

        hash = hash * 31 + BitConverter.ToInt32(BitConverter.GetBytes(X), 4);
        hash = hash * 31 + BitConverter.ToInt32(BitConverter.GetBytes(Y), 4);

        return hash;
    }

    public Vector2d Add(Vector2d v)
    {
        return new Vector2d(X + v.X, Y + v.Y);
    }

    public Vector2d Subtract(Vector2d v)
    {
        return new Vector2d(X - v.X, Y - v.Y);
    }

    public Vector2d Multiply(double s)
    {
        return new Vector2d(X * s, Y * s);
    }

    public Vector2d Divide(double s)
    {
        return new Vector2d(X / s, Y / s);
    }

    public double Length()
    {
        var sum = X * X + Y * Y;
        var perimeter = (double)Math.Sqrt(sum);
        return perimeter;
    }

    public double Dot(Vector2d v)
    {
        var value = X * v.X + Y * v.Y;
        return value;
    }

    public double Cross(Vector2d v)
    {
        var value = X * v.Y - Y * v.X;
        return value;
    }

    public double Distance(Vector2d v)
    {
        var dx = X - v.X;
        var dy = Y - v.Y;
        var value = (double)Math.Sqrt(dx * dx + dy * dy);
        return value;
    }

    /// <summary>
    /// Squared distance, which skips the square root: for (0,0) and (3,4) it is 25, while Distance
    /// gives 5.
    /// </summary>
    public double Coincidence(Vector2d v)
    {
        var value = (X - v.X) * (X - v.X) + (Y - v.Y) * (Y - v.Y);
        return value;
    }

    public Vector2d Normalize()
    {
        var length = Length();
        Vector2d value;

        // A zero-length vector, or one already of unit length within double.Epsilon, is copied
        // unchanged, so division by zero never happens here.
        if (Math.Abs(length) > double.Epsilon && Math.Abs(length - 1.0) > double.Epsilon)
        {
            value = Divide(length);
        }
        else
        {
            value = new Vector2d(this);
        }

        return value;
    }

    /// <summary>
    /// Raises each coordinate on its own; the default squares them, so (2,-3) gives (4,9).
    /// </summary>
    public Vector2d Pow(double power = 2.0)
    {
        var value = new Vector2d(Math.Pow(X, power), Math.Pow(Y, power));
        return value;
    }

    public static Vector2d operator +(Vector2d v1, Vector2d v2)
    {
        var value = v1.Add(v2);
        return value;
    }

    public static Vector2d operator -(Vector2d v1, Vector2d v2)
    {
        var value = v1.Subtract(v2);
        return value;
    }

    public static Vector2d operator *(Vector2d v1, double s)
    {
        var value = v1.Multiply(s);
        return value;
    }

    public static Vector2d operator /(Vector2d v1, double s)
    {
        var value = v1.Divide(s);
        return value;
    }

    /// <summary>
    /// Vector times vector is the dot product, not a component-wise product.
    /// </summary>
    public static double operator *(Vector2d v1, Vector2d v2)
    {
        var value = v1.Dot(v2);
        return value;
    }

    public int CompareTo(object obj)
    {
        var b = obj as Vector2d;

        // Comparing against null or a non-Vector2d throws instead of ordering it.
        if (b == null) throw new ArgumentException();

        if (GeoAlgos.IsDoubleEqual(X, b.X))
        {
            if (!GeoAlgos.IsDoubleEqual(Y, b.Y))
            {
                if (Y < b.Y)
                    return -1;

                return 1;
            }

            return 0;
        }

        if (X < b.X)
            return -1;

        return 1;
    }
}
