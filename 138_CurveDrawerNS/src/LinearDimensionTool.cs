/*
 * Linear dimension tool built on CurveShapeBase. The constructor puts curveLine on the Dimension
 * scene layer, creates a linear annotation using Revit's main window handle, and registers that
 * annotation with shapeManager. Every viewport camera change calls UpdateAnnotation.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class LinearDimensionTool : CurveShapeBase
{
    private readonly RadialAnnotation annotation;
    private LineOperationHelper firstLineHelper;
    private LineOperationHelper secondLineHelper;
    private XYZ firstPoint;
    private XYZ secondPoint;

    public LinearDimensionTool(UIApplication uiApplication) : base(uiApplication)
    {
        sceneRenderer.AddToLayer(curveLine, SceneLayers.Dimension);
        annotation = lineFactory.Create(ProbeShape.Linear, uiApplication.MainWindowHandle);
        shapeManager.Add(annotation);
    }

    public override void ViewportCameraChanged(object sender, RoutedEventArgs e)
    {
        UpdateAnnotation();
    }
}
