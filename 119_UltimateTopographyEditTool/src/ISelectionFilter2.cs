/// <summary>
/// Decides whether a reference may be selected.
/// </summary>
internal interface ISelectionFilter2
{
    bool AllowReference(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Reference reference);
}
