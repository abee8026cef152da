/// <summary>
/// Called once the add-in has loaded.
/// </summary>
internal interface IPostLoad
{
    void OnLoaded(Autodesk.Revit.UI.UIApplication uiApplication);
}
