/*
 * Planar point-in-polygon tests and small Z-range checks, used to sort mesh triangles against a
 * horizontal band. PolygonContains computes a winding number by tracking which quadrant around the
 * test point each polygon vertex falls in. The PointInPolygon overloads feed it the start points
 * of a curve loop projected onto XY. PointInsideFrame compares Z values after rounding to nine
 * decimals, SrictlyPointsInsideBoundingBox counts the vertices that pass it, and
 * GetTrianglePosition uses that count to tag and collect the triangles lying in or crossing the
 * band between minZ and maxZ.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Terracing.CurveFunctions;
using System.Collections.Generic;
using Terracing.Entities;
using System.Threading.Tasks;
using System;

namespace Terracing.Geometry
{
    static class PolygonFunctions
    {
        const double _eps = 1e-09;

        /// <summary>
        /// Quadrants are numbered counterclockwise around p: 0 upper right, 1 upper left, 2 lower
        /// left, 3 lower right. The comparisons are strict, so a vertex level with p, or directly
        /// above or below it, falls on the lower or left side.
        /// </summary>
        static int GetQuadrant(UV vertex, UV p)
        {
            return vertex.U > p.U ? vertex.V > p.V ? 0 : 3 : vertex.V > p.V ? 1 : 2;
        }
        /// <summary>
        /// Gives the U coordinate where line pq crosses the horizontal line V = y. It is only
        /// called for two-quadrant jumps, where p and q lie on opposite sides of y, so p.V - q.V is
        /// never zero.
        /// </summary>
        static double X_intercept(UV p, UV q, double y)
        {
            return q.U - (q.V - y) * ((p.U - q.U) / (p.V - q.V));
        }
        /// <summary>
        /// Turns a raw quadrant difference into a signed quarter turn: a wrap from 3 to 0 (delta
        /// -3) counts as +1, and 0 to 3 counts as -1. A jump of two quadrants is ambiguous, so the
        /// edge's crossing of the point's horizontal decides it. Example: p = (0,0) with an edge
        /// from (2,1) to (-1,-2) gives delta 2; the intercept is 1, which is greater than 0, so the
        /// edge passes right of p and delta becomes -2.
        /// </summary>
        static void AdjustDelta(ref int delta, UV vertex, UV next_vertex, UV p)
        {
            switch (delta)
            {
                case 3: delta = -1; break;
                case -3: delta = 1; break;
                default:
                    if (delta == -2 || delta == 2)
                    {
                        if (X_intercept(vertex, next_vertex, p.V) > p.U)
                            delta = -delta;
                    };
                    break;
            }
        }
        public static bool PolygonContains(UV point, List<UV> polygon)
        {
            int quadrant = GetQuadrant(polygon.First(), point);
            // The winding number sums quarter turns. One counterclockwise trip around the point
            // adds 4, a clockwise one adds -4, and a point outside sums to 0. The polygon must be
            // non-empty because First() is read before the loop.
            int winding_num = 0;
            int delta, next_quadrant;
            int count = polygon.Count;
            for (var i = 0; i < count; i++)
            {
                UV vertex = polygon[i];
                // The last vertex pairs with the first, so the polygon is closed implicitly.
                UV next_vertex = polygon[i + 1 < count ? i + 1 : 0];

                next_quadrant = GetQuadrant(next_vertex, point);
                delta = next_quadrant - quadrant;
                AdjustDelta(ref delta, vertex, next_vertex, point);

                winding_num += delta;

                quadrant = next_quadrant;
            }
            // Only a single full turn, in either direction, counts as inside.
            return (winding_num == 4 || winding_num == -4);            
        }

        public static bool PointInPolygon(this XYZ point3d, CurveLoop curveLoop)
        {
            // Z is dropped: the test runs on the XY projection of the loop, using each curve's
            // start point as a vertex after duplicates are removed with DistinctPoints.
            var pnt1 = new UV(point3d.X, point3d.Y);
            var pnts1 = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            pnts1 = pnts1.DistinctPoints();
            var pnts2 = pnts1.Select(x => new UV(x.X, x.Y)).ToList();

            bool result = PolygonContains(pnt1, pnts2);

            return result;
        }

        public static bool PointInPolygon(XYZ point3d, List<Curve> curves)
        {
            var pnt1 = new UV(point3d.X, point3d.Y);
            var pnts1 = curves.Select(x => x.GetEndPoint(0)).ToList();
            pnts1 = pnts1.DistinctPoints();
            var pnts2 = pnts1.Select(x => new UV(x.X, x.Y)).ToList();

            bool result = PolygonContains(pnt1, pnts2);

            return result;
        }

        public static XYZ GetIntersectLineWithPlane(XYZ point, XYZ direction, Plane plane)
        {
            var pntPlane = plane.Origin;
            var normPlane = plane.Normal;
            // Solves (point + t·direction - origin)·normal = 0 for t, so direction must not be
            // parallel to the plane or the divisor is zero. Example: point (0,0,5), direction
            // (0,0,-1) and a plane through the origin with normal Z give t = 5 and the point
            // (0,0,0).
            var t = (pntPlane - point).DotProduct(normPlane) / direction.DotProduct(normPlane);
            var pointIntersect = t * direction + point;
            
            return pointIntersect;
        }

        public static bool PointInsideFrame(this double Z, double minZ, double maxZ)
        {
            int digit = 9;

            // Rounding to 9 decimals makes the inclusive bounds tolerant of float noise: Z =
            // 1.0000000000004 and maxZ = 1 both round to 1, so Z counts as inside.
            Z = Math.Round(Z, digit);
            minZ = Math.Round(minZ, digit);
            maxZ = Math.Round(maxZ, digit);

            return minZ <= Z && Z <= maxZ;
        }

        public static bool LooselyPointInsideBoundingBox(XYZ point, BoundingBoxXYZ bbox)
        {
            var minCorner = bbox.Min;
            var maxCorner = bbox.Max;

            // X and Y bounds are inclusive while Z bounds are strict, so a point lying on the
            // bottom or top face is not inside. Min and Max are compared exactly as stored.
            if ((minCorner.X <= point.X && point.X <= maxCorner.X) &&
                (minCorner.Y <= point.Y && point.Y <= maxCorner.Y) &&
                (minCorner.Z < point.Z && point.Z < maxCorner.Z))

                return true;
            
            return false;
        }

        public static int SrictlyPointsInsideBoundingBox(List<XYZ> vertexes, double minZ, double maxZ)
        {
            var count = 0;
            for (int i = 0; i < vertexes.Count; i++)
            {
                // Only Z is tested, against the same rounded inclusive range; X and Y play no
                // part.
                if (PointInsideFrame(vertexes[i].Z, minZ, maxZ)) count++;                
            }

            return count;
        }

        public static XYZ Round(this XYZ point, int count = 0)
        {
            // Math.Round rounds half to even by default, so with count 0 a coordinate of 2.5
            // becomes 2.
            return new XYZ(
                    x: Math.Round(point.X, count),
                    y: Math.Round(point.Y, count),
                    z: Math.Round(point.Z, count)
                );
        }

        public static List<CustomMeshTriangle> GetTrianglePosition(List<CustomMeshTriangle> customMeshTriangles, double minZ, double maxZ)
        {
            var insideMeshTriangles = new List<CustomMeshTriangle>();
            // Triangles are checked in parallel, so the shared result list is locked on every add,
            // and its order does not follow the input. PositionTriangle is set on the input
            // objects themselves.
            Parallel.For(0, customMeshTriangles.Count, (i) =>
            {
                var meshTriangle = customMeshTriangles[i];
                var countPoints = PolygonFunctions.SrictlyPointsInsideBoundingBox(meshTriangle.Vertexes, minZ, maxZ);

                // All three vertices in range means the triangle lies fully within the band.
                if (countPoints.Equals(3))
                {
                    meshTriangle.PositionTriangle = PositionTriangle.InsideBoundingBox;

                    lock (insideMeshTriangles)
                    {
                        insideMeshTriangles.Add(meshTriangle);
                    }
                }
                else if (0 < countPoints && countPoints < 3)
                {
                    meshTriangle.PositionTriangle = PositionTriangle.IntersectsWithBoundingBox;

                    lock (insideMeshTriangles)
                    {
                        insideMeshTriangles.Add(meshTriangle);
                    }
                }
                else if (countPoints.Equals(0))
                {
                    // With no vertex in range, the triangle still crosses the band when its
                    // vertices are neither all below minZ nor all above maxZ, meaning some lie
                    // below and some above. A triangle wholly on one side is left untagged and is
                    // not returned.
                    var upper = meshTriangle.Vertexes.All(x => x.Z < minZ);
                    var lower = meshTriangle.Vertexes.All(x => x.Z > maxZ);
                    if (!upper && !lower)
                    {
                        meshTriangle.PositionTriangle = PositionTriangle.IntersectsWithBoundingBox;

                        lock (insideMeshTriangles)
                        {
                            insideMeshTriangles.Add(meshTriangle);
                        }
                    }
                }
            });

            return insideMeshTriangles;
        }
    }
}
