/*
 * Finds where boundary curves run beyond the given faces and builds extrapolated points for those
 * stretches from the given meshes. Curves are sampled into points, the samples pass through the
 * R-tree comparer, and the points aligner projects each one onto the faces. Samples that get no
 * elevation count as outside, and these go with the meshes to ExtrapolateSurface. Any exception
 * the extrapolator throws is caught, and an empty list is returned instead.
 */
using Autodesk.Revit.DB;
using Extrapolator;
using System.Collections.Generic;
using System.Linq;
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

        #region Public

        public IList<XYZ> GetPoints(IList<Curve> curves, IList<Face> faces, IList<Mesh> meshes)
        {
            var pointsForExtrapolating = GetPointsForExtrapolating(curves, faces);
            var isPointsForExtrapolatingHaveValue = pointsForExtrapolating.Any();
            // When no sample lies outside the faces there is nothing to extrapolate, so the
            // extrapolator is never built.
            if (isPointsForExtrapolatingHaveValue == false)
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

        #endregion

        #region Private

        private IList<XYZ> GetCheckPoints(IList<Curve> curves)
        {
            // Straight lines are split into fixed steps, and other curve types use Revit's own
            // tessellation.
            var allPoints = curves.SelectMany(TesselateCurve).ToList();
            return _rTreeXyzComparer.InitialiseAndDistinct(allPoints);
        }

        private IList<XYZ> TesselateCurve(Curve curve)
        {
            var line = curve as Line;
            if (line == null)
            {
                return curve.Tessellate();
            }

            var points = new List<XYZ>();
            var start = line.GetEndPoint(0);
            var end = line.GetEndPoint(1);

            //дробим отрезок на 10 равных частей
            var i = 10;
            // The bound is inclusive, so each line yields 11 points: a = j/10 runs 0, 0.1, …, 1.0,
            // which gives both end points and 9 interior points a tenth of the line apart.
            for (var j = 0; j <= i; j = j + 1)
            {
                var a = (double) j / i;

                var p = start + a * (end - start);

                points.Add(p);
            }

            return points;
        }

        private IList<XYZ> DistinctPoints(IList<XYZ> outsidePoints)
        {
            return _rTreeXyzComparer.InitialiseAndDistinct(outsidePoints);
        }

        private IList<XYZ> GetOutsidePoints(IList<XYZ> points, IList<Face> faces)
        {
            var elevations = _pointsAligner.Align(points, faces);
            // This relies on Align returning one entry per input point in the same order. A null
            // entry marks a point that falls off the faces, and only those points are kept.
            var outsidePoints = points.Where((x, index) => elevations[index] == null).ToList();
            return outsidePoints;
        }

        private IList<XYZ> GetExtrapolatedPoints(IList<Curve> curves, IList<Mesh> meshes)
        {
            try
            {
                var curveLoops = GetCurveLoops(curves);
                var extrapolateIrregularFaces =
                    new ExtrapolateSurface(meshes.ToList(), curveLoops.ToList())
                    {
                    };
                return extrapolateIrregularFaces.CalculateExtrapolatedPoints();
            }
            catch
            {
                // If building the loops or extrapolating throws, the raw tessellated curve points
                // are returned in place of extrapolated ones.
                return curves.SelectMany(TessellateCurve).ToList();
            }
        }

        public IList<XYZ> GetExtrapolatedPointsFromPoints(IList<XYZ> points, IList<Mesh> meshes)
        {
            try
            {
                var extrapolateIrregularFaces =
                    new ExtrapolateSurface(meshes.ToList(), points.ToList())
                    {
                    };
                return extrapolateIrregularFaces.CalculateExtrapolatedPoints();
            }
            catch
            {
                return new List<XYZ>();
            }
        }

        private IEnumerable<XYZ> TessellateCurve(Curve curve)
        {
            return curve.Tessellate();
        }

        private IList<CurveLoop> GetCurveLoops(IList<Curve> curves)
        {
            // OrderCurves2 yields groups of curves, and each group becomes its own CurveLoop.
            return GeomUtils.OrderCurves2(curves).Select(CurveLoop.Create).ToList();
        }

        #endregion
    }
}
