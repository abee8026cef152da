/*
 * Holds an undirected 2D edge. Two edges are equal when they share the same endpoints in either
 * order, and the hash is the sum of the endpoint hashes. Because addition does not depend on
 * order, swapped edges also hash alike. This keeps Equals and GetHashCode consistent for use as
 * keys in hashed collections.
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
            if (s1.FirstPoint == s2.FirstPoint && s1.SecondPoint == s2.SecondPoint)
                return true;

            if (s1.FirstPoint == s2.SecondPoint && s1.SecondPoint == s2.FirstPoint)
                return true;

            return false;
        }

        /// <summary>
        /// Repeats the two orderings tested by == and inverts the result, so the two operators
        /// always disagree.
        /// </summary>
        public static bool operator !=(TriangleEdge2 s1, TriangleEdge2 s2)
        {
            if (s1.FirstPoint == s2.FirstPoint && s1.SecondPoint == s2.SecondPoint)
                return false;

            if (s1.FirstPoint == s2.SecondPoint && s1.SecondPoint == s2.FirstPoint)
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            // Boxed values of other types, and null, are never equal.
            if (obj is TriangleEdge2 seg)
                return this == seg;

            return false;
        }

        public bool Equals(TriangleEdge2 seg)
        {
            return this == seg;
        }

        public override int GetHashCode()
        {
            // Because addition is commutative, (P, Q) and (Q, P) produce the same hash, as
            // equality requires.
            return FirstPoint.GetHashCode() + SecondPoint.GetHashCode();
        }
    }
}
