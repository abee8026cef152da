/*
 * Compares sets of Revit curves by shape to find the ones that have no geometric twin. Each
 * comparison builds an R-tree over one side's bounding rectangles through the injected indexer. It
 * then queries that tree with each curve from the other side and tests only the overlapping
 * candidates with a point-by-point tessellation check. One overload reports unmatched element ids
 * and unmatched curves in both directions, and the other decides whether two curve lists match one
 * to one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveDuplicateFilter : ICurveMatcher
{
    /// <summary>
    /// Builds both the tree and the query rectangles, so candidate lookup relies on its bounds for
    /// identical curves overlapping.
    /// </summary>
    private readonly IRectangleIndexer _rectangleIndexer;

    public CurveDuplicateFilter(IRectangleIndexer iRectangleIndexer)
    {
        _rectangleIndexer = iRectangleIndexer;
    }//--------------------------------------------------------------------------

    /// <summary>
    /// Runs two independent one-way passes: element curves absent from iCurves, and iCurves absent
    /// from the elements. Matching here is many-to-one, so several equal input curves all count as
    /// matched by a single element.
    /// </summary>
    public (IList<ElementId>, IList<Curve>) MatchCurveElements(IList<CurveElement> iCurveElements, IList<Curve> iCurves)
    {
        IList<ElementId> unmatchedElementIds = GetUnmatchedElementIds(iCurveElements, iCurves);
        IList<Curve> unmatchedCurves = GetUnmatchedCurves(iCurveElements, iCurves);
        return (unmatchedElementIds, unmatchedCurves);
    }//--------------------------------------------------------------------------

    /// <summary>
    /// Returns true only when both lists have the same count and each second-list curve claims a
    /// different, still unclaimed first-list curve; two empty lists return true. The pairing is
    /// greedy and takes the first free candidate that matches.
    /// </summary>
    public bool MatchCurveElements(IList<Curve> iFirstCurves, IList<Curve> iSecondCurves)
    {
        if (iFirstCurves.Count != iSecondCurves.Count)
        {
            return false;
        }

        RTree.RTree<Curve> curveTree = _rectangleIndexer.ComputeBounds(iFirstCurves);
        var matchedCurves = new HashSet<Curve>();

        foreach (Curve curve in iSecondCurves)
        {
            RTree.Rectangle bounds = _rectangleIndexer.ComputeBounds(curve, null);
            List<Curve> candidates = curveTree.Intersects(bounds);

            // Skipping curves already claimed stops two equal curves in the second list from both
            // pairing with a single curve in the first list.
            Curve matchedCurve = candidates
                .Where(c => !matchedCurves.Contains(c))
                .FirstOrDefault(c => AreSameCurves(c, curve));
            if (matchedCurve == null)
            {
                return false;
            }

            matchedCurves.Add(matchedCurve);
        }

        return true;
    }//--------------------------------------------------------------------------

    private IList<Curve> GetUnmatchedCurves(IList<CurveElement> iCurveElements, IList<Curve> iCurves)
    {
        List<Curve> existingCurves = iCurveElements.Select(ce => ce.GeometryCurve).ToList();
        RTree.RTree<Curve> curveTree = _rectangleIndexer.ComputeBounds((IList<Curve>)existingCurves);
        var unmatchedCurves = new List<Curve>();

        foreach (Curve curve in iCurves)
        {
            RTree.Rectangle bounds = _rectangleIndexer.ComputeBounds(curve, null);
            // Bounds intersection is only a prefilter; a curve counts as present when any
            // overlapping candidate passes AreSameCurves.
            if (!curveTree.Intersects(bounds).Any(c => AreSameCurves(c, curve)))
            {
                unmatchedCurves.Add(curve);
            }
        }

        return unmatchedCurves;
    }//--------------------------------------------------------------------------

    /// <summary>
    /// Curves are equal when they have the same number of tessellation points and each pair at the
    /// same index lies no more than 1e-05 apart in the document's length units. Points are compared
    /// in order, so both curves must tessellate along the same direction to match.
    /// </summary>
    private bool AreSameCurves(Curve iFirstCurve, Curve iSecondCurve)
    {
        IList<XYZ> firstPoints = iFirstCurve.Tessellate();
        IList<XYZ> secondPoints = iSecondCurve.Tessellate();
        if (firstPoints.Count != secondPoints.Count)
        {
            return false;
        }

        for (int i = 0; i < firstPoints.Count; i++)
        {
            if (firstPoints[i].DistanceTo(secondPoints[i]) > 1e-05)
            {
                return false;
            }
        }

        return true;
    }//--------------------------------------------------------------------------

    private IList<ElementId> GetUnmatchedElementIds(IList<CurveElement> iCurveElements, IList<Curve> iCurves)
    {
        var unmatchedElementIds = new List<ElementId>();
        // Here the tree is built over the incoming curves and queried with each element's
        // geometry, the reverse of GetUnmatchedCurves.
        RTree.RTree<Curve> curveTree = _rectangleIndexer.ComputeBounds(iCurves);

        foreach (CurveElement curveElement in iCurveElements)
        {
            RTree.Rectangle bounds = _rectangleIndexer.ComputeBounds(curveElement.GeometryCurve, null);
            if (!curveTree.Intersects(bounds).Any(c => AreSameCurves(c, curveElement.GeometryCurve)))
            {
                unmatchedElementIds.Add(curveElement.Id);
            }
        }

        return unmatchedElementIds;
    }//--------------------------------------------------------------------------
}
