/*
 * Draws a guide for a straight segment: a dimension graphic, two hover labels at the segment's
 * ends, the sampled curve geometry and two extension lines running outward past the ends. The
 * constructor creates and registers the dimension graphic and adds both labels to the tool's item
 * list. Regenerate then repositions all of them from the first Line among the supplied curves. The
 * label centers feed into sampling, so the labels are placed before sampling runs.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveGuideTool : CurveShape
{
    private readonly CurveDimensionGraphic _dimensionGraphic;
    private readonly HoverBillboard _startLabel;
    private readonly HoverBillboard _endLabel;

    public CurveGuideTool(Autodesk.Revit.UI.UIApplication app) : base(app)
    {
        _dimensionGraphic = Options.Create(CurveKind.Linear, app.MainWindowHandle);
        Controller.Register(_dimensionGraphic);
        
        _startLabel = new HoverBillboard(DrawOptions.Primary);
        _endLabel = new HoverBillboard(DrawOptions.Secondary);
        
        GetTool().Add(_startLabel);
        GetTool().Add(_endLabel);
    }
    
    #region Setters

    public override void Regenerate(IList<Curve> newIntermediatesExposed, double? scale)
    {
        Curves = newIntermediatesExposed;

        var firstLine = newIntermediatesExposed.OfType<Line>().FirstOrDefault();
        // With no Line among the curves, Curves is still replaced, but the dimension, labels and
        // geometry keep their previous state.
        if (firstLine is null) { return; }
        
        _dimensionGraphic.SetPoints(firstLine.GetEndPoint(0), firstLine.GetEndPoint(1));
        
        Transform transform = Scaler.GetViewTransform();
        // Each label sits one unit from its endpoint along the view transform's Z basis, not on
        // the line itself.
        _startLabel.SetCenter(VectorExtensions.ToVector3(firstLine.GetEndPoint(0) + transform.BasisZ * 1d));
        _endLabel.SetCenter(VectorExtensions.ToVector3(firstLine.GetEndPoint(1) + transform.BasisZ * 1d));
        
        // A missing model-units-per-pixel value falls back to 1, so the sample spacing becomes
        // just DetailLevel.
        double viewScale = Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1d);
        IList<Curve> curves = offsetter.Sample
        (
            newIntermediatesExposed,
            viewScale * DetailLevel,
            GetTool().GetItems().Select(billboard => billboard.GetCenterPoint()).Where(xyz => xyz != null).ToList()
        );

        HelixToolkit.Wpf.SharpDX.Geometry3D geometry = UseScaledGeometry
            ? Builder.BuildGeometry(curves, GeometryKind.Scaled, Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1d))
            : Builder.BuildGeometry(curves, GeometryKind.Fixed, 1d);
        CurveModel.Geometry = geometry;
        
        DrawExtensions(firstLine, viewScale);
    }
    #endregion

    private void DrawExtensions(Line line, double scale)
    {
        // The length is 50 pixels expressed in model units: a scale of 0.5 gives 25. Below the
        // threshold, a fixed length is used instead.
        double length = 50d * scale;
        if (length < 0.0032808398950131233) { length = 304.8; }

        // The first extension runs backward from the start point and the second runs forward from
        // the end point, so both point away from the segment.
        Line before = Line.CreateBound(line.GetEndPoint(0), line.GetEndPoint(0) - line.Direction.Normalize() * length);
        Line after = Line.CreateBound(line.GetEndPoint(1), line.GetEndPoint(1) + line.Direction.Normalize() * length);
        var extensions = new List<Curve> { before, after };

        HandleModel.Geometry = Builder.BuildGeometry(extensions, GeometryKind.Scaled, scale);
    }
}
