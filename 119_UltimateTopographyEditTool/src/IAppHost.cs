using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Configure takes start, stop and refresh callbacks plus getters and a setter for an int and its
/// minimum and maximum bounds.
/// </summary>
internal interface IAppHost
{
    void Attach(Autodesk.Revit.UI.UIApplication uiApplication);
    void Detach(Autodesk.Revit.UI.UIApplication uiApplication);
    void Configure(System.Action onStart, System.Action onStop, System.Action onRefresh, System.Func<int> getValue, System.Action<int> setValue, System.Func<int> getMinimum, System.Func<int> getMaximum);
    /// <summary>
    /// This overload takes no application, unlike the Detach above.
    /// </summary>
    void Detach();
    void Startup();
    void Suspend();
    void Resume();
}
