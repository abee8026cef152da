/*
 * Searches rotations of a hexagonal grid for the one that places the most grid points inside a set
 * of polygons. Run bounds the usable polygons and builds one lattice over a square centred on
 * their union. For each angle from 0 to 60 degrees it rotates every point about the union centre
 * and keeps the points that fall in some polygon. The angle with the highest count wins, and its
 * rotated points are returned together with the radius.
 */
using System;
using System.Collections.Generic;
using g3;

namespace DisperseElementsNew.Common.Geometry.PointsPlacement.Hex
{
    public static class HexAngleSearch
    {
        public class HexAngleResult
        {
            public double Radius = 0.0;
            public double BestAngleDegrees = 0.0;
            public int BestCount = 0;
            public List<Vector2d> Circles = new List<Vector2d>();
        }

        /// <summary>
        /// Find the best lattice angle by rotating a hex grid and counting grid points that lie inside the given polygons.
        /// </summary>
        public static HexAngleResult Run(
            IList<GeneralPolygon2d> polygons,
            double radius,
            double angleStepDeg)
        {
            // 1) Build union bounding box
            AxisAlignedBox2d union = AxisAlignedBox2d.Empty;
            var validPolygons = new List<GeneralPolygon2d>(polygons.Count);  // Preallocate

            foreach (var poly in polygons)
            {
                // Null polygons and those with fewer than three vertices are dropped, so the
                // bounds and containment tests see only real areas.
                if (poly == null || poly.VertexCount < 3) continue;
                union.Contain(poly.Bounds);
                validPolygons.Add(poly);
            }

            if (validPolygons.Count == 0)
            {
                return new HexAngleResult
                {
                    Radius = radius,
                    BestAngleDegrees = 0.0,
                    BestCount = 0,
                    Circles = new List<Vector2d>()
                };
            }

            Vector2d unionCenter = union.Center;

            // The square's side is twice the union's diagonal, so its inscribed circle, with a
            // radius of one diagonal, covers the union at any rotation about the centre.
            double diagonal = (union.Max - union.Min).Length;
            double boxSize = diagonal * 2.0;

            double halfBox = boxSize * 0.5;
            Vector2d origin = new Vector2d(unionCenter.x - halfBox, unionCenter.y - halfBox);

            var localCircles = GenerateHexLattice(origin.x, origin.y, boxSize, boxSize, radius);

            // Precompute bounding boxes for valid polygons
            var bboxes = new List<AxisAlignedBox2d>(validPolygons.Count);
            foreach (var p in validPolygons) bboxes.Add(p.Bounds);

            // Starting at -1 makes the first angle win even when it places no points; later angles
            // must beat the count strictly, so ties keep the smaller angle.
            int bestCount = -1;
            double bestAngle = 0.0;
            List<Vector2d> bestCircles = new List<Vector2d>();

            // A hex grid's orientation repeats every 60 degrees, so 0..60 covers every
            // orientation, and the small tolerance keeps 60 itself despite rounding in the sum.
            // Example: a step of 15 tests 0, 15, 30, 45 and 60. angleStepDeg must be positive, or
            // the loop never ends.
            for (double angle = 0.0; angle <= 60.0 + 1e-9; angle += angleStepDeg)
            {
                double radians = angle * Math.PI / 180.0;
                double cos = Math.Cos(radians), sin = Math.Sin(radians);

                int count = 0;
                var globalCircles = new List<Vector2d>();

                foreach (var pt in localCircles)
                {
                    double dx = pt.x - unionCenter.x;
                    double dy = pt.y - unionCenter.y;
                    double rx = unionCenter.x + dx * cos - dy * sin;
                    double ry = unionCenter.y + dx * sin + dy * cos;

                    if (IsCircleInsideAnyPolygon(rx, ry, validPolygons, bboxes))
                    {
                        globalCircles.Add(new Vector2d(rx, ry));
                        count++;
                    }
                }

                if (count > bestCount)
                {
                    bestCount = count;
                    bestAngle = angle;
                    bestCircles = globalCircles;
                }
            }

            return new HexAngleResult
            {
                Radius = radius,
                BestAngleDegrees = bestAngle,
                BestCount = bestCount,
                Circles = bestCircles
            };
        }

        // Returns flat list of 2D points
        private static List<Vector2d> GenerateHexLattice(double originX, double originY, double width, double height, double radius)
        {
            // Rows are sqrt(3)·r apart and odd rows are shifted by r, so every neighbour sits 2r
            // away. Example with r = 1: row 0 has x 0, 2, 4; row 1 lies at y ≈ 1.732 with x 1, 3,
            // 5; the diagonal gap is sqrt(1 + 3) = 2.
            double hSpacing = 2.0 * radius;
            double vSpacing = Math.Sqrt(3.0) * radius;
            double xOff = radius;
            double endX = originX + width;
            double endY = originY + height;

            var circles = new List<Vector2d>((int)((width / hSpacing + 2) * (height / vSpacing + 2)));

            int row = 0;
            for (double y = originY; y <= endY + 1e-9; y += vSpacing, row++)
            {
                bool stagger = (row & 1) == 1;
                double xStart = originX + (stagger ? xOff : 0.0);
                for (double x = xStart; x <= endX + 1e-9; x += hSpacing)
                    circles.Add(new Vector2d(x, y));
            }
            return circles;
        }

        /// <summary>
        /// Only the point itself is tested. bboxes must be index-aligned with polys, so that each
        /// bounding-box check can skip a polygon before the costlier Contains.
        /// </summary>
        private static bool IsCircleInsideAnyPolygon(
            double x, double y,
            List<GeneralPolygon2d> polys,
            List<AxisAlignedBox2d> bboxes)
        {
            var pt = new Vector2d(x, y);
            for (int i = 0; i < polys.Count; i++)
            {
                var box = bboxes[i];
                // Quick bbox reject first!
                if (x < box.Min.x || x > box.Max.x || y < box.Min.y || y > box.Max.y)
                    continue;
                if (polys[i].Contains(pt))
                    return true;
            }
            return false;
        }
    }
}
