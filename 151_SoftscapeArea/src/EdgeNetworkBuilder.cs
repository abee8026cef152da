/*
 * Turns the outline curves of a set of loops into one graph of nodes and edges, lets a user move a
 * node or a whole segment, and writes the result back to DirectShape elements and to the loop
 * outlines. The constructor builds everything at once. Outline curves that have a shape in
 * segmentShapes become segments, and each segment is cut wherever another segment's endpoint lies
 * on it. Points the XyzComparer treats as equal become one node, so loops that touch share nodes.
 * MoveNode shifts nodes inside a Revit transaction, slides the unmoved split nodes of each
 * affected curve back to their old fractions along it, and redraws every affected shape.
 * RebuildProfiles is a separate step that merges each curve's pieces again and replaces a loop's
 * outline only when some curve no longer matches its stored one.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal sealed class EdgeNetworkBuilder
{
    private readonly Document _document;
    private readonly List<LoopNode> _loops;
    private readonly Guid _activeLoopId;
    /// <summary>
    /// Every node created in Build; MoveNode searches it for the node holding a picked point shape.
    /// </summary>
    private List<SelectionState> _nodes = new List<SelectionState>();
    /// <summary>
    /// All edge pieces; pieces of one split outline curve share an owner and index, and later code
    /// regroups them by that pair.
    /// </summary>
    private List<Edge2> _edges = new List<Edge2>();
    /// <summary>
    /// DirectShape elements by id, filled lazily by SetShape and shared with Edge2.UpdateGeometry,
    /// so a found element is looked up in the document only once.
    /// </summary>
    private Dictionary<ElementId, DirectShape> _shapes = new Dictionary<ElementId, DirectShape>();

    public EdgeNetworkBuilder(Document document, List<LoopNode> loops, Guid activeLoopId, Dictionary<ElementId, PickResult> segmentShapes, Dictionary<ElementId, ConnectorData> nodeShapes, bool flag)
    {
        _document = document;
        _loops = loops;
        _activeLoopId = activeLoopId;
        Build(segmentShapes, nodeShapes, flag);
    }

    private void Build(Dictionary<ElementId, PickResult> segmentShapes, Dictionary<ElementId, ConnectorData> nodeShapes, bool flag)
    {
        var usedShapeIds = new HashSet<ElementId>();
        var nodesByPoint = new Dictionary<XYZ, SelectionState>(new XyzComparer());
        var segments = new List<SegmentData>();
        // Each entry holds the active loop's token and curve index, the other loop's token and
        // index, then the normalized parameters on the active segment where the other segment's
        // start and end project.
        var overlaps = new List<(Guid, int, Guid, int, double, double)>();

        using (var enumerator = _loops.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var loop = enumerator.Current;
                var curves = loop.GetOutline().ToList();

                var index = 0;
                while (index < curves.Count)
                {
                    var curve = curves[index];
                    // Takes the first shape not yet used whose pick result names this loop and
                    // curve index; usedShapeIds stops one shape from being claimed twice when
                    // several entries match.
                    var match = segmentShapes.Where(delegate (KeyValuePair<ElementId, PickResult> kvp)
                    {
                        return kvp.Value.GetIdentifier() == loop.GetToken() && kvp.Value.GetIndex() == index;
                    }).FirstOrDefault(delegate (KeyValuePair<ElementId, PickResult> kvp)
                    {
                        return !usedShapeIds.Contains(kvp.Key);
                    });

                    // A default pair means no shape was found, so this curve gets no segment and
                    // never appears in the graph.
                    if (!match.Equals(default(KeyValuePair<ElementId, PickResult>)))
                    {
                        usedShapeIds.Add(match.Key);
                        segments.Add(new SegmentData
                        {
                            StartPoint = curve.GetEndPoint(0),
                            EndPoint = curve.GetEndPoint(1),
                            UniqueId = loop.GetToken(),
                            Index = index,
                            TargetId = match.Key,
                            Thickness = 0.0,
                            Profile = loop
                        });
                    }
                    index++;
                }
            }
        }

        var splitSegments = new List<SegmentData>();
        foreach (var segment in segments)
        {
            var line = Line.CreateBound(segment.StartPoint, segment.EndPoint);
            // Split points keyed by normalized parameter along this segment; keys 0 and 1 hold its
            // own ends, and the sorted keys give the order of the pieces.
            var splits = new SortedDictionary<double, XYZ>();
            splits.Add(0.0, segment.StartPoint);
            splits.Add(1.0, segment.EndPoint);
            foreach (var other in segments)
            {
                if (!ReferenceEquals(segment, other))
                {
                    // For a collinear overlap both ends of the other segment are projected onto
                    // this one, so shared stretches end on common split points.
                    if (CurveLoopGeometry.AreLinesCollinearOverlap(Line.CreateBound(other.StartPoint, other.EndPoint), line))
                    {
                        var startProjection = line.Project(other.StartPoint);
                        var endProjection = line.Project(other.EndPoint);
                        // -1 marks a missing projection; the value is only used when the
                        // projection exists.
                        var startParameter = startProjection != null ? line.ComputeNormalizedParameter(startProjection.Parameter) : -1.0;
                        var endParameter = endProjection != null ? line.ComputeNormalizedParameter(endProjection.Parameter) : -1.0;
                        if (startProjection != null)
                        {
                            AddSplitPoint(splits, startParameter, other.StartPoint);
                        }
                        if (endProjection != null)
                        {
                            AddSplitPoint(splits, endParameter, other.EndPoint);
                        }
                        // Only overlaps between the active loop's segments and other loops'
                        // segments are recorded, and only when both ends projected.
                        if (segment.UniqueId == _activeLoopId && other.UniqueId != _activeLoopId && startProjection != null && endProjection != null)
                        {
                            overlaps.Add((segment.UniqueId, segment.Index, other.UniqueId, other.Index, startParameter, endParameter));
                        }
                    }
                    else
                    {
                        // When not collinear, the other segment's ends split this one only where
                        // they lie on it, as at a T-junction.
                        AddProjectedSplitPoint(line, other.StartPoint, splits);
                        AddProjectedSplitPoint(line, other.EndPoint, splits);
                    }
                }
            }

            var parameters = splits.Keys.ToList();
            for (var i = 0; i < parameters.Count - 1; i++)
            {
                var from = parameters[i];
                var to = parameters[i + 1];
                // Pieces narrower than 1e-6 in parameter, such as between two nearly coinciding
                // keys, are dropped.
                if (!(Math.Abs(to - from) < 1e-06))
                {
                    // Thickness and Spacing carry the piece's start and end parameters. Example:
                    // keys 0, 0.4 and 1 give pieces [0, 0.4] and [0.4, 1], with Thickness 0 and
                    // 0.4.
                    splitSegments.Add(new SegmentData
                    {
                        StartPoint = splits[from],
                        EndPoint = splits[to],
                        UniqueId = segment.UniqueId,
                        Index = segment.Index,
                        TargetId = segment.TargetId,
                        Thickness = from,
                        Spacing = to,
                        Profile = segment.Profile
                    });
                }
            }
        }

        foreach (var segment in splitSegments)
        {
            // Pieces ending on points the comparer treats as equal get the same node, which is
            // what joins segments of different loops.
            var startNode = GetOrCreateNode(nodesByPoint, segment.StartPoint);
            var endNode = GetOrCreateNode(nodesByPoint, segment.EndPoint);
            var edge = new Edge2();
            edge.SetStart(startNode);
            edge.SetEnd(endNode);
            edge.SetUid(segment.UniqueId);
            edge.SetIndex(segment.Index);
            // The value stored with SetLength is the piece's start parameter, not a length; later
            // code orders pieces by it and scales positions by it.
            edge.SetLength(segment.Thickness);
            edge.SetShapeId(segment.TargetId);
            edge.SetOwner(segment.Profile);
            // Each node lists its incident edges; SharesSegmentWithNodes and RealignCollinearNodes
            // walk these lists.
            startNode.GetElements().Add(edge);
            endNode.GetElements().Add(edge);
            _edges.Add(edge);
        }

        foreach (var overlap in overlaps)
        {
            // first is the active segment's piece starting at the other segment's start
            // projection, matched within 0.001; second is the first piece found for the other
            // segment, whichever part of it that is.
            var first = _edges.FirstOrDefault(e => e.GetUid() == overlap.Item1 && e.GetIndex() == overlap.Item2 && AreParametersClose(e.GetLength(), overlap.Item5));
            var second = _edges.FirstOrDefault(e => e.GetUid() == overlap.Item3 && e.GetIndex() == overlap.Item4);
            if (first != null && second != null && !ReferenceEquals(first, second))
            {
                // Pieces that already share a node are left alone; otherwise the other piece and
                // both parameters are attached to the active piece as a SketchPlaneSettings entry.
                if (!(ReferenceEquals(first.GetStart(), second.GetStart()) || ReferenceEquals(first.GetStart(), second.GetEnd()) || ReferenceEquals(first.GetEnd(), second.GetStart()) || ReferenceEquals(first.GetEnd(), second.GetEnd())))
                {
                    var settings = new SketchPlaneSettings();
                    settings.SetOptions(second);
                    settings.SetBaseOffset(overlap.Item5);
                    settings.SetTopOffset(overlap.Item6);
                    first.GetSegments().Add(settings);
                }
            }
        }

        foreach (var pair in nodeShapes)
        {
            SelectionState node;
            // A node shape is linked only if its position matches a node's point; unmatched shapes
            // are ignored.
            if (nodesByPoint.TryGetValue(pair.Value.GetPosition(), out node))
            {
                node.Reference2(pair.Key);
            }
        }
    }

    /// <summary>
    /// Returns the node for a point, creating it and registering it in both the lookup and _nodes
    /// the first time the point is seen.
    /// </summary>
    private SelectionState GetOrCreateNode(Dictionary<XYZ, SelectionState> nodesByPoint, XYZ point)
    {
        SelectionState node;
        if (!nodesByPoint.TryGetValue(point, out node))
        {
            node = new SelectionState();
            node.Origin2(point);
            nodesByPoint[point] = node;
            _nodes.Add(node);
        }
        return node;
    }

    /// <summary>
    /// Parameters within 0.0001 of either end are ignored so the segment keeps its own end points.
    /// A parameter within 0.0001 of an existing key replaces that key's point instead of adding a
    /// near-duplicate key. Example: with key 0.5 present, 0.50005 overwrites splits[0.5].
    /// </summary>
    private void AddSplitPoint(SortedDictionary<double, XYZ> splits, double parameter, XYZ point)
    {
        if (parameter < 0.0001 || parameter > 0.9999)
        {
            return;
        }
        foreach (var key in splits.Keys.ToList())
        {
            if (Math.Abs(key - parameter) < 0.0001)
            {
                splits[key] = point;
                return;
            }
        }
        splits.Add(parameter, point);
    }

    private bool AreParametersClose(double first, double second)
    {
        return Math.Abs(first - second) < 0.001;
    }

    /// <summary>
    /// id is tried first as a node's point shape, then as a segment shape. For a segment shape,
    /// both end nodes of each piece carrying it move, so every split node on that segment moves
    /// too. Selection is cleared on all nodes and set only on moved ones; if nothing matches, no
    /// transaction starts.
    /// </summary>
    public void MoveNode(ElementId id, XYZ offset)
    {
        foreach (var node in _nodes)
        {
            node.IsSelected2(false);
        }

        var moved = new HashSet<SelectionState>();
        var picked = _nodes.FirstOrDefault(n => n.GetReference() == id);
        if (picked != null)
        {
            moved.Add(picked);
        }
        else
        {
            foreach (var edge in _edges.Where(e => e.GetShapeId() == id).ToList())
            {
                moved.Add(edge.GetStart());
                moved.Add(edge.GetEnd());
            }
        }
        if (!moved.Any())
        {
            return;
        }

        // The name comes from the resource table.
        using (var transaction = new Transaction(_document, ResourceStrings.ahr(-1037881782)))
        {
            transaction.Start();
            foreach (var node in moved)
            {
                node.Origin2(node.Origin2() + offset);
                node.IsSelected2(true);
                if (node.GetReference() != ElementId.InvalidElementId)
                {
                    // A node with a point shape has its DirectShape redrawn at the new position.
                    SetShape(node.GetReference(), Point.Create(node.Origin2()));
                }
            }

            // Runs before edge geometry is refreshed, so redrawn lines use the realigned interior
            // nodes.
            RealignCollinearNodes(moved);

            var updatedEdges = new HashSet<Edge2>();
            var shapeIds = new HashSet<ElementId>();
            foreach (var edge in _edges)
            {
                // An edge is refreshed if it touches a moved node or is a sibling piece of one
                // that does, since realignment may have moved its ends.
                if (moved.Contains(edge.GetStart()) || moved.Contains(edge.GetEnd()) || SharesSegmentWithNodes(edge, moved))
                {
                    if (!updatedEdges.Contains(edge))
                    {
                        updatedEdges.Add(edge);
                        edge.UpdateGeometry(_shapes, _document);
                        if (edge.GetShapeId() != ElementId.InvalidElementId)
                        {
                            shapeIds.Add(edge.GetShapeId());
                        }
                    }
                }
            }

            // A shape spans all pieces of one segment, so it is redrawn from every piece carrying
            // its id, not only the refreshed ones. A shape whose pieces all give null lines keeps
            // its old geometry.
            foreach (var shapeId in shapeIds)
            {
                var shapeEdges = _edges.Where(e => e.GetShapeId() == shapeId).ToList();
                var curves = new List<Curve>();
                foreach (var edge in shapeEdges)
                {
                    var line = edge.BuildLine();
                    if (line != null)
                    {
                        curves.Add(line);
                    }
                }
                if (CollectionChecks.HasItems(curves))
                {
                    SetShape(shapeId, curves.ToArray());
                }
            }
            transaction.Commit();
        }
    }

    private bool SharesSegmentWithNodes(Edge2 edge, HashSet<SelectionState> nodes)
    {
        // True when some moved node has an incident edge from the same loop curve (same owner and
        // index) as this edge.
        return nodes.Any(n => n.GetElements().Any(e => e.GetOwner() == edge.GetOwner() && e.GetIndex() == edge.GetIndex()));
    }

    /// <summary>
    /// For each loop curve touched by a moved node, puts every unmoved interior split node back at
    /// its original fraction of the line between the curve's first and last nodes. Example: the
    /// first node is at (0,0,0), the last has moved to (10,0,0), and the piece after a node starts
    /// at 0.4, so that node goes to (4,0,0).
    /// </summary>
    private void RealignCollinearNodes(HashSet<SelectionState> moved)
    {
        var keys = new HashSet<(LoopNode, int)>();
        foreach (var node in moved)
        {
            foreach (var edge in node.GetElements())
            {
                keys.Add((edge.GetOwner(), edge.GetIndex()));
            }
        }

        foreach (var key in keys)
        {
            // Ordering by start parameter puts the pieces in their order along the original curve.
            var chain = _edges.Where(e => e.GetOwner() == key.Item1 && e.GetIndex() == key.Item2).OrderBy(e => e.GetLength()).ToList();
            if (chain.Count < 2)
            {
                continue;
            }
            var firstNode = chain.First().GetStart();
            var lastNode = chain.Last().GetEnd();
            var origin = firstNode.Origin2();
            // direction is not normalized, so scaling it by a parameter in [0, 1] lands between
            // the two end nodes.
            var direction = lastNode.Origin2() - origin;
            // Coinciding end nodes give no line to place nodes on, so this curve is skipped.
            if (direction.GetLength() < 1e-06)
            {
                continue;
            }
            foreach (var edge in chain)
            {
                if (edge.GetEnd() == lastNode)
                {
                    continue;
                }
                var node = edge.GetEnd();
                // Moved nodes keep the position the user gave them.
                if (moved.Contains(node))
                {
                    continue;
                }
                var next = chain.FirstOrDefault(e => e.GetStart() == edge.GetEnd());
                if (next != null)
                {
                    // The next piece's start parameter is this node's fraction along the curve.
                    var position = origin + direction * next.GetLength();
                    node.Origin2(position);
                    if (node.GetReference() != ElementId.InvalidElementId)
                    {
                        SetShape(node.GetReference(), Point.Create(position));
                    }
                }
            }
        }
    }

    private void SetShape(ElementId id, GeometryObject geometry)
    {
        SetShape(id, new GeometryObject[] { geometry });
    }

    /// <summary>
    /// Resolves id to a DirectShape through the _shapes cache, then replaces its geometry. Ids that
    /// are not DirectShapes, or whose element is no longer valid, are skipped.
    /// </summary>
    private void SetShape(ElementId id, GeometryObject[] geometry)
    {
        DirectShape shape;
        if (!_shapes.TryGetValue(id, out shape))
        {
            shape = _document.GetElement(id) as DirectShape;
            if (shape != null)
            {
                _shapes[id] = shape;
            }
        }
        if (shape != null && shape.IsValidObject)
        {
            shape.SetShape(geometry);
        }
    }

    /// <summary>
    /// Writes the edited graph back into the loops. Along each loop curve, consecutive pieces that
    /// still join and stay collinear merge into one line, and breaks remain where a node left the
    /// line.
    /// </summary>
    public void RebuildProfiles()
    {
        foreach (var loopGroup in _edges.GroupBy(e => e.GetOwner()))
        {
            var loop = loopGroup.Key;
            if (loop == null)
            {
                continue;
            }
            var outline = loop.GetOutline().ToList();
            var replacements = new Dictionary<int, List<Curve>>();
            var changed = false;
            foreach (var indexGroup in loopGroup.GroupBy(e => e.GetIndex()))
            {
                var index = indexGroup.Key;
                // Pieces whose index lies past the current outline are ignored.
                if (index >= outline.Count)
                {
                    continue;
                }
                var chain = indexGroup.OrderBy(e => e.GetLength()).ToList();
                if (!CollectionChecks.HasItems(chain))
                {
                    continue;
                }
                var merged = new List<Curve>();
                var start = chain[0].GetStart().Origin2();
                var end = chain[0].GetEnd().Origin2();
                for (var i = 1; i < chain.Count; i++)
                {
                    var nextStart = chain[i].GetStart().Origin2();
                    var nextEnd = chain[i].GetEnd().Origin2();
                    // Example: pieces (0,0)-(4,0) and (4,0)-(10,0) merge into (0,0)-(10,0). If the
                    // shared node sits at (4,2), the pieces are not collinear and two lines are
                    // kept.
                    if (end.IsAlmostEqualTo(nextStart, AppConfig.DefaultTolerance) && AreCollinear(start, end, nextEnd))
                    {
                        end = nextEnd;
                    }
                    else
                    {
                        // Lines no longer than the tolerance are left out, so a curve whose pieces
                        // all collapsed gets an empty replacement and drops out of the outline.
                        if (start.DistanceTo(end) > AppConfig.DefaultTolerance)
                        {
                            merged.Add(Line.CreateBound(start, end));
                        }
                        start = nextStart;
                        end = nextEnd;
                    }
                }
                if (start.DistanceTo(end) > AppConfig.DefaultTolerance)
                {
                    merged.Add(Line.CreateBound(start, end));
                }
                replacements[index] = merged;
                // The outline counts as changed when a curve became other than one line, or when
                // its single line's ends differ from the stored curve's ends.
                if (merged.Count != 1)
                {
                    changed = true;
                }
                else
                {
                    var mergedCurve = merged[0];
                    var original = outline[index];
                    if (!mergedCurve.GetEndPoint(0).IsAlmostEqualTo(original.GetEndPoint(0)) || !mergedCurve.GetEndPoint(1).IsAlmostEqualTo(original.GetEndPoint(1)))
                    {
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                var curves = new List<Curve>();
                for (var i = 0; i < outline.Count; i++)
                {
                    if (replacements.ContainsKey(i))
                    {
                        curves.AddRange(replacements[i]);
                    }
                    else
                    {
                        curves.Add(outline[i]);
                    }
                }
                // CurveLoop.Create needs contiguous curves, so the list is reordered to connect
                // end to end first.
                curves = CurveLoopGeometry.OrderCurvesConnected(curves);
                // If the curves cannot form a loop, CurveLoop.Create throws and the error is
                // swallowed, so SetOutline2 is never reached and the loop keeps its old outline.
                try
                {
                    loop.SetOutline2(CurveLoop.Create(curves));
                    loop.SetIsHole(true);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Compares the unit directions first to middle and middle to last. An absolute dot product
    /// above 0.99999 allows about 0.26 degrees of bend, and the absolute value also accepts a
    /// reversal. A zero-length leg counts as collinear.
    /// </summary>
    private bool AreCollinear(XYZ first, XYZ middle, XYZ last)
    {
        var firstDirection = middle - first;
        if (firstDirection.IsZeroLength())
        {
            return true;
        }
        var secondDirection = last - middle;
        if (secondDirection.IsZeroLength())
        {
            return true;
        }
        firstDirection = firstDirection.Normalize();
        secondDirection = secondDirection.Normalize();
        return Math.Abs(firstDirection.DotProduct(secondDirection)) > 0.99999;
    }

    /// <summary>
    /// Adds point as a split only if it lies within DefaultTolerance of the line and projects
    /// strictly inside (0.001, 0.999), a wider end margin than AddSplitPoint's 0.0001.
    /// </summary>
    private void AddProjectedSplitPoint(Line line, XYZ point, SortedDictionary<double, XYZ> splits)
    {
        if (line.Distance(point) > AppConfig.DefaultTolerance)
        {
            return;
        }
        var projection = line.Project(point);
        if (projection == null)
        {
            return;
        }
        var parameter = line.ComputeNormalizedParameter(projection.Parameter);
        if (parameter > 0.001 && parameter < 0.999)
        {
            AddSplitPoint(splits, parameter, point);
        }
    }
}
