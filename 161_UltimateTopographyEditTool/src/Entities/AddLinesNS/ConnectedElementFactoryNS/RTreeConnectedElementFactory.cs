/*
 * Starting from a reference picked on an imported instance, finds the curve nearest the pick and
 * then every curve joined to it end to end, returning the pick and, when more than one curve was
 * found, the references of those joined curves. Curves come from the instance's geometry in the
 * active view and are indexed in an R-tree by their tessellated extents padded by Tolerance. The
 * tree field is rebuilt between the nearest-curve search and the chain walk, so the walk queries
 * only the other curves. Create sets the document field that the other methods read, so it must
 * run first.
 */
using Rectangle = RTree.Rectangle;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;

internal class RTreeConnectedElementFactory(ICurrentState currentState, ICurvesCollector curvesCollector) : IConnectedElementFactory
{
    private readonly ICurrentState _currentState = currentState;
    private readonly ICurvesCollector _curvesCollector = curvesCollector;
    private Document _doc;
    private RTree<Curve> _rTree;
    /// <summary>
    /// Serves both as the largest gap between two endpoints that still counts as joined and as the
    /// padding added on every side of each bounding box.
    /// </summary>
    private const double Tolerance = 0.1;

    /// <summary>
    /// Returns nothing for anything but an ImportInstance; otherwise returns the picked reference
    /// as the first group and any joined chain as the second.
    /// </summary>
    public IList<List<Reference>> Create(Reference reference)
    {
        _doc = _currentState.Document;
        if (_doc.GetElement(reference) is not ImportInstance importInstance)
        {
            return [];
        }

        IList<List<Reference>> references = [[reference]];

        IList<Curve> curves = CollectAllCurves(importInstance);
        // Maps the global pick point through the inverse of the instance's total transform into
        // the instance's own coordinates.
        XYZ point = GetPoint(importInstance, reference);
        IList<Curve> connectedCurves = CollectAllConnected(curves, point);
        // A chain of one is just the main curve, so it adds no second group.
        if (connectedCurves.Count > 1)
        {
            references.Add(connectedCurves.Select(s => s.Reference).ToList());
        }

        // Curves without a Reference would otherwise leave nulls in the groups.
        return references.Select(s => s.Where(x => x is not null).ToList()).ToList();
    }

    private XYZ GetPoint(ImportInstance importInstance, Reference reference) =>
        importInstance.GetTotalTransform().Inverse.OfPoint(reference.GlobalPoint);

    private IList<Curve> CollectAllCurves(ImportInstance importInstance)
    {
        GeometryElement geometryElement = importInstance.get_Geometry(new Options { View = _doc.ActiveView, ComputeReferences = true });

        HashSet<Curve> curvesSet = new(_curvesCollector.CollectCurves(geometryElement));

        return curvesSet.ToList();
    }

    private IList<Curve> CollectAllConnected(IList<Curve> curves, XYZ point)
    {
        if (!curves.Any())
        {
            return [];
        }

        List<Curve> restCurves = new(curves);

        _rTree = CollectRTree(curves.ToList());
        // A single point yields a cube 2×Tolerance wide; the point (1,2,3) becomes X 0.9–1.1, Y
        // 1.9–2.1, Z 2.9–3.1.
        Rectangle rectangle = GetRectangleFromPoints([point]);

        // Of the curves whose boxes meet or hold that cube, the one at the smallest distance from
        // the point becomes the start of the chain.
        Curve mainCurve = _rTree.Intersects(rectangle)
            .Union(_rTree.Contains(rectangle))
            .ToList()
            .OrderBy(x => x.Distance(point))
            .FirstOrDefault();
        if (mainCurve is null)
        {
            return [];
        }

        // The start curve is left out here, so the tree built for the walk holds only the other
        // curves.
        IList<Curve> curveList = restCurves.Except([mainCurve]).ToList();

        return FindConnectedCurve(mainCurve, curveList).ToList();
    }

    /// <summary>
    /// Walks depth-first with a stack; the chain set stops curves already taken from being pushed
    /// again.
    /// </summary>
    private IList<Curve> FindConnectedCurve(Curve mainCurve, IList<Curve> curveList)
    {
        Stack<Curve> curvesStack = new();
        curvesStack.Push(mainCurve);

        _rTree = CollectRTree(curveList.ToList());

        HashSet<Curve> chain = [];
        chain.Add(mainCurve);
        while (curvesStack.Count > 0)
        {
            Curve currentCurve = curvesStack.Pop();
            // Unbound or closed curves have no free ends to join; they are skipped and never enter
            // the chain.
            if (!currentCurve.IsBound || currentCurve.IsClosed)
            {
                continue;
            }

            chain.Add(currentCurve);
            IList<XYZ> xyzs = currentCurve.Tessellate();

            // The box spans the whole tessellated curve, so the tree query returns any curve
            // overlapping it anywhere, and the endpoint checks below narrow that set.
            Rectangle endRectangle = GetRectangleFromPoints(xyzs);

            IList<Curve> possibleCurves = GetPossibleCurves(endRectangle).Except([currentCurve]).ToList();

            IEnumerable<Curve> possibleConnectedCurves = possibleCurves
                .ToList()
                .Where(x => !x.IsClosed)
                .Where(possibleConnectedCurve =>
                {
                    if (!possibleConnectedCurve.IsBound)
                    {
                        return true;
                    }

                    // Any of the four end pairings counts; ends at (0,0,0) and (0.05,0,0) are 0.05
                    // apart, below 0.1, so they join.
                    if (possibleConnectedCurve.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance)
                    {
                        return true;
                    }

                    if (possibleConnectedCurve.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance)
                    {
                        return true;
                    }

                    if (possibleConnectedCurve.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance)
                    {
                        return true;
                    }

                    if (possibleConnectedCurve.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance)
                    {
                        return true;
                    }

                    return false;
                });

            // A curve can be pushed twice before it is popped because it joins the chain only when
            // popped; the set absorbs the repeat.
            foreach (Curve curve in possibleConnectedCurves.ToList().Where(x => !chain.Contains(x)))
            {
                curvesStack.Push(curve);
            }
        }

        return chain.ToList();
    }

    private RTree<Curve> CollectRTree(IList<Curve> curves)
    {
        RTree<Curve> rTree = new();
        foreach (Curve curve in curves)
        {
            Rectangle rectangle = GetRectangleFromCurve(curve);
            rTree.Add(rectangle, curve);
        }

        return rTree;
    }

    private Rectangle GetRectangleFromCurve(Curve curve)
    {
        IList<XYZ> points = curve.Tessellate();
        return GetRectangleFromPoints(points);
    }

    private IList<Curve> GetPossibleCurves(Rectangle endRectangle)
    {
        return _rTree
            .Intersects(endRectangle)
            .ToList();
    }

    private Rectangle GetRectangleFromPoints(IList<XYZ> points)
    {
        double minX = points.Min(x => x.X) - Tolerance;
        double maxX = points.Max(x => x.X) + Tolerance;

        double minY = points.Min(x => x.Y) - Tolerance;
        double maxY = points.Max(x => x.Y) + Tolerance;

        double minZ = points.Min(x => x.Z) - Tolerance;
        double maxZ = points.Max(x => x.Z) + Tolerance;

        // The arguments go in the order min X, min Y, max X, max Y, min Z, max Z, each narrowed to
        // float.
        return new Rectangle(
            (float) minX,
            (float) minY,
            (float) maxX,
            (float) maxY,
            (float) minZ,
            (float) maxZ);
    }
}
