/*
 * Limits interactive picking to elements that pass the filter supplied by the registered toposolid
 * mark storage. That filter is fetched once, at construction. Any reference on an allowed element
 * is accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory
{
    internal class MarkedToposolidSelectionFilter : ISelectionFilter
    {
        private readonly ElementFilter _filter;

        public MarkedToposolidSelectionFilter()
        {
            _filter = IoCContainer.ResolveMain<IToposolidMarkStorage>().GetFilter();
        }

        public bool AllowElement(Element elem)
        {
            return _filter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
