/*
 * Matches existing curve elements against a new set of curves to find which elements to delete and
 * which curves to create. It can also test whether two curve sets are equal. Candidates come from
 * an R-tree of rectangles built by the rectangle creator. A candidate counts as a match when its
 * tessellated points lie within 0.001 of the other curve's points, in either direction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using RTree;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer;

internal class CurvesComparer : ICurvesComparer
{
    private readonly IRectangleCreator _rectangleCreator;

    public CurvesComparer(IRectangleCreator rectangleCreator) 
        => _rectangleCreator = rectangleCreator;

    /// <summary>
    /// Curves that have a match on both sides are left out of both results.
    /// </summary>
    public (IList<ElementId> resultElementIds, IList<Curve> newFinalCurves) Compare(IList<CurveElement> initialCurveElements, IList<Curve> newCurves)
    {
        var idsToDelete = GetIdsToDelete(initialCurveElements, newCurves);
        var curvesToCreate = GetCurvesToCreate(initialCurveElements, newCurves);
        return (idsToDelete, curvesToCreate);
    }

    public bool AreSetsEqual(IList<Curve> firstSet, IList<Curve> secondSet)
    {
        // The counts must be equal because each curve in secondSet has to claim its own distinct
        // curve from firstSet.
        if (firstSet.Count != secondSet.Count)
            return false;
        var tree = _rectangleCreator.GetTree(firstSet, 0.001);
        // Holds the curves from firstSet that are already matched, so two identical curves in
        // secondSet cannot both pair with the same curve.
        var set = new HashSet<Curve>();
        foreach (var curve in secondSet)
        {
            var rect = _rectangleCreator.GetRectangle(curve, new double?());
            List<Curve> intersects = tree.Intersects(rect);
            Curve first = intersects.Where((x => !set.Contains(x))).FirstOrDefault((x =>
            {
                // A reversed copy is tried as well, so a curve drawn in the opposite direction
                // still counts as equal.
                if (!AreEqual(x, curve))
                    return AreEqual(x, curve.CreateReversed());
                return true;
            }));
            if (first == null)
                return false;
            set.Add(first);
        }
        return true;
    }

    private IList<Curve> GetCurvesToCreate(IList<CurveElement> initialCurveElements, IList<Curve> newCurves)
    {
        List<Curve> list = initialCurveElements.Select((s => s.GeometryCurve)).ToList();
        // Existing geometry goes into the tree. Each new curve looks up the overlapping candidates
        // and is kept only if none of them match.
        RTree<Curve> tree = _rectangleCreator.GetTree(list, 0.001);
        List<Curve> curveList = new List<Curve>();
        foreach (Curve newCurve in newCurves)
        {
            RTree.Rectangle rectangle = _rectangleCreator.GetRectangle(newCurve, new double?());
            if (!tree.Intersects(rectangle).Any(x =>
                {
                    if (!this.AreEqual(x, newCurve))
                        return this.AreEqual(x, newCurve.CreateReversed());
                    return true;
                }))
                curveList.Add(newCurve);
        }
        return curveList;
    }

    /// <summary>
    /// Counts must match, and each pair of points at the same index must lie within 0.001 of each
    /// other. Example: lines from (0,0,0) to (1,0,0) and from (0,0,0) to (1,0.0005,0) tessellate to
    /// their two endpoints and match. The same line reversed fails here because index 0 pairs
    /// opposite ends, which is why callers retry with CreateReversed.
    /// </summary>
    private bool AreEqual(Curve curve1, Curve curve2)
    {
         IList<XYZ> list2 = curve2.Tessellate();
       
        if (curve1.Tessellate().Count != list2.Count)
            return false;
        for (int index = 0; index < curve1.Tessellate().Count; ++index)
        {
            if (curve1.Tessellate()[index].DistanceTo(list2[index]) > 0.001)
                return false;
        }
        return true;
    }

    private IList<ElementId> GetIdsToDelete(IList<CurveElement> initialCurveElements, IList<Curve> newCurves)
    {
        List<ElementId> list = new List<ElementId>();
        // This works in the opposite direction from GetCurvesToCreate. The new curves form the
        // tree, and an existing element is marked for deletion when no new curve matches its
        // geometry.
        RTree<Curve> tree = this._rectangleCreator.GetTree(newCurves, 0.001);

        foreach (CurveElement curveElement in initialCurveElements)
        {
            if (!tree.Intersects(this._rectangleCreator.GetRectangle(curveElement.GeometryCurve, new double?())).Any(x =>
                {
                    if (!this.AreEqual(x, curveElement.GeometryCurve))
                        return this.AreEqual(x, curveElement.GeometryCurve.CreateReversed());
                    return true;
                }))
                list.Add(curveElement.Id);
        }
        return list;
    }
}
