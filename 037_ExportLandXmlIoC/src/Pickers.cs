using Autodesk.Revit.UI;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// Opens the selection window on the active document, with its view model as the selection state.
/// </summary>
internal interface Pickers
{
    void Run(UIApplication uiapp);
}
