/*
 * Converts a Revit curve into topography points using one of three settings: points at a target
 * spacing, a fixed number of equal parameter steps, or smart points split where the curve crosses
 * the topo manager's flat curves. Each mode produces XYZ points, which the comparer deduplicates
 * and the factory then wraps as topo points for the current document. Smart mode cuts the
 * normalized 0 to 1 range at the intersection parameters and tessellates each piece. For each
 * piece it prefers a rentavex fit made in the piece's own plane, falling back to Revit
 * tessellation or the piece's endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RentaVex;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS
{
    internal class CurveTessellator : ICurveTessellator
    {
        private readonly IInsertMidPointsLinesIntersector _intersector;
        private readonly IRTreeXYZComparer _comparer;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsFactory _topoPointsFactory;

        public CurveTessellator(
            IInsertMidPointsLinesIntersector intersector,
            IRTreeXYZComparer comparer,
            ITopoManager topoManager,
            ITopoPointsFactory topoPointsFactory)
        {
            _intersector = intersector;
            _comparer = comparer;
            _topoManager = topoManager;
            _topoPointsFactory = topoPointsFactory;
        }

        public IList<ITopoPoint> Tessellate(Curve curve, AddLinesTesselationSettings settings)
        {
            // A null curve yields an empty list rather than an exception.
            if (curve == null)
            {
                return new List<ITopoPoint>();
            }

            var points = GetPoints(curve, settings);
            // Neighbouring smart segments both contribute their shared endpoint, so deduplication
            // keeps such points from being added twice.
            var distinctXYZ = _comparer.InitialiseAndDistinct(points);
            return CreateTopoPoints(distinctXYZ);
        }

        private IList<ITopoPoint> CreateTopoPoints(IList<XYZ> points)
        {
            return points
                .Select(s => _topoPointsFactory.GetTopoPoint(IoCContainer.CurrentState.Document, s))
                .Cast<ITopoPoint>()
                .ToList();
        }

        private IList<XYZ> GetPoints(Curve curve, AddLinesTesselationSettings settings)
        {
            switch (settings.Option)
            {
                case AddLinesTesCurveOption.DistanceBetweenPoints:
                    return GetPointsByDistance(curve, settings.Distance);
                case AddLinesTesCurveOption.DivideIntoSegments:
                    return GetPointsByStep(curve, settings.Count);
                case AddLinesTesCurveOption.SmartPoints:
                    return GetSmartPoints(curve);
                default:
                    // Any option outside the three handled ones is rejected here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IList<XYZ> GetSmartPoints(Curve curve)
        {
            List<double> startParams;
            var flatCurves = _topoManager.GetFlatCurves();
            var interPoints = _intersector.GetIntersectionPoints(flatCurves, curve);
            // The ends 0 and 1 are always included, so the segments cover the whole curve even
            // when nothing intersects it.
            startParams = new List<double> { 0, 1 };
            startParams.AddRange(interPoints);
            // Sorting matters because segments are built from neighbouring pairs. For example,
            // intersections {0.5, 0.25, 1} become [0, 0.25, 0.5, 1], giving the segments 0–0.25,
            // 0.25–0.5 and 0.5–1.
            startParams = DistinctAndOrder(startParams);
            // With no interior parameter, the curve is tessellated once as a whole.
            if (!CheckIsAnyMidPoints(startParams))
            {
                return CreateMidPoints(curve);
            }
            return CreateMidPointsForInter(curve, startParams);
        }

        private List<double> DistinctAndOrder(List<double> startParams)
        {
            return startParams.Distinct(new DoubleComparer()).OrderBy(x => x).ToList();
        }

        private IList<XYZ> CreateMidPoints(Curve mainCurve)
        {
            return TessellateCurve(mainCurve);
        }

        /// <summary>
        /// Prefers the rentavex fit and uses Revit's own tessellation only when the fit returns
        /// nothing.
        /// </summary>
        private IList<XYZ> TessellateCurve(Curve mainCurve)
        {
            var rentaVexs = TesseletaeWithRentaVex(mainCurve);
            if (rentaVexs.Any())
            {
                return rentaVexs;
            }
            return mainCurve.Tessellate();
        }

        /// <summary>
        /// Fits the tessellation inside a local plane frame and maps the result back to model
        /// coordinates. Any exception produces an empty list, which makes TessellateCurve fall back
        /// to Revit's tessellation.
        /// </summary>
        private IList<XYZ> TesseletaeWithRentaVex(Curve mainCurve)
        {
            IList<XYZ> xYz;
            
            try
            {
                if (mainCurve is NurbSpline)
                {
                    // A NURBS curve is first rebuilt as a Hermite spline through its tessellation
                    // points before the rentavex fit.
                    mainCurve = HermiteSpline.Create(mainCurve.Tessellate(), false);
                }
                var iniPoints = mainCurve.Tessellate();
                // Fewer than three points cannot define a plane, so they are returned unchanged.
                if (iniPoints.Count < 3)
                {
                    return iniPoints;
                }
                var firstDirection = (iniPoints[1] - iniPoints[0]).Normalize();

                // Picks the first point from index 2 whose direction from the start differs from
                // the first direction. The result is null when every point is collinear with the
                // first segment.
                XYZ thirdPoint = iniPoints.Where((x, index) => index > 1)
                    .FirstOrDefault(x => !(x - iniPoints[0]).Normalize().IsAlmostEqualTo(firstDirection));

                var thirdDirection = GetSecondDirection(iniPoints, thirdPoint, firstDirection);

                // The cross product of the two directions gives the plane normal. The plane's axes
                // and origin then become the local frame.
                var normal = firstDirection.CrossProduct(thirdDirection).Normalize();

                var plane = Plane.CreateByNormalAndOrigin(normal, iniPoints[0]);
                var initTrans = Transform.Identity;

                initTrans.BasisX = plane.XVec;
                initTrans.BasisY = plane.YVec;
                initTrans.BasisZ = plane.Normal;
                initTrans.Origin = plane.Origin;

                // Expresses the points in the plane's coordinates. For a planar curve, every point
                // then has a local Z of about zero.
                var workPoints = iniPoints.Select(initTrans.Inverse.OfPoint).ToList();
                var rentaVex = new RentaVex.RentaVex();
                var curveLoop = rentaVex.ToCurveLoop(workPoints, false);
                // Tessellates every curve in the fitted loop and transforms the points back with
                // initTrans.
                return curveLoop.SelectMany(s => s.Tessellate()).Select(initTrans.OfPoint).ToList();

            }
            catch
            {
                xYz = new List<XYZ>();
            }
            return xYz;
        }

        /// <summary>
        /// Supplies a second direction when all points are collinear. It is BasisZ, or BasisX if
        /// the line is vertical, so the cross product is not zero. For example, a line along X
        /// gives X × Z = −Y as the normal.
        /// </summary>
        private XYZ GetSecondDirection(IList<XYZ> iniPoints, XYZ thirdPoint, XYZ firstDirection)
        {
            if (thirdPoint != null)
            {
                return (thirdPoint - iniPoints[0]).Normalize();
            }

            if (firstDirection.Normalize().IsAlmostEqualTo(XYZ.BasisZ) ||
                firstDirection.Normalize().IsAlmostEqualTo(XYZ.BasisZ.Negate()))
            {
                return XYZ.BasisX;
            }

            return XYZ.BasisZ;
        }

        private IList<XYZ> CreateMidPointsForInter(Curve mainCurve, IList<double> doubles)
        {
            var xYZs = new List<XYZ>();
            // Each pass handles the interval between one parameter and the next.
            for (int index = 1; index < doubles.Count; index++)
            {
                var start = doubles[index - 1];
                var end = doubles[index];
                var iniCurve = CreateIniCurve(mainCurve, start, end);
                // If the sub-curve could not be built, only the interval's two endpoints are kept.
                if (iniCurve is null)
                {
                    xYZs.Add(mainCurve.Evaluate(start, true));
                    xYZs.Add(mainCurve.Evaluate(end, true));
                }
                else
                {
                    var rentaVexPoints = TessellateCurve(iniCurve);
                    if (!rentaVexPoints.Any())
                    {
                        rentaVexPoints = new List<XYZ> { mainCurve.Evaluate(start, true), mainCurve.Evaluate(end, true) };
                    }
                    xYZs.AddRange(rentaVexPoints);
                }
            }
            return xYZs;
        }

        /// <summary>
        /// Converts normalized parameters to raw ones and bounds a clone, so mainCurve itself is
        /// not altered. Any failure returns null.
        /// </summary>
        private Curve CreateIniCurve(Curve mainCurve, double start, double end)
        {
            try
            {
                var clone = mainCurve.Clone();
                var tStart = clone.ComputeRawParameter(start);
                var tEnd = clone.ComputeRawParameter(end);
                clone.MakeBound(tStart, tEnd);
                return clone;
            }
            catch
            {
                return null;
            }
            
        }

        private bool CheckIsAnyMidPoints(IList<double> doubles)
        {
            // Values within 1e-5 of 0 or 1 count as endpoints, not interior splits.
            return doubles.Any(x => x > 0.00001 && x < 0.99999);
        }

        private IList<XYZ> GetPointsByDistance(Curve curve, double distance)
        {
            // For example, length 10 with distance 3 gives 3.33, which becomes 4 steps; length 9
            // with distance 3 gives exactly 3 steps.
            var temp = curve.Length / distance;
            var stepCounts = GetFinStepCounts(temp);
            return GetPointsByStep(curve, stepCounts);
        }

        private List<XYZ> GetPointsByStep(Curve startCurve, int stepCounts)
        {
            int count;
            var curve = GetFinCurve(startCurve);
            // Steps are equal in raw parameter, not necessarily equal in length along the curve.
            var step = (curve.GetEndParameter(1) - curve.GetEndParameter(0)) / stepCounts;
            count = stepCounts + 1;

            // For 4 steps this evaluates the start parameter plus 0 to 3 steps, and the exact end
            // point is appended after. The result is 5 points, with the end point free of
            // accumulated rounding.
            var doubles = Enumerable.Range(0, count - 1)
                .Select(s => curve.GetEndParameter(0) + s * step)
                .Select(s => curve.Evaluate(s, false)).ToList();

            doubles.Add(curve.GetEndPoint(1));
            return doubles;
        }

        private Curve GetFinCurve(Curve curve)
        {
            if (curve.IsBound)
                return curve;
            // An unbound curve has no end parameters, so it is replaced by a Hermite spline
            // through its tessellation points.
            return HermiteSpline.Create(curve.Tessellate(), false);
        }

        /// <summary>
        /// Rounds up unless the value is within 1e-6 of x, x+1 or x+2. For example, 3.4 gives 4,
        /// while 3.9999999995 matches 4 and 3.0000000001 matches 3, so near-integer ratios don't
        /// gain an extra step.
        /// </summary>
        private int GetFinStepCounts(double stepCounts)
        {
            int num;
            var x = (int)stepCounts;
            var counts = Enumerable.Range(x, 3).ToList();
            var v = counts.FindIndex(s => Math.Abs(s - stepCounts) < 0.000001);
            if (v == -1)
            {
                num = x + 1;
            }
            else
            {
                num = counts[v];
            }
            return num;
        }
    }
}
