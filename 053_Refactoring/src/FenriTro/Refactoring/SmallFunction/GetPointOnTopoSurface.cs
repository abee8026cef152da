using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FenriTro.Refactoring.Links;

namespace FenriTro.Refactoring.SmallFunction
{
    /// <summary>
    /// Drops a point vertically onto the given elements: a ray from the point raised (or lowered) to
    /// extremumZ, along Z towards dir, and the first surface it meets.
    /// </summary>
    public static class GetPointOnTopoSurface
    {
        /// <summary>
        /// The highest hit when the ray goes down (dir &lt; 0), the lowest when it goes up; null when
        /// the ray meets none of the elements.
        /// </summary>
        public static XYZ Run(XYZ p, int dir, double extremumZ, List<ElementId> visibleElementIds, View v3D)
        {
            if (visibleElementIds == null || visibleElementIds.Count == 0)
                return null;
            var intersector = new ReferenceIntersector(visibleElementIds, FindReferenceTarget.All, (View3D)v3D);
            return Nearest(intersector.Find(new XYZ(p.X, p.Y, extremumZ), new XYZ(0, 0, dir)), dir);
        }

        /// <summary>
        /// The same drop onto the link members of the given ids whose category is one of the chosen
        /// surface kinds.
        /// </summary>
        public static XYZ RunForLink(XYZ p, int dir, double extremumZ, List<ElementId> linkMembers, View v3D, VisibilityForLinks visibilityForLinks)
        {
            return RunInLinks(p, dir, extremumZ, linkMembers, v3D, r => visibilityForLinks.VisibilityCategories.Contains(r.Category?.Name));
        }

        /// <summary>
        /// The same drop onto the link members of the given ids, whatever their category.
        /// </summary>
        public static XYZ RunForLinkExisting(XYZ p, int dir, double extremumZ, List<ElementId> linkMembers, View v3D)
        {
            return RunInLinks(p, dir, extremumZ, linkMembers, v3D, r => true);
        }

        private static XYZ RunInLinks(XYZ p, int dir, double extremumZ, List<ElementId> linkMembers, View v3D, Func<Element, bool> accepts)
        {
            if (linkMembers == null || linkMembers.Count == 0)
                return null;
            var intersector = new ReferenceIntersector(new ElementClassFilter(typeof(RevitLinkInstance)), FindReferenceTarget.All, (View3D)v3D)
            {
                FindReferencesInRevitLinks = true
            };
            var hits = intersector.Find(new XYZ(p.X, p.Y, extremumZ), new XYZ(0, 0, dir)).Where(h =>
            {
                var reference = h.GetReference();
                if (!linkMembers.Contains(reference.LinkedElementId))
                    return false;
                var link = v3D.Document.GetElement(reference.ElementId) as RevitLinkInstance;
                var linked = link?.GetLinkDocument()?.GetElement(reference.LinkedElementId);
                return linked != null && accepts(linked);
            }).ToList();
            return Nearest(hits, dir);
        }

        private static XYZ Nearest(IList<ReferenceWithContext> hits, int dir)
        {
            if (hits.Count == 0)
                return null;
            var zs = hits.Select(h => h.GetReference().GlobalPoint.Z).ToList();
            double z = dir < 0 ? zs.Max() : zs.Min();
            return hits.First(h => h.GetReference().GlobalPoint.Z == z).GetReference().GlobalPoint;
        }
    }
}
