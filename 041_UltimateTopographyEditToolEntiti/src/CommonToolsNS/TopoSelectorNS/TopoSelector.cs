/*
 * Finds the one topography element to work on from the current Revit selection. It first looks for
 * exactly one selected element that passes the topo filter and is not excluded by
 * `HasDefineSlopeElement`. If there is none, it looks for exactly one selected element that passes
 * the dependent-element filter and maps it to its host. A subregion or building-pad
 * `TopographySurface` maps to its host surface, and a `Toposolid` maps to its `HostTopoId`. Null
 * means no unique candidate or no resolvable host.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSelectorNS
{
    internal class TopoSelector : ITopoSelector
    {
        private readonly IFiltersFactory _filtersFactory;

        public TopoSelector(IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
        }

        public ElementId GetElementId(UIApplication uiapp)
        {
            // A direct topo selection wins, and the dependent-element fallback only runs when that
            // lookup returns null.
            var selectedId = GetSelectedElementId(uiapp);
            if (selectedId is null)
                selectedId = GetHostElementFromDependentElement(uiapp);
            return selectedId;
        }

        private ElementId GetHostElementFromDependentElement(UIApplication uiapp)
        {
            var elements = uiapp.ActiveUIDocument.Selection.GetElementIds().Select(uiapp.ActiveUIDocument.Document.GetElement)
                .Where(_filtersFactory.IsTopoElementDependentElement)
                .Where(x => _filtersFactory.HasDefineSlopeElement(x) == false)
                .ToList();
            // If none or several dependent elements are selected, the selection is ambiguous and
            // nothing is resolved.
            if (elements.Count != 1)
                return null;

            return GetHostElement(elements[0]);
        }

        private ElementId GetHostElement(Element element)
        {
            // Any element type other than these two falls through to null.
            switch (element)
            {
                case TopographySurface topo:
                    return GetHostTopographySurface(topo);
                case Toposolid toposolid:
                    return GetHostToposolid(toposolid);
            }

            return null;
        }

        private ElementId GetHostToposolid(Toposolid toposolid)
        {
            // `InvalidElementId` is turned into null, so callers get a single "not found" value.
            if (toposolid.HostTopoId.Equals(ElementId.InvalidElementId) == false)
                return toposolid.HostTopoId;
            return null;
        }

        private ElementId GetHostTopographySurface(TopographySurface topo)
        {
            // Subregion is checked before building pad, so a surface that reports both resolves
            // through its subregion host.
            if (topo.IsSiteSubRegion)
                return GetHostTopographySurfaсeFromSiteSubregion(topo);
            if (topo.IsAssociatedWithBuildingPad)
                return GetHostTopographysurfaceFromBuildingPadTopo(topo);
            return null;
        }

        private ElementId GetHostTopographysurfaceFromBuildingPadTopo(TopographySurface topo)
        {
            var padId = topo.AssociatedBuildingPadId;
            // The `as` cast gives null when the id does not resolve to a `BuildingPad`, and that
            // case returns null.
            var pad = topo.Document.GetElement(padId) as BuildingPad;
            if (pad is null)
                return null;
            return pad.HostId;
        }

        private ElementId GetHostTopographySurfaсeFromSiteSubregion(TopographySurface topo)
        {
            return topo.AsSiteSubRegion().HostId;
        }

        private ElementId GetSelectedElementId(UIApplication uiapp)
        {
            var elements = uiapp.ActiveUIDocument.Selection.GetElementIds().Select(uiapp.ActiveUIDocument.Document.GetElement)
                .Where(_filtersFactory.IsTopoElement)
                .Where(x => _filtersFactory.HasDefineSlopeElement(x) == false)
                .ToList();
            // Zero or several matching topo elements return null, which sends `GetElementId` to
            // the fallback path.
            if (elements.Count != 1)
                return null;
            return elements[0].Id;
        }

    }
}
