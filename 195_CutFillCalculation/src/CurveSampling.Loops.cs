using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class CurveSampling
{
    /// <summary>The outer loops of the toposolid's top faces (its boundary).</summary>
    public static List<CurveLoop> GetBoundaryLoops(Toposolid topo) => topo.GetBigProfiles();

    /// <summary>The inner loops of the toposolid's top faces (its holes).</summary>
    public static List<CurveLoop> GetHoles(Toposolid topo) =>
        ToposolidLoops.TopFaces(topo).SelectMany(face => face.GetEdgesAsCurveLoops().Skip(1)).ToList();
}
