/// <summary>
/// Initializes against an application.
/// </summary>
internal interface IInitializer
{
    void Initialize(Autodesk.Revit.UI.UIApplication uiApplication);
}
