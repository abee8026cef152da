using Autodesk.Revit.DB;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// Keeps the chosen selection mode with the document.
/// </summary>
internal interface ModelUpdater
{
    void Update(Document document, SelectionTypeSettings selectionSettings);

    SelectionTypeSettings GetSelectionType(Document document);
}
