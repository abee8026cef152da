/*
 * Draws a moving preview of a box: a fixed base box, a copy shifted by the offset from the start
 * point to the current end point, and a linear dimension between those two points. Geometry is
 * rebuilt at the view's current model-units-per-pixel scale, so it is redone on every camera
 * change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using HelixToolkit.Wpf.SharpDX;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurvePreviewTool : CurveShape
{
    private readonly CurveDimensionGraphic dimensionGraphic;
    private BoundingBox baseBox;
    private BoundingBox movedBox;
    private XYZ startPoint;
    private XYZ endPoint;

    public CurvePreviewTool(UIApplication application) : base(application)
    {
        Styler.Draw(CurveModel, LineStyle.Dimension);

        dimensionGraphic = Options.Create(CurveKind.Linear, application.MainWindowHandle);
        Controller.Register(dimensionGraphic);
    }

    public void SetBaseShape(XYZ first, XYZ second)
    {
        baseBox = new BoundingBox(first, second);
    }

    public void SetStartPoint(XYZ point)
    {
        startPoint = point;
    }

    /// <summary>
    /// SetBaseShape and SetStartPoint must run first, because the moved box is the base box
    /// translated by the end point minus the start point.
    /// </summary>
    public void UpdateEndPoint(XYZ point)
    {
        endPoint = point;
        
        XYZ offset = point - startPoint;
        movedBox = baseBox.Translate(offset);
        RefreshGeometry();
    }

    public void RefreshGeometry()
    {
        // With no scale available, a scale of 1 is used; the moved box adds no curves and no
        // dimension until UpdateEndPoint has run.
        double? scale = Scaler.GetModelUnitsPerPixel();
        List<Curve> curves = baseBox
            .GetTransformedCurves(scale ?? 1, null)
            .Concat(movedBox?.GetTransformedCurves(scale ?? 1, null) ?? new List<Curve>())
            .ToList();
        CurveModel.Geometry = Builder.BuildGeometry(curves, GeometryKind.NoTessellation, scale ?? 1);
        bool hasMovedBox = movedBox != null;
        if (hasMovedBox)
        {
            dimensionGraphic.SetPoints(startPoint, endPoint);
        }
    }

    public override void ViewportCameraChanged(object sender, RoutedEventArgs e)
    {
        RefreshGeometry();
    }

    public XYZ GetEndPoint()
    {
        return endPoint;
    }
}
