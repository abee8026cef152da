using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Which host elements the tool exports and picks (ElementSelectionFilter in the container).
/// </summary>
internal interface ExportFilterSource
{
    ElementFilter GetElementFilter();

    bool IsPlanOrThreeDView(Document doc);
}
