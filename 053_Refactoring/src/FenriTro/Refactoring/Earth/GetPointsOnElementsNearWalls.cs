/*
 * Builds earth points for a set of inside points by probing each one against the topo surface,
 * first among the visible elements of the 3D view and then once per linked model. A probe that
 * finds nothing keeps the original point flagged false, and a hit stores the returned point
 * flagged true. Per-link results go into the collector's AdditionalLinksPoints list at the link's
 * index. The view's visibility is changed around each link's probes and restored afterwards. Only
 * MainPoints is returned; UpdateMaxZForPoints is called on the collector before returning whenever
 * links were processed.
 */
namespace FenriTro.Refactoring.Earth;

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Links;
using UIRevit;

public static class GetPointsOnElementsNearWalls
{
    public static List<EarthPoint> Run(
        List<ElementId> visibleElementIds,
        View V3D,
        double maxZ,
        List<XYZ> insidePoints,
        List<ElementsInLink> elementsInLinks,
        VisibilityForLinks visibilityForLinks)
    {
        // The collector is created with the link count because AdditionalLinksPoints is later
        // indexed by i for each link, so it must hold that many lists.
        var collector = new EarthPointCollector(elementsInLinks.Count);

        foreach (var point in insidePoints)
        {
            // The -1 and maxZ arguments are passed through unchanged as the probe's bounds, and a
            // null result means the probe found no point.
            var res = SmallFunction.GetPointOnTopoSurface.Run(
                point,
                -1,
                maxZ,
                visibleElementIds,
                V3D);

            // Every inside point adds exactly one main entry in input order, either a hit or the
            // original point flagged false.
            if (res == null)
            {
                collector.MainPoints.Add(new EarthPoint(point, false));
            }
            else
            {
                collector.MainPoints.Add(new EarthPoint(res, true));
            }
        }

        if (elementsInLinks.Any())
        {
            for (var i = 0; i < elementsInLinks.Count; i++)
            {
                // This deferred query is re-evaluated by each Any and ToList call below, and it
                // gathers the member collections of every link whose members are not null, not
                // only link i.
                var visibilityElementsInCurrentLink = elementsInLinks
                    .Select(m => m.LinkMembers)
                    .Where(m => m != null);

                if (visibilityElementsInCurrentLink.Any())
                {
                    // The elements are shown before probing and ViewHideSet is called after the
                    // loop, so the view is changed only for this link's probes.
                    V3D.ShowElements(visibilityElementsInCurrentLink.ToList());
                }

                foreach (var point in insidePoints)
                {
                    var res = SmallFunction.GetPointOnTopoSurface
                        .RunForLink(
                            point,
                            -1,
                            maxZ,
                            elementsInLinks[i].LinkMembers,
                            V3D,
                            visibilityForLinks);

                    if (res == null)
                    {
                        collector.AdditionalLinksPoints[i].Add(new EarthPoint(point, false));
                    }
                    else
                    {
                        collector.AdditionalLinksPoints[i].Add(new EarthPoint(res, true));
                    }
                }

                if (visibilityElementsInCurrentLink.Any())
                {
                    V3D.ViewHideSet();
                }
            }

            // This is reached only when at least one link exists; without links the main points
            // are returned as probed.
            collector.UpdateMaxZForPoints();
        }

        return collector.MainPoints;
    }

    public static List<EarthPoint> RunExisting(
        List<EarthPoint> currentPoints,
        View V3D,
        double maxZ,
        List<XYZ> insidePoints,
        List<ElementsInLink> elementsInLinks,
        bool alwaysShowPreviousPhase)
    {
        // Only links with members are kept, so i indexes this filtered list and its count matches
        // the number of collector lists.
        var linksWithMembers = elementsInLinks
            .Where(m => m.LinkMembers != null).ToList();

        // Seeding the collector with currentPoints means main points come from the earlier run
        // instead of a fresh probe.
        var collector = new EarthPointCollector(currentPoints, linksWithMembers.Count);

        if (linksWithMembers.Any())
        {
            // When alwaysShowPreviousPhase is true, visibility changes and probes go to the
            // previous view with the same name instead of V3D.
            var viewForFilter = alwaysShowPreviousPhase
                ? ViewUtils.GetPreviousViewWithTheSameName(V3D)
                : V3D;

            for (var i = 0; i < linksWithMembers.Count; i++)
            {
                var visibilityElementsInCurrentLink = elementsInLinks
                    .Select(m => m.LinkMembers)
                    .Where(m => m != null);

                if (visibilityElementsInCurrentLink.Any())
                {
                    viewForFilter.ShowElements(visibilityElementsInCurrentLink.ToList());
                }

                foreach (var point in insidePoints)
                {
                    var res = SmallFunction.GetPointOnTopoSurface
                        .RunForLinkExisting(
                            point,
                            -1,
                            maxZ,
                            linksWithMembers[i].LinkMembers,
                            viewForFilter);

                    if (res == null)
                    {
                        collector.AdditionalLinksPoints[i].Add(new EarthPoint(point, false));
                    }
                    else
                    {
                        collector.AdditionalLinksPoints[i].Add(new EarthPoint(res, true));
                    }
                }

                if (visibilityElementsInCurrentLink.Any())
                {
                    viewForFilter.ViewHideSet();
                }
            }

            collector.UpdateMaxZForPoints();

            // Only the substituted previous view is reset, because V3D itself is left with
            // ViewHideSet already applied.
            if (alwaysShowPreviousPhase)
            {
                viewForFilter.ResetVisibility();
            }
        }

        // If no link has members, this returns the collector's main points built from
        // currentPoints without any probing.
        return collector.MainPoints;
    }
}
