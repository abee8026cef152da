/*
 * Selection filter that lets the user pick only elements marked in the topo point mark storage or
 * the crease mark storage; every reference is allowed. Both storages are resolved from the IoC
 * container when the filter is constructed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using ISelectionFilter = Autodesk.Revit.UI.Selection.ISelectionFilter;
using TopoMarkStorage= UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS.IMarkStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory
{
    internal class HighlightedTopoElementSelectionFilter : ISelectionFilter
    {
        private readonly TopoMarkStorage _pointsMarkStorage;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private int _counter;
        
        public HighlightedTopoElementSelectionFilter()
        {
            _pointsMarkStorage = IoCContainer.ResolveMain<TopoMarkStorage>();
            _envCreaseMarkStorage = IoCContainer.ResolveMain<IEnvCreaseMarkStorage>();
        }
        public bool AllowElement(Element elem)
        {
            _counter++;
            // The point mark storage is checked first; only elements it does not mark fall through
            // to the crease mark storage, whose answer is returned.
            if (!_pointsMarkStorage.IsMarked(elem)) return _envCreaseMarkStorage.IsMarked(elem);
            return true;
        }
        
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
        
    }
}
