using Autodesk.Revit.UI;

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
