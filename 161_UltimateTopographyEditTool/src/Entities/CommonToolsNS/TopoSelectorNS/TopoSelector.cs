/*
 * Works out which topography element a command should act on from the current Revit selection.
 * GetElementId first looks for exactly one selected topography element that the filters factory
 * accepts and that has no define-slope element. Failing that, it looks for exactly one selected
 * dependent element and returns the element that hosts it. Null comes back when neither lookup
 * yields a single candidate or no host is found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSelectorNS
{
    class TopoSelector : ITopoSelector
    {
        private readonly IFiltersFactory _filtersFactory;

        public TopoSelector(IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
        }

        /// <summary>
        /// Callers must check for null, which stands for both an empty selection and an ambiguous
        /// one.
        /// </summary>
        public ElementId GetElementId(UIApplication uiapp)
        {
            var id = GetSelectedElementId(uiapp);
            if (id is null)
            {
                id = GetHostElementFromDependentElement(uiapp);
            }

            return id;
        }

        private ElementId GetHostElementFromDependentElement(UIApplication uiapp)
        {
            var elements = uiapp.ActiveUIDocument.Selection.GetElementIds().Select(uiapp.ActiveUIDocument.Document.GetElement).Where(_filtersFactory.IsTopoElementDependentElement).Where(x => _filtersFactory.HasDefineSlopeElement(x) == false).ToList();
            // Zero or several matches count as ambiguous and give null, the same rule
            // GetSelectedElementId applies.
            if (elements.Count != 1)
            {
                return null;
            }

            return GetHostElement(elements[0]);
        }

        private ElementId GetHostElement(Element element)
        {
            // Only topography surfaces and toposolids have a host lookup; any other type gives
            // null.
            switch (element)
            {
                case TopographySurface topo:
                    return GetHostTopographySurface(topo);
                case Toposolid toposolid:
                    return GetHostToposolid(toposolid);
                default:
                    return null;
            }
        }

        private ElementId GetHostToposolid(Toposolid toposolid)
        {
            // InvalidElementId marks a toposolid without a host and is turned into null, so
            // callers see a single "not found" value.
            if (!toposolid.HostTopoId.Equals(ElementId.InvalidElementId))
            {
                return toposolid.HostTopoId;
            }

            return null;
        }

        private ElementId GetHostTopographySurface(TopographySurface topo)
        {
            // A surface that is neither a subregion nor tied to a building pad has no host, so it
            // gives null.
            if (topo.IsSiteSubRegion)
            {
                return GetHostTopographySurfaceFromSiteSubregion(topo);
            }
            else if (topo.IsAssociatedWithBuildingPad)
            {
                return GetHostTopographysurfaceFromBuildingPadTopo(topo);
            }

            return null;
        }

        private ElementId GetHostTopographysurfaceFromBuildingPadTopo(TopographySurface topo)
        {
            var id = topo.AssociatedBuildingPadId;
            var bp = topo.Document.GetElement(id) as BuildingPad;
            // The pad id may not resolve to a BuildingPad, and then there is no host to report.
            if (bp is null)
            {
                return null;
            }

            return bp.HostId;
        }

        private ElementId GetHostTopographySurfaceFromSiteSubregion(TopographySurface topo)
        {
            return topo.AsSiteSubRegion().HostId;
        }

        private ElementId GetSelectedElementId(UIApplication uiapp)
        {
            var elements = uiapp.ActiveUIDocument.Selection.GetElementIds().Select(uiapp.ActiveUIDocument.Document.GetElement).Where(_filtersFactory.IsTopoElement).Where(x => _filtersFactory.HasDefineSlopeElement(x) == false).ToList();
            if (elements.Count != 1)
            {
                return null;
            }

            return elements[0].Id;
        }
    }
}
