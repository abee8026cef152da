/*
 * Takes one picked reference inside an imported drawing and collects the imported curves that
 * chain to it by touching bounding boxes. Curves come from the curve provider and are
 * deduplicated, and the pick is mapped into the import's local coordinates. The nearest curve to
 * the pick seeds a depth-first walk over an R-tree. Every box is padded by 0.1 on each axis, so
 * curves count as connected when their padded extents overlap, not only when their endpoints meet.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Extensions;

#endregion

internal sealed class ImportCurveGrouper : ReferenceCollectorBase
{
    /// <summary>
    /// Padding added to every side of every box. For example, the point (1, 2, 3) becomes the box
    /// 0.9–1.1, 1.9–2.1, 2.9–3.1.
    /// </summary>
    private const double _epsilon = 0.1;

    private readonly ModelContext _mainProvider;
    private readonly ICurveProvider _linesFromElementPipeRetrieverCreator;
    private Document _document;
    /// <summary>
    /// Rebuilt on each search: first over all curves, then over the curves left after the seed is
    /// removed.
    /// </summary>
    private RTree<Curve> _rTree;

    public ImportCurveGrouper(ModelContext mainProvider,
        ICurveProvider factory)
    {
        _mainProvider = mainProvider;
        _linesFromElementPipeRetrieverCreator = factory;
    }


    public IList<List<Reference>> GetLineReferencesFromImportInstance(Reference reference)
    {
        _document = _mainProvider.Document;

        var importInstance = _document.GetElement(reference) as ImportInstance;

        if (importInstance is null) return new List<List<Reference>>();

        var firstCurves = new List<List<Reference>>() { new List<Reference>() { reference } };

        var allCurves = GetAllCurvesFromImportInstance(importInstance);
        var pickedPoint = GetPickedXYZInImportInstanceCoordinates(importInstance, reference);

        var connectedCurves = GetAllConnectedCurves(allCurves, pickedPoint);

        // The picked reference is always the first group. A second group is added only when at
        // least two connected curves are found.
        if (connectedCurves.Count <= 1) return firstCurves.Select(t => t).ToList();

        firstCurves.Add(connectedCurves.Select(t => t.Reference).ToList());

        return firstCurves.Select(r => r).ToList();
    }

    private XYZ GetPickedXYZInImportInstanceCoordinates(ImportInstance import, Reference reference)
    {
        var transform = import.GetTotalTransform();
        var inverseTransform = transform.Inverse;

        // Applies the inverse of the instance's total transform to the pick's global point, which
        // gives the point in the import's own coordinates.
        return inverseTransform.OfPoint(reference.GlobalPoint);
    }

    private IList<Curve> GetAllCurvesFromImportInstance(ImportInstance import)
    {
        var options = new Options
        {
            View = _document.ActiveView,
            ComputeReferences = true
        };

        GeometryElement geomElem = import.get_Geometry(options);

        var importList = _linesFromElementPipeRetrieverCreator.GetCurves(geomElem);

        // The set drops duplicate curves under the set's own equality before the R-tree is built.
        return new HashSet<Curve>(importList).ToList();
    }

    private IList<Curve> GetAllConnectedCurves(IList<Curve> curves, XYZ pickedPoint)
    {
        var unconnectedCurves = curves.ToList();

        if (!curves.Any()) return new List<Curve>();

        _rTree = CreateRTree(curves.ToList());

        var pickedRectangle = CreateRectangleFromPoints(new List<XYZ>() { pickedPoint });

        // Candidates are curves whose boxes intersect or contain the padded pick box. The closest
        // is chosen by the distance from the pick to each curve's point at parameter 0, and an
        // empty candidate set yields an empty result.
        var firstCurve = _rTree.Intersects(pickedRectangle).Union(_rTree.Contains(pickedRectangle))
            .ToList()
            .OrderBy(c => c.GetPointAtParameter(0).DistanceTo(pickedPoint)).FirstOrDefault();

        if (firstCurve is null) return new List<Curve>();

        var connectedCurves = unconnectedCurves.Except(new List<Curve>() { firstCurve }).ToList();

        var connectedList = GetConnectedCurves(firstCurve, connectedCurves).ToList();

        return connectedList;
    }

    private IList<Curve> GetConnectedCurves(Curve baseCurve, IList<Curve> restCurves)
    {
        var connectedCurves = new HashSet<Curve>();
        var stack = new Stack<Curve>();

        _rTree = CreateRTree(restCurves.ToList());

        stack.Push(baseCurve);
        // The seed is added before the bound and closed checks, so it stays in the result even
        // when it is unbound or closed.
        connectedCurves.Add(baseCurve);

        while (stack.Count > 0)
        {
            var current = stack.Pop();

            // Unbound and closed curves are not expanded, so the walk does not pass through them.
            if (!current.IsBound) continue;
            if (current.IsClosed) continue;

            connectedCurves.Add(current);

            var tessellatedPoints = current.Tessellate();
            var rectangle = CreateRectangleFromPoints(tessellatedPoints);

            // Neighbours are any curves whose padded boxes overlap this curve's tessellated box.
            // Curves already in the result are filtered out, which keeps the stack from looping.
            var innerRestCurves = GetIntersectingCurves(rectangle)
                .Except(new List<Curve>() { current });

            var selectedCurves = innerRestCurves
                .Where(c => c.IsBound)
                .ToList()
                .Where(c => !c.IsClosed)
                .Where(c => !connectedCurves.Contains(c))
                .ToList();

            foreach (var curve in selectedCurves)
            {
                stack.Push(curve);
            }
        }

        return connectedCurves.ToList();
    }

    private RTree<Curve> CreateRTree(IList<Curve> curves)
    {
        var rTree = new RTree<Curve>();

        foreach (var curve in curves)
        {
            var rect = GetRectangleFromCurve(curve);

            rTree.Add(rect, curve);
        }

        return rTree;
    }

    private RTree.Rectangle GetRectangleFromCurve(Curve curve)
    {
        var tessellatedPoints = curve.Tessellate();

        return CreateRectangleFromPoints(tessellatedPoints);
    }

    private IList<Curve> GetIntersectingCurves(RTree.Rectangle rectangle)
    {
        return _rTree.Intersects(rectangle).ToList();
    }

    private RTree.Rectangle CreateRectangleFromPoints(IList<XYZ> points)
    {
        var xMin = points.Min(p => p.X) - _epsilon;
        var xMax = points.Max(p => p.X) + _epsilon;

        var yMin = points.Min(p => p.Y) - _epsilon;
        var yMax = points.Max(p => p.Y) + _epsilon;

        var zMin = points.Min(p => p.Z) - _epsilon;
        var zMax = points.Max(p => p.Z) + _epsilon;

        // The coordinates are narrowed to float because the R-tree rectangle stores float bounds.
        return new RTree.Rectangle((float) xMin, (float) yMin, (float) xMax, (float) yMax, (float) zMin, (float) zMax);
    }
}
