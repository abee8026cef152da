// Stand-in for the RTree library: an axis-aligned box in three dimensions, float coordinates.
using System;

namespace RTree
{
    public class Rectangle
    {
        public Rectangle(float x1, float y1, float x2, float y2, float z1, float z2)
        {
            Min = new[] { Math.Min(x1, x2), Math.Min(y1, y2), Math.Min(z1, z2) };
            Max = new[] { Math.Max(x1, x2), Math.Max(y1, y2), Math.Max(z1, z2) };
        }

        /// <summary>True when the other box lies wholly inside this one.</summary>
        public bool Contains(Rectangle other)
        {
            for (var i = 0; i < 3; i++)
                if (other.Min[i] < Min[i] || other.Max[i] > Max[i])
                    return false;
            return true;
        }

        /// <summary>The extent along one axis (0 x, 1 y, 2 z), or null past the third.</summary>
        public Dimension? get(int dimension) => dimension >= 0 && dimension < 3 ? new Dimension { min = Min[dimension], max = Max[dimension] } : (Dimension?)null;

        /// <summary>Boxes that touch count as intersecting.</summary>
        public bool Intersects(Rectangle other)
        {
            for (var i = 0; i < 3; i++)
                if (other.Min[i] > Max[i] || other.Max[i] < Min[i])
                    return false;
            return true;
        }

        public float[] Max { get; }

        public float[] Min { get; }
    }
}
