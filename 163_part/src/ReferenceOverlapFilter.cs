/*
 * Picks, from a set of target references, those whose footprint in a given view touches no
 * footprint from another set of references. Each reference is resolved to its element's bounding
 * box in that view, following links into their documents and mapping the box back into host
 * coordinates. The box is then reduced to an integer System.Drawing rectangle of its X and Y
 * extent. Targets without a box are dropped, and a missing view or any empty input gives an empty
 * list.
 */
#region Namespaces

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Rectangle = System.Drawing.Rectangle;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ReferenceOverlapFilter : ExtractorBase
{
    public ReferenceOverlapFilter()
    {
    }

    public IList<Reference> ResolveReferences(Document doc, ElementId viewId,
        IList<Reference> allReferences, IList<Reference> targetDetailViewReferences)
    {
        var view = doc.GetElement(viewId) as View;
        if (!(view is not null)) return new List<Reference>();

        if (allReferences is null || !allReferences.Any()) return new List<Reference>();

        if (targetDetailViewReferences is null || !targetDetailViewReferences.Any()) return new List<Reference>();

        var allRefsToRectDic = GetRectangles(view, allReferences);
        // If no reference in a set has a box in this view, nothing can be compared and the result
        // is empty.
        if (allRefsToRectDic.Values.All(v => v is null)) return new List<Reference>();

        var targetRefsToRectDic = GetRectangles(view, targetDetailViewReferences);

        if (targetRefsToRectDic.Values.All(v => v is null)) return new List<Reference>();

        var unintersectedRects = allRefsToRectDic.Values
            .Where(r => r is not null)
            .Select(r => (Rectangle)r)
            .ToList();

        // A target that also appears in allReferences meets its own rectangle and is therefore
        // never returned.
        var refsToBeMoved = targetRefsToRectDic
            .Where(kvp => kvp.Value is not null)
            .Where(kvp => !HasOverlap((Rectangle)kvp.Value, unintersectedRects))
            .Select(kvp => kvp.Key)
            .ToList();

        return refsToBeMoved;
    }

    private bool HasOverlap(Rectangle rectA, IList<Rectangle> others)
    {
        foreach (var rectB in others)
            if (rectA.IntersectsWith(rectB) || rectA.Contains(rectB) || rectB.Contains(rectA))
                return true;
        return false;
    }

    private IDictionary<Reference, Rectangle?> GetRectangles(View view, IList<Reference> references)
    {
        return references.ToDictionary(r => r, r => GetRectangle(r, view));
    }

    private Rectangle? GetRectangle(Reference elemRef, View view)
    {
        var elemRangeBox = GetBoundingBox(view.Document, view, elemRef);

        if (elemRangeBox is null) return null;

        return ToRectangle(elemRangeBox);
    }

    /// <summary>
    /// Z is dropped and the box is widened to whole units. For Min.X 3.4 and Max.X 7.8, x is 2 and
    /// width is trunc(7.8 - 2 + 2) = 7, giving 2 to 9. For negative coordinates, truncation toward
    /// zero still leaves x below Min.X and x + width above Max.X.
    /// </summary>
    private Rectangle ToRectangle(BoundingBoxXYZ aabb)
    {
        var x = (int)(aabb.Min.X - 1);
        var y = (int)(aabb.Min.Y - 1);
        var width = (int)(aabb.Max.X - x + 2);
        var height = (int)(aabb.Max.Y - y + 2);

        return new Rectangle(x, y, width, height);
    }

    private BoundingBoxXYZ GetBoundingBox(Document targetDoc, View view, Reference reference)
    {
        var elem = targetDoc.GetElement(reference);

        if (elem is RevitLinkInstance linkInstance)
        {
            var linkDoc = linkInstance.GetLinkDocument();
            var subElemRef = reference.CreateReferenceInLink();
            var bbox = GetBoundingBox(linkDoc, view, subElemRef);
            if (bbox is null) return null;
            // Min and Max are moved into host coordinates, because ToRectangle reads them
            // directly; the box's own Transform is then left as identity.
            var t = linkInstance.GetTotalTransform().Multiply(bbox.Transform);
            // All eight corners are transformed because a rotated link turns the box. The new Min
            // and Max enclose all of them, so the result can be larger than the element itself.
            var pts = new[] { bbox.Min.X, bbox.Max.X }
                .SelectMany(px => new[] { bbox.Min.Y, bbox.Max.Y }
                    .SelectMany(py => new[] { bbox.Min.Z, bbox.Max.Z }
                        .Select(pz => t.OfPoint(new XYZ(px, py, pz)))))
                .ToList();
            bbox.Transform = Transform.Identity;
            bbox.Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
            bbox.Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));

            return bbox;
        }

        return elem.get_BoundingBox(view);
    }
}
