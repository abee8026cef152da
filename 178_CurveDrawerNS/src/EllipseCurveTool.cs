/*
 * Rebuilds an ellipse from a picked point for Revit curve drawing. TransformCurves takes the first
 * Ellipse among the input curves and picks one of four builders by DrawOptions mode. ArcBegin and
 * AltBegin re-trim the existing ellipse so one end follows the point. The four circular-arc modes
 * rescale it so the point lies on one axis, keeping the ratio of the radii. ComputePoint gives the
 * matching axis point for a distance, and OnApplying places the drawn curves at the ellipse centre
 * and then regenerates the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class EllipseCurveTool : CurveDrawingTool3
{
    public EllipseCurveTool() { }

    protected override void OnBeforePick(DrawOptions curveType)
    {
        // The preview is on only for the four axis-scaling modes; ArcBegin, AltBegin and any other
        // mode set it false.
        previewEnabled = curveType is DrawOptions.CircularArcRight or DrawOptions.CircularArcLeft
            or DrawOptions.AntiCircularArcRight or DrawOptions.AntiCircularArcLeft;
    }

    protected override CurveShape CreateDrawer(DrawOptions curveType)
    {
        var guideView = new EllipseGuideView(uiApplication);
        // Right modes show the start marker and Left modes the end marker; any other mode leaves
        // both hidden.
        var showStartMarker = curveType is DrawOptions.CircularArcRight or DrawOptions.AntiCircularArcRight;
        var showEndMarker = curveType is DrawOptions.CircularArcLeft or DrawOptions.AntiCircularArcLeft;
        guideView.SetEndMarkerVisible(EndSide.Start, showStartMarker);
        guideView.SetEndMarkerVisible(EndSide.End, showEndMarker);
        return guideView;
    }

    public override IList<Curve> TransformCurves(IList<Curve> curves, XYZ basePoint, XYZ edgePoint, DrawOptions curveType, Transform transform)
    {
        var ellipse = curves.FirstOrDefault(c => c is Ellipse) as Ellipse;
        // With no Ellipse in the input the result is a one-element list holding null, so the
        // result always has exactly one element, possibly null.
        if (ellipse is null) return [null];
        return [GetCurveByEnvType(ellipse, edgePoint, curveType)];
    }

    private Curve? GetCurveByEnvType(Ellipse curve, XYZ xyz, DrawOptions curveType)
    {
        // The flag goes to the axis builders as isBaund: true makes them emit the full 0 to 2π
        // ellipse, false keeps the source's end parameters.
        var isBound = IsInvalidCurve(curve);
        var curveFound = curveType switch
        {
            DrawOptions.CircularArcRight => GetEllipseByArc(curve, xyz, isBound, 1),
            DrawOptions.AntiCircularArcRight => GetEllipseByArc(curve, xyz, isBound, -1),
            DrawOptions.CircularArcLeft => GetEllipseByAlt(curve, xyz, isBound, 1),
            DrawOptions.AntiCircularArcLeft => GetEllipseByAlt(curve, xyz, isBound, -1),
            DrawOptions.ArcBegin => GetEllipseByArc(curve, xyz),
            DrawOptions.AltBegin => GetEllipseByAlt(curve, xyz),
            _ => null
        };
        return curveFound;
    }

    private Curve? GetEllipseByAlt(Ellipse curve, XYZ xyz)
    {
        try
        {
            // Projecting onto an unbound clone gives the point's parameter anywhere on the full
            // ellipse instead of clamping it to the source arc's range.
            var ellipse = GetUnboundEllipse(curve);
            var endParam = ellipse.Project(curve.GetEndPoint(0)).Parameter;
            var startParam = ellipse.Project(xyz).Parameter;
            // The picked parameter becomes the new end and must exceed the kept start, so it wraps
            // by one turn: start 1.0 and picked 0.5 give an end of 0.5 + 2π ≈ 6.78.
            if (startParam < endParam) startParam += 2 * Math.PI;
            var ellipseCurve = Ellipse.CreateCurve(curve.Center, curve.RadiusX, curve.RadiusY, curve.XDirection,
                curve.YDirection, endParam, startParam);
            return ellipseCurve;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private Curve? GetEllipseByArc(Ellipse ellipse, XYZ xyz)
    {
        try
        {
            var ell = GetUnboundEllipse(ellipse);
            var startParam = ell.Project(xyz).Parameter;
            var endParam = ell.Project(ellipse.GetEndPoint(1)).Parameter;
            // This mirrors the Alt case: the picked point moves the start and the source end is
            // kept, so picked 5.0 and end 1.0 make the end 1.0 + 2π ≈ 7.28.
            if (startParam > endParam) endParam += 2 * Math.PI;
            var ellipseCurve = Ellipse.CreateCurve(ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, ellipse.XDirection,
                ellipse.YDirection, startParam, endParam);
            return ellipseCurve;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private Ellipse GetUnboundEllipse(Ellipse ellipse)
    {
        // Works on a clone, so MakeUnbound never changes the caller's ellipse.
        var unboundEllipse = ellipse.Clone();
        unboundEllipse.MakeUnbound();
        return unboundEllipse as Ellipse;
    }

    private Curve GetEllipseByAlt(Ellipse curve, XYZ xyz, bool isBaund, int sign)
    {
        var dist = xyz.DistanceTo(curve.Center);
        // Keeps the RadiusX/RadiusY ratio while the Y radius becomes the point's distance: radii 4
        // and 2 with the point 3 away give X radius 6 and Y radius 3.
        var x = dist / curve.RadiusY * curve.RadiusX;
        var dir = sign * (xyz - curve.Center).Normalize();
        // The point's direction becomes the Y axis and dir × Normal the X axis, so for a point in
        // the ellipse plane X × Y equals the old Normal. Sign −1 flips both axes, so the point
        // falls on the negative Y end.
        var nor = dir.CrossProduct(curve.Normal);
        var startParam = isBaund ? 0 : curve.GetEndParameter(0);
        var endParam = isBaund ? 2 * Math.PI : curve.GetEndParameter(1);
        var ellipseCurve = Ellipse.CreateCurve(curve.Center, x, dist, nor, dir, startParam, endParam);
        return ellipseCurve;
    }

    private Curve GetEllipseByArc(Ellipse startEllipse, XYZ xyz, bool isBaund, int sign)
    {
        var dist = xyz.DistanceTo(startEllipse.Center);
        // Same idea along X: the X radius becomes the distance and Y scales with it, so radii 4
        // and 2 and a point 6 away give 6 and 3. Normal × dir supplies the Y axis here.
        var x = dist / startEllipse.RadiusX * startEllipse.RadiusY;
        var dir = sign * (xyz - startEllipse.Center).Normalize();
        var nor = startEllipse.Normal.CrossProduct(dir);
        var startParam = isBaund ? 0 : startEllipse.GetEndParameter(0);
        var endParam = isBaund ? 2 * Math.PI : startEllipse.GetEndParameter(1);
        var ellipseCurve = Ellipse.CreateCurve(startEllipse.Center, dist, x, dir, nor, startParam, endParam);
        return ellipseCurve;
    }

    protected override XYZ? ComputePoint(CurveShape shape, double maxDist, CurveModifyOptions options, DrawOptions curveMode, XYZ pickedPoint)
    {
        var isBaund = curveMode
            .Equals(DrawOptions.ArcBegin) || curveMode
            .Equals(DrawOptions.AltBegin);
        // ArcBegin and AltBegin have no axis point, so no point is computed for them.
        if (isBaund) return null;
        var ellipse = shape.GetCurves().FirstOrDefault(c => c is Ellipse) as Ellipse;
        if (ellipse is null) return null;
        // Each point lies on the axis the matching builder aligns with the picked point: with
        // maxDist 5, CircularArcRight gives Center + 5·XDirection and AntiCircularArcLeft gives
        // Center − 5·YDirection.
        var point = curveMode switch
        {
            DrawOptions.CircularArcRight => ellipse.Center + ellipse.XDirection * maxDist,
            DrawOptions.AntiCircularArcRight => ellipse.Center - ellipse.XDirection * maxDist,
            DrawOptions.CircularArcLeft => ellipse.Center + ellipse.YDirection * maxDist,
            DrawOptions.AntiCircularArcLeft => ellipse.Center - ellipse.YDirection * maxDist,
            _ => null
        };
        return point;
    }

    protected override void OnApplying(IList<Reference> referenceCurve, XYZ xyz, DrawOptions curveMode)
    {
        var ellipse = GetCurves(referenceCurve).OfType<Ellipse>().FirstOrDefault();
        if (ellipse is null) return;
        // The drawn curves are placed at the centre of the first referenced ellipse, and the
        // document is regenerated after they are added.
        var xc = ellipse.Center;
        drawingContext.AddCurvesAt(uiApplication.ActiveUIDocument, xc);
        document.Regenerate();
    }
}
