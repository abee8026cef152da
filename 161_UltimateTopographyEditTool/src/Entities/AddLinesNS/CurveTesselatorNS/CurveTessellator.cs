/*
 * Turns a Revit curve into topography points in one of three modes chosen by the settings: a fixed
 * number of equal parameter steps, a step count derived from a target spacing, or "smart" points.
 * Smart mode splits the curve at the normalized parameters where it crosses the flat curves from
 * the topo manager. It tessellates each piece by fitting a RentaVex curve loop, falling back to
 * Revit's own tessellation. In every mode the points are thinned by the R-tree comparer and then
 * built into topo points against the current document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaVex;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;

internal class CurveTessellator(IInsertMidPointsLinesIntersector intersector, IRTreeXYZComparer comparer,
    ITopoManager topoManager,
    ITopoPointsFactory topoPointsFactory)
    : ICurveTessellator
{
    private readonly IInsertMidPointsLinesIntersector _intersector = intersector;
    private readonly IRTreeXYZComparer _comparer = comparer;
    private readonly ITopoManager _topoManager = topoManager;
    private readonly ITopoPointsFactory _topoPointsFactory = topoPointsFactory;

    public IList<ITopoPoint> Tessellate(Curve curve, AddLinesTesselationSettings settings)
    {
        // A null curve yields an empty list, so neither the comparer nor the factory is called.
        if (curve == null) return new List<ITopoPoint>();
        var points = GetPoints(curve, settings);
        // Points from neighbouring smart-mode segments repeat at shared ends; the comparer is
        // given a .1 tolerance to thin such near-duplicates before they become topo points.
        var distinct = _comparer.InitialiseAndDistinct(points, .1, true);
        return CreateTopoPoints(distinct);
    }

    private IList<ITopoPoint> CreateTopoPoints(IList<XYZ> points)
    {
        // Every point is created in the document held by the IoC container's current state, so
        // that state must be set before tessellating.
        return points.Select(s => _topoPointsFactory.GetTopoPoint(IoCContainer.CurrentState.Document, s, true))
            .Cast<ITopoPoint>().ToList();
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
                // Any option outside the three handled values throws instead of returning an empty
                // list.
                throw new ArgumentOutOfRangeException();
        }
    }

    private IList<XYZ> GetSmartPoints(Curve curve)
    {
        // The intersector returns normalized parameters on the curve, which is why 0 and 1 are
        // added as the curve's ends.
        var topoCurves = _topoManager.GetFlatCurves();

        var intPoints = _intersector.GetIntersectionPoints(topoCurves, curve);
        List<double> doubles = [0, 1];
        doubles.AddRange(intPoints);
        // Parameters within .0001 of each other count as one, and sorting makes consecutive pairs
        // describe adjacent sub-ranges.
        doubles = DistinctAndOrder(doubles);

        bool isAny = CheckIsAnyMidPoints(doubles);

        // Example: crossings at .005 and .4 give [0, .005, .4, 1], and .4 triggers splitting into
        // three pieces; crossings only at .005 or .995 fall outside the check, so the whole curve
        // is tessellated instead.
        return isAny ? CreateMidPointsForInter(curve, doubles) : CreateMidPoints(curve); 
    }

    private List<double> DistinctAndOrder(List<double> startParams)
    {
        return startParams.Distinct(new DoubleComparer(.0001)).OrderBy(x => x).ToList();
    }

    private IList<XYZ> CreateMidPoints(Curve mainCurve)
    {
        return TessellateCurve(mainCurve);
    }

    private IList<XYZ> TessellateCurve(Curve mainCurve)
    {
        var points = TesseletaeWithRentaVex(mainCurve);

        // An empty RentaVex result, which is also what its catch returns, falls back to Revit's
        // tessellation of the same curve.
        return points.Any() ? points : mainCurve.Tessellate();
    }

    private IList<XYZ> TesseletaeWithRentaVex(Curve mainCurve)
    {
        XYZ thirdPoint = default!;
        XYZ firstDirection = default!;
        Plane plane = default!;
        Transform transform = default!;
        List<XYZ> xyzs = default!;
        IList<XYZ> result = default!;

        try
        {
            // A NurbSpline is replaced by a HermiteSpline through its own tessellation before the
            // RentaVex fit.
            if (mainCurve is NurbSpline) mainCurve = HermiteSpline.Create(mainCurve.Tessellate(), false);

            var iniPoints = mainCurve.Tessellate();
            // With fewer than three points no plane can be built, so Revit's points are returned
            // unchanged.
            if (iniPoints.Count < 3) return iniPoints;

            // Builds a local frame from the first two tessellated points and the first later point
            // that leaves their line, so the RentaVex fit can work on points moved into that frame;
            // the results are moved back with the same transform.
            firstDirection = (iniPoints[1] - iniPoints[0]).Normalize();
            // Null when every later point stays on the first segment's line, meaning the
            // tessellation is straight.
            thirdPoint = iniPoints.Where((x, index) => index > 1).FirstOrDefault(x =>
                !(x - iniPoints[1]).Normalize().IsAlmostEqualTo(firstDirection));

            // The returned vector must not be parallel to firstDirection, or the cross product
            // below would be zero and the plane could not be created.
            XYZ secondDirection = GetSecondDirection(iniPoints, thirdPoint, firstDirection);
            plane = Plane.CreateByNormalAndOrigin(firstDirection.CrossProduct(secondDirection).Normalize(),
                iniPoints[1]);

            transform = Transform.Identity;
            transform.BasisX = plane.XVec;
            transform.BasisY = plane.YVec;
            transform.BasisZ = plane.Normal;
            transform.Origin = plane.Origin;

            // Points are moved into the plane's local frame before the fit, and the results are
            // moved back with the same transform.
            xyzs = iniPoints.Select(transform.Inverse.OfPoint).ToList();

            var rentaVex = new RentaVex.RentaVex();
            var curveLoop = rentaVex.ToCurveLoop(xyzs, false);

            result = curveLoop.SelectMany(s => s.Tessellate()).Select(transform.OfPoint).ToList();

        }
        catch
        {
            result = new List<XYZ>();
        }

        return result;
    }

    private XYZ GetSecondDirection(IList<XYZ> iniPoints, XYZ thirdPoint, XYZ firstDirection)
    {
        // For a straight curve no point fixes the plane, so BasisZ is used, or BasisX when the
        // line itself is vertical, keeping the two directions non-parallel.
        if (thirdPoint != null) return (thirdPoint - iniPoints[0]).Normalize();
        if (firstDirection.Normalize().IsAlmostEqualTo(XYZ.BasisZ)) return XYZ.BasisX;
        if (firstDirection.Normalize().IsAlmostEqualTo(XYZ.BasisZ.Negate())) return XYZ.BasisX;
        return XYZ.BasisZ;
    }

    private IList<XYZ> CreateMidPointsForInter(Curve mainCurve, IList<double> doubles)
    {
        List<XYZ> points = new();

        for (int ind = 1; ind < doubles.Count; ind++)
        {
            double start = doubles[ind - 1];
            double end = doubles[ind];
            // Null marks a sub-range the clone could not be bounded to; only its evaluated ends
            // are then kept.
            Curve? curve = CreateIniCurve(mainCurve, start, end);

            if (curve != null)
            {
                var iniPoints = TessellateCurve(curve);
                if (!iniPoints.Any())
                    iniPoints = [mainCurve.Evaluate(start, true), mainCurve.Evaluate(end, true)];

                points.AddRange(iniPoints);
            }
            else
            {
                points.Add(mainCurve.Evaluate(start, true));
                points.Add(mainCurve.Evaluate(end, true));
            }
        }

        return points;
    }

    private Curve CreateIniCurve(Curve mainCurve, double start, double end)
    {
        try
        {
            var newCurve = mainCurve.Clone();
            // Normalized values are converted to the clone's raw parameters before bounding it.
            var startDouble = newCurve.ComputeRawParameter(start);
            var endDouble = newCurve.ComputeRawParameter(end);
            newCurve.MakeBound(startDouble, endDouble);
            return newCurve;
        }
        catch
        {
            return null!;
        }
    }

    private bool CheckIsAnyMidPoints(IList<double> doubles)
    {
        // Only parameters above .01 and up to .99 count as interior crossings.
        return doubles.Any(x => (x is > 0.01 and <= 0.99));
    }

    private IList<XYZ> GetPointsByDistance(Curve curve, double distance)
    {
        // Example: length 10 and distance 3 give 3.33, which GetFinStepCounts turns into 3 steps.
        var start = curve.Length / distance;
        var finStepCounts = GetFinStepCounts(start);
        return GetPointsByStep(curve, finStepCounts);
    }

    private List<XYZ> GetPointsByStep(Curve startCurve, int stepCounts)
    {
        int stepCountsRounded = default!;

        stepCountsRounded = stepCounts + 1;
        Curve curve = GetFinCurve(startCurve);
        // Example: count 4 on parameters 0 to 2 gives a step of .5; points at 0, .5, 1 and 1.5 are
        // evaluated, and the exact end point is appended, giving five points.
        var stepLength = (curve.GetEndParameter(1) - curve.GetEndParameter(0)) / stepCounts;

        //From start to end
        var result1 = Enumerable.Range(0, stepCountsRounded - 1).Select(s =>
            curve.GetEndParameter(0) + s * stepLength).Select(s => curve.Evaluate(s, false)).ToList();

        result1.Add(curve.GetEndPoint(1));
        return result1;
    }

    private Curve GetFinCurve(Curve curve)
    {
        // Unbound curves are replaced by a Hermite spline through their tessellation, so end
        // parameters and the end point are available.
        return curve.IsBound ? curve : HermiteSpline.Create(curve.Tessellate(), false);
    }

    private int GetFinStepCounts(double stepCounts)
    {
        var finalNumber = (int)stepCounts;

        var points = Enumerable.Range(finalNumber, 3).ToList();
        // Rounds to the nearest integer: 3.6 matches 4, 3.33 matches 3, and an exact half such as
        // 3.5 matches nothing and falls back to 4; the result is never below 1.
        int ind = points.FindIndex(x => Math.Abs(x - stepCounts) < .5);

        return Math.Max(1, ind != -1 ? points[ind] : finalNumber + 1);
    }
}
