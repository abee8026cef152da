internal sealed class LinearGuideTool
  : CurveShape
{
    private readonly CurveDimensionGraphic firstGraphic;
    private readonly CurveDimensionGraphic secondGraphic;
    public LinearGuideTool(
        Autodesk.Revit.UI.UIApplication uiApplication
    )
      : base(uiApplication)
    {
        firstGraphic = CurveModelFactory.Create(CurveKind.Linear, uiApplication.MainWindowHandle);
(firstGraphic as LinearCurveStrategy).ColumnOffset = 0;
(firstGraphic as LinearCurveStrategy).DepthOffset = 0;
        secondGraphic = CurveModelFactory.Create(CurveKind.Linear, uiApplication.MainWindowHandle);
(secondGraphic as LinearCurveStrategy).ColumnOffset = 0;
(secondGraphic as LinearCurveStrategy).DepthOffset = 0;
SceneRegistry.aag(firstGraphic);
SceneRegistry.aag(secondGraphic);
    }
}
