/*
 * Turns each shape from an ItemFilter into a region, an outer ring plus the holes that survive
 * filtering, and into one shared list of edge segments that are split wherever they touch or
 * cross. The constructor calls AddShape for each item; AddShape records the region, pushes
 * boundary, hole and breakline segments through AddSegment, and then splits segments at break
 * points. Afterwards the constructor drops hole and breakline segments lying outside the regions
 * and copies the rest into Edges. Regions, split points, edges and bounds are complete once the
 * constructor returns.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using EdgeSegment = EdgeRecord; // 068's EdgeRecord (start, end, kind), the same segment
using Shape = PolylineBuilder; // 068's PolylineBuilder (outline, holes, breaklines, markers), the same shape
using System;
using System.Collections.Generic;

internal sealed class RegionBuilder
{
    private readonly ItemFilter source;
    private readonly Bounds2D bounds;
    /// <summary>
    /// Final kept segments as start/end pairs, filled by the constructor's filtering pass in
    /// reverse list order.
    /// </summary>
    private readonly List<ValueTuple<HomogeneousPoint, HomogeneousPoint>> edges = new List<ValueTuple<HomogeneousPoint, HomogeneousPoint>>();
    /// <summary>
    /// One entry per item: its outer contour and the holes AddHoles kept for it.
    /// </summary>
    private readonly List<ValueTuple<Contour, Contour[]>> regions = new List<ValueTuple<Contour, Contour[]>>();
    private readonly List<HomogeneousPoint> splitPoints = new List<HomogeneousPoint>();

    public RegionBuilder(ItemFilter filter, double tolerance = 1E-08)
    {
        this.source = filter;
        this.bounds = Bounds2D.Empty();
        List<EdgeSegment> segmentsList = new List<EdgeSegment>();
        for (int index = 0; index < filter.GetItems().Count; index++)
        {
            // Each item's outer extent is unioned in; because the segment list is shared, later
            // shapes split against earlier shapes' segments.
            this.bounds = this.bounds.Union(this.AddShape(segmentsList, index, filter.GetItems()[index], tolerance));
        }

        // Walking backwards keeps RemoveAt from shifting entries not yet visited; each segment is
        // judged by its midpoint, tested with zero tolerance.
        for (int position = segmentsList.Count - 1; position >= 0; position--)
        {
            EdgeSegment segment = segmentsList[position];
            segment.Deconstruct(out HomogeneousPoint start, out HomogeneousPoint end);
            HomogeneousPoint middle = HomogeneousPoint.Midpoint(start, end);
            middle.Deconstruct(out double x, out double y);
            bool remove = false;
            // A hole segment survives only if its midpoint lies in the outer ring of some region.
            if (segment.kind == EdgeKind.Hole)
            {
                remove = true;
                foreach (ValueTuple<Contour, Contour[]> region in this.regions)
                {
                    Contour outer = region.Item1;
                    if (outer.ContainsPoint(x, y, 0.0))
                    {
                        remove = false;
                        break;
                    }
                }
            }
            else if (segment.kind == EdgeKind.Breakline)
            {
                // A breakline survives if its midpoint is inside some outer ring and is not found
                // in a hole of a region whose outer ring contains it; finding it in such a hole
                // ends the search.
                bool insideOuter = false;
                bool insideHole = false;
                foreach (ValueTuple<Contour, Contour[]> region in this.regions)
                {
                    Contour outer = region.Item1;
                    Contour[] holes = region.Item2;
                    if (outer.ContainsPoint(x, y, 0.0))
                    {
                        insideOuter = true;
                        foreach (Contour hole in holes)
                        {
                            if (hole.ContainsPoint(x, y, 0.0))
                            {
                                insideHole = true;
                                break;
                            }
                        }
                        if (insideHole)
                        {
                            break;
                        }
                    }
                }
                remove = !insideOuter | insideHole;
            }
            // Boundary segments reach here with remove still false, so they are kept.
            if (remove)
            {
                segmentsList.RemoveAt(position);
            }
            else
            {
                this.edges.Add(new ValueTuple<HomogeneousPoint, HomogeneousPoint>(start, end));
            }
        }
    }

    public ItemFilter GetSource() =>
        this.source;

    public List<ValueTuple<HomogeneousPoint, HomogeneousPoint>> Edges =>
        this.edges;

    public List<HomogeneousPoint> GetSplitPoints() =>
        this.splitPoints;

    public List<ValueTuple<Contour, Contour[]>> GetRegions() =>
        this.regions;

    public Bounds2D GetResult() =>
        this.bounds;

    /// <summary>
    /// Builds one region whose outer ring id is the item index; holes are filtered first so their
    /// rings can both be added as segments and be used to screen break points.
    /// </summary>
    private Bounds2D AddShape(List<EdgeSegment> segments, int index, Shape shape, double tolerance)
    {
        Contour outer = new Contour(index, shape.GetSourcePoints());
        List<Contour> holes = new List<Contour>();
        if (shape.GetPolylines() != null)
        {
            this.AddHoles(holes, outer, shape.GetPolylines(), tolerance);
        }
        // Boundary, then holes, then breaklines, each split against everything already in the
        // list.
        this.AddPolygon(segments, outer.Vertices, EdgeKind.Boundary, tolerance);
        foreach (Contour hole in holes)
        {
            this.AddPolygon(segments, hole.Vertices, EdgeKind.Hole, tolerance);
        }
        if (shape.GetEdges() != null)
        {
            foreach (ValueTuple<HomogeneousPoint, HomogeneousPoint> line in shape.GetEdges())
            {
                this.AddSegment(segments, line.Item1, line.Item2, EdgeKind.Breakline, tolerance);
            }
        }
        if (shape.GetBreakPoints() != null)
        {
            foreach (HomogeneousPoint point in shape.GetBreakPoints())
            {
                if (!Contour.IsClearOf(outer, holes, point.X, point.Y, tolerance))
                {
                    continue;
                }
                this.splitPoints.Add(point);
                // Scanning from the newest segment, the point either already ends a segment, which
                // stops the scan, or splits the first segment whose interior holds it into two; at
                // most one segment is split per point.
                for (int position = segments.Count - 1; position >= 0; position--)
                {
                    EdgeSegment segment = segments[position];
                    if (segment.HasEndpoint(point, tolerance))
                    {
                        break;
                    }
                    if (segment.ContainsInterior(point, tolerance))
                    {
                        segments.RemoveAt(position);
                        (EdgeSegment firstPart, EdgeSegment secondPart) = segment.SplitAt(point);
                        segments.Add(firstPart);
                        segments.Add(secondPart);
                        break;
                    }
                }
            }
        }
        // The region is recorded after its segments, and the returned extent feeds the
        // constructor's bounds.
        this.regions.Add(new ValueTuple<Contour, Contour[]>(outer, holes.ToArray()));
        return outer.Extent;
    }

    /// <summary>
    /// Inserts a segment by using a stack as a work list. A popped piece is compared with listed
    /// segments from the end, skipping any that share one of its endpoints within tolerance. On the
    /// first split, the listed segment leaves the list and the resulting pieces go back on the
    /// stack. A piece is appended only after a full pass finds nothing to split.
    /// </summary>
    private void AddSegment(List<EdgeSegment> segments, HomogeneousPoint start, HomogeneousPoint end, EdgeKind kind, double tolerance)
    {
        Stack<EdgeSegment> stack = new Stack<EdgeSegment>();
        stack.Push(new EdgeSegment(start, end, kind));
        while (stack.Count > 0)
        {
            EdgeSegment popped = stack.Pop();
            popped.Deconstruct(out HomogeneousPoint poppedStart, out HomogeneousPoint poppedEnd);
            bool split = false;
            for (int position = segments.Count - 1; position >= 0; position--)
            {
                EdgeSegment item = segments[position];
                item.Deconstruct(out HomogeneousPoint itemStart, out HomogeneousPoint itemEnd);
                if (item.HasEndpoint(poppedStart, tolerance) || item.HasEndpoint(poppedEnd, tolerance))
                {
                    continue;
                }
                // An endpoint of the new piece lies inside a listed segment, so that segment is
                // cut; the popped piece is pushed again unchanged because it may still meet other
                // segments.
                if (item.ContainsInterior(poppedStart, tolerance))
                {
                    segments.RemoveAt(position);
                    (EdgeSegment firstPart, EdgeSegment secondPart) = item.SplitAt(poppedStart);
                    stack.Push(firstPart);
                    stack.Push(secondPart);
                    stack.Push(popped);
                    split = true;
                    break;
                }
                if (item.ContainsInterior(poppedEnd, tolerance))
                {
                    segments.RemoveAt(position);
                    (EdgeSegment firstPart, EdgeSegment secondPart) = item.SplitAt(poppedEnd);
                    stack.Push(firstPart);
                    stack.Push(secondPart);
                    stack.Push(popped);
                    split = true;
                    break;
                }
                // Here a listed segment's endpoint lies inside the popped piece, so the popped
                // piece is cut and the listed segment leaves the list to be reinserted from the
                // stack.
                if (popped.ContainsInterior(itemStart, tolerance))
                {
                    segments.RemoveAt(position);
                    (EdgeSegment firstPart, EdgeSegment secondPart) = popped.SplitAt(itemStart);
                    stack.Push(firstPart);
                    stack.Push(secondPart);
                    stack.Push(item);
                    split = true;
                    break;
                }
                if (popped.ContainsInterior(itemEnd, tolerance))
                {
                    segments.RemoveAt(position);
                    (EdgeSegment firstPart, EdgeSegment secondPart) = popped.SplitAt(itemEnd);
                    stack.Push(firstPart);
                    stack.Push(secondPart);
                    stack.Push(item);
                    split = true;
                    break;
                }
                // A proper crossing cuts both. With (0,0)-(2,0) listed and (1,-1)-(1,1) added, no
                // endpoint test fires; if TryIntersect reports (1,0) and the halves end there, the
                // four pieces share that endpoint, skip one another and are each appended.
                if (SegmentGeometry.TryIntersect(poppedStart, poppedEnd, itemStart, itemEnd, out HomogeneousPoint crossing))
                {
                    segments.RemoveAt(position);
                    (EdgeSegment poppedFirst, EdgeSegment poppedSecond) = popped.SplitAt(crossing);
                    (EdgeSegment itemFirst, EdgeSegment itemSecond) = item.SplitAt(crossing);
                    stack.Push(poppedFirst);
                    stack.Push(poppedSecond);
                    stack.Push(itemFirst);
                    stack.Push(itemSecond);
                    split = true;
                    break;
                }
            }
            if (!split)
            {
                segments.Add(popped);
            }
        }
    }

    private void AddPolygon(List<EdgeSegment> segments, List<HomogeneousPoint> points, EdgeKind kind, double tolerance)
    {
        int count = points.Count;
        for (int index = 0; index < count; index++)
        {
            // The modulo closes the ring from the last point back to the first; an empty list adds
            // nothing.
            this.AddSegment(segments, points[index], points[(index + 1) % count], kind, tolerance);
        }
    }

    /// <summary>
    /// A candidate is kept only if it lies inside outer or crosses its edges. A candidate inside an
    /// existing hole is dropped, and existing holes inside the candidate are removed; the backward
    /// loop keeps those removals from disturbing entries not yet visited.
    /// </summary>
    private void AddHoles(List<Contour> holes, Contour outer, List<List<HomogeneousPoint>> candidates, double tolerance)
    {
        foreach (List<HomogeneousPoint> points in candidates)
        {
            // -1 sets hole rings apart from outer rings, whose ids are item indices from zero up.
            Contour hole = new Contour(-1, points);
            if (!Contour.Contains(outer, hole, tolerance) && !Contour.EdgesIntersect(outer, hole, tolerance))
            {
                continue;
            }
            bool keep = true;
            for (int position = holes.Count - 1; position >= 0; position--)
            {
                Contour existing = holes[position];
                if (Contour.Contains(existing, hole, tolerance))
                {
                    keep = false;
                    break;
                }
                if (Contour.Contains(hole, existing, tolerance))
                {
                    holes.RemoveAt(position);
                }
            }
            if (keep)
            {
                holes.Add(hole);
            }
        }
    }
}
