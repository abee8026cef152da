/*
 * Turns a Revit curve into profile points, with sampling chosen by the settings option: fixed
 * spacing, fixed segment count, or "smart" sampling. Smart sampling splits the curve at parameters
 * measured against the profile editor's draggable curves, with 0 and 1 always added. Each piece is
 * then fitted in a local plane through a RentaVex curve loop, with plain tessellation as the
 * fallback. All sampled points are merged by the R-tree comparer within CurveTolerance and turned
 * into profile points in the active document. Failures while building sub-curves or fitting planes
 * are caught and replaced by endpoint or tessellation fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using Plane = Autodesk.Revit.DB.Plane;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveSampler : ICurveSplitter3
{
    /// <summary>
    /// Shared tolerance for merging near-coincident sampled points and for the RentaVex curve-loop
    /// fit.
    /// </summary>
    private const double CurveTolerance = 0.0032808398950131233;

    private readonly IDistanceCalculator _pointDistanceCalculator;
    private readonly IRTreeXYZComparer _RTreeXyzComparer;
    private readonly IProfileEditor _profileEditor;
    private readonly IPointFactory _pointFactory;

    public CurveSampler(IDistanceCalculator pointDistanceCalculator, 
        IRTreeXYZComparer RTreeXyzComparer, IProfileEditor profileEditor, IPointFactory pointFactory)
    {
        _pointDistanceCalculator = pointDistanceCalculator;
        _RTreeXyzComparer = RTreeXyzComparer;
        _profileEditor = profileEditor;
        _pointFactory = pointFactory;
    }

    /// <summary>
    /// A null curve yields an empty list; an unknown option makes GetPointsOnCurve throw.
    /// </summary>
    public IList<IProfilePoint> SplitCurve(Curve curve, CurveOptionSettings detail)
    {
        if (curve == null)
        {
            return new List<IProfilePoint>();
        }

        var points = GetPointsOnCurve(curve, detail);
        // Neighbouring sub-curves share their boundary points, so merging within CurveTolerance
        // keeps those joins from producing doubled points.
        var distinctPoints = _RTreeXyzComparer.InitialiseAndDistinct(points, CurveTolerance, true);
        return ToProfilePointList(distinctPoints);
    }

    private IList<IProfilePoint> ToProfilePointList(IList<XYZ> points)
    {
        return points.Select(ToProfilePoint).Cast<IProfilePoint>().ToList();
    }

    private IList<XYZ> GetPointsOnCurve(Curve curve, CurveOptionSettings detail)
    {
        switch (detail.Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                // The spacing is turned into a whole segment count first, so both division options
                // end in the same evenly spaced sampler.
                return GetPointsOnCurveDiv(curve, detail.GetDistance());
            case AddLinesTesCurveOption.DivideIntoSegments:
                return GetPointsOnCurveDiv(curve, detail.Count);
            case AddLinesTesCurveOption.SmartPoints:
                return GetPointsOnCurveSmart(curve);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private IList<XYZ> GetPointsOnCurveSmart(Curve curve)
    {
        IList<Curve> draggablePoints = _profileEditor.GetDraggablePoints();
        IList<double> divideForIntersections = _pointDistanceCalculator.MeasureDistances(draggablePoints, curve);
        
        // Seeding 0 and 1 makes the split pieces cover the whole curve from start to end, whatever
        // the measured distances are.
        List<double> divideParams = new List<double> {0, 1};
        divideParams.AddRange(divideForIntersections);

        // Sorting keeps each consecutive pair ascending for the sub-curve loop; the 1e-05 comparer
        // collapses values it treats as equal.
        divideParams = DistinctAndOrder(divideParams);

        if (!IsAnyItem(divideParams))
        {
            return GetPointsOnCurveSmartWhenNoIntersections(curve);
        }

        return GetPointsOnCurve(curve, divideParams);
    }

    private List<double> DistinctAndOrder(List<double> divideParams)
    {
        return divideParams
            .Distinct(new DoubleComparer(1e-05))
            .OrderBy(x => x)
            .ToList();
    }

    private IList<XYZ> GetPointsOnCurveSmartWhenNoIntersections(Curve curve)
    {
        return GetPointsOnCurveSmartWithinPlane(curve);
    }

    /// <summary>
    /// Uses the plane-fitted points when there are any, and otherwise falls back to the curve's own
    /// tessellation.
    /// </summary>
    private IList<XYZ> GetPointsOnCurveSmartWithinPlane(Curve curve)
    {
        var optimizedPoints = GetPointsOnCurveSmartWithinBestPlane(curve);
        if (optimizedPoints.Any())
        {
            return optimizedPoints;
        }

        return curve.Tessellate();
    }

    /// <summary>
    /// Tessellates the curve, builds a plane from its first points, moves the points into that
    /// plane's frame, fits curves there and maps the tessellated result back to world coordinates.
    /// Any exception yields an empty list, which sends callers to their fallbacks.
    /// </summary>
    private IList<XYZ> GetPointsOnCurveSmartWithinBestPlane(Curve curve)
    {
        try
        {
            if (curve is NurbSpline)
            {
                // A NurbSpline is first replaced by a HermiteSpline through its tessellation
                // points.
                curve = HermiteSpline.Create(curve.Tessellate(), false);
            }

            IList<XYZ> curvePoints = curve.Tessellate();

            // With fewer than three points, no plane can be built, so the tessellation is returned
            // as is.
            if (curvePoints.Count < 3)
            {
                return curvePoints;
            }

            var curveDirection = (curvePoints[1] - curvePoints[0]).Normalize();

            // Skips the first two points, which define the direction, and takes the first later
            // point whose offset from the start is not parallel to that direction.
            var ptNotOnDirection = curvePoints
                .Where((x, index) => index > 1)
                .FirstOrDefault(x => !(x - curvePoints[0]).CrossProduct(curveDirection).IsZeroLength());
            var planeNormal = CalculatePlaneNormal(curvePoints, ptNotOnDirection, curveDirection);

            // The cross product of the direction with the second in-plane vector gives the plane
            // normal, so the plane contains the start point, the direction and the off-line point.
            var plane = Plane.CreateByNormalAndOrigin(curveDirection.CrossProduct(planeNormal).Normalize(),
                curvePoints[0]);

            var transform = Transform.Identity;
            transform.Origin = plane.Origin;
            transform.BasisX = plane.XVec;
            transform.BasisY = plane.YVec;
            transform.BasisZ = plane.Normal;

            // Inverse maps world points into the plane's frame, where a planar curve lies on the
            // local XY plane; transform.OfPoint maps the fitted result back.
            var inversed = curvePoints.Select(transform.Inverse.OfPoint).ToList();
            
            var result = new RentaVex.RentaVex(CurveTolerance, 12)
                .ToCurveLoop(inversed, false)
                .SelectMany(x => x.Tessellate())
                .Select(transform.OfPoint)
                .ToList();

            return result;
        }
        catch
        {
            return new List<XYZ>();
        }
    }

    /// <summary>
    /// Returns a second vector for the plane, not its normal. With an off-line point, it is the
    /// unit offset to it. Otherwise BasisZ is used, or BasisX when the direction is ±Z, so the
    /// cross product at the caller never degenerates to zero.
    /// </summary>
    private XYZ CalculatePlaneNormal(IList<XYZ> curvePoints, XYZ ptNotOnDirection, XYZ xyz)
    {
        if (ptNotOnDirection != null)
        {
            return (ptNotOnDirection - curvePoints[0]).Normalize();
        }

        if (!xyz.Normalize().IsAlmostEqualTo(XYZ.BasisZ) && !xyz.Normalize().IsAlmostEqualTo(XYZ.BasisZ.Negate()))
        {
            return XYZ.BasisZ;
        }

        return XYZ.BasisX;
    }

    /// <summary>
    /// Samples each consecutive parameter pair separately. When no sub-curve can be made, or its
    /// fit returns nothing, only the two boundary evaluations are added.
    /// </summary>
    private IList<XYZ> GetPointsOnCurve(Curve curve, IList<double> divideParams)
    {
        var points = new List<XYZ>();
        for (var i = 1; i < divideParams.Count; i++)
        {
            var param0 = divideParams[i - 1];
            var param1 = divideParams[i];

            var subCurve = GetSubCurve(curve, param0, param1);
            if (subCurve == null)
            {
                points.Add(curve.Evaluate(param0, false));
                points.Add(curve.Evaluate(param1, false));
                continue;
            }

            var subPoints = GetPointsOnCurveSmartWithinPlane(subCurve);
            if (!subPoints.Any())
            {
                subPoints = new List<XYZ>
                {
                    curve.Evaluate(param0, false),
                    curve.Evaluate(param1, false)
                };
            }

            points.AddRange(subPoints);
        }

        return points;
    }

    /// <summary>
    /// Works on a clone so the caller's curve stays unbound and unchanged; the parameters are
    /// converted with ComputeRawParameter before MakeBound. Any exception returns null, which the
    /// caller handles.
    /// </summary>
    private Curve GetSubCurve(Curve curve, double param0, double param1)
    {
        try
        {
            var clone = curve.Clone();
            
            var rawParam0 = clone.ComputeRawParameter(param0);
            var rawParam1 = clone.ComputeRawParameter(param1);
            clone.MakeBound(rawParam0, rawParam1);
            return clone;
        }
        catch
        {
            return null;
        }
    }

    private bool IsAnyItem(IList<double> divideForIntersections)
    {
        return divideForIntersections.Any(x => x >= 0);
    }

    /// <summary>
    /// Example: length 10 with spacing 3 gives 3.33, rounded up to 4 segments, which yields 5
    /// points.
    /// </summary>
    private IList<XYZ> GetPointsOnCurveDiv(Curve curve, double meterDivideParameter)
    {
        var length = curve.Length;
        var divisionCount = length / meterDivideParameter;

        var intDivisionCount = CalculateDivisionCount(divisionCount);

        return GetPointsOnCurveDiv(curve, intDivisionCount);
    }

    /// <summary>
    /// Range(0, count - 1) yields intDivisionCount start parameters, each spaced by curveOffset,
    /// and the exact end point is appended afterwards. Example: 4 segments gives offsets 0 to 3
    /// plus the end point, so 5 points.
    /// </summary>
    private List<XYZ> GetPointsOnCurveDiv(Curve curve, int intDivisionCount)
    {
        var usedCurve = NormalizeCurve(curve);

        var curveOffset = (usedCurve.GetEndParameter(1) - usedCurve.GetEndParameter(0)) / intDivisionCount;
        var count = intDivisionCount + 1;

        var pointParameters = 
            Enumerable.Range(0, count - 1)
            .Select(x => usedCurve.GetEndParameter(0) + x * curveOffset)
            .Select(parameter => usedCurve.Evaluate(parameter, false))
            .ToList();

        pointParameters.Add(usedCurve.GetEndPoint(1));

        return pointParameters;
    }

    /// <summary>
    /// Unbound curves have no end parameters, so they are replaced by a HermiteSpline through their
    /// tessellation before division.
    /// </summary>
    private Curve NormalizeCurve(Curve curve)
    {
        if (curve.IsBound)
        {
            return curve;
        }

        return HermiteSpline.Create(curve.Tessellate(), false);
    }

    /// <summary>
    /// Rounds up: the candidates are the truncation and the next integer, and the first one not
    /// below the value is chosen. Example: 3.33 gives {3, 4} and the result 4; 3.0 gives 3.
    /// </summary>
    private int CalculateDivisionCount(double divisionCount)
    {
        var min = (int)divisionCount;
        var divideCountPotentials = Enumerable.Range(min, 2).ToList();

        var indexOfCount = divideCountPotentials.FindIndex(x => x >= divisionCount);

        // When no candidate qualifies, the result falls back to the truncation plus one.
        if (indexOfCount == -1)
        {
            return min + 1;
        }
        
        return divideCountPotentials[indexOfCount];
    }

    private IProfilePoint ToProfilePoint(XYZ x)
    {
        // Each point is created in the document of the UI document that is active when the
        // conversion runs.
        return _pointFactory.CreatePoint(ServiceContainer.GetActiveUIDocument().Document, x, true);
    }
}
