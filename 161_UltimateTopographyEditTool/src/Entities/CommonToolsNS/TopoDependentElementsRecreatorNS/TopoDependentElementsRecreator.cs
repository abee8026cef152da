/*
 * Rebuilds the site subregions and building pads hosted on an original topography surface so that
 * they sit on its cloned copy. Subregions are handled first, then building pads. Each new
 * element's id replaces the source id in the override settings manager before the parameter copier
 * runs. For building pads this also applies to the topography surface each pad owns. The override
 * settings and the parameters therefore follow every recreated element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoDependentElementsRecreatorNS
{
    internal class TopoDependentElementsRecreator : ITopoDependentElementsRecreator
    {
        private readonly IParametersCopier _parametersCopier;
        private readonly IOverrideSettingsManager _overrideSettingsManager;

        public TopoDependentElementsRecreator(
            IParametersCopier parametersCopier,
            IOverrideSettingsManager overrideSettingsManager)
        {
            _parametersCopier = parametersCopier;
            _overrideSettingsManager = overrideSettingsManager;
        }

        public void Recreate(TopographySurface clonedTopo, TopographySurface iniTopo)
        {
            RecreateSiteSubregions(clonedTopo, iniTopo);
            RecreateBuildingPads(clonedTopo, iniTopo);
        }

        private void RecreateSiteSubregions(TopographySurface clonedTopo, TopographySurface iniTopo)
        {
            var subRegions = GetSiteSubRegions(iniTopo);
            CreateSubRegions(clonedTopo, subRegions);
        }

        private IList<TopographySurface> GetSiteSubRegions(TopographySurface topo)
        {
            // Each hosted subregion id is resolved in the source topography's document and cast to
            // TopographySurface, so the list holds surfaces rather than SiteSubRegion objects.
            // CreateSubRegions recovers the subregion view with AsSiteSubRegion.
            return topo.GetHostedSubRegionIds()
                .Select(subRId => topo.Document.GetElement(subRId))
                .Cast<TopographySurface>()
                .ToList();
        }

        private void CreateSubRegions(TopographySurface clonedTopo, IList<TopographySurface> subRegions) 
        {
            foreach (var subRegion in subRegions)
            {
                var boundaries = subRegion.AsSiteSubRegion().GetBoundary();
                // The new subregion reuses the source boundary loops unchanged and is hosted on
                // the cloned topography by passing its id.
                var newSubRegion = SiteSubRegion.Create(
                    clonedTopo.Document,
                    boundaries,
                    clonedTopo.Id);

                _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(
                    subRegion.Id,
                    newSubRegion.TopographySurface.Id); // need this before(!) parameters copying because of the graphics settings setting occur to early during the loop

                // The copier receives the surface behind the new subregion, which is the same
                // element whose id was just substituted above.
                _parametersCopier.Copy(newSubRegion.TopographySurface, subRegion);
            }
        }

        private void RecreateBuildingPads(TopographySurface clonedTopo, TopographySurface iniTopo)
        {
            var buildingPads = GetBuildingPadsContours(iniTopo);
            CreateBuildingpads(clonedTopo, buildingPads);
        }

        private IList<BuildingPad> GetBuildingPadsContours(TopographySurface iniTopo)
        {
            // The topography does not list its building pads, so every BuildingPad in the document
            // is scanned and only those whose HostId equals the source topography's id are kept.
            return new FilteredElementCollector(iniTopo.Document)
                .OfClass(typeof(BuildingPad))
                .Cast<BuildingPad>()
                .Where(x => x.HostId.Equals(iniTopo.Id))
                .ToList();
        }

        private void CreateBuildingpads(TopographySurface clonedTopo, IList<BuildingPad> buildingPads)
        {
            foreach (var buildingPad in buildingPads)
            {
                // The pad is rebuilt from the source pad's type, level and boundary only; no host
                // id is passed to the create call.
                var newBuildingPad = BuildingPad.Create(
                    clonedTopo.Document,
                    buildingPad.GetTypeId(),
                    buildingPad.LevelId,
                    buildingPad.GetBoundary());

                _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(
                    buildingPad.Id,
                    newBuildingPad.Id);

                // A building pad also has its own associated topography surface, so that id is
                // substituted separately and its override settings move to the new pad's surface.
                _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(
                    buildingPad.AssociatedTopographySurfaceId,
                    newBuildingPad.AssociatedTopographySurfaceId);

                _parametersCopier.Copy(newBuildingPad, buildingPad);
                // Parameters are copied twice: once to the pad itself, and once to its associated
                // surface. Both surfaces are looked up by id in the cloned topography's document.
                _parametersCopier.Copy(
                    clonedTopo.Document.GetElement(newBuildingPad.AssociatedTopographySurfaceId),
                    clonedTopo.Document.GetElement(buildingPad.AssociatedTopographySurfaceId));
            }
        }
    }
}
