using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Needs the running UI application.
/// </summary>
internal interface IAppInitializer2
{
    void Initialize(UIApplication uiapp);
}
