/*
 * Reports whether the segments of a set of curve loops cross one another. All segments, tagged
 * with their loop index, go into an R-tree keyed by GetRnTreeNode. The tree then gives each
 * segment the candidates whose boxes intersect its own, and an actual curve intersection with any
 * candidate ends the check with false.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Utils.Extensions;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class OverlapChecker : IOverlapChecker
{
    private Document m_Document;

    public bool HasNoOverlaps(Document doc, IList<CurveLoop> cls)
    {
        SetDocument(doc);
        var bigList = cls.SelectMany((cl,i)=> ToSegments(cl, i)).ToList();


        // для ускорения мы используем rtree для поиска ящиков, пересекающихся с конкретным                                                                                                                             

        RTree.RTree<Segment> tree = CreateTree(bigList);

        foreach (Segment segment1 in bigList)
        {
            var currentSegment = segment1;
            // Candidates leave out the segment itself and any segment whose MinLine direction is
            // nearly parallel, with a cross product squared length of at most 1e-6, so parallel or
            // collinear overlaps are never reported.
            var canditates = tree.Intersects(currentSegment.GetRnTreeNode())
                                 .Where(c => !c.Equals(currentSegment))
                                 .Where(grSegment => grSegment.MinLine.Direction.CrossProduct(currentSegment.MinLine.Direction).LengthSquared() > 1e-6
                                 )
                                 .ToList();
            if (canditates.Any(c => SegmentsIntersect(currentSegment, c)))
            {
                return false;
            }
        }

        return true;
    }

    private bool SegmentsIntersect(Segment first, Segment second)
    {
        return CurveExtensions.IntersectPoints(first.GetCurve(), second.GetCurve()).Any();
    }

    private RTree.RTree<Segment> CreateTree(IList<Segment> bigList)
    {
        var tree = new RTree.RTree<Segment>();
        for (int i = 0; i < bigList.Count; i++)
        {
            tree.Add(bigList[i].GetRnTreeNode(), bigList[i]);
        }

        return tree;
    }

    private IList<Segment> ToSegments(CurveLoop a, int i)
    {
        return a.Select(c => new Segment(c, i)).ToList();
    }

    private void SetDocument(Document doc)
    {
        m_Document = doc;
    }
}
