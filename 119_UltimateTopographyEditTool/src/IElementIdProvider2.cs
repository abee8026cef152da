/// <summary>
/// Gets an element id from the application.
/// </summary>
internal interface IElementIdProvider2
{
    Autodesk.Revit.DB.ElementId GetElementId(Autodesk.Revit.UI.UIApplication uiApplication);
}
