/*
 * Snap variant of CurveDrawingTool3 that shows a linear dimension between the two picked points
 * and places points a given distance along the preview curves. Curves are transformed one at a
 * time: lines through LineEndpointTool, Hermite and NURBS splines through CurveEndpointSelector,
 * and any other kind becomes null. On applying, each curve with an end at the picked point
 * contributes its other end, curves are added there, and then the document is regenerated.
 * CreateDrawer must run before TransformCurves, since it sets the dimension that TransformCurves
 * updates.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSnapTool : CurveDrawingTool3
{
    private CurveDimensionGraphic _dimensionGraphic;

    public CurveSnapTool()
    {
    }

    protected override void OnBeforePick(DrawOptions offsetCurvePlane)
    {
        // The preview is switched on before every pick.
        previewEnabled = true;
    }

    /// <summary>
    /// The preview shows the snap distance as its dimension, whose typed value ComputePoint takes.
    /// </summary>
    protected override CurveShape CreateDrawer(DrawOptions offsetCurvePlane)
    {
        CurveShape drawer = new CurveShape(uiApplication);
        // The dimension graphic becomes the controller's default camera, so the preview is viewed
        // through it.
        _dimensionGraphic = ServiceLocator.Get<ICurveFactory>().Create(CurveKind.Linear, uiApplication.MainWindowHandle);
        drawer.Controller.SetDefaultCamera(_dimensionGraphic);
        return drawer;
    }

    /// <inheritdoc />
    public override IList<Curve> TransformCurves(IList<Curve> curves, XYZ pickedPoint, XYZ pickedPointCurveHoz, DrawOptions offsetCurvePlane, Transform installCurveInclination)
    {
        // The dimension is the one CreateDrawer made for the preview.
        _dimensionGraphic.SetPoints(pickedPoint, pickedPointCurveHoz);
        return curves.Select(curve => ctr_get_TransformedCurve(curve, pickedPoint, pickedPointCurveHoz, offsetCurvePlane, installCurveInclination)).ToList();
    }

    private Curve ctr_get_TransformedCurve(Curve curve, XYZ pickedPoint, XYZ pickedPointCurveHoz, DrawOptions offsetCurvePlane, Transform installCurveInclination)
    {
        Curve outPut;
        switch (curve)
        {
            case Line _:
                outPut = new LineEndpointTool().TransformCurves(new Curve[] { curve }, pickedPoint, pickedPointCurveHoz, offsetCurvePlane, installCurveInclination).FirstOrDefault();
                break;

            case HermiteSpline _:
            case NurbSpline _:
                outPut = new CurveEndpointSelector().TransformCurves(new Curve[] { curve }, pickedPoint, pickedPointCurveHoz, offsetCurvePlane, installCurveInclination).FirstOrDefault();
                break;

            default:
                outPut = null;
                break;
        }

        return outPut;
    }

    protected override XYZ ComputePoint(CurveShape curveEntity, double remoteCurveSlope, CurveModifyOptions curveDrawerPlane, DrawOptions offsetCurvePlane, XYZ transactionPoint)
    {
        var curves = curveEntity.GetCurves();
        var _closestRandomPoint = get_vClosest_Point(curves);
        // The result lies remoteCurveSlope away from transactionPoint, towards the chosen vertex.
        // Example: transactionPoint (0,0,0), vertex (4,0,0) and remoteCurveSlope 2 give (2,0,0).
        var vector = transactionPoint + (_closestRandomPoint - transactionPoint).Normalize() * remoteCurveSlope;
        return vector;
    }

    private XYZ get_vClosest_Point(IList<Curve> curves)
    {
        var firstCurve = curves.FirstOrDefault();
        var lastCurve = curves.LastOrDefault();
        var firstCurvvertices = get_Curves_Vertix(firstCurve);
        var lastCurvvertices = get_Curves_Vertix(lastCurve);
        // Takes the endpoint of the first curve that is closest to any endpoint of the last curve.
        // With a single curve both lists match, every distance is zero, and the start point wins.
        var vector = firstCurvvertices.OrderBy(xyz => lastCurvvertices.Min(other => other.DistanceTo(xyz))).FirstOrDefault();
        return vector;
    }

    private IList<XYZ> get_Curves_Vertix(Curve randomCurve)
    {
        IList<XYZ> curvvertices =  new XYZ[] { randomCurve.GetEndPoint(0), randomCurve.GetEndPoint(1) }.ToList() ;
        return curvvertices;
    }

    protected override void OnApplying(IList<Reference> references, XYZ pickedPoint, DrawOptions offsetCurvePlane)
    {
        IList<Curve> curves = GetCurves(references);
        // With no curves for the references, the step ends without adding curves or regenerating.
        if (curves == null)
        {
            return;
        }

        IList<XYZ> otherEndPoints = GetOtherEndPoints(curves, pickedPoint, offsetCurvePlane);
        foreach (XYZ point in otherEndPoints)
        {
            // Curves are added at each collected point, and the document is regenerated once after
            // all of them.
            drawingContext.AddCurvesAt(uiApplication.ActiveUIDocument, point);
        }
        document.Regenerate();
    }

    private IList<XYZ> GetOtherEndPoints(IList<Curve> curves, XYZ pickedPoint, DrawOptions offsetCurvePlane)
    {
        var otherEndPoints = new List<XYZ>();
        foreach (Curve curve in curves)
        {
            XYZ startPoint = GetStartPoint(curve);
            XYZ endPoint = GetEndPoint(curve);
            // An end within 1e-05 of the picked point contributes the opposite end. A curve with
            // both ends at the point contributes both.
            if (startPoint != null && startPoint.DistanceTo(pickedPoint) < 1e-05 && endPoint != null)
            {
                otherEndPoints.Add(endPoint);
            }
            if (endPoint != null && endPoint.DistanceTo(pickedPoint) < 1e-05 && startPoint != null)
            {
                otherEndPoints.Add(startPoint);
            }
        }
        return otherEndPoints;
    }

    private XYZ GetStartPoint(Curve curve)
    {
        // A failing GetEndPoint becomes null, and GetOtherEndPoints then skips that curve.
        try
        {
            return curve.GetEndPoint(0);
        }
        catch
        {
            return null;
        }
    }

    private XYZ GetEndPoint(Curve curve)
    {
        try
        {
            return curve.GetEndPoint(1);
        }
        catch
        {
            return null;
        }
    }
}
