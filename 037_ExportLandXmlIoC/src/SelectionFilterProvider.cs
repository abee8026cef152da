using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// What may be picked: the element filter, the pick filter that reaches into links and the one that does not.
/// </summary>
internal interface SelectionFilterProvider
{
    ElementFilter CreateElementFilter();

    ISelectionFilter CreateSelectionFilter();

    ISelectionFilter CreateAlternateSelectionFilter();
}
