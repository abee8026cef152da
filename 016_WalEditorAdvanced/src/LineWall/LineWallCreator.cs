/*
 * Replaces an existing wall with a profile wall built from ordered lists of upper and lower
 * points. The point lists are thinned, joined into a closed loop of curves and passed to
 * CreateMasterWall. CreateMasterWall creates the wall on the source wall's type and level, and
 * takes base offset and height from the loop's lowest and highest vertices. Each build uses two
 * transactions: the first creates and commits the wall, and the second applies end join types that
 * were captured from the source wall during creation. The list overload of CreateTwoSide then
 * deletes the source walls in a further transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Enums;

namespace WalEditorAdvanced.LineWall;

internal static class LineWallCreator
{
    /// <summary>
    /// Builds from the single wall that ZeroElem returns, yet deletes every wall in the list
    /// afterwards; newWalls is replaced by a fresh list first.
    /// </summary>
    public static void CreateTwoSide(List<Wall> walls, List<XYZ> upps, List<XYZ> dowws, ref List<Wall> newWalls)
    {
        newWalls = new List<Wall>();
        CreateTwoSide(walls.ZeroElem(), upps, dowws, ref newWalls);
        DeleteOldWalls(walls);
    }

    public static void DeleteOldWalls(List<Wall> walls)
    {
        var doc = walls.ZeroElem().Document;
        var t = new Transaction(doc, "DeleteOldWalls");
        t.Start();
        doc.Delete(walls.ToIds());
        t.Commit();
    }

    /// <summary>
    /// Lists with fewer than three points come back as the same instance. Otherwise the first and
    /// last points are always kept, and an interior point is dropped when it lies within 0.1 of the
    /// last kept point.
    /// </summary>
    public static List<XYZ> RemoveCloseNeighbors(this List<XYZ> p)
    {
        var r = new List<XYZ>();
        if (p.Count < 3)
        {
            return p;
        }

        r.Add(p[0]);
        // The last index is skipped here because it is appended unconditionally below. For
        // example, x = 0, 0.05, 0.3, 0.35 keeps 0, 0.3 and 0.35.
        for (var i = 1; i < p.Count - 1; i++)
        {
            var t = p[i];
            if (r[r.Count - 1].DistanceTo(t) < 0.1)
            {
                continue;
            }

            r.Add(t);
        }

        r.Add(p[p.Count - 1]);

        return r;
    }

    /// <summary>
    /// Each list needs at least one point, or the indexing below throws.
    /// </summary>
    public static void CreateTwoSide(Wall wall, List<XYZ> upps, List<XYZ> dowws, ref List<Wall> newWalls)
    {
        var doc = wall.Document;

        upps = RemoveCloseNeighbors(upps);
        dowws = RemoveCloseNeighbors(dowws);
        var curves = new List<Curve>();

        // The loop runs from the last lower point up to the last upper point, back along the upper
        // points, across from upps[0] to dowws[0], and forward along the lower points to where it
        // began.
        var first = new iCurve(dowws[dowws.Count - 1], upps[upps.Count - 1]).C;
        curves.Add(first);

        for (var i = upps.Count - 1; i > 0; i--)
        {
            var cc = new iCurve(upps[i], upps[i - 1]).C;
            curves.Add(cc);
        }

        var sec = new iCurve(upps[0], dowws[0]).C;
        curves.Add(sec);
        for (var i = 0; i < dowws.Count - 1; i++)
        {
            var dd = new iCurve(dowws[i], dowws[i + 1]).C;
            curves.Add(dd);
        }

        Transaction t = new Transaction(doc);
        try
        {
            GeometryHelpers.SetSwallowOption(t);
            t.Start("1");

            JoinType j1;
            JoinType j2;
            // Join types are read from the source wall while the new wall is created, then applied
            // in a second transaction once the wall is committed.
            var neww = CreateMasterWall(wall, curves, out j1, out j2);
            t.Commit();
            newWalls.Add(neww);
            var tt = new Transaction(doc, "2");
            tt.Start();

            var lc = neww.Location as LocationCurve;
            lc.set_JoinType(0, j1);
            lc.set_JoinType(1, j2);

            tt.Commit();
        }
        finally
        {
            t.Dispose();
        }
    }

    /// <summary>
    /// One list forms the loop: backwards through upps, then a closing segment from upps[0] to the
    /// last point. The source wall is kept, and both of its end join types are set to the cast
    /// value -1 in the same transaction as the new wall's joins.
    /// </summary>
    public static void Create(Wall wall, List<XYZ> upps, ref List<Wall> newWalls)
    {
        var doc = wall.Document;

        var curves = new List<Curve>();
        for (var i = upps.Count - 1; i > 0; i--)
        {
            var cc = new iCurve(upps[i], upps[i - 1]).C;
            curves.Add(cc);
        }

        var sec = new iCurve(upps[0], upps[upps.Count - 1]).C;
        curves.Add(sec);

        Transaction t = new Transaction(doc);
        try
        {
            GeometryHelpers.SetSwallowOption(t);
            t.Start("1");

            JoinType j1;
            JoinType j2;
            var neww = CreateMasterWall(wall, curves, out j1, out j2);
            t.Commit();
            var tt = new Transaction(doc, "2");
            tt.Start();
            var lc1 = wall.Location as LocationCurve;
            lc1.set_JoinType(0, (JoinType)(-1));
            lc1.set_JoinType(1, (JoinType)(-1));


            var lc = neww.Location as LocationCurve;
            lc.set_JoinType(0, j1);
            lc.set_JoinType(1, j2);

            tt.Commit();
            newWalls.Add(neww);
        }
        finally
        {
            t.Dispose();
        }
    }

    /// <summary>
    /// The point counts as on the plane when its distance is under 0.001.
    /// </summary>
    public static bool IsPointInPlane(Document doc, XYZ point, XYZ p1, XYZ p2, XYZ p3)
    {
        var plane = Plane.CreateByThreePoints(p1, p2, p3);
        return Math.Abs(plane.SignedDistanceTo(point)) < 0.001;
    }

    /// <summary>
    /// Positive results lie on the side the plane normal points to.
    /// </summary>
    public static double SignedDistanceTo(this Plane self, XYZ p)
    {
        var v = p - self.Origin;
        return self.Normal.DotProduct(v);
    }

    public static void CreateOneSide(Wall wall, List<XYZ> ups, TopBottomBoth top)
    {
    }

    /// <summary>
    /// Takes the midpoint of each wall edge, projects it onto the wall's location line, and casts a
    /// ray down through the wall's faces in the active 3D view. The highest surface hit is an upper
    /// point and the lowest is a lower point.
    /// </summary>
    private static void AddUppsAndDowws(Wall wall, ref List<XYZ> upps, ref List<XYZ> downs)
    {
        var doc = wall.Document;

        var h = 5;
        var iwall = wall.ToiCurve();

        var points = wall.GetEdges().Select(x => x.Evaluate(0.5))
            .ToList();

        points = points.Distinct(new XYZComparer(doc)).ToList();

        var z = points
            .Select(x => new XYZ(x.X, x.Y, x.Z))
            .ToList()
            .Select(x => x.Project(iwall.SP, iwall.EP).XYZPoint)
            .ToList()
            .Select((x, i) => new { P = x, I = i })
            .ToList();
        // Rounding to five decimals keeps projections that differ only by float noise identical.
        points = z.Select(x => new XYZ(Math.Round(x.P.X, h), Math.Round(x.P.Y, h), Math.Round(x.P.Z, h))).ToList();
        // The rays start one unit above the highest projected point, so every face lies below
        // them.
        var g = points.Max(x => x.Z) + 1;
        for (var i = 0; i < points.Count; i++)
        {
            var p = points[i];
            var first = p;
            var last = p;
            var dirs = new List<XYZ>();
            var tt = new ReferenceIntersector(wall.Id, FindReferenceTarget.Face, doc.ActiveView as View3D);

            var start = p.ZUpp(g);
            var r = tt.Find(start, XYZ.BasisZ.Negate())
                .ToList();
            if (r.Count == 0)
            {
                continue;
            }

            dirs = r.Select(x => x.GetReference())
                .Where(x => x.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE)
                .ToList()
                .Select(x => x.GlobalPoint)
                .ToList()
                .OrderByDescending(x => x.Z)
                .ToList();
            if (dirs.Count == 0)
            {
                continue;
            }

            first = dirs.First();
            last = dirs.Last();
            if (points.Select(x => x.IsEqual(first)).Any())
            {
                upps.Add(first);
            }

            if (points.Select(x => x.IsEqual(last)).Any())
            {
                downs.Add(last);
            }
        }

        // Duplicates from neighbouring rays are removed, and both lists are ordered along the
        // location line.
        upps = upps.Distinct(new XYZComparer(doc)).ToList();
        downs = downs.Distinct(new XYZComparer(doc)).ToList();
        upps.SortPointsByCurve(iwall);
        downs.SortPointsByCurve(iwall);
    }

    /// <summary>
    /// The wall is created as a structural profile wall. Its join types come back oriented to the
    /// new wall's direction.
    /// </summary>
    private static Wall CreateMasterWall(Wall wall, List<Curve> newCurves, out JoinType iStartJoin,
        out JoinType iEndJoin)
    {
        var doc = wall.Document;

        var wtype = wall.WallType;
        var oldLocationCurve = wall.Location as LocationCurve;
        var oldWallLine = oldLocationCurve.Curve.ToiCurve();
        var levelID = wall.LevelId;
        var levelElevation = (doc.GetElement(levelID) as Level).ProjectElevation;


        var massWall = Wall.Create(doc, newCurves, wtype.Id, levelID, true);

        var neeww = (massWall.Location as LocationCurve).Curve;
        var newWallLine = neeww.ToiCurve();
        // If the new wall starts nearer the old start point, the join types are kept in order;
        // otherwise they are swapped, because the new wall runs the other way.
        if (newWallLine.StartPoint().DistanceTo(oldWallLine.StartPoint()) <
            newWallLine.StartPoint().DistanceTo(oldWallLine.EndPoint()))
        {
            iStartJoin = oldLocationCurve.get_JoinType(0);
            iEndJoin = oldLocationCurve.get_JoinType(1);
        }
        else
        {
            iStartJoin = oldLocationCurve.get_JoinType(1);
            iEndJoin = oldLocationCurve.get_JoinType(0);
        }

        // The loop is closed, so every vertex is the start point of some curve, and the minimum
        // and maximum cover the whole profile.
        var iBottomLevel = newCurves.Select(f => f.GetEndPoint(0).Z).ToList().Min();
        var iHeight = newCurves.Select(f => f.GetEndPoint(0).Z).ToList().Max();

        var pBottomLevel = massWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);


        // InvalidElementId here means the source wall has no top level and uses an unconnected
        // height.
        var level1 = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId();
        // Any failure in this block is ignored, and the assignments after it overwrite these
        // values.
        try
        {
            var cTopLevel = massWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            if (level1 == ElementId.InvalidElementId)
            {
                cTopLevel.Set(ElementId.InvalidElementId);
                massWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(iHeight);
            }
            else
            {
                cTopLevel.Set(level1);
                massWall.get_Parameter((BuiltInParameter)(-1001109)).Set(iHeight -
                    (doc.GetElement(wall.LevelId) as Level).ProjectElevation);
            }
        }
        catch
        {
        }

        // The base offset is measured from the level. For example, a level at 10 and a bottom at
        // 12 give 2.
        pBottomLevel.Set(iBottomLevel - (doc.GetElement(wall.LevelId) as Level).ProjectElevation);
        if (level1 == ElementId.InvalidElementId)
        {
            massWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(ElementId.InvalidElementId);
            // With no top level, the unconnected height is the profile height. For example, a top at 20
            // and a bottom at 12 gives 8.
            massWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(iHeight - iBottomLevel);
        }
        else
        {
            // With a top level, the height parameter is measured from that level's elevation
            // rather than from the base level.
            massWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(level1);
            massWall.get_Parameter((BuiltInParameter)(-1001109))
                .Set(iHeight - (doc.GetElement(level1) as Level).ProjectElevation);
        }

        return massWall;
    }
}
