/*
 * Compares curve sets in two ways: it splits a selection into curve elements to remove and curves
 * to add, and it tests whether two curve lists match one-to-one. Each comparison builds a spatial
 * tree over one side with the spatial indexer, queries it with the bounds of each curve from the
 * other side, and confirms each candidate with a point-by-point tessellation test. The tree uses a
 * tolerance of 0.001 feet, while the final equality test is much tighter, at 0.00001 feet.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveSetComparer : ICurveSetMatcher
{
    private readonly ISpatialIndexer spatialIndexer;

    public CurveSetComparer(ISpatialIndexer spatialIndexer)
    {
        this.spatialIndexer = spatialIndexer;
    }

    public (IList<ElementId>, IList<Curve>) AreCurvesMatching(IList<CurveElement> selectedCurveElements, IList<Curve> selectedCurves)
    {
        // The two directions are checked separately, each against its own tree, so duplicates on
        // one side can all match the same curve on the other.
        var toDeleteElementIds = GetElementIdsToDelete(selectedCurveElements, selectedCurves);
        var toAddCurves = GetCurvesToAdd(selectedCurveElements, selectedCurves);

        return (toDeleteElementIds, toAddCurves);
    }

    /// <summary>
    /// Returns true only when the counts are equal and every updated curve pairs with a different
    /// selected curve.
    /// </summary>
    public bool AreCurvesMatching(IList<Curve> selectedCurves, IList<Curve> updatedCurves)
    {
        const double UnitErrorFeet = 0.001;

        // Each updated curve claims a distinct selected curve, so with equal counts a full pass
        // gives an exact one-to-one pairing; without this check, extra selected curves would go
        // unnoticed.
        if (selectedCurves.Count != updatedCurves.Count)
            return false;

        var setCurveTree = spatialIndexer.BuildCurveTree2(selectedCurves, UnitErrorFeet);
        // Holds curves that are already paired, so two identical updated curves cannot both claim
        // one selected curve.
        var setMatchedCurves = new HashSet<Curve>();
        foreach (var updatedCurve in updatedCurves)
        {
            var boundingBox = spatialIndexer.CreateBounds(updatedCurve, null);
            var remainCurves = setCurveTree.Intersects(boundingBox)
                .Where(it => !setMatchedCurves.Contains(it));
            var matchedCurve = remainCurves
                .FirstOrDefault(it => AreCurvesEqual(it, updatedCurve));
            if (matchedCurve == null)
                return false;

            setMatchedCurves.Add(matchedCurve);
        }
        return true;
    }

    private IList<Curve> GetCurvesToAdd(IList<CurveElement> selectedCurveElements, IList<Curve> selectedCurves)
    {
        const double UnitErrorFeet = 0.001;

        var selectedCurveList = selectedCurveElements.Select(it => it.GeometryCurve)
            .ToList();
        var selectedCurveTree = spatialIndexer.BuildCurveTree2(selectedCurveList, UnitErrorFeet);
        var toAddCurves = new List<Curve>();
        foreach (var selectedCurve in selectedCurves)
        {
            var boundingBox = spatialIndexer.CreateBounds(selectedCurve, null);
            // A selected curve with no equal among the elements' geometry curves is collected.
            if (!selectedCurveTree.Intersects(boundingBox).Any(it => AreCurvesEqual(it, selectedCurve)))
                toAddCurves.Add(selectedCurve);
        }

        return toAddCurves;
    }

    /// <summary>
    /// Tessellates both curves and compares the points by index, so any difference in point count,
    /// or the same shape listed in the opposite order, fails the test.
    /// </summary>
    private bool AreCurvesEqual(Curve c1, Curve c2)
    {
        const double UnitErrorFeet = 0.00001;

        var p1s = c1.Tessellate();
        var p2s = c2.Tessellate();
        if (p1s.Count != p2s.Count)
            return false;

        for (var i = 0; i < p1s.Count; ++i)
        {
            var p1 = p1s[i];
            var p2 = p2s[i];
            if (p1.DistanceTo(p2) > UnitErrorFeet)
                return false;
        }
        return true;
    }

    private IList<ElementId> GetElementIdsToDelete(IList<CurveElement> selectedCurveElements, IList<Curve> selectedCurves)
    {
        const double UnitErrorFeet = 0.001;

        var toDeleteElementIds = new List<ElementId>();
        
        var curveTree = spatialIndexer.BuildCurveTree2(selectedCurves, UnitErrorFeet);

        foreach (var selectedCurveElement in selectedCurveElements)
        {
            var boundingBox = spatialIndexer.CreateBounds(selectedCurveElement.GeometryCurve, null);
            // An element whose geometry curve equals none of the selected curves has its id
            // collected.
            if (!curveTree.Intersects(boundingBox).Any(it => AreCurvesEqual(it, selectedCurveElement.GeometryCurve)))
                toDeleteElementIds.Add(selectedCurveElement.Id);
        }
        return toDeleteElementIds;
    }
}
