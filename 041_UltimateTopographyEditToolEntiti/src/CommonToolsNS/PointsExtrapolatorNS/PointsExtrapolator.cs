/*
 * Turns boundary curves into sample points and keeps those the aligner gives an elevation for
 * against the faces. It then hands them, with the meshes, to ExtrapolateSurface to compute
 * extrapolated points. GetPoints runs the chain: curves are sampled, duplicates are removed
 * through the R-tree comparer, points are filtered by the aligner's result, and extrapolation runs
 * only if any points remain. Exceptions from the extrapolation library become an empty list, so
 * callers get no points rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Extrapolator;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtrapolatorNS
{
    internal class PointsExtrapolator : IPointsExtrapolator
    {
        private readonly IPointsAligner _pointsAligner;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;

        public PointsExtrapolator(IPointsAligner pointsAligner, IRTreeXYZComparer rTreeXyzComparer)
        {
            _pointsAligner = pointsAligner;
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public IList<XYZ> GetPoints(IList<Curve> curves, IList<Face> faces, IList<Mesh> meshes)
        {
            var pointsForExtrapolating = GetPointsForExtrapolating(curves, faces);

            // An empty candidate set skips the extrapolation library call entirely.
            var pointsForExtrapolatingExist = pointsForExtrapolating.Any();
            if (!pointsForExtrapolatingExist)
            {
                return new List<XYZ>();
            }

            return GetExtrapolatedPointsFromPoints(pointsForExtrapolating, meshes);
        }

        public IList<XYZ> GetPointsForExtrapolating(IList<Curve> curves, IList<Face> faces)
        {
            var checkPoints = GetCheckPoints(curves);
            return GetOutsidePoints(checkPoints, faces);
        }

        private IList<XYZ> GetCheckPoints(IList<Curve> curves)
        {
            var checkPoints = curves
                .SelectMany(TesselateCurve)
                .ToList();

            // Removes duplicate samples before the aligner runs, so each location is aligned only
            // once.
            return _rTreeXyzComparer.InitialiseAndDistinct(checkPoints);
        }

        /// <summary>
        /// Lines are sampled with j = 1, 5, 9 over i = 10, which is 0.1, 0.5 and 0.9 of their
        /// length, so their endpoints are never included. For example, a line from (0,0,0) to
        /// (10,0,0) gives x = 1, 5 and 9. Other curves use Revit's own tessellation.
        /// </summary>
        private static IList<XYZ> TesselateCurve(Curve curve)
        {
            if (curve is not Line line)
                return curve.Tessellate();

            var points = new List<XYZ>();

            int i;
            int j;

            XYZ point1;
            XYZ point2;

            point2 = line.GetEndPoint(1);
            point1 = line.GetEndPoint(0);

            j = 1;
            i = 10;

            for (; j <= i; j += 4)
            {
                var k = (double) j / i;
                var point = point1 + k * (point2 - point1);
                points.Add(point);
            }

            return points;
        }

        private IList<XYZ> DistinctPoints(IList<XYZ> outsidePoints)
        {
            return _rTreeXyzComparer.InitialiseAndDistinct(outsidePoints, 5, false);
        }

        private IList<XYZ> GetOutsidePoints(IList<XYZ> points, IList<Face> faces)
        {
            var elevations = _pointsAligner.Align(points, faces);

            // Assumes Align returns one entry per input point in the same order. A point is kept
            // only when the entry at its index is non-null.
            bool AreAllPointsLocatedOutsideOfTheFace(XYZ x, int index) => elevations[index] != null;
            return points.Where(AreAllPointsLocatedOutsideOfTheFace).ToList();
        }

        /// <summary>
        /// If ordering the curves into loops or the extrapolation throws, this falls back to plain
        /// tessellated curve points instead of extrapolated ones.
        /// </summary>
        private IList<XYZ> GetExtrapolatedPoints(IList<Curve> curves, IList<Mesh> meshes)
        {
            try
            {
                var curveLoops = GetCurveLoops(curves);
                return new ExtrapolateSurface(meshes.ToList(), curveLoops.ToList()).CalculateExtrapolatedPoints();
            }
            catch (Exception e)
            {
                return curves.SelectMany(TessellateCurve).ToList();
            }
        }

        public IList<XYZ> GetExtrapolatedPointsFromPoints(IList<XYZ> points, IList<Mesh> meshes)
        {
            try
            {
                // Any exception from the library yields an empty list. The caught exception is not
                // inspected.
                return new ExtrapolateSurface(meshes.ToList(), points.ToList()).CalculateExtrapolatedPoints();
            }
            catch (Exception e)
            {
                return new List<XYZ>();
            }
        }

        private IEnumerable<XYZ> TessellateCurve(Curve curve)
        {
            return curve.Tessellate();
        }

        /// <summary>
        /// Orders the curves with GeomUtils.OrderCurves2 and builds one CurveLoop for each returned
        /// group. CurveLoop.Create throws if a group is not contiguous, and GetExtrapolatedPoints
        /// catches that.
        /// </summary>
        private IList<CurveLoop> GetCurveLoops(IList<Curve> curves)
        {
            var orderedCurves = GeomUtils.OrderCurves2(curves);
            return orderedCurves.Select(CurveLoop.Create).ToList();
        }
    }
}
