/*
 * Recreates topography sub-features of one element on another. A TopographySurface gives up its
 * site subregions and nearby building pads, and a Toposolid gives up its subdivisions when the
 * given Revit version is 2024 or later. LinkElements gathers the source features as
 * TopographyFeature wrappers and keeps those marked correct. For each feature reported as needing
 * conversion, it creates a matching element on the target and passes source and new element to the
 * injected copier with full copy settings. A failure while creating or copying one feature is
 * swallowed, so the remaining features still go through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Converters;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.DataCopierNS.CopyPointsNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyPropagator : IElementLinker3
{
    private readonly IDataCopier2 _baseCopier;

    public TopographyPropagator(IDataCopier2 baseCopier)
    {
        _baseCopier = baseCopier;
    }

    public void LinkElements(Element from, Element to, int? revitVersion)
    {
        // Linking an element to itself does nothing.
        if (from.Id.Equals(to.Id)) return;

        IList<TopographyFeature> sourceBuildingPads = GetSourceBuildingPads(from, revitVersion);
        if (!sourceBuildingPads.Any()) return;

        FindAndConvertBuildingPads(to, sourceBuildingPads, revitVersion);
    }

    private void FindAndConvertBuildingPads(Element to, IList<TopographyFeature> sourceBuildingPads, int? revitVersion)
    {
        foreach (var sourceViewType in sourceBuildingPads)
        {
            if (sourceViewType.IsNeedConvert(to, revitVersion))
            {
                // A Toposolid target is handled only from 2024 on, and a TopographySurface target
                // by the second branch.
                if (IsSupportedRevit(revitVersion) && CanBeHosted(to))
                {
                    ConvertBuildingPad(to, sourceViewType);
                }

                if (to is TopographySurface targetTopographySurface)
                {
                    ConvertBuildingPadOrSubDivision(targetTopographySurface, sourceViewType);
                }
            }
        }
    }

    private void ConvertBuildingPadOrSubDivision(TopographySurface targetTopographySurface, TopographyFeature sourceViewType)
    {
        switch (sourceViewType.Type)
        {
            case PadType.Subregion:
                ConvertAsSubRegion(targetTopographySurface, sourceViewType);
                break;
            
            case PadType.BuildingPad:
                ConvertAsBuildingPad(targetTopographySurface, sourceViewType);
                break;
            
            default:
                // Any other pad type throws here, outside the converters' try blocks, so the
                // exception leaves LinkElements.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ConvertAsBuildingPad(TopographySurface targetTopographySurface, TopographyFeature sourceViewType)
    {
        try
        {
            Document document = targetTopographySurface.Document;

            BuildingPad sourceBuildingPad = sourceViewType.GetElement() as BuildingPad;
            // The new pad is created in the target's document with the source pad's type, level
            // and boundary.
            BuildingPad targetBuildingPad = BuildingPad.Create(
                targetTopographySurface.Document,
                sourceBuildingPad.GetTypeId(),
                sourceBuildingPad.LevelId,
                sourceBuildingPad.GetBoundary());

            _baseCopier.CopyAll(sourceBuildingPad, targetBuildingPad, CopySettings.GetFullCopySettings());

            // Both associated surfaces are looked up in the target's document. After the pad's own
            // values, these two topography surfaces receive a second full copy.
            Element sourceBuildingPadTopographySurface =
                document.GetElement(sourceBuildingPad.AssociatedTopographySurfaceId);
            Element targetBuildingPadTopographySurface = document.GetElement(targetBuildingPad.AssociatedTopographySurfaceId);

            _baseCopier.CopyAll(sourceBuildingPadTopographySurface,
                targetBuildingPadTopographySurface,
                CopySettings.GetFullCopySettings());
        }
        catch
        {
            return;
        }
    }

    private void ConvertAsSubRegion(TopographySurface targetTopographySurface, TopographyFeature sourceViewType)
    {
        try
        {
            // The subregion takes the source feature's boundary and is hosted on the target
            // surface. Values are copied onto the subregion's TopographySurface, not onto the
            // SiteSubRegion object.
            SiteSubRegion targetSiteSubRegion = SiteSubRegion.Create(
                targetTopographySurface.Document,
                sourceViewType.GetBoundary(),
                targetTopographySurface.Id);

            _baseCopier.CopyAll(sourceViewType.GetElement(),
                targetSiteSubRegion.TopographySurface,
                CopySettings.GetFullCopySettings());
        }
        catch
        {
            return;
        }
    }

    private void ConvertBuildingPad(Element target, TopographyFeature sourceViewType)
    {
        Toposolid targetToposolid = target as Toposolid;

        // Only subregion features become Toposolid subdivisions; building pads are skipped for
        // Toposolid targets.
        if (!sourceViewType.Type.Equals(PadType.Subregion))
        {
            return;
        }

        try
        {
            Toposolid subDivision = targetToposolid.CreateSubDivision(targetToposolid.Document, sourceViewType.GetBoundary());

            _baseCopier.CopyAll(
                sourceViewType.GetElement(),
                subDivision,
                CopySettings.GetFullCopySettings());
        }
        catch
        {
            return;
        }
    }

    private IList<TopographyFeature> GetSourceBuildingPads(Element from, int? revitVersion)
    {
        // A Toposolid on 2024 or later yields its subdivisions and a TopographySurface yields its
        // subregions and pads. Anything else yields an empty list, which makes LinkElements stop
        // early.
        if (IsSupportedRevit(revitVersion) && CanBeHosted(from))
        {
            return GetHostedBuildingPads(from, revitVersion);
        }

        var topographySurface = from as TopographySurface;
        if (topographySurface != null)
        {
            return GetBuildingPadsForTopographySurface(topographySurface, revitVersion);
        }

        return new List<TopographyFeature>();
    }

    private IList<TopographyFeature> GetBuildingPadsForTopographySurface(TopographySurface from, int? revitVersion)
    {
        IList<BuildingPad> levels = GetAllBuildingPadsForView(from);
        IList<Element> hostedSubRegions = from.GetHostedSubRegionIds().Select(id => from.Document.GetElement(id)).ToList();
        // Hosted subregions come first, then the pads from GetAllBuildingPadsForView. Each is
        // wrapped and dropped when IsCorrect is false.
        return hostedSubRegions.Concat(levels).Select(elem => new TopographyFeature(elem, revitVersion)).Where(padWrapper => padWrapper.IsCorrect).ToList();
    }

    private IList<TopographyFeature> GetHostedBuildingPads(Element from, int? revitVersion)
    {
        var toposolid = from as Toposolid;

        if (toposolid == null)
        {
            return new List<TopographyFeature>();
        }

        return toposolid.GetSubDivisionIds().Select(id => from.Document.GetElement(id)).Select(elem => new TopographyFeature(elem, revitVersion)).Where(padWrapper => padWrapper.IsCorrect).ToList();
    }

    private bool CanBeHosted(Element element)
    {
        return element is Toposolid;
    }

    private bool IsSupportedRevit(int? revitVersion)
    {
        // A null version compares as false under lifted comparison, so an unknown version takes
        // the pre-2024 path.
        return revitVersion >= 2024;
    }

    private IList<BuildingPad> GetAllBuildingPadsForView(TopographySurface topographySurface)
    {
        return new FilteredElementCollector(topographySurface.Document)
            .OfClass(typeof(BuildingPad)).Cast<BuildingPad>().Where(pad =>
            {
                // For each pad in the document, a test box takes the pad's X and Y extent and a
                // height band from 1.5 to 100 above the surface's lowest point. The pad is kept
                // when the surface's bounding box intersects that box, so the pad's own height is
                // ignored. With the surface bottom at Z = 10, the band runs from 11.5 to 110.
                var boundingBoxXYZPad = pad.get_BoundingBox(null);
                var boundingBoxXYZTop = topographySurface.get_BoundingBox(null);
                var lowerBoundingBoxXYZ = new BoundingBoxXYZ
                {
                    Min = new XYZ(boundingBoxXYZPad.Min.X, boundingBoxXYZPad.Min.Y, boundingBoxXYZTop.Min.Z + 1.5),
                    Max = new XYZ(boundingBoxXYZPad.Max.X, boundingBoxXYZPad.Max.Y, boundingBoxXYZTop.Min.Z + 100)
                };
                var lowerFilter = new BoundingBoxIntersectsFilter(new Outline(lowerBoundingBoxXYZ.Min, lowerBoundingBoxXYZ.Max));
                return lowerFilter.PassesFilter(topographySurface);
            }).ToList();
    }

    private sealed partial class TopographyFeature
    {
        private IList<CurveLoop> _borderBuildingPadCoordinates;
        private Element _element;

        public TopographyFeature(Element element, int? revitVersion)
        {
            // The element is stored before classification so that every branch shares it. The
            // first matching case wins: a Toposolid on 2024 or later, then a TopographySurface,
            // then a BuildingPad. Any other element gets none of the SetCorrect calls.
            SetElement(element);

            if (IsSupportedRevit(revitVersion) && IsToposolidObject(element))
            {
                SetCorrectAsSubDivision(element);
                return;
            }

            var topographySurface = element as TopographySurface;
            if (topographySurface != null)
            {
                SetCorrectAsTopographySurface(topographySurface);
                return;
            }

            var buildingPad = element as BuildingPad;
            if (buildingPad != null)
            {
                SetCorrectAsBuildingPad(buildingPad);
            }
        }

        /// <summary>
        /// Decides, in ConvertBuildingPadOrSubDivision and ConvertBuildingPad, which kind of
        /// element is created for this feature.
        /// </summary>
        public PadType Type { get; private set; }
    }
}
