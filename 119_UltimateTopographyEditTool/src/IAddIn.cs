namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Hooks for the application start and for the controlled start and shutdown.
/// </summary>
internal interface IAddIn
{
    void OnApplicationStart(Autodesk.Revit.UI.UIApplication uiApplication);
    void OnApplicationStartWith(SketchEditMode mode);
    void OnControlledStart(Autodesk.Revit.UI.UIControlledApplication application);
    void OnControlledShutdown(Autodesk.Revit.UI.UIControlledApplication application);
}
