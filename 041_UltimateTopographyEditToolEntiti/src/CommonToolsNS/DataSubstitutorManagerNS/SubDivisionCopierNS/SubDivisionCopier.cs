/*
 * Copies site subregions and building pads between topography surfaces, and, for version 2024 or
 * higher, subdivisions from and onto Toposolid elements. Copy wraps each region found on the
 * source in an EnvSubRegion that records its boundary curve loops and its kind, and keeps only
 * those whose IsValid reports loops. It then rebuilds each region that suits the destination and
 * passes the source element and the new element to the substitute manager with full copy settings.
 * A null version, or one below 2024, treats Toposolid as unsupported on both sides, and a failure
 * while creating one region is swallowed so the rest still run.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubDivisionCopierNS;

internal class SubDivisionCopier : ISubDivisionCopier
{
  /// <summary>
  /// Used by every insert path to move data from the source region element onto the element just
  /// created on the destination.
  /// </summary>
  private readonly ISubstituteManager _substituteManager;

  public SubDivisionCopier(ISubstituteManager substituteManager)
  {
    _substituteManager = substituteManager;
  }

  public void Copy(Element sourceElement, Element destinationElement, int? version)
  {
    // When the Ids match, source and destination are the same element, so returning here keeps its
    // own regions from being recreated on it.
    if (sourceElement.Id.Equals(destinationElement.Id))
      return;
    var regions = GetEnvRegion(sourceElement, version);
    if (!regions.Any())
      return;
    InsertEnvRegions(destinationElement, regions, version);
  }

  private void InsertEnvRegions(Element destinationElement, IList<EnvSubRegion> envRegions,
    int? version)
  {
    foreach (var envRegion in envRegions)
    {
      if (!envRegion.IsSuitableForElement(destinationElement, version))
        continue;
     
      // The Toposolid branch runs first. With version 2023, a Toposolid destination falls through,
      // fails the TopographySurface test below and is skipped.
      if (IsVersion2024OrHigher(version) && IsToposolid(destinationElement))
      {
        InsertIntoToposolid(destinationElement, envRegion);
        continue;
      }

      if (destinationElement is not TopographySurface destinationTopography)
        continue;
      InsertIntoTopographySurface(destinationTopography, envRegion);
    }
  }

  private void InsertIntoTopographySurface(TopographySurface topographySurface,
    EnvSubRegion envSubRegion)
  {
    switch (envSubRegion.Type)
    {
      case EnvSubRegionType.Topography:
        InsertSubRegionIntoTopography(topographySurface, envSubRegion);
        return;
      case EnvSubRegionType.BuildingPad:
        InsertBuildingPadIntoTopography(topographySurface, envSubRegion);
        return;
      default:
        // Any other kind has already been rejected by IsSuitableForElement in InsertEnvRegions.
        throw new ArgumentOutOfRangeException();
    }
  }

  private void InsertBuildingPadIntoTopography(TopographySurface destinationToposurface,
    EnvSubRegion envSubRegion)
  {
    try
    {
      // The new pad reuses the source pad's type, level and boundary loops. Hosting follows from
      // the boundary, since no surface id is passed.
      var sourceBuildingPad = envSubRegion.Element as BuildingPad;
      var document = destinationToposurface.Document;
      var destinationBuildingPad = BuildingPad.Create(destinationToposurface.Document,
        sourceBuildingPad.GetTypeId(), sourceBuildingPad.LevelId, sourceBuildingPad.GetBoundary());

      // A building pad has its own associated topography surface, so data is copied twice: once
      // pad to pad, then from the source pad's surface to the new pad's surface.
      var sourceToposurface = document.GetElement(sourceBuildingPad.AssociatedTopographySurfaceId);
      _substituteManager.SubstituteDataDirectly(sourceBuildingPad, destinationBuildingPad,
        CopySettings.GetFullCopySettings());
      _substituteManager.SubstituteDataDirectly(sourceToposurface,
        document.GetElement(destinationBuildingPad.AssociatedTopographySurfaceId),
        CopySettings.GetFullCopySettings());
    }
    catch { }
  }

  private void InsertSubRegionIntoTopography(TopographySurface destinationToposurface,
    EnvSubRegion envSubRegion)
  {
    try
    {
      // The subregion is hosted on the destination surface and reuses the source loops. Data then
      // goes onto the subregion's own TopographySurface, not onto the host.
      var siteSubRegion = SiteSubRegion.Create(destinationToposurface.Document,
        envSubRegion.CurveLoops,
        destinationToposurface.Id);
      _substituteManager.SubstituteDataDirectly(envSubRegion.Element, siteSubRegion.TopographySurface,
        CopySettings.GetFullCopySettings());
    }
    catch { }
  }

  private void InsertIntoToposolid(Element destinationElement, EnvSubRegion envRegion)
  {
    var toposolid = destinationElement as Toposolid;
    // A Toposolid gets only Topography-kind regions, so building pads are never turned into
    // subdivisions.
    if (!envRegion.Type.Equals(EnvSubRegionType.Topography))
      return;
    try
    {
      var toposolidSubDivision =
        toposolid.CreateSubDivision(toposolid.Document, envRegion.CurveLoops);
      _substituteManager.SubstituteDataDirectly(envRegion.Element, toposolidSubDivision,
        CopySettings.GetFullCopySettings());
    }
    catch
    {
    }
  }

  private IList<EnvSubRegion> GetEnvRegion(Element sourceElement, int? version)
  {
    if (IsVersion2024OrHigher(version))
    {
      // Before 2024 a Toposolid fails the TopographySurface test below, which yields an empty list
      // and makes Copy return early.
      if (IsToposolid(sourceElement))
        return GetEnvSubregionFromToposolid(sourceElement, version);
    }

    if (sourceElement is TopographySurface sourceToposurface)
      return GetEnvSubregionsFromTopographySurface(sourceToposurface, version);

    //not valid element
    return new List<EnvSubRegion>();
  }

  private IList<EnvSubRegion> GetEnvSubregionsFromTopographySurface(
    TopographySurface sourceToposurface, int? version)
  {
    var document = sourceToposurface.Document;
    // Hosted subregion ids resolve to TopographySurface elements, which EnvSubRegion reads through
    // AsSiteSubRegion.
    var subregions = sourceToposurface.GetHostedSubRegionIds()
      .Select(document.GetElement)
      .ToList();

    // Building pads are not among the hosted subregion ids, so the whole document is scanned for
    // pads whose HostId is this surface.
    var buildingPads = GetBuildingPads(sourceToposurface);
    return subregions
      .Concat(buildingPads)
      .Select(s => new EnvSubRegion(s, version))
      .Where(x => x.IsValid())
      .ToList();
  }

  private IList<EnvSubRegion> GetEnvSubregionFromToposolid(Element sourceElement, int? version)
  {
    if (sourceElement is not Toposolid toposolid)
      return new List<EnvSubRegion>();

    var document = toposolid.Document;
    return toposolid.GetSubDivisionIds()
      .Select(document.GetElement)
      .Select(s => new EnvSubRegion(s, version))
      .Where(x => x.IsValid())
      .ToList();
  }

  private bool IsToposolid(Element sourceElement)
  {
    return sourceElement is Toposolid;
  }

  private bool IsVersion2024OrHigher(int? version)
  {
    // With a null version the lifted comparison gives false, so null counts as below 2024.
    return version >= 2024;
  }

  private IList<BuildingPad> GetBuildingPads(TopographySurface sourceToposurface)
  {
    return new FilteredElementCollector(sourceToposurface.Document)
      .OfClass(typeof(BuildingPad))
      .Cast<BuildingPad>()
      .Where(x => x.HostId.Equals(sourceToposurface.Id))
      .ToList();
  }

  /// <summary>
  /// Holds a region's boundary loops and kind, so that sources of different types can be rebuilt
  /// through one path.
  /// </summary>
  private class EnvSubRegion
  {
    public IList<CurveLoop> CurveLoops { get; private set; }
    public Element Element { get; private set; }
    public EnvSubRegionType Type { get; private set; }

    public bool IsValid()
    {
      return CurveLoops.Any();
    }

    /// <summary>
    /// Checks Toposolid (2024+), then TopographySurface, then BuildingPad. Any other element leaves
    /// CurveLoops and Type at their defaults.
    /// </summary>
    public EnvSubRegion(Element element, int? version)
    {
      Element = element;

      if (IsVersion2024OrHigher(version))
        if (IsToposolid(element))
        {
          CreateForToposolid(element);
          return;
        }

      var topo = element as TopographySurface;
      BuildingPad buildingPad;
      if (topo is null)
      {
        buildingPad = element as BuildingPad;
        if (buildingPad is null)
          return;
      }
      else
      {
        CreateFromTopo(topo);
        return;
      }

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
      Type = EnvSubRegionType.Topography;
    }

    private void CreateForToposolid(Element element)
    {
      var toposolid = element as Toposolid;
      if (toposolid is null)
        return;

      if (toposolid.Document.GetElement(toposolid.SketchId) is not Sketch sketch)
        return;

      // All profile curve arrays are flattened into one list, and OrderCurves2 then regroups the
      // curves. Each group becomes one CurveLoop, so the sketch's loop structure is rebuilt from
      // the ordered groups.
      var curves = sketch.Profile.Cast<CurveArray>().SelectMany(s => s.Cast<Curve>()).ToList();
      var orderedCurves = GeomUtils.OrderCurves2(curves);

      CurveLoops = orderedCurves.Select(CurveLoop.Create).ToList();
      Type = EnvSubRegionType.Topography;
    }

    private bool IsToposolid(Element element)
    {
      return element is Toposolid;
    }

    private bool IsVersion2024OrHigher(int? version)
    {
      return version >= 2024;
    }

    public bool IsSuitableForElement(Element element, int? version)
    {
      // Only the Topography and BuildingPad kinds can match. An unset Type, or any other value, is
      // never suitable.
      switch (Type)
      {
        case EnvSubRegionType.Topography:
          return IsSuitableForSubRegion(element, version);
        case EnvSubRegionType.BuildingPad:
          return IsSuitableFroBuildingPad(element);
        default:
          return false;
      }
    }

    private bool IsSuitableFroBuildingPad(Element element)
    {
      // A building pad can be placed only on a TopographySurface destination.
      return element is TopographySurface;
    }

    private bool IsSuitableForSubRegion(Element element, int? version)
    {
      if (element is TopographySurface)
        return true;

      // A Toposolid destination accepts a subregion only when the version is 2024 or higher.
      if (IsVersion2024OrHigher(version))
        if (IsToposolid(element))
          return true;

      return false;
    }
  }
}
