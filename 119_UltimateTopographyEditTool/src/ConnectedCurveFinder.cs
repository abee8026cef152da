/*
 * Finds the curves that form a connected chain through a picked point and returns them as
 * reference groups. GetReferenceGroups gathers the top-level geometry curves of every non-type
 * element that passes the provider's filter. It maps each curve to a reference of its element and
 * hands the curves to FindConnectedCurves. That method picks the closest curve whose padded box
 * touches the point's box, then CollectConnectedCurves walks outward depth-first through an R-tree
 * of the remaining curves. Each step rebuilds the shared curveTree field, so
 * FindIntersectingCurves only sees the tree that was built last.
 */
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ConnectedCurveFinder : IReferenceGroup
{
    private readonly IToolContext context;
    private readonly IFilterProvider2 filterProvider;
    private Document document;
    /// <summary>
    /// Spatial index over padded curve boxes; it holds all curves while the nearest curve is
    /// sought, and only the remaining candidates during traversal.
    /// </summary>
    private RTree<Curve> curveTree;

    public ConnectedCurveFinder(IToolContext toolContext, IFilterProvider2 provider)
    {
        context = toolContext;
        filterProvider = provider;
    }

    public IList<List<Reference>> GetReferenceGroups(Reference reference)
    {
        CurveReferenceMapHolder holder = new CurveReferenceMapHolder();
        document = context.Document;
        // The picked reference is always the first group; a second group is added only when at
        // least two curves are connected, so a lone curve or no hit returns just the pick.
        List<List<Reference>> groups = new List<List<Reference>> { new List<Reference> { reference } };
        holder.CurveReferenceMap = GetCurveReferences();
        IList<Curve> connected;
        List<Curve> curves = holder.CurveReferenceMap.Select(DelegateCache.SelectCurveFromPair ?? (DelegateCache.SelectCurveFromPair = DelegateCache.Instance.GetCurveFromPair)).ToList();
        XYZ point = reference.GlobalPoint;
        connected = FindConnectedCurves(curves, point);
        if (connected.Count > 1) groups.Add(connected.Select(new Func<Curve, Reference>(holder.GetReference)).ToList());
        return groups.Select(DelegateCache.CloneReferenceGroup ?? (DelegateCache.CloneReferenceGroup = DelegateCache.Instance.CloneGroup)).ToList();
    }

    private IList<Curve> FindConnectedCurves(IList<Curve> curves, XYZ point)
    {
        PointHolder holder = new PointHolder();
        holder.Point = point;
        // With no curves there is nothing to connect, so no tree is built.
        if (!curves.Any()) return new List<Curve>();
        List<Curve> remaining = new List<Curve>(curves);
        // A box around the single point, padded by 0.1 on every axis, so curves whose boxes come
        // within that margin of the point are hit.
        Rectangle pointBounds = GetBoundingRectangle(new List<XYZ> { holder.Point });
        curveTree = BuildCurveTree(curves.ToList());
        // Curves whose boxes overlap or contain the point box are the candidates; ordering by
        // DistanceToPoint picks the closest, and if none is found the result is empty.
        Curve nearest = curveTree.Intersects(pointBounds).Union(curveTree.Contains(pointBounds)).ToList().OrderBy(holder.DistanceToPoint).FirstOrDefault();
        if (nearest == null) return new List<Curve>();
        // The start curve is left out of the candidates, so the traversal tree cannot return it as
        // its own neighbour.
        List<Curve> others = remaining.Except(new List<Curve> { nearest }).ToList();
        return CollectConnectedCurves(nearest, others).ToList();
    }

    private IList<Curve> CollectConnectedCurves(Curve start, IList<Curve> candidates)
    {
        TraversalState state = new TraversalState();
        state.VisitedCurves = new HashSet<Curve>();
        Stack<Curve> pending = new Stack<Curve>();
        // Replaces the tree from FindConnectedCurves with one that holds only the candidates;
        // FindIntersectingCurves queries this tree below.
        curveTree = BuildCurveTree(candidates.ToList());
        pending.Push(start);
        // The start is marked visited before the loop, so it is in the result even if it is closed
        // or unbound and is therefore never expanded.
        state.VisitedCurves.Add(start);
        while (pending.Count > 0)
        {
            CurrentCurveHolder current = new CurrentCurveHolder();
            current.CurrentCurve = pending.Pop();
            // Only bound, open curves are expanded; a closed or unbound curve popped here is
            // neither added to the result nor searched from.
            if (current.CurrentCurve.IsBound && !current.CurrentCurve.IsClosed)
            {
                state.VisitedCurves.Add(current.CurrentCurve);
                IList<XYZ> points = current.CurrentCurve.Tessellate();
                // Tessellated points run along the whole curve, so the box covers the bulge of
                // arcs and splines, not just their end points.
                Rectangle bounds = GetBoundingRectangle(points);
                IEnumerable<Curve> neighbours = FindIntersectingCurves(bounds).Except(new List<Curve> { current.CurrentCurve });
                // A neighbour must pass three filters in turn: IsAcceptedCurve, IsAdjacent to the
                // current curve, and the traversal state's Accepts; the survivors are pushed for a
                // later pass.
                foreach (Curve neighbour in neighbours.Where(DelegateCache.CurveFilter ?? (DelegateCache.CurveFilter = DelegateCache.Instance.IsAcceptedCurve)).ToList().Where(current.IsAdjacent).Where(state.CurvePredicate ?? (state.CurvePredicate = state.Accepts)).ToList())
                {
                    pending.Push(neighbour);
                }
            }
        }
        // The result comes from a HashSet, so its order does not follow the chain.
        return state.VisitedCurves.ToList();
    }

    private IList<Curve> FindIntersectingCurves(Rectangle bounds)
    {
        return curveTree.Intersects(bounds).ToList();
    }

    private Rectangle GetBoundingRectangle(Curve curve)
    {
        IList<XYZ> points = curve.Tessellate();
        return GetBoundingRectangle(points);
    }

    private RTree<Curve> BuildCurveTree(IList<Curve> curves)
    {
        RTree<Curve> tree = new RTree<Curve>();
        foreach (Curve curve in curves)
        {
            Rectangle bounds = GetBoundingRectangle(curve);
            tree.Add(bounds, curve);
        }
        return tree;
    }

    private Rectangle GetBoundingRectangle(IList<XYZ> points)
    {
        // Each bound is padded by 0.1 and later cast to float; for points with X from 1 to 3, the
        // box spans 0.9 to 3.1.
        double minX = points.Min(DelegateCache.MinXSelector ?? (DelegateCache.MinXSelector = DelegateCache.Instance.SelectMinX)) - 0.1;
        double maxX = points.Max(DelegateCache.MaxXSelector ?? (DelegateCache.MaxXSelector = DelegateCache.Instance.SelectMaxX)) + 0.1;
        double minY = points.Min(DelegateCache.MinYSelector ?? (DelegateCache.MinYSelector = DelegateCache.Instance.SelectMinY)) - 0.1;
        double maxY = points.Max(DelegateCache.MaxYSelector ?? (DelegateCache.MaxYSelector = DelegateCache.Instance.SelectMaxY)) + 0.1;
        double minZ = points.Min(DelegateCache.MinZSelector ?? (DelegateCache.MinZSelector = DelegateCache.Instance.SelectMinZ)) - 0.1;
        double maxZ = points.Max(DelegateCache.MaxZSelector ?? (DelegateCache.MaxZSelector = DelegateCache.Instance.SelectMaxZ)) + 0.1;
        // This Rectangle constructor takes the X and Y corners first, then the Z range.
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private Dictionary<Curve, Reference> GetCurveReferences()
    {
        IList<Element> elements = CollectElements();
        return GetCurveReferences(elements);
    }

    private Dictionary<Curve, Reference> GetCurveReferences(IList<Element> elements)
    {
        // ToDictionary throws if the same curve key appears twice.
        return elements.SelectMany(SelectElementCurves).ToDictionary(DelegateCache.SelectCurveFromTuple ?? (DelegateCache.SelectCurveFromTuple = DelegateCache.Instance.GetCurveFromTuple), DelegateCache.SelectReferenceFromTuple ?? (DelegateCache.SelectReferenceFromTuple = DelegateCache.Instance.GetReferenceFromTuple));
    }

    private IList<ValueTuple<Curve, Reference>> GetElementCurves(Element element)
    {
        ElementReferenceHolder holder = new ElementReferenceHolder();
        // Default Options are used, and only top-level Curve objects of the geometry are kept;
        // solids and other objects are dropped.
        List<Curve> curves = new List<Curve>(element.get_Geometry(new Options()).OfType<Curve>());
        // Every curve of the element is paired with one Reference to the element itself, not to
        // the individual curve.
        holder.ElementReference = new Reference(element);
        return curves.Select(holder.PairWithReference).ToList();
    }

    private IList<Element> CollectElements()
    {
        ElementFilter filter = filterProvider.CreateFilter();
        // Element types are excluded, and the provider builds the filter anew on each call.
        return new FilteredElementCollector(document).WhereElementIsNotElementType().WherePasses(filter).ToElements();
    }

    private IEnumerable<ValueTuple<Curve, Reference>> SelectElementCurves(Element element)
    {
        return GetElementCurves(element);
    }

    private sealed partial class CurveReferenceMapHolder
    {
        public Dictionary<Curve, Reference> CurveReferenceMap;
    }

    private sealed partial class CurrentCurveHolder
    {
        public Curve CurrentCurve;
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Instance supplies the methods; the static fields cache the delegates built from them on
        /// first use.
        /// </summary>
        public static readonly DelegateCache Instance;

        public static Func<KeyValuePair<Curve, Reference>, Curve> SelectCurveFromPair;

        public static Func<Reference, bool> ReferenceFilter;

        public static Func<List<Reference>, List<Reference>> CloneReferenceGroup;

        public static Func<Curve, bool> CurveFilter;

        public static Func<XYZ, double> MinXSelector;

        public static Func<XYZ, double> MaxXSelector;

        public static Func<XYZ, double> MinYSelector;

        public static Func<XYZ, double> MaxYSelector;

        public static Func<XYZ, double> MinZSelector;

        public static Func<XYZ, double> MaxZSelector;

        public static Func<ValueTuple<Curve, Reference>, Curve> SelectCurveFromTuple;

        public static Func<ValueTuple<Curve, Reference>, Reference> SelectReferenceFromTuple;

        static DelegateCache()
        {
            Instance = new DelegateCache();
        }
    }

    private sealed partial class ElementReferenceHolder
    {
        public Reference ElementReference;
    }

    private sealed partial class PointHolder
    {
        public XYZ Point;
    }

    private sealed partial class TraversalState
    {
        /// <summary>
        /// Curves already taken into the chain; this set is also the traversal's result.
        /// </summary>
        public HashSet<Curve> VisitedCurves;

        public Func<Curve, bool> CurvePredicate;
    }
}
