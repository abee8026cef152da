using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Clipper2Lib;

/// <summary>
/// Loop helpers that the calculation and the outline code call as extensions.
/// </summary>
internal static class ToposolidLoops
{
    /// <summary>A loop with its near-duplicate points dropped, rebuilt from straight segments.</summary>
    public static CurveLoop Clean(this CurveLoop loop) => CurveLoopBuilding.CleanCurveLoop(loop, 0) ?? loop;

    /// <summary>The outer loop of each top face: the outline of the toposolid in plan.</summary>
    public static List<CurveLoop> GetBigProfiles(this Toposolid toposolid) =>
        TopFaces(toposolid).Select(face => face.GetEdgesAsCurveLoops().First()).ToList();

    /// <summary>Every loop of the top faces, outer ones and holes.</summary>
    public static List<CurveLoop> GetCurveLoopsFromTopSurface(this Toposolid toposolid) =>
        TopFaces(toposolid).SelectMany(face => face.GetEdgesAsCurveLoops()).ToList();

    internal static List<Face> TopFaces(Toposolid toposolid) =>
        HostObjectUtils.GetTopFaces(toposolid).Select(reference => toposolid.GetGeometryObjectFromReference(reference) as Face).Where(face => face != null).ToList();

    public static PathD ToClipperPath(this List<PointD> points) => new PathD(points);

    public static XYZ ToXYZ(this PointD point) => new XYZ(point.x, point.y, 0.0);
}
