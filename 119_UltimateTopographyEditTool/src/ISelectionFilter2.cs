namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Decides whether a reference may be selected.
/// </summary>
internal interface ISelectionFilter2
{
    bool AllowReference(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Reference reference);
}
