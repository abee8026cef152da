/*
 * Turns a set of lines into segments that are cut wherever other lines or points touch them, in
 * two passes. First, every end point plus the points returned by the injected LineSplitter goes
 * through the point query with the tolerance and into an R-tree. Each line is then cut at the tree
 * points lying on it, and any segment whose end pair was already produced is dropped. Next, an
 * R-tree of those segments finds where they cross away from shared ends, and each segment is cut
 * there. If anything was cut, duplicates are removed again. The point query's index is cleared and
 * the outer logger step closed however the call ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class LineSplitter2 : ILineSimplifier {
    /// <summary>
    /// Supplies the extra points, found from the EnvLine inputs, that join the end points in the
    /// point tree.
    /// </summary>
    private readonly LineSplitter lineSplitter;
    /// <summary>
    /// Its index is cleared after every SimplifyLines call, in the finally block.
    /// </summary>
    private readonly ISpatialPointQuery pointQuery;
    private readonly ISpatialIndexBuilder indexBuilder;
    private readonly INewLogger logger;

    public LineSplitter2(LineSplitter a_lineSplitter, ISpatialPointQuery a_pointQuery, ISpatialIndexBuilder a_indexBuilder, INewLogger a_INewLogger) {
        lineSplitter = a_lineSplitter;
        pointQuery = a_pointQuery;
        indexBuilder = a_indexBuilder;
        logger = a_INewLogger;
    }
    /// <summary>
    /// Returns an empty list for empty input; otherwise the segments after both passes. maxError is
    /// both the search radius for points and the slack allowed beside and along each line.
    /// </summary>
    public IList<IRevitLine> SimplifyLines(Autodesk.Revit.DB.Document documento, IList<IRevitLine> a_List_IRevitLine, double maxError) {
        // Closed in the finally block, so this step ends even when a pass throws.
        var transaction = logger.StartNewStep(4);
        try {
            IList<IRevitLine> result = new List<IRevitLine>();
            if (a_List_IRevitLine.Any()) {
                var step = logger.StartNewStep(1);
                var points = CollectPoints(a_List_IRevitLine);
                var expandedPoints = ExpandPoints(points, maxError);
                // Shared by every line of the first pass: maps each segment end to the other ends
                // it has been joined to, so a segment already made from an earlier line is not
                // made again.
                var pointToTransverseIndex = new Dictionary<EnvPoint, HashSet<EnvPoint>>();
                var pointTree = indexBuilder.BuildIndex(expandedPoints, maxError);
                logger.FinishStep(step);
                step = logger.StartNewStep(1);
                var normalizedLines = SplitAtPoints(a_List_IRevitLine, maxError, pointTree, pointToTransverseIndex);
                logger.FinishStep(step);
                step = logger.StartNewStep(1);
                var filteredLines = SplitAtIntersections(normalizedLines);
                logger.FinishStep(step);

                // The crossing pass returns each line either unchanged or as two or more pieces,
                // so equal counts mean nothing was cut and the first pass's deduplication still
                // holds.
                if (filteredLines.Count == normalizedLines.Count) {
                    result = filteredLines;
                } else {
                    step = logger.StartNewStep(1);
                    result = ReduceLines(filteredLines);
                    logger.FinishStep(step);

                }

            }
            return result;
        } finally {
            // Runs even on failure, so the point query keeps no index from this call.
            pointQuery.ClearIndex();
            logger.FinishStep(transaction);

        }
    }

    private IList<IRevitLine> SplitAtIntersections(IList<IRevitLine> linesOrigen) {
        var state = new MergeState();
        state.Owner = this;
        state.Index = indexBuilder.BuildIndex(linesOrigen, 0.001);

        // Each line is looked up against the whole tree, so both lines of a crossing get cut
        // there.
        return linesOrigen.SelectMany(state.SplitLine).ToList();
    }

    /// <summary>
    /// The pieces of the crossing pass, each kept once (a piece made from both crossing lines is one).
    /// </summary>
    private IList<IRevitLine> ReduceLines(IList<IRevitLine> lines) {
        return RemoveDuplicates(lines, new Dictionary<EnvPoint, HashSet<EnvPoint>>());
    }

    /// <summary>
    /// Collects the points where other indexed lines cross this one, sorts them by parameter, and
    /// chains the line's own ends around them. Example: (0,0)-(10,0) crossed by (5,-1)-(5,1) gives
    /// (0,0),(5,0),(10,0), hence two pieces.
    /// </summary>
    private IList<IRevitLine> SplitLineAtIntersections(IRevitLine line, RTree.RTree<IRevitLine> y) {
        var context = new LineSplitContext();
        context.Owner = this;
        context.Line = line;
        var rect = indexBuilder.ComputeBounds(context.Line, 0.001, false);
        // The query also returns the line itself; it shares both its ends, so it yields null and
        // is filtered out.
        var points = y.Intersects(rect).Select(context.IntersectWith)
            .Where(DelegateCache.IsValidPoint ?? (DelegateCache.IsValidPoint = DelegateCache.Instance.IsValid))
            .OrderBy(context.GetParameter).ToList();
        // With no crossing the original line is returned rather than rebuilt.
        if (!points.Any())
            return new List<IRevitLine> { line };

        points.Insert(0, line.GetEndPoint(0));
        points.Add(line.GetEndPoint(1));
        return BuildLines(points);
    }
    /// <summary>
    /// Lines sharing any end point count as not crossing, so lines meeting end to end are never cut
    /// at that node. Otherwise the result is whatever Intersect returns, and the caller filters out
    /// null.
    /// </summary>
    private EnvPoint GetIntersection(IRevitLine a, IRevitLine b) {
        var ends = new IntersectionContext();
        ends.FirstEndPoints = GetEndPoints(a);
        ends.SecondEndPoints = GetEndPoints(b);

        if (ends.FirstEndPoints.Any(ends.IsInSecondEnds) || ends.SecondEndPoints.Any(ends.IsInFirstEnds)) {
            return null;
        }

        return a.Intersect(b);
    }

    /// <summary>
    /// Cuts every line at the indexed points and concatenates the pieces; all lines share one
    /// adjacency dictionary.
    /// </summary>
    private IList<IRevitLine> SplitAtPoints(IList<IRevitLine> list, double x, RTree.RTree<EnvPoint> pointTree, Dictionary<EnvPoint, HashSet<EnvPoint>> diccionario) {
        var context = new OverlapContext();
        context.Owner = this;
        context.Tolerance = x;
        context.Index = pointTree;
        context.Adjacency = diccionario;
        return list.SelectMany(context.SplitLine).ToList();
    }

    private IList<IRevitLine> SplitLineAtPoints(IRevitLine line, double x, RTree.RTree<EnvPoint> pointTree, Dictionary<EnvPoint, HashSet<EnvPoint>> diccionario) {
        var state = new LineSplitState();
        state.Line = line;
        state.Tolerance = x;
        var rect = indexBuilder.ComputeBounds(state.Line, state.Tolerance, false);
        // A tree point is kept if it lies within Tolerance of the line and its parameter is at
        // most Tolerance past either end; kept points are then ordered along the line. Example:
        // tolerance 0.01 and parameters 0 to 10 accept a point projecting at -0.005 but not one at
        // -0.02.
        var pointsInline = pointTree.Intersects(rect).Select(state.ToCandidate)
            .Where(state.IsCandidate)
            .OrderBy(DelegateCache.GetTupleDistance ?? (DelegateCache.GetTupleDistance = DelegateCache.Instance.TupleDistance))
            .Select(DelegateCache.GetTuplePoint ?? (DelegateCache.GetTuplePoint = DelegateCache.Instance.TuplePoint)).ToList();

        // If fewer than two points are left, no pieces are made, since BuildLines needs two.
        var expandedPoints = FilterEndPoints(line, pointsInline);
        var rectas = BuildLines(expandedPoints);
        // Because the dictionary is shared, a piece whose ends an earlier line already registered
        // is dropped here.
        return RemoveDuplicates(rectas, diccionario);
    }
    /// <summary>
    /// Keeps the first line for each unordered pair of end points, so a line from B to A duplicates
    /// one from A to B. Matching uses EnvPoint equality.
    /// </summary>
    private IList<IRevitLine> RemoveDuplicates(IList<IRevitLine> lista, Dictionary<EnvPoint, HashSet<EnvPoint>> indicePuntosRemanentes) {
        var resultado = new List<IRevitLine>();
        foreach (var linea in lista) {
            if (IsRegistered(linea, indicePuntosRemanentes))
                continue;

            RegisterLine(linea, indicePuntosRemanentes);
            resultado.Add(linea);
        }
        return resultado;
    }
    /// <summary>
    /// Records the pair both ways, so a lookup succeeds from either end.
    /// </summary>
    private void RegisterLine(IRevitLine line, Dictionary<EnvPoint, HashSet<EnvPoint>> indicePuntosRemanentes) {
        var lineaPuntos = GetEndPoints(line);
        AddToIndex(lineaPuntos[0], lineaPuntos[1], indicePuntosRemanentes);
        AddToIndex(lineaPuntos[1], lineaPuntos[0], indicePuntosRemanentes);
    }
    private void AddToIndex(EnvPoint keyPoint, EnvPoint valuePoint, Dictionary<EnvPoint, HashSet<EnvPoint>> indicePuntosRemanentes) {
        if (!indicePuntosRemanentes.ContainsKey(keyPoint))
            indicePuntosRemanentes.Add(keyPoint, new HashSet<EnvPoint>());

        indicePuntosRemanentes[keyPoint].Add(valuePoint);
    }

    /// <summary>
    /// True when this end pair, in either order, is already in the index.
    /// </summary>
    private bool IsRegistered(IRevitLine x, Dictionary<EnvPoint, HashSet<EnvPoint>> pointsSet) {
        var lineaPuntos = GetEndPoints(x);
        var rs = (pointsSet.ContainsKey(lineaPuntos[0]) && pointsSet[lineaPuntos[0]].Contains(lineaPuntos[1]))
                 || (pointsSet.ContainsKey(lineaPuntos[1]) && pointsSet[lineaPuntos[1]].Contains(lineaPuntos[0]));
        return rs;
    }
    /// <summary>
    /// Joins consecutive points into lines: n points give n-1 lines, and zero or one point gives
    /// none.
    /// </summary>
    private IList<IRevitLine> BuildLines(IList<EnvPoint> x) {
        var result = new List<IRevitLine>();
        for (var i = 0; i < x.Count - 1; i++) {
            result.Add(new EnvLine(x[i], x[i + 1]));
        }
        return result;
    }
    /// <summary>
    /// Several points may project within Epsilon of a line's start or end. From each group only the
    /// point nearest that end is kept, so no tiny pieces form there. Example: parameters 0, 0, 4
    /// and 10, where the second 0 lies off the start point, leave the start point, 4 and 10, hence
    /// two pieces.
    /// </summary>
    private IList<EnvPoint> FilterEndPoints(IRevitLine line, List<EnvPoint> todosLosPuntos) {
        var context = new EndpointContext();
        context.Line = line;
        context.StartParameter = context.Line.GetEndParameter(0);
        context.StartPoint = context.Line.GetEndPoint(0);

        var puntosDentro = todosLosPuntos.Where(context.MatchesStart).ToList();
        var puntoInicial = puntosDentro.OrderBy(context.StartKey).FirstOrDefault();
        var elementosIntermedios = puntosDentro.Except(new List<EnvPoint>() { puntoInicial }).ToList();

        context.EndParameter = context.Line.GetEndParameter(1);
        context.EndPoint = context.Line.GetEndPoint(1);
        var puntosDentro2 = todosLosPuntos.Where(context.MatchesEnd).ToList();
        var puntofinal = puntosDentro2.OrderBy(context.EndKey).FirstOrDefault();
        var elementosIntermedios2 = puntosDentro2.Except(new List<EnvPoint>() { puntofinal }).ToList();

        // Except also drops repeated points, so one point listed twice cannot produce a
        // zero-length piece.
        return todosLosPuntos.Except(elementosIntermedios).Except(elementosIntermedios2).ToList();
    }

    /// <summary>
    /// The tree holds the points this query returns, not the raw points.
    /// </summary>
    private IList<EnvPoint> ExpandPoints(IList<EnvPoint> puntos, double x) {
        return pointQuery.FindPointsWithin(puntos, x, false);
    }

    /// <summary>
    /// The end points of every line, followed by the points the LineSplitter finds between lines.
    /// </summary>
    private IList<EnvPoint> CollectPoints(IList<IRevitLine> todas) {
        var puntosOriginales = GetAllEndPoints(todas);
        var puntosNuevosGenerados = GetGeneratedPoints(todas);

        return puntosOriginales.Concat(puntosNuevosGenerados).ToList();
    }
    private IList<EnvPoint> GetGeneratedPoints(IList<IRevitLine> x) {
        // Only EnvLine instances are passed on; other IRevitLine kinds add end points but no
        // generated points.
        return lineSplitter.FindIntersectionPoints(x.OfType<EnvLine>().ToList());
    }

    private IList<EnvPoint> GetAllEndPoints(IList<IRevitLine> todas) {
        return todas.SelectMany(GetEndPoints).ToList();
    }
    /// <summary>
    /// Two points: the start at index 0 and the end at index 1.
    /// </summary>
    private IList<EnvPoint> GetEndPoints(IRevitLine line) {
        return Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
    }
    private sealed partial class LineSplitState {
        /// <summary>
        /// Holds one line and the tolerance for the filters of SplitLineAtPoints.
        /// </summary>
        public IRevitLine Line;
        public double Tolerance;

        /// <summary>The point with its projection on the line (the point there and its parameter).</summary>
        internal (EnvPoint c, (EnvPoint, double d) e) ToCandidate(EnvPoint point) => (point, Line.Project(point));

        /// <summary>A point within the tolerance of the line, between its ends.</summary>
        internal bool IsCandidate((EnvPoint c, (EnvPoint, double d) e) candidate) =>
            candidate.c.DistanceTo(candidate.e.Item1) <= Tolerance
            && candidate.e.d >= Line.GetEndParameter(0) - Tolerance
            && candidate.e.d <= Line.GetEndParameter(1) + Tolerance;
    }
    private sealed partial class MergeState {
        public LineSplitter2 Owner;
        /// <summary>
        /// Built once per crossing pass and reused for every line.
        /// </summary>
        public RTree.RTree<IRevitLine> Index;

        internal IEnumerable<IRevitLine> SplitLine(IRevitLine line) => Owner.SplitLineAtIntersections(line, Index);
    }

    [Serializable]
    private sealed partial class DelegateCache {
        /// <summary>
        /// The static delegate fields are filled from this instance the first time a query needs
        /// them, then reused.
        /// </summary>
        public static readonly DelegateCache Instance = new DelegateCache();

        public static Func<IRevitLine, IEnumerable<EnvPoint>> PointsOfLine;

        public static Func<EnvPoint, bool> IsDistinctPoint;

        public static Func<EnvPoint, bool> IsValidPoint;

        public static Func<(EnvPoint c, (EnvPoint, double d) e), double> GetTupleDistance;

        public static Func<(EnvPoint c, (EnvPoint, double d) e), EnvPoint> GetTuplePoint;

        /// <summary>An intersection that was found.</summary>
        internal bool IsValid(EnvPoint point) => point is not null;

        /// <summary>Where the candidate lies along the line (its parameter).</summary>
        internal double TupleDistance((EnvPoint c, (EnvPoint, double d) e) candidate) => candidate.e.d;

        /// <summary>The candidate point itself, so that lines meeting there share it.</summary>
        internal EnvPoint TuplePoint((EnvPoint c, (EnvPoint, double d) e) candidate) => candidate.c;
    }

    /// <summary>
    /// Holds both lines' end points so GetIntersection can test for a shared end with Contains,
    /// that is, with EnvPoint equality.
    /// </summary>
    private sealed class IntersectionContext {
        public IList<EnvPoint> SecondEndPoints;
        public IList<EnvPoint> FirstEndPoints;

        internal bool IsInSecondEnds(EnvPoint p) {
            return SecondEndPoints.Contains(p);
        }

        internal bool IsInFirstEnds(EnvPoint p) {
            return FirstEndPoints.Contains(p);
        }
    }

    private sealed partial class OverlapContext {
        /// <summary>
        /// Carries the first pass's arguments so each line can be split through a method group.
        /// </summary>
        public LineSplitter2 Owner;
        public double Tolerance;
        public RTree.RTree<EnvPoint> Index;
        public Dictionary<EnvPoint, HashSet<EnvPoint>> Adjacency;

        internal IEnumerable<IRevitLine> SplitLine(IRevitLine line) => Owner.SplitLineAtPoints(line, Tolerance, Index, Adjacency);
    }

    private sealed partial class LineSplitContext {
        public LineSplitter2 Owner;
        public IRevitLine Line;

        /// <summary>Where the other line crosses this one (null when they only share an end or do not cross).</summary>
        internal EnvPoint IntersectWith(IRevitLine other) => Owner.GetIntersection(Line, other);

        /// <summary>
        /// The parameter of the point's projection, used to order crossings from the start to the
        /// end of the line.
        /// </summary>
        internal double GetParameter(EnvPoint point) => Line.Project(point).Param;
    }

    private sealed partial class EndpointContext {
        /// <summary>
        /// Start values are set before MatchesStart and StartKey run; end values are set only
        /// before MatchesEnd and EndKey.
        /// </summary>
        public IRevitLine Line;
        public double StartParameter;
        public EnvPoint StartPoint;
        public double EndParameter;
        public EnvPoint EndPoint;

        /// <summary>A point at the line's start (its parameter there, within the tool's tolerance).</summary>
        internal bool MatchesStart(EnvPoint point) => Math.Abs(Line.Project(point).Param - StartParameter) <= ResultingSurfaceIoC.Utils.Constants.Epsilon;

        internal bool MatchesEnd(EnvPoint point) => Math.Abs(Line.Project(point).Param - EndParameter) <= ResultingSurfaceIoC.Utils.Constants.Epsilon;

        /// <summary>
        /// Among the points matching the start, the one nearest the start point is kept.
        /// </summary>
        internal double StartKey(EnvPoint point) => point.DistanceTo(StartPoint);

        internal double EndKey(EnvPoint point) => point.DistanceTo(EndPoint);
    }

    private sealed class PointMapContext {
        public ISpatialPointQuery PointSimplifier;
        public Func<EnvPoint, EnvPoint> Transform;
    }
}
