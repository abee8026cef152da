// Stand-in for the RTree library: an axis-aligned box in three dimensions.
using System;

namespace RTree
{
    public class Rectangle
    {
        internal readonly float[] max = new float[3];
        internal readonly float[] min = new float[3];

        public Rectangle()
        {
        }

        public Rectangle(float x1, float y1, float x2, float y2, float z1, float z2)
        {
            min[0] = Math.Min(x1, x2); max[0] = Math.Max(x1, x2);
            min[1] = Math.Min(y1, y2); max[1] = Math.Max(y1, y2);
            min[2] = Math.Min(z1, z2); max[2] = Math.Max(z1, z2);
        }

        internal bool containedBy(Rectangle r)
        {
            for (int i = 0; i < 3; i++)
                if (min[i] < r.min[i] || max[i] > r.max[i]) return false;
            return true;
        }

        public Dimension? get(int dimension) => dimension < 0 || dimension > 2 ? (Dimension?)null : new Dimension { min = min[dimension], max = max[dimension] };

        internal bool intersects(Rectangle r)
        {
            for (int i = 0; i < 3; i++)
                if (max[i] < r.min[i] || min[i] > r.max[i]) return false;
            return true;
        }

        internal Rectangle union(Rectangle r) => new Rectangle(Math.Min(min[0], r.min[0]), Math.Min(min[1], r.min[1]), Math.Max(max[0], r.max[0]), Math.Max(max[1], r.max[1]), Math.Min(min[2], r.min[2]), Math.Max(max[2], r.max[2]));
    }
}
