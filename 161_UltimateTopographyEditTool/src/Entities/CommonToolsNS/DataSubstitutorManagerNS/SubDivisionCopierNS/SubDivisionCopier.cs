/*
 * Copies the subregions, building pads and toposolid subdivisions of one Revit site element onto
 * another. Copy first wraps each region of the source in an EnvSubRegion that holds its boundary
 * curve loops, the source element and a region kind, and drops wrappers without loops. Each
 * remaining region is recreated on the destination when its kind fits the destination type, and
 * the substitute manager then receives the source element and the new element with full copy
 * settings. Toposolids are handled only when the version is 2024 or higher; with a null or lower
 * version, only topography surfaces are read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Tools;
using Toposolid = Autodesk.Revit.DB.Toposolid;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubDivisionCopierNS;

internal class SubDivisionCopier : ISubDivisionCopier
{
    /// <summary>
    /// Receives each source and newly created element pair once the element exists on the
    /// destination.
    /// </summary>
    private readonly ISubstituteManager _substituteManager;

    public SubDivisionCopier(ISubstituteManager substituteManager)
    {
        _substituteManager = substituteManager;
    }

    /// <summary>
    /// Holds one source region: its boundary loops, the element it came from, and whether it is
    /// recreated as a subregion or as a building pad.
    /// </summary>
    private class EnvSubRegion
    {
        public IList<CurveLoop> CurveLoops { get; private set; }
        public Element Element { get; private set; }
        public EnvSubRegionType Type { get; private set; }

        public bool IsValid() => CurveLoops.Any();

        public EnvSubRegion(Element element, int? version)
        {
            Element = element;

            // The version test comes first, so a Toposolid is read from its sketch only for
            // version 2024 or higher.
            if (IsVersion2024OrHigher(version) && IsToposolid(element))
            {
                CreateForToposolid(element);
                return;
            }

            // Topography subregions come back as TopographySurface elements, and AsSiteSubRegion
            // gives access to their boundary.
            if (element is TopographySurface topo)
            {
                CreateFromTopo(topo);
                return;
            }

            if (element is not BuildingPad) return;

            var buildingPad = element as BuildingPad;
            CreateFromBuildingPad(buildingPad);
        }

        private void CreateFromBuildingPad(BuildingPad buildingPad)
        {
            CurveLoops = buildingPad.GetBoundary();
            Type = EnvSubRegionType.BuildingPad;
        }

        private void CreateFromTopo(TopographySurface topo)
        {
            CurveLoops = topo.AsSiteSubRegion().GetBoundary();
            Type = EnvSubRegionType.Subregion;
        }

        /// <summary>
        /// Toposolid subdivisions are tagged as Subregion, so on a topography surface they become
        /// site subregions.
        /// </summary>
        private void CreateForToposolid(Element element)
        {
            var toposolid = element as Toposolid;
            if (toposolid is null) return;

            var sketch = toposolid.Document.GetElement(toposolid.SketchId) as Sketch;
            if (sketch is null) return;

            // The sketch profile can hold several CurveArrays; all their curves are flattened, and
            // each group that OrderCurves2 returns becomes one CurveLoop.
            var curveArrays = sketch.Profile.Cast<CurveArray>();
            var curves = curveArrays.SelectMany(s => s.Cast<Curve>()).ToList();

            var orderedCurves = curves.OrderCurves2();

            CurveLoops = orderedCurves.Select(CurveLoop.Create).ToList();
            Type = EnvSubRegionType.Subregion;
        }

        private bool IsToposolid(Element element)
        {
            return element is Toposolid;
        }

        private bool IsVersion2024OrHigher(int? version)
        {
            return version is not null && version >= 2024;
        }

        /// <summary>
        /// Subregions fit a TopographySurface, or a Toposolid from version 2024; building pads fit
        /// only a TopographySurface; any other kind fits nothing.
        /// </summary>
        public bool IsSuitableForElement(Element element, int? version)
        {
            switch (Type)
            {
                case EnvSubRegionType.Subregion:
                    return IsSuitableForSubRegion(element, version);
                case EnvSubRegionType.BuildingPad:
                    return IsSuitableFroBuildingPad(element);
            }

            return false;
        }

        private bool IsSuitableFroBuildingPad(Element element)
        {
            return element is TopographySurface;
        }

        private bool IsSuitableForSubRegion(Element element, int? version)
        {
            if (element is TopographySurface) return true;
            if (!IsVersion2024OrHigher(version)) return false;

            return IsToposolid(element);
        }
    }


    public void Copy(Element sourceElement, Element destinationElement, int? version)
    {
        // Copying an element onto itself would add a second copy of every region to the same host,
        // so it stops here.
        if (sourceElement.Id.Equals(destinationElement.Id)) return;

        var envRegions = GetEnvRegion(sourceElement, version);
        if (!envRegions.Any()) return;

        InsertEnvRegions(destinationElement, envRegions, version);
    }

    private void InsertEnvRegions(Element destinationElement, IList<EnvSubRegion> envRegions, int? version)
    {
        foreach (var envRegion in envRegions)
        {
            if (!envRegion.IsSuitableForElement(destinationElement, version)) continue;

            // The Toposolid branch is tested before the TopographySurface branch, and each region
            // goes to exactly one of them.
            if (IsVersion2024OrHigher(version) && IsToposolid(destinationElement))
            {
                InsertIntoToposolid(destinationElement, envRegion);
                continue;
            }

            if (destinationElement is not TopographySurface destinationToposurface) continue;
            InsertIntoTopographySurface(destinationToposurface, envRegion);
        }
    }

    private void InsertIntoTopographySurface(TopographySurface topographySurface, EnvSubRegion envSubRegion)
    {
        switch (envSubRegion.Type)
        {
            case EnvSubRegionType.Subregion:
                InsertSubRegionIntoTopography(topographySurface, envSubRegion);
                return;
            case EnvSubRegionType.BuildingPad:
                InsertBuildingPadIntoTopography(topographySurface, envSubRegion);
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Creates a new pad in the destination's document with the source pad's type, level and
    /// boundary. The source pad's data goes to the new pad, and the topography surface tied to the
    /// source pad passes its data to the one tied to the new pad. Any failure is swallowed, so one
    /// bad region does not stop the rest.
    /// </summary>
    private void InsertBuildingPadIntoTopography(TopographySurface destinationToposurface, EnvSubRegion envSubRegion)
    {
        try
        {
            var document = destinationToposurface.Document;

            var sourceBuildingPad = envSubRegion.Element as BuildingPad;
            var sourceTopo = document.GetElement(sourceBuildingPad.AssociatedTopographySurfaceId);

            var newBuildingPad = BuildingPad.Create(destinationToposurface.Document,
                sourceBuildingPad.GetTypeId(), sourceBuildingPad.LevelId, sourceBuildingPad.GetBoundary());
            _substituteManager.SubstituteDataDirectly(sourceBuildingPad, newBuildingPad, CopySettings.GetFullCopySettings());

            var newTopo = document.GetElement(newBuildingPad.AssociatedTopographySurfaceId);
            _substituteManager.SubstituteDataDirectly(sourceTopo, newTopo, CopySettings.GetFullCopySettings());
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Builds a site subregion on the destination surface from the source boundary, then passes the
    /// source element's data to the subregion's surface; failures are swallowed.
    /// </summary>
    private void InsertSubRegionIntoTopography(TopographySurface destinationToposurface, EnvSubRegion envSubRegion)
    {
        try
        {
            var siteSubRegion = SiteSubRegion.Create(destinationToposurface.Document,
                envSubRegion.CurveLoops, destinationToposurface.Id);
            _substituteManager.SubstituteDataDirectly(envSubRegion.Element, siteSubRegion.TopographySurface,
                CopySettings.GetFullCopySettings());
        }
        catch
        {
            // ignored
        }
    }

    private void InsertIntoToposolid(Element destinationElement, EnvSubRegion envRegion)
    {
        var toposolid = destinationElement as Toposolid;

        // Building pads have no counterpart on a Toposolid, so only subregion-kind regions are
        // carried over.
        if (!envRegion.Type.Equals(EnvSubRegionType.Subregion)) return;

        try
        {
            var subDivideToposolid = toposolid.CreateSubDivision(toposolid.Document, envRegion.CurveLoops);
            _substituteManager.SubstituteDataDirectly(envRegion.Element, subDivideToposolid,
                CopySettings.GetFullCopySettings());
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Returns an empty list for any source that is neither a qualifying Toposolid nor a
    /// TopographySurface, which makes Copy do nothing.
    /// </summary>
    private IList<EnvSubRegion> GetEnvRegion(Element sourceElement, int? version)
    {
        if (IsVersion2024OrHigher(version) && IsToposolid(sourceElement))
            return GetEnvSubregionFromToposolid(sourceElement, version);

        if (sourceElement is TopographySurface topo)
            return GetEnvSubregionsFromTopographySurface(topo, version);

        return new List<EnvSubRegion>();
    }

    /// <summary>
    /// Combines the subregions hosted by the surface with the building pads hosted on it, in that
    /// order, and keeps only wrappers that found boundary loops.
    /// </summary>
    private IList<EnvSubRegion> GetEnvSubregionsFromTopographySurface(TopographySurface sourceToposurface, int? version)
    {
        var document = sourceToposurface.Document;
        var envRegionsSubregions = sourceToposurface.
            GetHostedSubRegionIds().
            Select(document.GetElement).
            ToList();

        var buildingPads = GetBuildingPads(sourceToposurface);

        var result = envRegionsSubregions.
            Concat(buildingPads).
            Select(s => new EnvSubRegion(s, version)).
            Where(x => x.IsValid()).
            ToList();

        return result;
    }

    /// <summary>
    /// Each subdivision is itself a Toposolid, so the wrapper reads it through the sketch path when
    /// the version allows.
    /// </summary>
    private IList<EnvSubRegion> GetEnvSubregionFromToposolid(Element sourceElement, int? version)
    {
        if (sourceElement is not Toposolid toposolid) return new List<EnvSubRegion>();

        var document = toposolid.Document;

        var envRegionsSubregions = toposolid.
            GetSubDivisionIds().
            Select(document.GetElement).
            Select(s => new EnvSubRegion(s, version)).
            Where(x => x.IsValid()).
            ToList();

        return envRegionsSubregions;
    }

    private bool IsToposolid(Element sourceElement)
    {
        return sourceElement is Toposolid;
    }

    /// <summary>
    /// Same threshold as the wrapper's own check: 2024 or 2025 gives true, while 2023 or null gives
    /// false.
    /// </summary>
    private bool IsVersion2024OrHigher(int? version)
    {
        return version is not null && version >= 2024;
    }

    /// <summary>
    /// Scans every BuildingPad in the document and keeps those whose HostId equals this surface's
    /// id.
    /// </summary>
    private IList<BuildingPad> GetBuildingPads(TopographySurface sourceToposurface)
    {
        var buildingPads = new FilteredElementCollector(sourceToposurface.Document).
            OfClass(typeof(BuildingPad)).
            Cast<BuildingPad>().
            Where(x => x.HostId.Equals(sourceToposurface.Id)).
            ToList();

        return buildingPads;
    }
}
