using Autodesk.Revit.UI;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The export's start: with the host application it prepares the services, opens the selection window and runs the
/// controller; without one (the application's start) it only resets the key hook.
/// </summary>
internal interface IStartupHandler
{
    void OnStartup(UIApplication uiapp);

    void OnShutdown();
}
