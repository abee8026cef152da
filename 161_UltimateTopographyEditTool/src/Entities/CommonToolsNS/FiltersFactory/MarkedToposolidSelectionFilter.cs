using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
/// <summary>
/// Lets the user pick only elements that pass the toposolid mark filter; any reference on an
/// allowed element is accepted.
/// </summary>
internal class MarkedToposolidSelectionFilter
    : ISelectionFilter {
    /// <summary>
    /// The ribbon tab and group of the tool, which name the toposolid transactions of the finish.
    /// </summary>
    public const string ZennerenTab = "Environment";

    public const string ZennerenGroupName = "Topography";

    private readonly ElementFilter _filter;

    public MarkedToposolidSelectionFilter() {
        // The filter is fetched once, so marks set after construction are seen only if the
        // returned filter reads them at test time.
        _filter = IoCContainer.ResolveMain<ToposolidMarkStorageNS.IToposolidMarkStorage>().GetFilter();
    }

    public bool AllowElement(Autodesk.Revit.DB.Element elem)
        => _filter.PassesFilter(elem);

    public bool AllowReference(Reference reference, XYZ position)
        => true;

    /// <summary>
    /// Whether the point is one of the line's two ends.
    /// </summary>
    public static bool IsLineEndPoint(XYZ point, Line line)
        => line.GetEndPoint(0).IsAlmostEqualTo(point) || line.GetEndPoint(1).IsAlmostEqualTo(point);
}
