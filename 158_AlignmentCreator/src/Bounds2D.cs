/*
 * Immutable axis-aligned 2D rectangle that serves as a bounding box, with Width and Height worked
 * out once in the constructor. A box can be built directly, from two corners given in any order,
 * or by running a min/max over a set of points. Empty starts inverted, so the first point added or
 * the first Union replaces it. Containment and overlap tests come in an inclusive form and a
 * strict form, and every transform returns a new value.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using System;
using System.Collections.Generic;

internal readonly struct Bounds2D
{
    public readonly double MinX;
    public readonly double MinY;
    public readonly double MaxX;
    public readonly double MaxY;
    public readonly double Width;
    public readonly double Height;

    public Bounds2D(double minX, double minY, double maxX, double maxY)
    {
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
        Width = maxX - minX;
        Height = maxY - minY;
    }

    public static Bounds2D Empty()
    {
        // Inverted on purpose: minima at MaxValue and maxima at MinValue lose every Min/Max
        // comparison, so ExpandToInclude(3, 4) on this gives the single-point box (3,4)-(3,4).
        // Width and Height of this box overflow to negative infinity.
        return new Bounds2D(double.MaxValue, double.MaxValue, double.MinValue, double.MinValue);
    }

    public static Bounds2D FromPoints(IEnumerable<HomogeneousPoint> points)
    {
        double minX;
        double minY;
        minX = (minY = double.MaxValue);
        double maxX;
        double maxY;
        maxX = (maxY = double.MinValue);
        // An empty sequence never replaces the starting values, so the result is the same inverted
        // box as Empty.
        foreach (var current in points)
        {
            double x;
            double y;
            current.Deconstruct(out x, out y);
            if (x < minX)
            {
                minX = x;
            }
            if (y < minY)
            {
                minY = y;
            }
            if (x > maxX)
            {
                maxX = x;
            }
            if (y > maxY)
            {
                maxY = y;
            }
        }

        var result = new Bounds2D(minX, minY, maxX, maxY);
        return result;
    }

    public static Bounds2D FromCorners(double x1, double y1, double x2, double y2)
    {
        // Corners may come in any order: (5, 1) and (2, 4) give min (2, 1) and max (5, 4).
        var result = new Bounds2D(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2));
        return result;
    }

    public void GetCorners(out HomogeneousPoint min, out HomogeneousPoint max)
    {
        min = new HomogeneousPoint(MinX, MinY, 1.0, false);
        max = new HomogeneousPoint(MaxX, MaxY, 1.0, false);
    }

    public Bounds2D Translate(double dx, double dy)
    {
        var result = new Bounds2D(MinX + dx, MinY + dy, MaxX + dx, MaxY + dy);
        return result;
    }

    public HomogeneousPoint Center()
    {
        return new HomogeneousPoint((MinX + MaxX) / 2.0, (MinY + MaxY) / 2.0, 1.0, false);
    }

    public bool Contains(double x, double y)
    {
        // Points on an edge count as inside. For (0,0)-(2,2), the point (2, 1) passes here but
        // fails ContainsStrictly.
        return x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;
    }

    public bool ContainsStrictly(double x, double y)
    {
        return x > MinX && x < MaxX && y > MinY && y < MaxY;
    }

    public Bounds2D ExpandToInclude(double x, double y)
    {
        var result = new Bounds2D(Math.Min(MinX, x), Math.Min(MinY, y), Math.Max(MaxX, x), Math.Max(MaxY, y));
        return result;
    }

    public bool ContainsRect(Bounds2D other)
    {
        return MinX <= other.MinX && MinY <= other.MinY && MaxX >= other.MaxX && MaxY >= other.MaxY;
    }

    public bool ContainsRectStrictly(Bounds2D other)
    {
        return MinX < other.MinX && MinY < other.MinY && MaxX > other.MaxX && MaxY > other.MaxY;
    }

    public bool Intersects(Bounds2D other)
    {
        // Boxes that only touch, such as x ranges 0..1 and 1..2, intersect here but not in
        // IntersectsStrictly.
        return MinX <= other.MaxX && MinY <= other.MaxY && MaxX >= other.MinX && MaxY >= other.MinY;
    }

    public bool IntersectsStrictly(Bounds2D other)
    {
        return MinX < other.MaxX && MinY < other.MaxY && MaxX > other.MinX && MaxY > other.MinY;
    }

    public Bounds2D Union(Bounds2D other)
    {
        var result = new Bounds2D(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY), Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
        return result;
    }

    public Bounds2D Inflate(double amount)
    {
        // A negative amount shrinks the box. Shrinking by more than half the width leaves MinX
        // above MaxX and a negative Width.
        var result = new Bounds2D(MinX - amount, MinY - amount, MaxX + amount, MaxY + amount);
        return result;
    }

    public bool TryIntersect(Bounds2D other, out Bounds2D intersection)
    {
        var minX = Math.Max(MinX, other.MinX);
        var minY = Math.Max(MinY, other.MinY);
        var maxX = Math.Min(MaxX, other.MaxX);
        var maxY = Math.Min(MaxY, other.MaxY);
        bool result;
        // (0,0)-(2,2) with (1,1)-(3,3) gives (1,1)-(2,2). Boxes that only touch give a zero-width
        // intersection and true, while disjoint boxes give Empty and false.
        if (minX <= maxX && minY <= maxY)
        {
            intersection = new Bounds2D(minX, minY, maxX, maxY);
            result = true;
        }
        else
        {
            intersection = Empty();
            result = false;
        }

        return result;
    }
}
