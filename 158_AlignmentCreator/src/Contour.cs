/*
 * Describes a closed polygon ring with a cached bounding box, and answers whether a point lies
 * inside a ring, whether two rings' edges cross, and whether one ring lies inside another. Each
 * test first rejects by bounding box and only then does per-vertex or per-edge work. Contains
 * combines ContainsPoint and EdgesIntersect, and IsClearOf applies ContainsPoint to an outer ring
 * and then to each of its holes.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using System;
using System.Collections.Generic;

internal readonly struct Contour
{
    public readonly int Id;
    public readonly Bounds2D Extent;
    public readonly List<HomogeneousPoint> Vertices;

    public Contour(int id, List<HomogeneousPoint> vertices)
    {
        this.Id = id;
        this.Vertices = vertices;
        this.Extent = Bounds2D.FromPoints(vertices);
    }

    /// <summary>
    /// Chains to the other constructor, so the extent is still computed from the vertices before
    /// the supplied extent replaces it.
    /// </summary>
    public Contour(int id, List<HomogeneousPoint> vertices, Bounds2D extent) : this(id, vertices)
    {
        this.Extent = extent;
    }

    /// <summary>
    /// Even-odd ray test toward +x: each edge straddling the horizontal line at y + tolerance flips
    /// the result when its crossing lies more than tolerance to the right of x. For the unit square
    /// and point (0.5, 0.5) with tolerance 0, only the edges at x=0 and x=1 straddle; crossX 0 is
    /// not right of 0.5 but crossX 1 is, so one flip gives true.
    /// </summary>
    public bool ContainsPoint(double x, double y, double tolerance)
    {
        if (!this.Extent.Contains(x, y))
        {
            return false;
        }
        int count = this.Vertices.Count;
        bool inside = false;
        // previous starts at the last vertex so the closing edge back to vertex 0 is tested; with
        // no vertices the loop is skipped and false is returned.
        for (int current = 0, previous = count - 1; current < count; previous = current++)
        {
            this.Vertices[current].Deconstruct(out double currentX, out double currentY);
            this.Vertices[previous].Deconstruct(out double previousX, out double previousY);
            if ((currentY > y + tolerance) != (previousY > y + tolerance))
            {
                double ratio = (y - currentY) / (previousY - currentY);
                double crossX = currentX + (ratio * (previousX - currentX));
                if (x < crossX - tolerance)
                {
                    inside = !inside;
                }
            }
        }
        return inside;
    }

    public static bool EdgesIntersect(Contour first, Contour second, double tolerance)
    {
        if (!first.Extent.Intersects(second.Extent))
        {
            return false;
        }
        List<HomogeneousPoint> firstVertices = first.Vertices;
        List<HomogeneousPoint> secondVertices = second.Vertices;
        int count = firstVertices.Count;
        int otherCount = secondVertices.Count;
        for (int index = 0; index < count; index++)
        {
            HomogeneousPoint start = firstVertices[index];
            // The modulo wraps the last vertex back to the first, so both lists are treated as
            // closed rings; the first crossing found ends the search.
            HomogeneousPoint end = firstVertices[(index + 1) % count];
            for (int otherIndex = 0; otherIndex < otherCount; otherIndex++)
            {
                HomogeneousPoint otherStart = secondVertices[otherIndex];
                HomogeneousPoint otherEnd = secondVertices[(otherIndex + 1) % otherCount];
                if (SegmentGeometry.TryIntersect(start, end, otherStart, otherEnd, out HomogeneousPoint crossing))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Inner counts as contained only when its extent fits inside outer's, every inner vertex
    /// passes ContainsPoint, and no edges of the two rings cross.
    /// </summary>
    public static bool Contains(Contour outer, Contour inner, double tolerance)
    {
        if (!outer.Extent.ContainsRect(inner.Extent))
        {
            return false;
        }
        foreach (HomogeneousPoint point in inner.Vertices)
        {
            if (!outer.ContainsPoint(point.X, point.Y, tolerance))
            {
                return false;
            }
        }
        return !EdgesIntersect(outer, inner, tolerance);
    }

    /// <summary>
    /// True when the point is inside outer and inside none of the holes; an empty hole list leaves
    /// just the outer test.
    /// </summary>
    public static bool IsClearOf(Contour outer, List<Contour> holes, double x, double y, double tolerance)
    {
        if (!outer.ContainsPoint(x, y, tolerance))
        {
            return false;
        }
        foreach (Contour hole in holes)
        {
            if (hole.ContainsPoint(x, y, tolerance))
            {
                return false;
            }
        }
        return true;
    }
}
