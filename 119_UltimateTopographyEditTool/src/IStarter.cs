namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Launches for an application and stops.
/// </summary>
internal interface IStarter
{
    void Launch(Autodesk.Revit.UI.UIApplication uiApplication);
    void Stop();
}
