/*
 * Trims two picked curves back to their common intersection. Both curves are first extended to
 * unbound form so that an intersection beyond their current ends can still be found. Among the
 * intersections, the one closest to the second picked point is used. Each curve is then cut by a
 * method chosen by its curve type, and the picked point decides which end is replaced.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveTrimmer2 : ICurvePairTrimmer
{
    public CurveTrimmer2()
    {
    }

    public (Autodesk.Revit.DB.Curve, Autodesk.Revit.DB.Curve) TrimPair(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Curve first, Autodesk.Revit.DB.Curve second, Autodesk.Revit.DB.XYZ firstPoint, Autodesk.Revit.DB.XYZ secondPoint)
    {
        var firstUnbound = ToUnbound(first);
        var secondUnbound = ToUnbound(second);
        var intersections = CurveIntersector.GetIntersections(firstUnbound, secondUnbound);
        // With no intersection, neither curve is trimmed and both results are null.
        if (!intersections.Any()) return (null, null);
        // Ties in distance keep the earlier intersection, because of the <= comparison.
        var nearest = intersections.Aggregate((a, b) => a.DistanceTo(secondPoint) <= b.DistanceTo(secondPoint) ? a : b);
        return (TrimCurve(first, firstPoint, nearest), TrimCurve(second, secondPoint, nearest));
    }

    private Autodesk.Revit.DB.Curve TrimCurve(Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.XYZ pickedPoint, Autodesk.Revit.DB.XYZ intersection)
    {
        switch (curve)
        {
            case Autodesk.Revit.DB.Line line:
                return TrimLine(line, pickedPoint, intersection);
            case HermiteSpline _:
            case NurbSpline _:
                return TrimSpline(curve, pickedPoint, intersection);
            case Autodesk.Revit.DB.Arc arc:
                return TrimPeriodic(arc, pickedPoint, intersection);
            case Autodesk.Revit.DB.Ellipse ellipse:
                return TrimPeriodic(ellipse, pickedPoint, intersection);
            // Any curve type not listed yields null for that side.
            default:
                return null;
        }
    }

    private Autodesk.Revit.DB.Curve TrimPeriodic(Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.XYZ pickedPoint, Autodesk.Revit.DB.XYZ intersection)
    {
        // An end counts as picked when it lies within 0.00001 of the picked point; only then is
        // the start replaced, and otherwise the end is replaced.
        var startsAtPicked = curve.GetEndPoint(0).DistanceTo(pickedPoint) < 0.000_01;
        var startPoint = startsAtPicked ? intersection : curve.GetEndPoint(0);
        var endPoint = startsAtPicked ? curve.GetEndPoint(1) : intersection;
        var unbound = ToUnbound(curve);
        var startParameter = unbound.Project(startPoint).Parameter;
        var endParameter = unbound.Project(endPoint).Parameter;
        // Adding 2π makes the bound run forward across the seam; e.g. start 5.5 and end 0.5 become
        // 5.5 to about 6.78.
        if (endParameter < startParameter)
        {
            endParameter += 2 * Math.PI;
        }
        var result = unbound.Clone();
        result.MakeBound(startParameter, endParameter);
        return result;
    }

    private Autodesk.Revit.DB.Curve TrimSpline(Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.XYZ pickedPoint, Autodesk.Revit.DB.XYZ intersection)
    {
        return new CurveTransformer().RotateAndScaleCurve(curve, pickedPoint, intersection);
    }

    private Autodesk.Revit.DB.Curve TrimLine(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.XYZ pickedPoint, Autodesk.Revit.DB.XYZ intersection)
    {
        var startsAtPicked = line.GetEndPoint(0).DistanceTo(pickedPoint) < 0.000_01;
        var startPoint = startsAtPicked ? intersection : line.GetEndPoint(0);
        var endPoint = startsAtPicked ? line.GetEndPoint(1) : intersection;
        // A result shorter than this length is returned as null rather than created.
        if (startPoint.DistanceTo(endPoint) < 0.0032808398950131233) return null;
        return Autodesk.Revit.DB.Line.CreateBound(startPoint, endPoint);
    }

    private Autodesk.Revit.DB.Curve ToUnbound(Autodesk.Revit.DB.Curve curve)
    {
        var unbound = CurveTrimmer.ToUnboundCurve(curve);
        return unbound;
    }
}
