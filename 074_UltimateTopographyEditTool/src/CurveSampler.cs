/*
 * Turns a Revit curve into topography point markers using one of three sampling modes: dividing
 * the curve into a set number of segments, dividing it by a target spacing, or "smart" splitting
 * at parameters measured against a topography surface. GetTopoPoints dispatches through GetPoints,
 * merges near-duplicate points with the injected comparer and wraps each remaining XYZ in a
 * TopoPointMarker. Smart sampling and the fallback both use getTessellatedPoints, which prefers
 * points rebuilt by RentaVex in the curve's own plane and otherwise uses the curve's plain
 * tessellation. SetTopographySurface must be called before smart sampling, because that mode reads
 * the stored surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// ReSharper disable RedundantArgumentDefaultValue
// ReSharper disable ConditionIsAlwaysTrueOrFalse
// ReSharper disable RedundantCheckBeforeAssignment
#pragma warning disable 8618

// ReSharper disable WrongNamespace

/// <summary>
/// Используется,
/// чтобы вернуть все точки топографии по Curve.
/// </summary>
internal sealed class CurveSampler : ICurveIntersector {
    public CurveSampler(ICurveLengthCalculator deviationHandler, IRTreeXYZComparer xyzComparer) {
        _deviationHandler = deviationHandler;
        _xyzComparer = xyzComparer;
    }

    /// <summary>
    /// Конечная функция.
    /// </summary>
    public IList<ITopoPoint> GetTopoPoints(Curve curve, AddLinesCurveSettings option) {
        // A null curve yields an empty list rather than an exception.
        if(curve == null) {
            return new List<ITopoPoint>();
        }

        var points = GetPoints(curve, option);
        // Segment-based sampling repeats shared end points, since each segment's end is the next
        // one's start, so near-duplicates are merged here before markers are built.
        var distinctPoints = _xyzComparer.InitialiseAndDistinct(points, 0.0032808398950131233, true);

        return GetReworkedXyzs(distinctPoints);
    }

    private IList<ITopoPoint> GetReworkedXyzs(IList<XYZ> xyzs) {
        return xyzs.Select(o => new TopoPointMarker(o)).Cast<ITopoPoint>().ToList();
    }

    private IList<XYZ> GetPoints(Curve curve, AddLinesCurveSettings option) {
        // Any option value other than the three handled ones throws ArgumentOutOfRangeException.
        switch(option.Option) {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                return getDistanceBetweenPoints(curve, option.GetTolerance());
            case AddLinesTesCurveOption.DivideIntoSegments:
                return getDivideIntoSegments(curve, option.Count);
            case AddLinesTesCurveOption.SmartPoints:
                return getSmartPoints(curve);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private IList<XYZ> getSmartPoints(Curve curve) {
        // Reads the surface stored by SetTopographySurface. The returned values are used as
        // normalized curve parameters, and 0 and 1 are added so the curve is covered from start to
        // end.
        var xyzs = _deviationHandler.MeasureCurve(_topographySurface, curve);

        var parameters = new List<double> {
            0, 1
        };

        parameters.AddRange(xyzs);

        // Example: measured values 0.25 and 0.75 give [0, 0.25, 0.75, 1], which makes three
        // segments. Values are merged by DoubleComparer with 1e-05 and sorted ascending, which
        // getPointsBySegments needs because it pairs neighbours.
        parameters = getDistinctOrdered(parameters);

        // Only values strictly between 0 and 1 split the curve; when there are none, the curve is
        // sampled whole.
        if(!hasInnerParameters(parameters)) {
            return fallback(curve);
        }

        return getPointsBySegments(curve, parameters);
    }

    private List<double> getDistinctOrdered(List<double> parameters) {
        return parameters.Distinct(new DoubleComparer(1e-05))
            .OrderBy(o => o).ToList();
    }

    private IList<XYZ> fallback(Curve curve) {
        return getTessellatedPoints(curve);
    }

    private IList<XYZ> getTessellatedPoints(Curve curve) {
        // An empty result, which also covers a RentaVex failure, drops to the curve's own
        // tessellation.
        var nurbsPoints = getRentaVexPoints(curve);
        var pointsExist = nurbsPoints.Any();

        if(pointsExist) {
            return nurbsPoints;
        }

        return curve.Tessellate();
    }

    private IList<XYZ> getRentaVexPoints(Curve mixedCurve) {
        bool isNurbSpline = mixedCurve is NurbSpline;

        if(isNurbSpline) {
            // A NurbSpline is replaced by a HermiteSpline through its tessellated points before
            // being tessellated again.
            mixedCurve = HermiteSpline.Create(mixedCurve.Tessellate(), false);
        }

        var tessPoints = mixedCurve.Tessellate();

        // Fewer than three points cannot span a plane, so they are returned unchanged.
        if(tessPoints.Count < 3) {
            return tessPoints;
        }

        // The local plane is spanned by the first chord direction and the direction to the first
        // later point (index 2 onward) that is not parallel to it. getVectro supplies a direction
        // when every point lies on one line.
        var tempVector = (tessPoints[1] - tessPoints[0]).Normalize();
        var tempPoint = tessPoints.Where((_, index) => index > 1)
            .FirstOrDefault(o => !(o - tessPoints[0]).Normalize().IsAlmostEqualTo(tempVector));
        var tempVector2 = getVectro(tessPoints, tempPoint, tempVector);
        var initialPlane = Plane.CreateByNormalAndOrigin(tempVector.CrossProduct(tempVector2).Normalize(), tessPoints[0]);

        var transform = Transform.Identity;

        transform.Origin = initialPlane.Origin;
        transform.BasisX = initialPlane.XVec;
        transform.BasisY = initialPlane.YVec;
        transform.BasisZ = initialPlane.Normal;
        // In local coordinates the points lie on Z = 0 of that plane. RentaVex works on these, and
        // each resulting point is mapped back with the same transform.
        var localPoints = tessPoints.Select(o => transform.Inverse.OfPoint(o)).ToList();

        IList<XYZ> tessellatedLocalPoints;

        try {
            tessellatedLocalPoints = new RentaVex.RentaVex(0.0032808398950131233, 12)
                .ToCurveLoop(localPoints, false)
                .SelectMany(o => o.Tessellate())
                .Select(o => transform.OfPoint(o))
                .ToList();
        } catch {
            // Any exception from RentaVex leaves an empty list, which makes getTessellatedPoints
            // fall back.
            tessellatedLocalPoints = new List<XYZ>();
        }

        return tessellatedLocalPoints;
    }

    private XYZ getVectro(IList<XYZ> xyzs, XYZ possiblePoint, XYZ vector) {
        if(possiblePoint != null) {
            return (possiblePoint - xyzs[0]).Normalize();
        }

        // The fallback must not be parallel to the chord, or the cross product would be zero:
        // BasisZ is used unless the chord runs along ±Z, in which case BasisX is used.
        if(!vector.Normalize()
               .IsAlmostEqualTo(XYZ.BasisZ) &&
           !vector.Normalize()
               .IsAlmostEqualTo(XYZ.BasisZ
                   .Negate())) {
            return XYZ.BasisZ;
        }

        return XYZ.BasisX;
    }

    private IList<XYZ> getPointsBySegments(Curve curve, IList<double> parameters) {
        var curves = new List<XYZ>();

        for(int i = 1; i < parameters.Count; i++) {
            double fromParameter = parameters[i - 1];
            double endParameter = parameters[i];

            // Neighbouring parameters less than 0.01 apart are skipped, so very short pieces add
            // no points.
            if(Math.Abs(fromParameter - endParameter) < 0.01) {
                continue;
            }

            var temp = cutCurve(curve, fromParameter, endParameter);

            // A piece that could not be cut is skipped instead of failing the whole curve.
            if(temp == null) {
                continue;
            }

            curves.AddRange(getTessellatedPoints(temp));
        }

        return curves;
    }

    private Curve cutCurve(Curve curve, double fromXyz, double toXyz) {
        try {
            // Works on a clone so the caller's curve is not bounded. The normalized values are
            // converted to raw parameters for MakeBound, and any exception yields null.
            var temp = curve.Clone();
            double fromParameter = temp.ComputeRawParameter(fromXyz);
            double endParameter = temp.ComputeRawParameter(toXyz);

            temp.MakeBound(fromParameter, endParameter);

            return temp;
        } catch {
            return null;
        }
    }

    private bool hasInnerParameters(IList<double> parameters) {
        return parameters.Any(o => o > 0 && o < 1);
    }

    private IList<XYZ> getDistanceBetweenPoints(Curve curve, double middleDistance) {
        // Example: length 10 with spacing 3 gives 3.33, which is rounded up to 4 segments and 5
        // points; an exact 4.0 stays 4.
        double distance = curve.Length / middleDistance;
        int count = roundUp(distance);

        return getDivideIntoSegments(curve, count);
    }

    private List<XYZ> getDivideIntoSegments(Curve curve, int segments) {
        var tempCurve = getBoundCurve(curve);
        // Evaluates raw parameters start, start+step, and so on, stopping before the end, then
        // appends the exact end point, so n segments give n+1 points. With 0 segments the range is
        // empty and only the end point is returned.
        double step = (tempCurve.GetEndParameter(1) - tempCurve.GetEndParameter(0)) / segments;
        int localSegments = segments + 1;

        var xyzs = Enumerable.Range(0, localSegments - 1)
            .Select(o => tempCurve.GetEndParameter(0) + o * step)
            .Select(o => tempCurve.Evaluate(o, false))
            .ToList();

        xyzs.Add(tempCurve.GetEndPoint(1));

        return xyzs;
    }

    private Curve getBoundCurve(Curve curve) {
        if(curve.IsBound) {
            return curve;
        }

        // An unbound curve has no end parameters to divide, so it is replaced by a HermiteSpline
        // through its tessellated points.
        return HermiteSpline.Create(curve.Tessellate(), false);
    }

    private int roundUp(double value) {
        // Ceiling by hand: the truncated value and the next integer are checked for an exact
        // match, and without one the next integer up is returned.
        int middle = (int)value;

        var range = Enumerable.Range(middle, 2).ToList();
        int index = range.FindIndex(o => o == value);

        if(index == -1) {
            return middle + 1;
        }

        return range[index];
    }

    public void SetTopographySurface(TopographySurface tempTopographySurface) {
        // Must be set before SmartPoints sampling; until then the field holds null.
        _topographySurface = tempTopographySurface;
    }

    private readonly ICurveLengthCalculator _deviationHandler;
    private readonly IRTreeXYZComparer _xyzComparer;
    private TopographySurface _topographySurface = null!;
}
