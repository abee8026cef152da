using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FilledRegionMy.Common;

// Members of FloorRegionUpdater that its callers name and no part holds.
internal sealed partial class FloorRegionUpdater
{
    /// <summary>
    /// A changed surface needs its regions redrawn only while it still has filled regions.
    /// </summary>
    private bool NeedsUpdateFilter(Element surface)
    {
        return IdentityStorage.GetHostedElements(surface).Any(element => element is FilledRegion);
    }

    /// <summary>
    /// Of the elements a surface records, only its filled regions are drawn in views.
    /// </summary>
    private bool SurfaceSubRegionFilter(Element element)
    {
        return element is FilledRegion;
    }

    /// <summary>
    /// A region counts only while it is drawn in a view.
    /// </summary>
    private bool SurfaceBoundaryFilter(Element element)
    {
        return element.OwnerViewId != ElementId.InvalidElementId;
    }

    private bool RegionClassFilter(Element element)
    {
        return element is FilledRegion;
    }

    /// <summary>
    /// True when the region was drawn from one of the surfaces.
    /// </summary>
    private bool BelongsToRegions(Element filledRegion, List<ElementId> surfaceIds)
    {
        return IdentityStorage.GetHostedElements(filledRegion).Any(host => surfaceIds.Contains(host.Id));
    }

    private ElementId DeleteIdSelector(Element element)
    {
        return element.Id;
    }

    /// <summary>
    /// The start point of each curve of a boundary loop, as the command stores a surface's
    /// outline.
    /// </summary>
    private IEnumerable<XYZ> BoundaryPointsSelector(CurveLoop loop)
    {
        return loop.Select(curve => curve.GetEndPoint(0));
    }
}
