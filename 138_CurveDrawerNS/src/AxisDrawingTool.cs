using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;

/// <summary>
/// Draws a preview axis line with start and end markers and a linear annotation.
/// </summary>
internal sealed class AxisDrawingTool : CurveShapeBase
{
    private readonly LineGeometryModel3D previewLine;
    private readonly BillboardController startMarker;
    private readonly BillboardController endMarker;
    private readonly RadialAnnotation annotation;

    /// <summary>
    /// Initializes a new instance of the AxisDrawingTool class.
    /// </summary>
    public AxisDrawingTool(UIApplication app) : base(app)
    {
        // The preview line is added to the shared model list and placed on the additional-geometry
        // layer.
        previewLine = new LineGeometryModel3D();
        geometryModels.Add(previewLine);
        sceneRenderer.SetLayer(previewLine, SceneLayers.AdditionalGeometry);
        // Hit testing and drop are turned off so the preview never intercepts picks or drag
        // operations.
        previewLine.IsHitTestVisible = false;
        previewLine.AllowDrop = false;
        // One marker per end of the axis, both added to the shared marker collection.
        startMarker = new BillboardController(EndpointKind.Start);
        endMarker = new BillboardController(EndpointKind.End);
        GetMarkerCollection().Add(startMarker);
        GetMarkerCollection().Add(endMarker);
        // The linear annotation is created against the main window handle and registered with the
        // shape manager.
        annotation = lineFactory.Create(ProbeShape.Linear, app.MainWindowHandle);
        shapeManager.Register(annotation);
    }
}
