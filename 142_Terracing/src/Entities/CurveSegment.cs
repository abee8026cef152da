/*
 * Holds two points with a precomputed length and an edge description.
 */
using Autodesk.Revit.DB;
using System;
using Terracing.CurveFunctions;
using Terracing.Geometry;

namespace Terracing.Entities
{
    class CurveSegment
    {
        public XYZ PointA;
        public XYZ PointB;
        public double Distance = 0;
        public DescriptionEdge Description = DescriptionEdge.FullEdge;

        public CurveSegment(XYZ pointA, XYZ pointB, DescriptionEdge description = DescriptionEdge.FullEdge)
        {
            PointA = pointA;
            PointB = pointB;
            Description = description;
            // Rounded to nine decimals and computed only here, so moving PointA or PointB later
            // leaves Distance stale.
            Distance = Math.Round(pointA.DistanceTo(pointB), 9);
        }

        /// <summary>
        /// Swaps the ends of the given object in place and returns that same instance; Distance
        /// stays valid because length is symmetric.
        /// </summary>
        public static CurveSegment CreateReversed(CurveSegment lineFromPoints)
        {
            var pA = lineFromPoints.PointA;
            lineFromPoints.PointA = lineFromPoints.PointB;
            lineFromPoints.PointB = pA;
            return lineFromPoints;
        }
    }
}
