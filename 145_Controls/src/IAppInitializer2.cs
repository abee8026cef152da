using Autodesk.Revit.UI;

/// <summary>
/// Needs the running UI application.
/// </summary>
internal interface IAppInitializer2
{
    void Initialize(UIApplication uiapp);
}
