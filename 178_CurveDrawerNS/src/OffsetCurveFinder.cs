/*
 * Finds on which side of a curve an offset should go by looking at where the cursor points. The
 * screen cursor is converted to a model point and a line is cast through it along the view
 * direction. That line meets the active view's sketch plane at a plane point. Offsets on both
 * sides are tried, and the side whose offset passes closest to that plane point wins.
 * FindOffsetCurve returns that offset curve, FindOffsetIndex returns only its sign, and both share
 * the plane intersection helpers.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class OffsetCurveFinder : OffsetCalculator
{
    private readonly IPointConverter pointConverter;
    private readonly IDirectShapeManager shapeManager;

    public OffsetCurveFinder(IPointConverter pointConverter, IDirectShapeManager shapeManager)
    {
        this.pointConverter = pointConverter;
        this.shapeManager = shapeManager;
    }

    public Autodesk.Revit.DB.Curve FindOffsetCurve(UIDocument uiDocument, Reference reference, double distance, System.Drawing.Point cursor)
    {
        var cursorPoint = pointConverter.ConvertPoint(cursor);
        if (cursorPoint == null) return null;
        var plane = uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
        var viewDirection = uiDocument.ActiveGraphicalView.ViewDirection;
        var viewLine = Autodesk.Revit.DB.Line.CreateUnbound(cursorPoint, viewDirection);
        var planePoint = IntersectWithPlane(viewLine, plane);
        if (planePoint == null) return null;
        var curve = shapeManager.GetCurve(reference.ElementId);
        if (curve == null) return null;
        // Offsets that throw are dropped; if both fail, the sign stays 1.
        var candidates = new[] {1, -1}.Select(sign => (sign: sign, offset: CreateOffset(sign, plane, curve, distance))).Where(candidate => candidate.offset != null).ToList();
        var bestDistance = double.MaxValue;
        var bestSign = 1;
        foreach (var candidate in candidates)
        {
            var offset = candidate.offset;
            var candidateDistance = offset.Project(planePoint).XYZPoint.DistanceTo(planePoint);
            // Equal distances do not skip, so a tie picks the later candidate, -1.
            if (candidateDistance > bestDistance) continue;
            bestDistance = candidateDistance;
            bestSign = candidate.sign;
        }
        try
        {
            // The offset is built again for the chosen sign; if creation throws, null is returned.
            return curve.CreateOffset(distance * bestSign, plane.Normal);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns 1 or -1 for the side nearer the cursor, and 0 when the cursor cannot be placed.
    /// </summary>
    public int FindOffsetIndex(UIDocument uiDocument, Autodesk.Revit.DB.Curve curve, double distance, System.Drawing.Point cursor)
    {
        var cursorPoint = pointConverter.ConvertPoint(cursor);
        if (cursorPoint == null) return 0;
        var plane = uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
        var viewDirection = uiDocument.ActiveGraphicalView.ViewDirection;
        var viewLine = Autodesk.Revit.DB.Line.CreateUnbound(cursorPoint, viewDirection);
        var planePoint = IntersectWithPlane(viewLine, plane);
        if (planePoint == null) return 0;
        var candidates = new[] {1, -1}.Select(sign => (sign: sign, offset: CreateOffset(sign, plane, curve, distance))).Where(candidate => candidate.offset != null).ToList();
        var bestDistance = double.MaxValue;
        var bestSign = 1;
        foreach (var candidate in candidates)
        {
            var offset = candidate.offset;
            var candidateDistance = offset.Project(planePoint).XYZPoint.DistanceTo(planePoint);
            if (candidateDistance > bestDistance) continue;
            bestDistance = candidateDistance;
            bestSign = candidate.sign;
        }
        return bestSign;
    }

    /// <summary>
    /// Any exception from CreateOffset becomes null, so the callers can filter that side out.
    /// </summary>
    private Autodesk.Revit.DB.Curve CreateOffset(int sign, Plane plane, Autodesk.Revit.DB.Curve curve, double distance)
    {
        try
        {
            return curve.CreateOffset(sign * distance, plane.Normal);
        }
        catch
        {
            return null;
        }
    }

    public Autodesk.Revit.DB.XYZ ProjectToPlane(UIDocument uiDocument, Autodesk.Revit.DB.XYZ point, Plane plane)
    {
        var viewDirection = uiDocument.ActiveGraphicalView.ViewDirection;
        var viewLine = Autodesk.Revit.DB.Line.CreateUnbound(point, viewDirection);
        return IntersectWithPlane(viewLine, plane);
    }

    private Autodesk.Revit.DB.XYZ IntersectWithPlane(Autodesk.Revit.DB.Line line, Plane plane)
    {
        // Raw parameters 0 and 1 give two points one direction length apart along the line.
        var start = ((Autodesk.Revit.DB.Curve)line).Evaluate(0.0, false);
        var end = ((Autodesk.Revit.DB.Curve)line).Evaluate(1.0, false);
        var toPlane = GetPlaneTransform(plane);
        var localStart = toPlane.OfPoint(start);
        var localEnd = toPlane.OfPoint(end);
        // In plane-local coordinates the plane is Z = 0, so this solves for where Z reaches zero;
        // e.g. Z values 4 and 2 give parameter 2. The line must not be parallel to the plane, or
        // the denominator is zero.
        var parameter = (- localStart.Z) / (localEnd.Z - localStart.Z);
        // Unit direction times length equals the raw difference, so this is start plus parameter
        // times (end − start).
        var localPoint = localStart + (localEnd - localStart).Normalize() * localStart.DistanceTo(localEnd) * parameter;
        var result = toPlane.Inverse.OfPoint(localPoint);
        return result;
    }

    /// <summary>
    /// Builds a frame from the plane's origin, X axis and normal, with Y as normal × X, and returns
    /// its inverse, so OfPoint maps world points into plane coordinates.
    /// </summary>
    private Autodesk.Revit.DB.Transform GetPlaneTransform(Plane plane)
    {
        var transform = Autodesk.Revit.DB.Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec.Normalize();
        transform.BasisZ = plane.Normal.Normalize();
        transform.BasisY = plane.Normal.CrossProduct(plane.XVec).Normalize();
        var inverse = transform.Inverse;
        return inverse;
    }
}
