using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// OnControlledStartup and OnControlledShutdown take the UIControlledApplication, which is what
/// Revit passes to external applications at startup and shutdown.
/// </summary>
internal interface IApplicationLifecycle
{
    void OnStartup(UIApplication uiapp);

    void OnModeChanged(SketchEditMode mode);

    void OnControlledStartup(UIControlledApplication application);

    void OnControlledShutdown(UIControlledApplication application);
}
