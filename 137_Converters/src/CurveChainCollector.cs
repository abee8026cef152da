/*
 * Groups curves that touch end to end into one chain. Starting from one curve, it walks
 * depth-first through an R-tree of candidate curves and gathers every curve whose endpoint lies at
 * an endpoint of a curve already gathered. Each found curve is deleted from the tree and from the
 * caller's list, so the caller's collections shrink as chains are taken out. Lookups pad points
 * and curves by 0.001 through the injected tolerance helper.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

class CurveChainCollector : CurveChainGrouper
{
    private readonly IPointTolerance _geometryUtility;

    public   CurveChainCollector(IPointTolerance geometryUtility)
    {
        _geometryUtility = geometryUtility;
    }

    /// <summary>
    /// Each popped curve contributes its two endpoints as search points, and each new match is
    /// pushed, so the search grows until no remaining tree curve touches the chain.
    /// </summary>
    private IList<Curve> GetCurvesInContact(Curve curve, RTree<Curve> searchTree, List<Curve> vertices)
    {
        var stack = new Stack<Curve>();
        var curves = new List<Curve> { curve };
        
        stack.Push(curve);
      
        while (stack.Any())
        {
            var currentCurve = stack.Pop();
            var xyz0 = currentCurve.GetEndPoint(0);
            var xyz1 = currentCurve.GetEndPoint(1);
            var contactCurve0 = GetCurveAtExtremes(xyz0, searchTree);
            var contactCurve1 = GetCurveAtExtremes(xyz1, searchTree);
            // Distinct keeps a curve that touches both endpoints from being handled twice in one
            // pass.
            var curvesOnExtreme = contactCurve0.Concat(contactCurve1).Distinct().ToList();
            foreach (var curveInQueue in curvesOnExtreme)
            {
              
                var tr = _geometryUtility.GetBounds(curveInQueue, 0.001);
                // Deleting from the tree is what ends the loop, because a removed curve cannot
                // match again.
                searchTree.Delete(tr, curveInQueue);
                vertices.Remove(curveInQueue);
                stack.Push(curveInQueue);
                curves.Add(curveInQueue);
            }

           
        }

        return curves;
    }

    private IList<Curve> GetCurveAtExtremes(XYZ needle, RTree<Curve> haystack)
    {
        // The padded box query is only a coarse filter, and HasAnyExtremesOnPoint keeps only
        // curves with an endpoint almost equal to the point.
        return haystack.Intersects(_geometryUtility.GetBounds(needle, 0.001)).Where(xxx => HasAnyExtremesOnPoint(xxx, needle)).ToList();
    }

    private bool HasAnyExtremesOnPoint(Curve curve, XYZ needle)
    {
        var extremes = new[] {curve.GetEndPoint(0), curve.GetEndPoint(1)};
        return extremes.Any(xx => xx.IsAlmostEqualTo(needle));
    }
}
