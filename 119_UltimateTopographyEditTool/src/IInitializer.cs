namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Initializes against an application.
/// </summary>
internal interface IInitializer
{
    void Initialize(Autodesk.Revit.UI.UIApplication uiApplication);
}
