/*
 * Classifies a set of Revit elements by whether their curve geometry forms one closed region,
 * returning an ElementSelection with a ClassificationKind and, for failed geometric checks, the
 * ids of the offending elements. Analyze maps every top-level curve to its element id and indexes
 * the curves in an R-tree. It then runs checks in a fixed order: open endpoints, crossings,
 * branching junctions, and finally a trial filled-region creation. The first check that finds a
 * problem returns at once, so later problems go unreported. The trial runs in a transaction that
 * is rolled back afterwards.
 */
using CurveDrawerNS.Utils;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class RegionBuilder : IElementAnalyzer
{
    private readonly IRTreeBuilder rTreeBuilder;

    /// <summary>
    /// Set at the start of each Analyze call; the collector, view and transaction helpers read it,
    /// so they must not run before SetDocument.
    /// </summary>
    private Document document = default!;

    public RegionBuilder(IRTreeBuilder x)
    {
        rTreeBuilder = x;
    }

    public ElementSelection Analyze(Document doc, IList<Element> elements)
    {
        SetDocument(doc);
        // An element with no top-level curves adds no entry, so a selection of only such elements
        // ends as Empty.
        var curveToElement = MapCurvesToElements(elements);
        var curves = curveToElement.Select(pair => pair.Key).ToList();
        if (IsEmpty(curves))
        {
            return new ElementSelection(ClassificationKind.Empty);
        }

        // The one tree is shared by the open, crossing and branching checks; it only narrows
        // candidates, and exact tests follow.
        var curveTree = BuildCurveTree(curves);
        var openCurves = GetOpenCurves(curves, curveTree);
        if (openCurves.Any())
        {
            return new ElementSelection(ClassificationKind.OpenEnds, GetElementIds(curveToElement, openCurves));
        }

        var intersectingCurves = GetIntersectingCurves(curves, curveTree);
        if (intersectingCurves.Any())
        {
            return new ElementSelection(ClassificationKind.Intersecting, GetElementIds(curveToElement, intersectingCurves));
        }

        // Branching junctions are reported under the same Intersecting kind as crossings.
        var branchingCurves = GetBranchingCurves(curves, curveTree);
        if (branchingCurves.Any())
        {
            return new ElementSelection(ClassificationKind.Intersecting, GetElementIds(curveToElement, branchingCurves));
        }

        var canCreate = CanCreateRegion(curves);
        if (!canCreate)
        {
            return new ElementSelection(ClassificationKind.InvalidRegion);
        }

        return new ElementSelection(ClassificationKind.Valid);
    }

    private IList<ElementId> GetElementIds(
        Dictionary<Curve, ElementId> x,
        IList<Curve> y)
    {
        // Distinct is needed because one element can supply several flagged curves.
        var ids = (from curve in y
            select x[curve]).Distinct();
        var result = ids.ToList();
        return result;
    }

    private Dictionary<Curve, ElementId> MapCurvesToElements(IList<Element> x)
    {
        // ToDictionary throws if the same curve key appears twice.
        var y = (from element in x
                from pair in GetCurves(element)
                select pair
            ).ToDictionary(pair => pair.curve, pair => pair.element);
        return y;
    }

    private IList<(Curve curve, ElementId element)> GetCurves(Element x)
    {
        // Only curves directly in the geometry element are taken; nested instances and solids
        // contribute nothing.
        var pairs = (from curve in x.get_Geometry(new Options()).OfType<Curve>()
                select (curve, element: x.Id)
            ).ToList();
        return pairs;
    }

    private bool CanCreateRegion(IList<Curve> x)
    {
        using var y = new Transaction(document);
        y.Start("CreateIsolatedRegion");
        var created = TryCreateRegion(x);
        // Rolling back discards the plan view and filled region made during the trial, whatever
        // its outcome.
        y.RollBack();

        return created;
    }

    private bool TryCreateRegion(IList<Curve> x)
    {
        try
        {
            var regionTypeId = GetFilledRegionTypeId();
            // A missing region type, level or floor plan family skips the trial and counts as
            // success, so Analyze then reports Valid.
            if (regionTypeId.Equals(ElementId.InvalidElementId))
            {
                return true;
            }

            var levelId = GetLevelId();
            if (levelId.Equals(ElementId.InvalidElementId))
            {
                return true;
            }

            var viewId = CreatePlanView(levelId);
            if (viewId.Equals(ElementId.InvalidElementId))
            {
                return true;
            }

            // Each group from OrderCurves becomes one loop; if CurveLoop.Create or
            // FilledRegion.Create throws, the catch turns it into false.
            var loops = (from curveLoopCurves in GeomUtils.OrderCurves(x)
                select CurveLoop.Create(curveLoopCurves)
            ).ToList();
            FilledRegion.Create(document, regionTypeId, viewId, loops);
            return true;
        }
        catch
        {
            return false;
        }
    }

    private ElementId CreatePlanView(ElementId x)
    {
        // Takes the first floor plan view family type; the new view on the given level exists only
        // inside the trial transaction.
        var y = new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).OfType<ViewFamilyType>()
            .FirstOrDefault(type => type.ViewFamily == ViewFamily.FloorPlan);
        if (y == null)
        {
            return ElementId.InvalidElementId;
        }

        return ViewPlan.Create(document, y.Id, x).Id;
    }

    private ElementId GetFilledRegionTypeId()
    {
        var x = new FilteredElementCollector(document).OfClass(typeof(FilledRegionType)).FirstElementId();
        return x;
    }

    private ElementId GetLevelId()
    {
        var x = new FilteredElementCollector(document).OfClass(typeof(Level)).FirstElementId();
        return x;
    }

    private IList<Curve> GetBranchingCurves(IList<Curve> x, RTree<Curve> y)
    {
        var result = (from curve in x
            where HasBranchingEndpoint(curve, y)
            select curve
        ).ToList();
        return result;
    }

    private bool HasBranchingEndpoint(Curve x, RTree<Curve> y)
    {
        var result = Enumerable.Range(0, 2).Select(x.GetEndPoint).Any(vector => IsBranchingPoint(vector, x, y));
        return result;
    }

    private bool IsBranchingPoint(XYZ x, Curve y, RTree<Curve> curveTree)
    {
        var rectangle = rTreeBuilder.BuildIndex(x, 0.001, false);
        var neighbours = (from curve in curveTree.Intersects(rectangle)
                where curve != y
                select curve
            ).ToList();
        // Take(2) stops counting once a second touching curve is found; greater than one means at
        // least three curves meet here, as at a T-junction.
        var touching = (from curve in neighbours
                where HasEndpointAtPoint(curve, x)
                select curve
            ).Take(2)
            .Count();

        return touching > 1;
    }

    private IList<Curve> GetIntersectingCurves(IList<Curve> x, RTree<Curve> y)
    {
        var result = new List<Curve>();
        foreach (var curve in x)
        {
            var rectangle = rTreeBuilder.BuildIndex(curve, 0.001, false);
            var candidates = (from c in y.Intersects(rectangle)
                where c != curve
                select c
            ).ToList();
            // A curve is flagged if it crosses any neighbour anywhere except at a point both
            // curves end at.
            var crosses = candidates.Any(curve2 => CrossesAwayFromEndpoints(curve, curve2));
            if (crosses)
            {
                result.Add(curve);
            }
        }

        return result;
    }

    private bool CrossesAwayFromEndpoints(Curve x, Curve y)
    {
        var intersections = CurveIntersector.GetIntersections(x, y);
        if (!intersections.Any())
        {
            return false;
        }

        var firstEndpoints = new List<XYZ>
        {
            x.GetEndPoint(0),
            x.GetEndPoint(1)
        };
        var secondEndpoints = new List<XYZ>
        {
            y.GetEndPoint(0),
            y.GetEndPoint(1)
        };
        foreach (var point in intersections)
        {
            // Only a point that is an endpoint of both curves is excused. For example, two
            // segments sharing a corner are skipped, but a segment ending in the middle of another
            // returns true.
            if (firstEndpoints.Any(_ => _.IsAlmostEqualTo(point)) && secondEndpoints.Any(_ => _.IsAlmostEqualTo(point)))
            {
                continue;
            }

            return true;
        }

        return false;
    }

    private IList<Curve> GetOpenCurves(IList<Curve> x, RTree<Curve> y)
    {
        var result = (from curve in x
            where HasOpenEndpoint(curve, y)
            select curve
        ).ToList();
        return result;
    }

    private bool HasOpenEndpoint(Curve x, RTree<Curve> y)
    {
        var result = Enumerable.Range(0, 2).Select(x.GetEndPoint).Any(vector => IsOpenPoint(vector, x, y));
        return result;
    }

    private bool IsOpenPoint(XYZ x, Curve y, RTree<Curve> curveTree)
    {
        var rectangle = rTreeBuilder.BuildIndex(x, 0.001, false);
        var neighbours = (from curve in curveTree.Intersects(rectangle)
                where curve != y
                select curve
            ).ToList();
        // The endpoint is closed if any other curve ends within 2E-05 of it; a lone or dangling
        // end makes the curve open.
        var connected = neighbours.Any<Curve>(curve => HasEndpointAtPoint(curve, x));
        return !connected;
    }

    private bool HasEndpointAtPoint(Curve x, XYZ y)
    {
        // Example: an end at (0,0,0) and one at (0.00001,0,0) are 1E-05 apart and match; one at
        // (0.0001,0,0) does not.
        var result = Enumerable.Range(0, 2).Select(x.GetEndPoint).Any(vector => vector.DistanceTo(y) < 2E-05);
        return result;
    }

    private RTree<Curve> BuildCurveTree(IList<Curve> x)
    {
        var y = rTreeBuilder.BuildIndex(x, 0.001);
        return y;
    }

    private bool IsEmpty(IList<Curve> x)
    {
        var y = !x.Any();
        return y;
    }

    private void SetDocument(Document x)
    {
        document = x;
    }
}
