/*
 * Extracts the outline of a host element's top face as closed curve loops. An edge of the
 * element's first positive-volume solid is kept when exactly one of its two faces is a top face.
 * The kept curves are grouped into loops by CurveLoopHelpers, and empty or open loops are dropped.
 */
#region Namespaces
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
#endregion

/// <summary>
/// Утилиты для работы с объектом-основой (Floor, Roof, Wall)
/// </summary>
internal static class HostObjectGeometry
{
    #region Public methods
    public static List<CurveLoop> GetFaceCurveLoops(HostObject hostObject)
    {
        var opt = new Options
        {
            ComputeReferences = true,
            IncludeNonVisibleObjects = true
        };

        var solids = hostObject
            .get_Geometry(opt)
            .Where(g => g is Solid)
            .Cast<Solid>()
            .Where(s => s.Volume > 0)
            .ToList();

        var set = HostObjectUtils
            .GetTopFaces(hostObject)
            .ToList();

        // Faces are compared through their stable representation strings, which gives the HashSet
        // a value key.
        var hashSet = new HashSet<string>(
            set.Select(r => r.ConvertToStableRepresentation(hostObject.Document)));

        // Only the first solid is used; if there is none, First throws.
        var list = solids
            .First()
            .Edges
            .Cast<Edge>()
            .ToList()
            .Select(edge => GetCurve(hostObject.Document, edge, hashSet))
            .Where(curve => curve != null)
            .ToList();

        return CurveLoopHelpers
            .GetCurveLoops(list, hostObject.Document, true)
            .Where(curveLoop => curveLoop.Any())
            .Where(curveLoop => curveLoop.IsOpen() == false)
            .ToList();
    }

    private static Curve GetCurve(Document doc, Edge edge, HashSet<string> topFaceRefStables)
    {
        var faces = Enumerable
            .Range(0, 2)
            .Select(index => edge.GetFace(index))
            .Where(face => face != null)
            .Where(face => topFaceRefStables.Contains(face.Reference.ConvertToStableRepresentation(doc)))
            .ToList();

        // Exactly one adjacent top face marks an edge on the top face's boundary, and the curve is
        // oriented to follow that face. Edges with both faces or neither face on top yield null.
        return faces.Count.Equals(1)
            ? edge.AsCurveFollowingFace(faces.First())
            : null;
    }
    #endregion
}
