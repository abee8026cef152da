using Autodesk.Revit.UI;

/// <summary>
/// Needs the running UI application.
/// </summary>
internal interface IFeatureInitializer
{
    void Initialize(UIApplication uiapp);
}
