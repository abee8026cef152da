/*
 * Holds an undirected 2D edge: two edges are equal when they have the same endpoints in either
 * order, and the hash code is consistent with that.
 */
using CGALDotNetGeometry.Numerics;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal struct TriangleEdge2
    {
        public Point2d FirstPoint;
        public Point2d SecondPoint;

        public TriangleEdge2(Point2d firstPoint, Point2d secondPoint)
        {
            FirstPoint = firstPoint;
            SecondPoint = secondPoint;
        }

        public static bool operator ==(TriangleEdge2 s1, TriangleEdge2 s2)
        {
            // When the endpoints do not match in order, it tries the swapped order, so (P,Q) ==
            // (Q,P).
            if (s1.FirstPoint != s2.FirstPoint || s1.SecondPoint != s2.SecondPoint)
                return !(s1.FirstPoint != s2.SecondPoint || s1.SecondPoint != s2.FirstPoint);
            return true;
        }

        public static bool operator !=(TriangleEdge2 s1, TriangleEdge2 s2)
        {
            // Exact negation of ==, using the same in-order check followed by the swapped-order
            // check.
            if (s1.FirstPoint != s2.FirstPoint || s1.SecondPoint != s2.SecondPoint)
                return s1.FirstPoint != s2.SecondPoint || s1.SecondPoint != s2.FirstPoint;
            return false;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TriangleEdge2)) return false;
            TriangleEdge2 i = (TriangleEdge2) obj;
            return this == i;
        }

        public bool Equals(TriangleEdge2 seg)
        {
            return this == seg;
        }

        public override int GetHashCode()
        {
            // Adding the two hashes gives the same value for both endpoint orders, as the
            // order-insensitive equality requires.
            return FirstPoint.GetHashCode() + SecondPoint.GetHashCode();
        }
    }
}
