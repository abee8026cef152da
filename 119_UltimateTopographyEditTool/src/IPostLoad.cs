namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Called once the add-in has loaded.
/// </summary>
internal interface IPostLoad
{
    void OnLoaded(Autodesk.Revit.UI.UIApplication uiApplication);
}
