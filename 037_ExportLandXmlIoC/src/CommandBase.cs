using Autodesk.Revit.UI;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// One export run on the host application: the selection controller.
/// </summary>
internal interface CommandBase
{
    void Execute(UIApplication uiApp);
}
