/*
 * Rebuilds, on a cloned topography surface, the site subregions and building pads that belong to
 * an original surface. Recreate handles subregions first and building pads second. For each
 * original element, a new one is created from the original's boundary, the override settings
 * manager is told to swap the old id for the new one, and the parameters are copied from old to
 * new. A building pad also owns an associated topography surface, which gets its own id swap and
 * parameter copy. Both injected collaborators are shared by every call.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonTools.OverrideSettingsManager;
using UltimateTopographyEditTool.Entities.CommonTools.ParametersCopier;

namespace UltimateTopographyEditTool.Entities.CommonTools.TopoDependentElementsRecreator;

internal class TopoDependentElementsRecreator : ITopoDependentElementsRecreator
{
    /// <summary>
    /// Copies parameter values onto a recreated element; every call here passes the new element
    /// first and the original second.
    /// </summary>
    private readonly IParametersCopier _parametersCopier;
    /// <summary>
    /// Receives old-to-new id pairs so that override settings stored for original elements are
    /// carried over to the recreated ones.
    /// </summary>
    private readonly IOverrideSettingsManager _overrideSettingsManager;
		    
		    
    //---------------------------------------------------------------
    public TopoDependentElementsRecreator(IParametersCopier parametersCopier,
        IOverrideSettingsManager overrideSettingsManager)
    {
        _parametersCopier = parametersCopier;
        _overrideSettingsManager = overrideSettingsManager;
    }
    
		    
    //---------------------------------------------------------------
    public void Recreate(TopographySurface clonedTopo, TopographySurface iniTopo)
    {
        // Subregions are recreated before building pads, and both read their sources from iniTopo.
        RecreateSiteSubregions(clonedTopo, iniTopo);
        RecreateBuildingPads(clonedTopo, iniTopo);
    }
		    
		    
    //---------------------------------------------------------------
    private void RecreateSiteSubregions(TopographySurface clonedTopo, TopographySurface iniTopo)
    { 
        var iniSubRegions = GetSiteSubRegions(iniTopo);
        CreateSubRegions(clonedTopo, iniSubRegions);
    }
    private IList<TopographySurface> GetSiteSubRegions(TopographySurface topo)
    {
        // Each hosted subregion id is resolved in the surface's own document and cast to
        // TopographySurface, because a subregion is stored as a surface element. A surface with no
        // subregions yields an empty list, so nothing is created.
        return topo.GetHostedSubRegionIds()
            .Select(topo.Document.GetElement).Cast<TopographySurface>()
            .ToList();
    }
    private void CreateSubRegions(TopographySurface clonedTopo, IList<TopographySurface> subRegions)
    {
        foreach (var subRegion in subRegions)
        {
            // The new subregion reuses the original's boundary curves and is hosted on the clone,
            // inside the clone's document.
            var curves = subRegion.AsSiteSubRegion().GetBoundary();
            var newSubRegion = SiteSubRegion.Create(clonedTopo.Document, curves, clonedTopo.Id);
            // The mapping targets the new subregion's TopographySurface id rather than the
            // SiteSubRegion wrapper, so both sides of the pair are surface ids.
            _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(subRegion.Id,
                newSubRegion.TopographySurface.Id);
            _parametersCopier.Copy(newSubRegion.TopographySurface, subRegion);
        }
    }
    
		    
    //---------------------------------------------------------------
    private void RecreateBuildingPads(TopographySurface clonedTopo, TopographySurface iniTopo)
    { 
        var buildingPads = GetBuildingPadsContours(iniTopo);
        CreateBuildingpads(clonedTopo, buildingPads);
    }
    private IList<BuildingPad> GetBuildingPadsContours(TopographySurface iniTopo)
    {
        // The surface does not list its building pads, so every BuildingPad in the document is
        // collected and kept only when its HostId equals the original surface id.
        return new FilteredElementCollector(iniTopo.Document).OfClass(typeof(BuildingPad))
            .Cast<BuildingPad>()
            .Where(x => x.HostId.Equals(iniTopo.Id))
            .ToList();
    }
    private void CreateBuildingpads(TopographySurface clonedTopo, IList<BuildingPad> buildingPads)
    {
        foreach (var buildingPad in buildingPads)
        {
            // The new pad takes the original pad's type, level and boundary curves; no host
            // surface id is passed to Create.
            var newBuildingPad = BuildingPad.Create(clonedTopo.Document, buildingPad.GetTypeId(), buildingPad.LevelId, 
                buildingPad.GetBoundary());
            _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(buildingPad.Id, newBuildingPad.Id);
            // A pad's associated topography surface is a separate element, so its id is mapped in
            // addition to the pad's own id.
            _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(
                buildingPad.AssociatedTopographySurfaceId, newBuildingPad.AssociatedTopographySurfaceId);
            _parametersCopier.Copy(newBuildingPad, buildingPad);
            // The associated surfaces are looked up after the pad exists, and their parameters are
            // copied as a second step, separate from the pad's.
            var clonedBuildingPadTopo =
                clonedTopo.Document.GetElement(newBuildingPad.AssociatedTopographySurfaceId);
            var iniBuildingPadTopo = clonedTopo.Document.GetElement(buildingPad.AssociatedTopographySurfaceId);
            _parametersCopier.Copy(clonedBuildingPadTopo, iniBuildingPadTopo); 
        }
    }
}
