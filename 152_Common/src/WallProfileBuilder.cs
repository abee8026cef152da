/*
 * Turns a set of walls into an ordered profile of their location curves, then splits it into
 * groups of consecutive walls that run on in the same line. The constructor wraps the walls,
 * builds the profile with BuildLoop, and walks its spans in order. FindSegment and FindCurve map
 * between spans and wall wrappers by midpoint, and GetAngleBetween decides where a new group
 * starts. Each group then gets its index, an outer loop, an inner loop from ExtendLoop with 0.15,
 * and a WallSectionBuilder in Tag.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class WallProfileBuilder
{
    public ProfileLoop Profile;
    public string Name;
    public List<WallGeometry> Segments = new List<WallGeometry>();
    public List<ProfileGroup> Groups = new List<ProfileGroup>();
    public bool IsSingleWall = false;
    public bool IsValid = true;

    public WallProfileBuilder(List<Wall> walls)
    {
        Segments = walls.Select(wall => new WallGeometry(wall)).ToList();
        Profile = BuildLoop(Segments.Select(segment => segment.Location.Curve).ToList());

        // One span means one wall; its group is built straight from the first wall's curve, with a
        // new WallGeometry rather than the one in Segments.
        if (Profile.Spans.Count.Equals(1))
        {
            IsSingleWall = true;
            WallGeometry segment = new WallGeometry(walls.First());
            ProfileGroup group = new ProfileGroup(new List<WallGeometry>() { segment });
            group.Index = 0;
            group.Outer = GeometryExtensions.ToCurveLoopModel(CurveLoop.Create(new List<Curve>() { segment.Location.Curve }));
            group.Inner = GeometryExtensions.ExtendLoop(group.Outer, 0.15);
            group.Tag = new WallSectionBuilder(group, true);
            Groups.Add(group);
        }
        else
        {
            WallGeometry firstSegment = FindSegment(Profile.Spans.First().BaseCurve);
            Groups = new List<ProfileGroup>() { new ProfileGroup(new List<WallGeometry>() { firstSegment }) };

            for (int index = 1; index < Profile.Spans.Count; index++)
            {
                WallGeometry previous = Groups.Last().Segments.Last();
                WallGeometry current = FindSegment(Profile.Spans[index].BaseCurve);
                // Two straight walls must line up within 0.01 degrees to share a group; if either
                // is curved, the allowance is 3 degrees.
                double tolerance = previous.Location.Curve is Line && current.Location.Curve is Line ? 0.01 : 3.0;
                double angle = GetAngleBetween(FindCurve(previous), Profile.Spans[index].BaseCurve);

                // Near 0 means the wall carries straight on and near 180 means it doubles back;
                // both join the current group. Example: two lines along X give 0 and stay
                // together, while a 90 degree corner starts a new group.
                if (angle < tolerance || 180.0 - angle < tolerance)
                {
                    Groups.Last().Segments.Add(current);
                }
                else
                {
                    Groups.Add(new ProfileGroup(new List<WallGeometry>() { current }));
                }
            }

            // In a closed profile the last group meets the first. If that joint is within 3
            // degrees, the last group's walls move to the front of the first group so the run is
            // not split at the loop's seam.
            if (!Profile.SourceLoop.IsOpen() && Groups.Count > 1)
            {
                double angle = GetAngleBetween(FindCurve(Groups.Last().Segments.Last()), FindCurve(Groups.First().Segments.First()));
                if (angle < 3.0 || 180.0 - angle < 3.0)
                {
                    ProfileGroup lastGroup = Groups.Last();
                    Groups.Remove(lastGroup);
                    Groups.First().Segments.InsertRange(0, lastGroup.Segments);
                }
            }

            foreach (ProfileGroup group in Groups)
            {
                // Indexes are assigned after the possible merge, so they match final list
                // positions.
                group.Index = Groups.IndexOf(group);
                group.Outer = BuildLoop(group.Segments.Select(segment => segment.Location.Curve).ToList());
                group.Inner = GeometryExtensions.ExtendLoop(group.Outer, 0.15);
                group.Tag = new WallSectionBuilder(group, true);
            }
        }
    }

    public ProfileLoop BuildLoop(List<Curve> curves)
    {
        // Copying keeps OrderCurves' swaps and GetCurveLoops' removals off the caller's list.
        curves = curves.Select(curve => curve).ToList();
        curves = CurveUtils.OrderCurves(curves);

        List<CurveLoop> loops = CurveUtils.GetCurveLoops(curves).ToList();
        if (!CollectionChecks.HasItems(loops))
        {
            return null;
        }

        // Only the first loop is kept, and curves that fall into later loops are left out; with no
        // loop at all the result is null.
        CurveLoop loop = loops.First();
        if (!loop.IsOpen())
        {
            loop = GeometryExtensions.EnsureCounterclockwise(loop);
        }
        return GeometryExtensions.ToCurveLoopModel(loop);
    }

    /// <summary>
    /// Matching on the point at normalised parameter 0.5 still works after OrderCurves reverses a
    /// curve, because the midpoint does not change. The result is null when nothing matches.
    /// </summary>
    public WallGeometry FindSegment(Curve curve)
    {
        return Segments.FirstOrDefault(segment => segment.Location.Curve.Evaluate(0.5, true).IsAlmostEqualTo(curve.Evaluate(0.5, true)));
    }

    public Curve FindCurve(WallGeometry segment)
    {
        return Profile.Spans.Select(span => span.BaseCurve).FirstOrDefault(curve => curve.Evaluate(0.5, true).IsAlmostEqualTo(segment.Location.Curve.Evaluate(0.5, true)));
    }

    /// <summary>
    /// Compares the last tessellated segment of first with the first segment of second, so only the
    /// joint counts. AngleTo yields 0 to pi, and the converted angle is rounded to nine places
    /// before it is compared with the group tolerances.
    /// </summary>
    public double GetAngleBetween(Curve first, Curve second)
    {
        List<XYZ> firstPoints = first.Tessellate().Reverse().Take(2).Reverse().ToList();
        List<XYZ> secondPoints = second.Tessellate().Take(2).ToList();

        XYZ firstDirection = firstPoints.Last().Subtract(firstPoints.First()).Normalize();
        XYZ secondDirection = secondPoints.Last().Subtract(secondPoints.First()).Normalize();

        return Math.Round(GeometryExtensions.ToDegrees(firstDirection.AngleTo(secondDirection)), 9);
    }
}
