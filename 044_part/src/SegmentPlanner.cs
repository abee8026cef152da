/*
 * Plans a straight axis line for a SolidGroupBuilder from its edge and the chain segments held by
 * RevitSession.ViewEditor, then writes the mode, axis, centered origin and axis direction back
 * onto it. BuildRoute first collects the chains whose wall sub-surfaces have a curve midpoint on
 * the edge midpoint, which sets the mode to Isolated (none found), Single (one) or Dual (several).
 * It then derives an anchor, a plan direction and a height, builds the axis, and may narrow the
 * mode again. ClassifyPoint, ExtractEdgeLine and FaceIntersectsCurve serve the Isolated
 * refinement, and stored chain indexes are used directly as positions in ChainSegments.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class SegmentPlanner
{
    /// <summary>
    /// Mutates data in place: ElementIds, Height, Mode, Axis, Origin and EndPoint are overwritten,
    /// and Origin is read before it is replaced, so Edge, Origin and SolidGroups must be set first.
    /// </summary>
    public static void BuildRoute(SolidGroupBuilder data)
    {
        var state = new PlanState();
        data.ElementIds = new List<int>();
        state.PathCurve = data.Edge.AsCurve();

        // Midpoint of the edge at normalized parameter 0.5; it is the adjacency probe below and,
        // outside Isolated mode, the anchor of the axis.
        var midZ = state.PathCurve.Evaluate(0.5, true);
        List<int> childIndices = new List<int>();

        foreach (var chain in RevitSession.ViewEditor.ChainSegments)
        {
            var loopItem = new LoopItem();
            loopItem.Loop = chain;
            bool isAdjacencyFound = false;
            // Every chain needs a matching solid group, since First throws when none matches.
            var chainSolids = data.SolidGroups.First(loopItem.MatchesGroup).Item2;
            var subEmptySurfaces = new WallSegmenter(loopItem.Loop, chainSolids).Segments;
            foreach (var subEmptySurface in subEmptySurfaces)
            {
                // Stops after the first hit so each chain index is added at most once.
                if (isAdjacencyFound) break;

                foreach (Curve line in subEmptySurface.Loop)
                {
                    var distance = RevitExtensions.Round2(midZ.DistanceTo(line.Evaluate(0.5, true)));
                    // A zero distance after Round2 means a sub-surface curve shares its midpoint
                    // with the edge, so the chain counts as adjacent.
                    if (distance.Equals(0d))
                    {
                        childIndices.Add(loopItem.Loop.Index);
                        isAdjacencyFound = true;
                        break;
                    }
                }
            }
        }

        LineLayouts.ProjectionMode final_ExpandDirection = LineLayouts.ProjectionMode.None;
        int childcount = childIndices.Count;

        // Zero adjacent chains fall back to the first group passing IsFirstMatch, whose Item1
        // becomes the only element id; one chain gives Single, two or more give Dual.
        if (childcount.Equals(0))
        {
            var group = data.SolidGroups.Where(state.IsFirstMatch).First();
            data.ElementIds.Add(group.Item1);
            final_ExpandDirection = LineLayouts.ProjectionMode.Isolated;
        }
        else
        {
            childcount = childIndices.Count;
            if (childcount.Equals(1))
            {
                data.ElementIds = childIndices;
                final_ExpandDirection = LineLayouts.ProjectionMode.Single;
            }
            else
            {
                data.ElementIds = childIndices;
                final_ExpandDirection = LineLayouts.ProjectionMode.Dual;
            }
        }

        var direction = new XYZ();
        state.AnchorPoint = new XYZ();

        if (final_ExpandDirection.Equals(LineLayouts.ProjectionMode.Isolated))
        {
            // The single id from the fallback group is used as a position in ChainSegments; this
            // same chain supplies the nodes read further down.
            var chain = RevitSession.ViewEditor.ChainSegments[data.ElementIds.First()];
            var extendedCurve = RevitExtensions.ExtendCurve(chain.Loop.Curve, 0.05);
            // The origin is dropped to Z = 0 and projected onto the chain curve after ExtendCurve
            // lengthens it by 0.05; the tangent there crossed with Z gives a horizontal direction
            // perpendicular to the chain.
            state.AnchorPoint = extendedCurve.Project(RevitExtensions.WithZ(data.Origin, 0d)).XYZPoint;
            var anchorAtOrigin = RevitExtensions.WithZ(state.AnchorPoint, data.Origin.Z);
            direction = GeometryUtils.GetCurveTangentAtPoint(state.AnchorPoint, extendedCurve, false).CrossProduct(XYZ.BasisZ);

            var solids = new List<Solid>();
            foreach (var index in data.ElementIds)
            {
                var solidItem = new SolidIndexItem();
                solidItem.SolidIndex = index;
                var groupSolids = data.SolidGroups
                    .Where(solidItem.MatchesGroup)
                    .SelectMany(DelegateCache.SolidsSelector ?? (DelegateCache.SolidsSelector = DelegateCache.Instance.Map))
                    .ToList();
                solids.AddRange(groupSolids);
            }

            // Looks for a solid with an edge whose midpoint lies within a very small tolerance of
            // the anchor raised back to the origin's height.
            Solid touchingSolid = null;
            foreach (var solid in solids)
            {
                if (touchingSolid != null) break;

                foreach (Edge edge in solid.Edges)
                {
                    var edgeMid = edge.AsCurve().Evaluate(0.5, true);
                    var edgeDistance = anchorAtOrigin.DistanceTo(edgeMid);
                    if (edgeDistance < 0.00032808398950131233)
                    {
                        touchingSolid = solid;
                        break;
                    }
                }
            }

            if (touchingSolid != null)
            {
                var maxLength = chain.Nodes.Max(DelegateCache.LengthSelector ?? (DelegateCache.LengthSelector = DelegateCache.Instance.Map));
                // Compared through RoundTo with 5: when the longest node is at least as long as
                // the edge, the edge length becomes the height; otherwise the wall width of the
                // node chosen by IsFirstMatch and FirstOrderKey is used.
                if (RevitExtensions.RoundTo(maxLength, 5) >= RevitExtensions.RoundTo(state.PathCurve.ApproximateLength, 5))
                {
                    data.Height = state.PathCurve.ApproximateLength;
                }
                else
                {
                    var nearest = chain.Nodes.Where(state.IsFirstMatch).OrderBy(state.FirstOrderKey).FirstOrDefault();
                    data.Height = nearest.Wall.Width;
                }
            }
            else
            {
                // Without a touching solid the height is the wall width of the node chosen by
                // IsSecondMatch and SecondOrderKey; FirstOrDefault yields null when none
                // qualifies, so at least one node is expected to match.
                var nearest = chain.Nodes.Where(state.IsSecondMatch).OrderBy(state.SecondOrderKey).FirstOrDefault();
                data.Height = nearest.Wall.Width;
            }
        }
        else
        {
            // Single and Dual anchor at the edge midpoint and run along the edge in plan; ends
            // (0,0,0) and (3,4,9) give direction (0.6,0.8,0) and height 5.
            state.AnchorPoint = midZ;
            direction = RevitExtensions.WithZ(state.PathCurve.GetEndPoint(1), 0d).Subtract(RevitExtensions.WithZ(state.PathCurve.GetEndPoint(0), 0d)).Normalize();
            data.Height = RevitExtensions.WithZ(state.PathCurve.GetEndPoint(1), 0d).DistanceTo(RevitExtensions.WithZ(state.PathCurve.GetEndPoint(0), 0d));
        }

        // Each end is pulled toward the center by this inset: anchor (0,0), direction (1,0,0) and
        // height 10 give start (-5+inset,0,0) and end (5-inset,0,0), with the axis at Z = 0.
        double inset = 0.0016404199475065617;
        var startPoint = RevitExtensions.WithZ(state.AnchorPoint, 0d) + direction.Negate() * data.Height / 2d + direction * inset;
        var endPoint = RevitExtensions.WithZ(state.AnchorPoint, 0d) + direction * data.Height / 2d + direction.Negate() * inset;
        var axis = Line.CreateBound(startPoint, endPoint);

        if (final_ExpandDirection.Equals(LineLayouts.ProjectionMode.Isolated))
        {
            childIndices = new List<int>();
            bool isFound = false;
            foreach (var index in data.ElementIds)
            {
                var loopIndexItem = new LoopIndexItem();
                loopIndexItem.LoopIndex = index;
                // Checked at the top of the loop, so once a face has hit, the remaining ids are
                // skipped.
                if (isFound) break;

                var groupSolids = data.SolidGroups.First(loopIndexItem.MatchesGroup).Item2;
                foreach (var subEmptySurface in new WallSegmenter(RevitSession.ViewEditor.ChainSegments[loopIndexItem.LoopIndex], groupSolids).Segments)
                {
                    // The first wall sub-surface whose face crosses the axis in plan replaces the
                    // axis with that segment's edge line and takes its length as the height.
                    if (FaceIntersectsCurve(subEmptySurface.Face, axis))
                    {
                        childIndices.Add(loopIndexItem.LoopIndex);
                        axis = ExtractEdgeLine(RevitSession.ViewEditor.ChainSegments[loopIndexItem.LoopIndex], subEmptySurface.Index);
                        data.Height = axis.Length;
                        final_ExpandDirection = LineLayouts.ProjectionMode.Single;
                        isFound = true;
                        break;
                    }
                }
            }

            childcount = childIndices.Count;
            if (childcount.Equals(1))
            {
                data.ElementIds = childIndices;
                final_ExpandDirection = LineLayouts.ProjectionMode.Single;
            }
            else
            {
                childcount = childIndices.Count;
                // With no face hit, an origin beyond either end of the first chain swaps in the
                // edge line at index 0 (Start) or 1 (End); inside the span the mode stays Isolated
                // and the axis is kept.
                if (childcount.Equals(0))
                {
                    var side = ClassifyPoint(RevitSession.ViewEditor.ChainSegments[data.ElementIds.First()], RevitExtensions.WithZ(data.Origin, 0d));
                    if (!side.Equals(LineLayouts.ExtensionSide.None))
                    {
                        axis = ExtractEdgeLine(RevitSession.ViewEditor.ChainSegments[data.ElementIds.First()], (int)side);
                        data.Height = axis.Length;
                        final_ExpandDirection = LineLayouts.ProjectionMode.Single;
                    }
                }
            }
        }

        if (final_ExpandDirection.Equals(LineLayouts.ProjectionMode.Dual))
        {
            childcount = data.ElementIds.Count;
            // Dual narrows only for exactly two ids: both groups' heights are sampled at the axis
            // midpoint, and if they differ the group picked by IsSecondMatch becomes the only id.
            if (childcount.Equals(2))
            {
                var heights = new List<double>();
                foreach (var index in data.ElementIds)
                {
                    var curveIndexItem = new CurveIndexItem();
                    curveIndexItem.CurveIndex = index;
                    var groupSolids = data.SolidGroups.First(curveIndexItem.MatchesGroup).Item2;
                    var height = GetHeightAtPoint(groupSolids, axis.Evaluate(0.5, true));
                    heights.Add(height);
                }

                if (!heights.First().Equals(heights.Last()))
                {
                    var group = data.SolidGroups.Where(state.IsSecondMatch).First();
                    data.ElementIds = new List<int>() { group.Item1 };
                    final_ExpandDirection = LineLayouts.ProjectionMode.Single;
                }
            }
        }

        data.Mode = final_ExpandDirection;
        data.Axis = axis.Clone() as Line;
        // Origin keeps its incoming Z but moves to the axis midpoint in plan; EndPoint receives a
        // copy of the axis's unit direction, not a point.
        data.Origin = RevitExtensions.WithZ(axis.Evaluate(0.5, true), data.Origin.Z);
        data.EndPoint = RevitExtensions.CloneXYZ(axis.Direction);
    }

    /// <summary>
    /// Works in plan: both loop end points and the point are projected onto the extended chain
    /// curve and compared by parameter. With sorted parameters 0.2 and 0.8, a point at 0.1 gives
    /// Start, 0.9 gives End and 0.5 gives None; a value equal to either end counts as inside and
    /// also gives None.
    /// </summary>
    public static LineLayouts.ExtensionSide ClassifyPoint(ChainSegment chain, XYZ point)
    {
        var holder = new ProjectionHolder();
        holder.ProjectionCurve = RevitExtensions.ExtendCurve(chain.Loop.Curve, 0.05);
        var result = LineLayouts.ExtensionSide.None;

        var endPoints = new List<XYZ>()
        {
            RevitExtensions.WithZ(chain.Loop.Points.First(), 0d),
            RevitExtensions.WithZ(chain.Loop.Points.Last(), 0d)
        };
        // Sorting makes the test independent of which loop point comes first along the curve.
        var parameters = endPoints
            .Select(holder.GetParameter)
            .OrderBy(DelegateCache.ParamKey ?? (DelegateCache.ParamKey = DelegateCache.Instance.Map))
            .ToList();
        var parameter = holder.ProjectionCurve.Project(RevitExtensions.WithZ(point, 0d)).Parameter;

        bool isInside = RevitExtensions.Round2(parameters.First()) <= RevitExtensions.Round2(parameter)
                        && RevitExtensions.Round2(parameter) <= RevitExtensions.Round2(parameters.Last());
        if (isInside)
        {
            result = LineLayouts.ExtensionSide.None;
        }
        else if (RevitExtensions.Round2(parameter) <= RevitExtensions.Round2(parameters.First()))
        {
            result = LineLayouts.ExtensionSide.Start;
        }
        else if (RevitExtensions.Round2(parameter) >= RevitExtensions.Round2(parameters.Last()))
        {
            result = LineLayouts.ExtensionSide.End;
        }

        return result;
    }

    /// <summary>
    /// Finds the offset segment whose Index equals index (one is expected, as FirstOrDefault
    /// otherwise yields null), maps each curve of its face's first loop to a point at Z = 0,
    /// simplifies the points with a small tolerance and spans a line from the first to the last
    /// remaining point.
    /// </summary>
    public static Line ExtractEdgeLine(ChainSegment chain, int index)
    {
        var filter = new TargetEdgeFilter();
        filter.TargetIndex = index;
        var face = chain.OffsetBuilder.Segments.FirstOrDefault(filter.MatchesTarget).Face;

        var points = RevitExtensions.SetZForAll(
            face.GetEdgesAsCurveLoops().First()
                .Select(DelegateCache.CurveToPoint ?? (DelegateCache.CurveToPoint = DelegateCache.Instance.Map))
                .ToList(),
            0d);
        points = GeometryHelper2.SimplifyPoints(points, 0.0032808398950131233);

        var line = Line.CreateBound(points.First(), points.Last());
        return line;
    }

    /// <summary>
    /// Returns true when the result is not Disjoint. The curve is first moved to the face's height, so
    /// only its plan position matters.
    /// </summary>
    public static bool FaceIntersectsCurve(Face face, Curve curve)
    {
        double faceHeight = GeometryUtils.GetFaceHeight(face);
        // Clone keeps the caller's curve, such as the axis in BuildRoute, unchanged while the copy
        // is moved to the face height.
        var flatCurve = RevitExtensions.FlattenToHeight(curve.Clone(), faceHeight);
        var comparison = face.Intersect(flatCurve, out IntersectionResultArray intersections);
        return !comparison.Equals(SetComparisonResult.Disjoint);
    }

    private sealed partial class LoopItem
    {
        /// <summary>
        /// Predicate state for MatchesGroup when SolidGroups.First looks up the chain's solid
        /// group.
        /// </summary>
        public ChainSegment Loop;
    }

    private sealed partial class CurveIndexItem
    {
        public int CurveIndex;
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Each delegate is filled from Instance.Map on first use through the ?? assignment at its
        /// call site and reused on later calls.
        /// </summary>
        public static Func<(int, List<Solid>, List<Solid>, List<CurveLoopInfo>, List<CurveLoopInfo>), IEnumerable<Solid>> SolidsSelector;
        public static Func<WallInfo, double> LengthSelector;
        public static Func<(XYZ, Face), XYZ> PointFaceSelector;
        public static Func<XYZ, double> PointDistance;
        public static Func<XYZ, bool> PointPredicate;
        public static Func<double, double> ParamKey;
        public static Func<Curve, XYZ> CurveToPoint;
        public static readonly DelegateCache Instance = new DelegateCache();
    }

    private sealed class TargetEdgeFilter
    {
        public int TargetIndex;

        internal bool MatchesTarget(WallFaceData face)
        {
            // Lets ExtractEdgeLine pick an offset segment by its Index.
            return face.Index.Equals(TargetIndex);
        }
    }

    private sealed partial class PlanState
    {
        /// <summary>
        /// Holds the edge curve of one BuildRoute call and the anchor at the center of its axis; a
        /// new instance is made per call.
        /// </summary>
        public Curve PathCurve;
        public XYZ AnchorPoint;
        public Func<Face, bool> FaceMatch;
        public Func<Solid, bool> SolidMatch;
        public Func<Face, bool> FaceTest;
        public Func<Solid, bool> SolidTest;
    }

    private sealed partial class ProjectionHolder
    {
        public Curve ProjectionCurve;
    }

    private sealed partial class SolidIndexItem
    {
        public int SolidIndex;
    }

    private sealed partial class LoopIndexItem
    {
        public int LoopIndex;
    }
}
