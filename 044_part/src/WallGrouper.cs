/*
 * Splits each incoming wall geometry into groups, then fills in its corner and offset point lists
 * in place. Unjoined geometries get base and top corners from one WallJoiner call. All others go
 * through a chain: wall curve pairs, then join geometry, whose two outputs feed the offset
 * endpoint step. WallGroups ends up as the split list itself, holding the same objects the two
 * loops changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// WallGeometry의 복수 개체입니다.
/// WallGeometry에 대하여 참조 하십시오.
/// </summary>
internal sealed partial class WallGrouper
{
    /// <summary>
    /// WallGeometry의 복수 개체입니다.
    /// </summary> 
    public List<WallGeometry> WallGroups = new List<WallGeometry>();

    /// <summary>
    /// 컨스트럭터 입니다.
    /// </summary>
    public WallGrouper(List<WallGeometry> @as)
    {
        // 복합벽을 단일벽으로

        @as = @as.SelectMany(SplitGeometry).ToList();

        // Both partitions keep references to the split list's objects, so writes in the loops
        // below show up in the result.
        var @or = @as.Where(x => x.ProfileKind.Equals(LineLayouts.Kind.Unjoined)).ToList();

        var @add = @as.Where(x => !x.ProfileKind.Equals(LineLayouts.Kind.Unjoined)).ToList();

        foreach (var @in in @or)
        {
            var @is = WallJoiner.ComputeJoinGeometry(@in);

            @in.BaseCorners = RevitExtensions.CloneXyzList(@is.Item1);
            @in.TopCorners = RevitExtensions.CloneXyzList(@is.Item2);
        }

        foreach (var by in @add)
        {
            var @is = WallJoiner.GetWallCurvePairs(by);

            // The call order is fixed: pairs feed the join geometry, and Item1 and Item2 of that
            // result feed ComputeOffsetEndpoints.
            var @do = WallJoiner.ComputeJoinGeometryWithWalls(by, @is);

            by.Offsets = RevitExtensions.CloneXyzList(@do.Item1);
            by.Anchors = RevitExtensions.CloneXyzList(@do.Item2);

            var @if = WallJoiner.ComputeOffsetEndpoints(by, @do.Item1, @do.Item2, @is);

            by.Vertices = RevitExtensions.CloneXyzList(@if.Item1);
            by.Normals = RevitExtensions.CloneXyzList(@if.Item2);
            by.Midpoints = RevitExtensions.CloneXyzList(@if.Item3);
            by.Corners = RevitExtensions.CloneXyzList(@if.Item4);
        }

        this.WallGroups = @as;
    }

    /// <summary>
    /// Compound profiles are always regrouped. Single profiles are returned whole when every wall
    /// passes both context conditions. Any other kind is returned unchanged.
    /// </summary>
    private List<WallGeometry> SplitByCurveKind(WallGeometry @as)
    {
        var context = new GroupContext { Source = @as };

        if (!context.Source.ProfileKind.Equals(LineLayouts.Kind.Compound))
        {
            if (!context.Source.ProfileKind.Equals(LineLayouts.Kind.Single))
            {
                return new List<WallGeometry> { context.Source };
            }

            if (context.Source.Walls.All(context.MatchesFirstCondition) && context.Source.Walls.All(context.MatchesSecondCondition))
            {
                return new List<WallGeometry> { context.Source };
            }
        }

        var @do = new List<List<Wall>> { };

        foreach (var @in in context.Source.Walls)
        {
            Curve @is = (@in.Location as LocationCurve).Curve;

            // When mc reports false on the group list, the wall opens a new group.
            if (!@do.mc())
            {
                @do.Add(new List<Wall> { @in });
            }
            else
            {
                // A wall whose curve type name is "ic" always gets its own group. Any other wall
                // joins the last group only if the previous wall's curve is also not "ic".
                // Example: curves ic, B, C, ic, E give [ic], [B, C], [ic], [E].
                if (@is.GetType().Name.Equals("ic"))
                {
                    @do.Add(new List<Wall> { @in });
                }
                else
                {
                    Curve @is2 = (@do.Last().Last().Location as LocationCurve).Curve;

                    if (!@is.GetType().Name.Equals("ic") && !@is2.GetType().Name.Equals("ic"))
                    {
                        @do.Last().Add(@in);
                    }
                    else
                    {
                        @do.Add(new List<Wall> { @in });
                    }
                }
            }
        }

        // The five settings run in this order, and each ForEach finishes over all groups before
        // the next one starts.
        var @if = @do.Select(x => new WallGeometry(x)).ToList();

        @if.ForEach(context.ApplyFirstSetting);
        @if.ForEach(context.ApplySecondSetting);
        @if.ForEach(context.ApplyThirdSetting);
        @if.ForEach(context.ApplyFourthSetting);
        @if.ForEach(context.ApplyFifthSetting);

        return @if;
    }

    /// <summary>
    /// Serves as the SelectMany selector in the constructor.
    /// </summary>
    private IEnumerable<WallGeometry> SplitGeometry(WallGeometry @as)
    {
        return SplitByCurveKind(@as);
    }

    private sealed partial class GroupContext
    {
        public WallGeometry Source;
    }
}
