namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Gets an element id from the application.
/// </summary>
internal interface IElementIdProvider2
{
    Autodesk.Revit.DB.ElementId GetElementId(Autodesk.Revit.UI.UIApplication uiApplication);
}
