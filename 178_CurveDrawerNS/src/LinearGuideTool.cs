namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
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
        firstGraphic = Options.Create(CurveKind.Linear, uiApplication.MainWindowHandle);
(firstGraphic as LinearCurveStrategy).ColumnOffset = 0;
(firstGraphic as LinearCurveStrategy).DepthOffset = 0;
        secondGraphic = Options.Create(CurveKind.Linear, uiApplication.MainWindowHandle);
(secondGraphic as LinearCurveStrategy).ColumnOffset = 0;
(secondGraphic as LinearCurveStrategy).DepthOffset = 0;
Controller.Register(firstGraphic);
Controller.Register(secondGraphic);
    }
}
